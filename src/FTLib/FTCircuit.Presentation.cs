using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace FTLib
{
	// Members of FTCircuit that FTIdentCode.AssembleAndExport's GetIdentCodePDF / GetIdentCodeProject use and the first
	// commit does not hold (the presentation model of the ident-code PDF).
	public partial class FTCircuit
	{
		/// <summary>
		/// The two PostScript inputs of a presentation: the pages (_c133_) and the last page (_c131_).
		/// </summary>
		public class InputData
		{
			public FTFilename _c133_ = null;
			public FTFilename _c131_ = null;
		}

		/// <summary>
		/// A temporary page of the presentation (set on the PDF page; nothing reads it).
		/// </summary>
		public bool TempFile2 = false;

		/// <summary>
		/// The scale the page is presented at (GetIdentCodePDF sets 5 on every page; nothing reads it).
		/// Not the basic unit _fea7_: setting that would not rescale the components.
		/// </summary>
		public float GraphScale = 1f;

		/// <summary>
		/// The page's layers are drawn in black only (set on the PDF page; nothing reads it).
		/// </summary>
		public bool LayersAreMonochrome = false;

		/// <summary>
		/// An empty page of the project, named after the given file (the PDF page of a presentation).
		/// </summary>
		public FTCircuit(FTKB Kb, FTProject prj, string page_file_name, bool flag1, bool flag2) : this(Kb)
		{
			file_name = page_file_name;
		}

		/// <summary>
		/// The temporary PostScript file of a presentation: "plan name.ps" in the temporary folder
		/// (with "_tmp" for the temporary one). An empty plan name becomes the project file's name,
		/// or "plan". exists tells whether the file is there already.
		/// </summary>
		public static string GetTempPostScriptFile(FTProject prj, ref string plan_name, bool istemp, out bool exists)
		{
			string file_name = GetTempPresentationFile(prj, ref plan_name, istemp, ".ps");
			exists = File.Exists(file_name);
			return file_name;
		}

		/// <summary>
		/// The temporary index file of a presentation ("plan name.xml" in the temporary folder, as
		/// GetTempPostScriptFile names it). The other arguments are handed over as the first commit
		/// calls it; nothing shows a use of them.
		/// </summary>
		public static string GetTempIndexFile(bool istemp, FTProject prj, ref string plan_name, object argument1, object argument2, object argument3, object argument4, object argument5)
		{
			return GetTempPresentationFile(prj, ref plan_name, istemp, ".xml");
		}

		private static string GetTempPresentationFile(FTProject prj, ref string plan_name, bool istemp, string extension)
		{
			if (string.IsNullOrEmpty(plan_name))
			{
				plan_name = !string.IsNullOrEmpty(prj?.file_name) ? Path.GetFileNameWithoutExtension(prj.file_name) : "plan";
			}
			return Path.Combine(Path.GetTempPath(), plan_name + (istemp ? "_tmp" : "") + extension);
		}

		/// <summary>
		/// The presentation text for the given inputs: the text itself, or, with file_from_parm,
		/// the contents of the file it names. changed tells whether the text was altered: never here.
		/// </summary>
		public static string _f31f2_(bool file_from_parm, string text, object parameters, InputData input_data, OdtInputOutputs outputs, out bool changed)
		{
			changed = false;
			if (file_from_parm && text != null && File.Exists(text))
			{
				return File.ReadAllText(text);
			}
			return text;
		}

		/// <summary>
		/// The page as XML for XPath queries: a "circuit" element with the page's ID and one
		/// "component" element per component with its ID.
		/// </summary>
		internal XmlElement StatementElement(XmlDocument doc)
		{
			XmlElement circuit = doc.CreateElement("circuit");
			circuit.SetAttribute("id", ID.ToString());
			if (Components != null)
			{
				foreach (FTComponent comp in Components)
				{
					if (comp == null) continue;
					XmlElement component = doc.CreateElement("component");
					component.SetAttribute("id", comp.ID.ToString());
					circuit.AppendChild(component);
				}
			}
			return circuit;
		}

		/// <summary>
		/// Runs the XPath queries over the given pages (as StatementElement writes them) and gives,
		/// per hit, its id, its node, its page and its component (null for a page hit).
		/// </summary>
		internal static void FindStatements(IEnumerable<FTCircuit> circuits, string[] queries, out string[] ids, out XmlNode[] nodes, out FTCircuit[] found_circuits, out FTComponent[] found_components)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("project");
			doc.AppendChild(root);
			Dictionary<XmlNode, FTCircuit> circuit_of = new Dictionary<XmlNode, FTCircuit>();
			Dictionary<XmlNode, FTComponent> component_of = new Dictionary<XmlNode, FTComponent>();
			foreach (FTCircuit circ in circuits)
			{
				if (circ == null) continue;
				XmlElement circuit = circ.StatementElement(doc);
				root.AppendChild(circuit);
				circuit_of[circuit] = circ;
				int index = 0;
				if (circ.Components != null)
				{
					foreach (FTComponent comp in circ.Components)
					{
						if (comp == null) continue;
						XmlNode component = circuit.ChildNodes[index++];
						circuit_of[component] = circ;
						component_of[component] = comp;
					}
				}
			}
			List<string> id_list = new List<string>();
			List<XmlNode> node_list = new List<XmlNode>();
			List<FTCircuit> circuit_list = new List<FTCircuit>();
			List<FTComponent> component_list = new List<FTComponent>();
			foreach (string query in queries ?? new string[0])
			{
				foreach (XmlNode node in doc.SelectNodes(query))
				{
					if (!circuit_of.ContainsKey(node)) continue;
					id_list.Add(((XmlElement)node).GetAttribute("id"));
					node_list.Add(node);
					circuit_list.Add(circuit_of[node]);
					component_list.Add(component_of.ContainsKey(node) ? component_of[node] : null);
				}
			}
			ids = id_list.ToArray();
			nodes = node_list.ToArray();
			found_circuits = circuit_list.ToArray();
			found_components = component_list.ToArray();
		}

		/// <summary>
		/// The hits of the XPath queries on this page (see FindStatements). The last argument is
		/// handed over as the first commit calls it; nothing shows a use of it.
		/// </summary>
		public void it(string[] queries, out string[] ids, out XmlNode[] nodes, out FTCircuit[] circuits, out FTComponent[] components, object options)
		{
			FindStatements(new FTCircuit[] { this }, queries, out ids, out nodes, out circuits, out components);
		}
	}
}
