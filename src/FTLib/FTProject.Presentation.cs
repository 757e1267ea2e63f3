using System.Collections;
using System.IO;
using System.Xml;

namespace FTLib
{
    // Members of FTProject that FTIdentCode.AssembleAndExport's GetIdentCodePDF / GetIdentCodeProject use and the first
    // commit does not hold (the presentation model of the ident-code PDF). Needs FTProject to be partial.
    public partial class FTProject
    {
        /// <summary>
        /// The front-page texts of a presentation, the output file of its plan type and its branch.
        /// </summary>
        public class FTProjectFrontpageData
        {
            public string title1 = "";
            public string title2 = "";
            public string title3 = "";
            public string plan_type_output_file = "";
            public string branch = "";
        }

        /// <summary>
        /// The presentation settings: a PrgState element until presentations are added.
        /// </summary>
        private XmlDocument presentation_settings = null;

        /// <summary>
        /// The bar table of the presentation.
        /// </summary>
        public FTPBarTable BarTable = null;

        /// <summary>
        /// An empty project (one root folder, no pages).
        /// </summary>
        public FTProject() : this(new FTTreeNode(null))
        {
        }

        /// <summary>
        /// The pages of the project's folder tree, in the tree's order.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return (_f4252_ != null ? (IEnumerable)_f4252_ : new FTCircuit[0]).GetEnumerator();
        }

        /// <summary>
        /// Adds the page to the project's root folder.
        /// </summary>
        public void Add(FTCircuit circ)
        {
            if (_f4252_ == null) _f4252_ = new FTTreeNode(null);
            if (_f4252_.Circuits == null) _f4252_.Circuits = new System.Collections.Generic.List<FTCircuit>();
            _f4252_.Circuits.Add(circ);
        }

        /// <summary>
        /// The bookmarks page, not created when missing.
        /// </summary>
        public FTCircuit _f4292_()
        {
            return _f4292_(false);
        }

        /// <summary>
        /// The root element of the presentation settings.
        /// </summary>
        public XmlElement _f42f9_()
        {
            if (presentation_settings == null)
            {
                presentation_settings = new XmlDocument();
                presentation_settings.AppendChild(presentation_settings.CreateElement("PrgState"));
            }
            return presentation_settings.DocumentElement;
        }

        /// <summary>
        /// Writes the presentation settings to the given (index) file.
        /// </summary>
        public void _f42c0_(string file_name)
        {
            if (!string.IsNullOrEmpty(file_name)) _f42f9_().OwnerDocument.Save(file_name);
        }

        /// <summary>
        /// The front-page data: the elements of the same names in the presentation settings, empty where missing.
        /// </summary>
        public FTProjectFrontpageData EvalPresentationSettings()
        {
            XmlElement settings = _f42f9_();
            FTProjectFrontpageData data = new FTProjectFrontpageData();
            data.title1 = settings["title1"]?.InnerText ?? "";
            data.title2 = settings["title2"]?.InnerText ?? "";
            data.title3 = settings["title3"]?.InnerText ?? "";
            data.plan_type_output_file = settings["plan_type_output_file"]?.InnerText ?? "";
            data.branch = settings["branch"]?.InnerText ?? "";
            return data;
        }

        /// <summary>
        /// The macro text of a front page: its three titles, one a line.
        /// </summary>
        public string EvalTemplateMacros(string title3, string title1, string title2)
        {
            return title1 + "\n" + title2 + "\n" + title3;
        }

        /// <summary>
        /// The text of a presentation template: the template file's text (empty when there is none)
        /// followed by the macro text. The branch, bookmarks page, option and folder are handed over
        /// as the first commit calls it; nothing shows a use of them.
        /// </summary>
        public string EvalTemplateText(string template_file, string branch, FTCircuit bookmarks, XString macros, object options, FTTreeNode node)
        {
            string text = !string.IsNullOrEmpty(template_file) && File.Exists(template_file) ? File.ReadAllText(template_file) : "";
            return text + (macros?.ToString() ?? "");
        }

        /// <summary>
        /// The hits of the XPath queries on the project's pages (see FTCircuit.FindStatements).
        /// </summary>
        public void it(string[] queries, out string[] ids, out XmlNode[] nodes, out FTCircuit[] circuits, out FTComponent[] components, object options)
        {
            System.Collections.Generic.List<FTCircuit> pages = new System.Collections.Generic.List<FTCircuit>();
            foreach (FTCircuit circ in this) pages.Add(circ);
            FTCircuit.FindStatements(pages, queries, out ids, out nodes, out circuits, out components);
        }
    }
}
