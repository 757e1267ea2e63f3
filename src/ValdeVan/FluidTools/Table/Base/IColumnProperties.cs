/*
 * Declares column settings (visibility, width and a tag) with XML save and load, creation, copying
 * and equality, plus an internal interface for accepting a table visitor.
 */
using System;
using System.Xml;

namespace ValdeVan.FluidTools.Table.Base
{
    public interface IColumnProperties
    {
        bool Visible { get; set; }
        double Width { get; set; }
        Object Tag { get; set; }

        bool Save(XmlNode node);
        bool Load(XmlNode node);

        IColumnProperties Create();
        IColumnProperties CreateCopy();
        bool IsEqualTo(IColumnProperties other);

    }

    internal interface IVisitableByTableVisitor
    {
        void Accept(ITableVisitor visitor);
    }
}
