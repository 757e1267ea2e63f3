/*
 * Declares row settings owned by a Table2D: visibility, height and a cell style, with XML save and
 * load, creation, copying, comparison and lookup of the effective style.
 */
using System.Xml;

namespace ValdeVan.FluidTools.Table.Base
{
    public interface IRowProperties
    {
        Table2D OwnerTable { get; set; }
        bool Visible { get; set; }
        double Height { get; set; }
        CellStyle CellStyle { get; set; }

        IRowProperties Create(Table2D ownerTable);
        IRowProperties CreateCopy();
        bool Save(XmlNode node);
        bool Load(XmlNode node);
        CellStyle GetEffectiveCellStyle();
        bool HasCellStyle(string name);
        bool IsEqualTo(IRowProperties rowProp);
    }
}
