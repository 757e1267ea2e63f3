/*
 * Declares a visitable configuration option. It has an identifier and enabled, visible and
 * indeterminate flags, and supports copying and comparison. It loads its definition and value from
 * XML nodes, gets and sets current and default values as strings with an optional detail, and can
 * reset and report whether it should be saved.
 */
using ValdeVan.FluidTools.Config.Base.IO;

namespace ValdeVan.FluidTools.Config.Base.Options
{
    public interface IOption: IVisitableByOptionVisitor
    {
        string Ident { get; }
        bool Enabled { get; set; }
        bool Visible { get; set; }
        bool Indeterminate { get; set; }
        IOption CreateCopy();
        bool IsEqualTo(IOption other);
        void LoadDefinition(System.Xml.XmlNode xmlNode);
        void LoadValue(System.Xml.XmlNode xmlNode);
        bool SetNewValue(string newValue);
        string GetValue();
        string GetValue(string detail);
        string GetDefaultValue();
        string GetDefaultValue(string detail);
        bool IsDefault();
        void Reset();
        string GetDescription();
        string GetTypeName();
        bool ShouldBeSaved { get; set; }
        bool IsSerializable { get; }
        bool HideAtRuntime();
    }
}
