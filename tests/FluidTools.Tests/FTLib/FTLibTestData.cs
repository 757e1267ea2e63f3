using System.IO;
using FTLib;

namespace FluidTools.Tests.FTLib
{
    /// <summary>Small circuits and the knowledge base the FTLib tests build for themselves.</summary>
    static class FTLibTestData
    {
        /// <summary>The plainest knowledge base XMLInOut.make_FT_KB accepts (a plain file must open with "&lt;?xml"),
        /// written to a temporary folder.</summary>
        public static FTKB KnowledgeBase()
        {
            string file = Path.Combine(TempDir(), "fluidtools.xml");
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><fluidtools><section type=\"library-classes\"><class ident=\"Component\"/></section></fluidtools>");
            return new XMLInOut().make_FT_KB(file);
        }

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "fttests", Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A component of the given domain class with one connector per given connector type.</summary>
        public static FTComponent Component(string designation, string moClass, params string[] connectorTypes)
        {
            var comp = new FTComponent(FTObject.ObjectType.Component);
            comp.designation = designation;
            comp._f394c_ = new FTComponent.MORelationship { mo_class = moClass };
            comp.GraphProps.origin = new PointD(10, 10);
            comp.GraphProps.extent = new SizeD(20, 20);
            var layer = comp.GraphProps.AddLayer("connectors");
            foreach (string type in connectorTypes)
            {
                var con = new FTConnector(FTObject.Domain.Hydraulic);
                con._f39a5_ = new FTConnector.ConnectorData { _f154a_ = type };
                con._f2d74_ = type;
                comp.AddConnector(layer, con);
            }
            return comp;
        }

        public static FTConnector Con(FTComponent comp, int i) => comp.GetAllConnectors()[i];
    }
}
