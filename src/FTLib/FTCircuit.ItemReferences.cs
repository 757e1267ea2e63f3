using System;
using System.Xml.Serialization;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Win32;
using System.Media;
using System.Runtime.Caching;
using System.Drawing.Imaging;
using System.Linq;
using System.Web;
using System.IO.Compression;
using System.Net.Mime;

namespace FTLib
{
	/// <summary>
	/// Represents a hydraulic, pneumatic, or electric circuit that is a sub-circuit of a project.  An FTCircuit
	/// instance holds a collection of FTComponent instances.
	/// </summary>
	public partial class FTCircuit
	{
		/// <summary>
		/// Builds the reference text of a component, based on its item numbers, as displayed in a circuit.
		/// </summary>
		/// <param name="prj">The project, which may be <code>null</code>.</param>
		/// <param name="display_circ">The circuit in which the text is displayed, which may be <code>null</code>.</param>
		/// <param name="comp">The component whose reference text is built.</param>
		/// <param name="check_archive">
		/// <code>true</code> if it should be determined whether the drawing comes from the archive, and 
		/// <code>false</code> otherwise.
		/// </param>
		/// <param name="comp_circuits">
		/// The lookup table for component-containing circuits, which may be <code>null</code>, in which case the
		/// method calls FTProject.FindComponent instead of looking up the component ID in the table.
		/// </param>
		/// <returns>The text, or "&lt;?&gt;" if it cannot be built.</returns>
		public static string GetItemReferenceText(FTProject prj, FTCircuit display_circ, FTComponent comp, bool check_archive, Dictionary<long, FTCircuit>
			comp_circuits)
		{
			try
			{
				if (display_circ != null)
				{
					// These variables keep track of the final values.
					string koptxt = display_circ._f2e47_(prj);
					FTCircuit comp_circ = null;
					string diff_drawing = null;
					string diff_revision = null;
					bool drawing_from_arch = false;

					// Determine the circuit that contains the component.
					if (display_circ.Components.Contains(comp) || display_circ.FindComponent(comp.ID) != null)
					{
						// A component found directly in the display circuit needs no lookup, and
						// the archive check is only made on this path, so drawing_from_arch stays
						// false for components resolved through the project.
						comp_circ = display_circ;

						if (check_archive)
							drawing_from_arch = display_circ._f2e48_(prj);
					}
					else if (prj != null && prj._f4252_ != null && prj._f2dc7_(display_circ))
					{
						// Look up component circuit.
						if (comp_circuits != null && comp_circuits.ContainsKey(comp.ID))
						{
							// The table is preferred because FindComponent searches the project; a
							// missing key falls back to that search rather than failing.
							comp_circ = comp_circuits[comp.ID];
						}
						else
						{
							prj.FindComponent(comp.ID, out comp_circ);
						}
					}

					// comp_circ stays null when the component is neither in the display circuit
					// nor resolvable through a hosting project, so the method falls through to
					// "<?>".
					if (comp_circ != null)
					{
						// Get original component.
						if (comp._f38b5_)
							comp = comp.GetGroupRoot();

						// Get item numbers.
						if (comp._f2f1_ != null)
						{
							// The item numbers are stored as one tab-separated string; only
							// exactly two parts are formatted, e.g. "12\t3" gives "12" and "3",
							// while a single value or three values yield "<?>".
							var item_nrs = comp._f2f1_.Split("\t".ToCharArray());

							if (item_nrs.Length == 2)
							{
								// Check differences.
								var main_desig = comp.designation;
								// For these components the designation comes from an attribute
								// instead, and the differing drawing and revision are only filled
								// in on this path; otherwise both stay null.
								if (comp.is_circuit_terminal)
								{
									main_desig = comp.GetAttributeValue(FTConst.PotentialDesignation);
									comp._f352b_(out diff_drawing, out diff_revision);
								}

								// Format main text.
								var txt = ExpandDescriptionPattern(koptxt, drawing_from_arch, main_desig, comp_circ.description,
									comp_circ.circuit_number, item_nrs[0], item_nrs[1], diff_drawing, diff_revision);

								return txt;
							}
						}
					}
				}
			}
			catch
			{
			}
			// Any exception while building the text, as well as every unresolved case above, ends
			// here, so callers always get a string and never an exception.
			return "<?>";
		}

		/// <summary>
		/// Collects the references and object IDs of a circuit, using the hosting project if there is one.
		/// </summary>
		/// <param name="circ">Circuit.</param>
		/// <param name="prj">Project.</param>
		/// <param name="ref_tree">Newly created reference tree.</param>
		/// <param name="references">Newly created collection of objects.</param>
		/// <param name="object_ids">Newly created lookup table of objects.</param>
		/// <param name="comp_circuits">
		/// A lookup table that maps component IDs to the circuits
		/// inside of which the components are contained.
		/// </param>
		/// <param name="add_local_references">Passed on to the project when collecting its references.</param>
		/// <returns><code>true</code> on success, <code>false</code> otherwise.</returns>
		public static bool CollectCircuitReferences (FTCircuit circ, FTProject prj, out FTProject.ReferenceTree ref_tree,
			out FTObject.IdTextDictionary references, out Hashtable object_ids, out Dictionary<long, FTCircuit> comp_circuits,
			bool	add_local_references = true)
		{
			// Every out parameter is assigned before the try so callers get empty collections, not
			// nulls, when collection fails.
			ref_tree = new FTProject.ReferenceTree();
			references = new FTObject.IdTextDictionary();
			object_ids = new Hashtable();
			comp_circuits = new Dictionary<long, FTCircuit>();
			try
			{
				// If the circuit is currently hosted in a project, this project should be
				// used to resolve references.
				if (prj != null && prj._f4252_ != null && prj._f2dc7_(circ))
				{
					// The boolean flags select what the project collects; add_local_references is
					// the only one taken from the caller.
					prj.CollectReferences(circ, out ref_tree, out references,
						true, true, true, true, true, false, false,
						add_local_references, false);
					object_ids = prj.CollectObjectIDs(circ);
					comp_circuits = prj.GetComponentCircuits();
				}
				else
				{
					// Otherwise, work with the circuit locally...
					ref_tree = new FTProject.ReferenceTree(SharedResources.TransProg("~AttributeTree"),
						0, null, null);

					// The circuit is walked with an empty prefix and no parent, and the returned
					// tree replaces the placeholder root created just above.
					ref_tree = FTTreeNode.AddCircuitReferences(circ, null, "", references,
						ref_tree, true, true, true, true, true, true, false, false, null, false);

					// Collect all discovered hash table members.
					object_ids = circ.CollectObjectIDs();
				}

				// Objects are collected and can now be returned...
				return true;
			}
			catch{}

			// On failure the out values may be partly replaced; the fresh empty instances assigned
			// at the start only guarantee that no out value is left null before the try.
			return false;
		}

		/// <summary>
		/// Updates the text links of all components of the specified circuit.
		/// </summary>
		/// <param name="circ">The circuit.</param>
		/// <param name="prj">The project.</param>
		/// <param name="kb">The knowledgebase</param>
		public static void UpdateTextLinks (FTCircuit circ, FTProject prj, FTKB kb)
		{
			bool result1 = false, result2 = false, result3 = false; bool state = true;
			FTProject.ReferenceTree rt = new FTProject.ReferenceTree();
			SharedResources.ReleaseTempFile("UpdateTextLinks", false);
			// The result flags and state are discarded; this overload is fire-and-forget for the
			// whole circuit.
			FTCircuit.UpdateTextLinks(circ.Components, circ, prj, null, rt, null, null, null, kb,
				out result1, out result2, out result3, ref state, null);
		}

		/// <summary>
		/// Updates the text links of the specified component.
		/// </summary>
		/// <param name="comp">The component.</param>
		/// <param name="circ">The circuit to which this component belongs.</param>
		/// <param name="prj">The project.</param>
		/// <param name="pot_tri_cons">Components passed on to the update.</param>
		/// <param name="kb">The knowledgebase</param>
		public static void UpdateTextLinks (FTComponent comp, FTCircuit circ, FTProject prj, FTComponent[] pot_tri_cons, FTKB kb)
		{
			// A one-element list is built so the single component can go through the same
			// list-based update as a whole circuit.
			ComponentList<FTComponent> comps = new ComponentList<FTComponent>(1, circ._fea7_);
			comps.Add(comp);
			bool result1 = false, result2 = false, result3 = false; bool state = true;
			FTProject.ReferenceTree rt = new FTProject.ReferenceTree();
			FTCircuit.UpdateTextLinks(comps, circ, prj, null, rt, null, null, pot_tri_cons, kb,
				out result1, out result2, out result3, ref state, null);
		}

		/// <summary>
		/// Updates the text links of the specified list of components.
		/// </summary>
		/// <param name="comps">The list of components to update.</param>
		/// <param name="ref_circ">The circuit to update.</param>
		/// <param name="prj">The project.</param>
		/// <param name="pot_tri_cons">Components passed on to the update.</param>
		/// <param name="kb">The knowledgebase</param>
		/// <param name="worker">The background worker, which may be <code>null</code>.</param>
		public static ComponentList<FTComponent> UpdateTextLinks (ComponentList<FTComponent> comps, FTCircuit ref_circ,
			FTProject prj, FTComponent[] pot_tri_cons, FTKB kb, out bool result1, out bool result2, out bool result3,
			ref bool state, BackgroundWorker worker)
		{
			result1 = false; result2 = false; result3 = false;
			FTProject.ReferenceTree rt = new FTProject.ReferenceTree();
			// The kb argument is forwarded here, and the fresh
			// reference tree and the null project-level arguments match the other two overloads.
			return FTCircuit.UpdateTextLinks(comps, ref_circ, prj, null, rt, null, null, pot_tri_cons, kb,
				out result1, out result2, out result3, ref state, worker);
		}
	}
}
