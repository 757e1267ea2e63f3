/*
 * Nested data types of FTCircuit that hold the settings and cached state for drawing layers, drawn
 * primitives, label jobs, attribute tables, flex lists, parts lists, parameter diagrams and button
 * inputs. Most types copy themselves with MemberwiseClone and then replace the lists, arrays,
 * bitmaps or nested objects they own, so the copy does not share mutable state with the original.
 * SelectedAttribsList does the most work: GetHeaders gathers label columns from one or several
 * circuits, adds the fixed columns and then orders them by the user's selection, and GetChecksum
 * folds per-circuit values into one number. FlexList.CreateEvaluationParams turns its circuit
 * selection mode into a circuit id filter before FlexList.Evaluate runs the evaluator.
 * ParameterDiagram.GetListComponent builds a cached list entry per component from the parameters
 * of that component.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using static FTLib.XMLInOut;
using System.Linq;

// Naming rules:
// member objects: object_name, first character always lowercase? 
// member methods: MethodName, first character always uppercase
// parameters: parameterName first character always lowercase, when multiple words, first letter uppercase each
// static functions: same as member functions, static in front, no "g_"!
// local variables: localVar, same as parameters!
// static objects: same as member objects, static in front, no "g_"!
// global objects: FTGlobal.global_object, complete lowercase, no "g_"!

namespace FTLib
{
	/// <summary>
	///  FTCircuit is the heart of the engineering document - a visual representation of a fluid circuit.
	/// </summary>
	public partial class FTCircuit
	{
		#region public structures

		public partial class FTLayers
		{
			/// <summary>
			/// Fixed array of 256 layers, all filled by the constructor, so callers can index
			/// 0..255 without null checks on a freshly built instance.
			/// </summary>
			public DrawingLayer[] Layers = new DrawingLayer[256];
			public int current_layer = 1;			// default: layer 1
			public bool show_components = true;		// default: show
			public bool hide_inactive_layers = false;
			public bool user_defined_layers_visible = true;

			/// <summary>
			/// Slot 0 is a locked layer with a fixed description that holds labels outside a
			/// drawing frame; slots 1..255 get default layers, which is why current_layer starts at
			/// 1 and not 0.
			/// </summary>
			public FTLayers()
			{
				// initialize first layer
				// this layer is used for labels outside a drawing frame

				Layers[0] = new DrawingLayer();
				Layers[0].editable = false;
				Layers[0].description = "~LabelDrawingFrame";

				for (int i = 1; i < Layers.Length; i++)
					Layers[i] = new DrawingLayer();
			}
			/// <summary>
			/// The memberwise copy alone would share the Layers array with the original, so a new
			/// array is made and each non-null layer is cloned into it; null slots stay null in the
			/// copy.
			/// </summary>
			public FTLayers Clone()
			{
				FTLayers clone = (FTLayers)this.MemberwiseClone();

				if (Layers != null)
				{
					clone.Layers = new DrawingLayer[Layers.Length];

					for (int i = 0; i < Layers.Length; i++)
						if (Layers[i] != null)
							clone.Layers[i] = Layers[i].Clone();		
				}

				return clone;
			}
		}

		public class Primitive
		{
			public FTComponent.ComponentGraphics.HighlightState state = FTComponent.ComponentGraphics.HighlightState.Normal;
			public System.Drawing.Rectangle draw_rect;
			public System.Drawing.Rectangle change_rect;
			public Bitmap bmp = null;
			public bool visible = true;
			public bool is_searched = false;
			public bool is_filtered = false;

			/// <summary>
			/// Copies the rectangles and flags by value and duplicates the bitmap so both objects
			/// can dispose or draw their own.
			/// </summary>
			public Primitive Clone()
			{
				Primitive clone = (Primitive)this.MemberwiseClone();

				// Any failure of Bitmap.Clone is swallowed, and the copy then keeps the same
				// bitmap reference as the original because MemberwiseClone already copied it.
				try
				{
					if (bmp != null) clone.bmp = (Bitmap)bmp.Clone();
				}
				catch {}

				return clone;
			}
		}

		public struct LabelJob
		{
			public string text;
			public string text_translation;
			public bool is_translatable;
			public bool CatalogPriority;   // catalog data wins over a user value in the same column (FTCircuit.AttributeTexts); nothing in the files sets it

			/// <summary>
			/// A non-empty translation takes precedence over the raw text: text "Pressure" with
			/// translation "Druck" gives "Druck", while a null or empty translation gives
			/// "Pressure".
			/// </summary>
			public override String ToString()
			{
				string s = text_translation != null && text_translation.Length > 0 ? text_translation : text;
				return s;
			}
		}

		public struct LabelParts
		{
			public bool something_selected;
			public LabelJob[] labels;
			public ObjectRow[] lines;

			/// <summary>
			/// Only key presence counts; the stored bool value is never read, so an entry added
			/// with false still reports the header as added.
			/// </summary>
			public static bool HeaderAdded(Dictionary<string, bool> added_headers, string text)
			{
				bool a = added_headers.ContainsKey(text);
				return a;
			}
		}

		public struct ComponentSorter
		{
			public FTLine line;
			public int number;

			public ComponentSorter(FTLine l, int index)
			{
				line = l;
				number = index;
			}
		}

		// Table (Attribute in drawing)
		public class Table
		{
			/// <summary>
			/// Table2D is copied with CreateCopy so edits to the copy's table do not reach the
			/// original; all other fields are value types copied by MemberwiseClone.
			/// </summary>
			public Table Clone()
			{
				Table clone = (Table)this.MemberwiseClone();
				if (this.table != null) clone.table = this.table.CreateCopy();
				return clone;
			}

			public bool update = true;
			public int table_type = 0;
			/// <summary>
			/// Built table content; null until a table is created, and Clone copies it only when
			/// present.
			/// </summary>
			public ValdeVan.FluidTools.Table.Base.Table2D table = null;
			public int _f2db6_;            // change count of the circuit the table was last built from
			/// <summary>
			/// Set when attribute links change so the next update rebuilds even if the circuit
			/// change count still matches.
			/// </summary>
			public bool _f2db8_;           // attribute links changed since the last update
			public bool nav_bar_visible = true;
			public bool header_visible = false;
			public bool show_in_cc_fg = false;
			public int user_col_widths = 0; // bitfield, for each bit(column) if user changed the col width manually
			public int user_layout_flags = 0;
			public int row_count = 0;     // rows of the last evaluation
			public int rows_per_page = 0;     // rows per page (0: no paging)
		}

		public class FlexList
		{
			/// <summary>
			/// Both the definition and the selection attributes are copied so the copy can change
			/// its filter or circuit list on its own.
			/// </summary>
			public FlexList Clone()
			{
				FlexList clone = (FlexList)this.MemberwiseClone();
				if (definition != null) clone.definition = definition.CreateCopy();
				if (flexList != null) clone.flexList = flexList.Clone();
				return clone;
			}
			/// <summary>
			/// Builds evaluation parameters for the current selection mode and runs the shared
			/// evaluator on them.
			/// </summary>
			public ValdeVan.FluidTools.FlexList.FlexListResult Evaluate(
				FTCircuit ref_circ, 
				FTProject prj,
				Dictionary<string, List<DkiDbStruct>> dki_structs,
				ListAndTables.IFlexListAdapterFactory flexListAdapterFactory)
			{
				// Any exception from building the parameters or from evaluating, for instance a
				// null flexList or, in user_select mode, a null circuit_ids list, makes the method
				// return null, so callers must check for null.
				try
				{
					// Return the filtered/sorted list
					ValdeVan.FluidTools.FlexList.Base.FlexListEvaluationParams flexListEvaluationParams = (CreateEvaluationParams(ref_circ, prj, dki_structs, flexListAdapterFactory));
					ValdeVan.FluidTools.FlexList.FlexListResult flexListResult = (ValdeVan.FluidTools.FlexList.Base.FlexListEvaluator.Evaluate(flexListEvaluationParams));

					return flexListResult;
				}
				catch {}

				return null;
			}
			/// <summary>
			/// Maps the selection mode to a circuit id filter: this_circuit passes only
			/// ref_circ.ID, all_circuits passes null, and every other mode passes the user's stored
			/// ids.
			/// </summary>
			public ValdeVan.FluidTools.FlexList.Base.FlexListEvaluationParams CreateEvaluationParams(
				FTCircuit ref_circ, 
				FTProject prj,
				Dictionary<string, List<DkiDbStruct>> dki_structs,
				ListAndTables.IFlexListAdapterFactory flexListAdapterFactory)
			{
				ValdeVan.FluidTools.FlexList.Base.FlexListEvaluationParams flexListEvaluationParams = null;

				if (flexList.selection == FlexListAttribs.CircuitSelection.this_circuit)
				{
					flexListEvaluationParams = 
						FTCircuit._f2fb6_(
							definition, 
							prj, 
							ref_circ, 
							dki_structs, 
							new long[] { ref_circ.ID },
							flexListAdapterFactory);
				}
				else if (flexList.selection == FlexListAttribs.CircuitSelection.all_circuits)
				{
					// A null id array is the filter passed for all_circuits.
					flexListEvaluationParams = 
						FTCircuit._f2fb6_(
							definition, 
							prj, 
							ref_circ, 
							dki_structs, 
							null, 
							flexListAdapterFactory);
				}
				else
				{
					// user_select path; circuit_ids is read here without a null check, so a null
					// list throws at this point.
					flexListEvaluationParams = 
						FTCircuit._f2fb6_(
							definition, 
							prj, 
							ref_circ, 
							dki_structs, 
							flexList.circuit_ids.ToArray(), 
							flexListAdapterFactory);
				}

				return flexListEvaluationParams;
			}

			public FlexListAttribs flexList = new FlexListAttribs();
			public ValdeVan.FluidTools.FlexList.Base.FlexListDefinition definition = null;
			public int list_index = 0;
		}

		public class SelectedAttribsList
		{
			public enum CircuitSelection { this_circuit = 0, all_circuits = 1, user_select = 2 }
			public enum ListMode { ListAll = 0, ListSelectedAttribs = 1 }

			/// <summary>
			/// The two lists are copied so the copy can change its selection without changing the
			/// original; titles, parts_list_column_width, column_indices and header_texts stay
			/// shared references after the memberwise copy.
			/// </summary>
			public SelectedAttribsList Clone()
			{
				SelectedAttribsList clone = (SelectedAttribsList)this.MemberwiseClone();

				if (selected_attribs != null) clone.selected_attribs = new List<string>(selected_attribs);
				if (circuit_ids != null) clone.circuit_ids = new List<long>(circuit_ids);

				return clone;
			}

			/// <summary>
			/// These count helpers treat a null list or dictionary as empty, returning 0, so
			/// callers need no null checks.
			/// </summary>
			public int TitleCount()
			{
				int c = (titles == null) ? 0 : titles.Count;
				return c;
			}
			public int SelectedAttribCount()
			{
				int c = (selected_attribs == null) ? 0 : selected_attribs.Count;
				return c;
			}
			public int ColumnWidthCount()
			{
				int c = (parts_list_column_width == null) ? 0 : parts_list_column_width.Count;
				return c;
			}
			/// <summary>
			/// Returns false whenever the id list, the project or its _f4252_ is null, and also on
			/// any exception, such as a null circ.
			/// </summary>
			public bool ContainsCircuit(FTCircuit circ, FTProject prj)
			{
				try
				{
					if (circuit_ids == null || prj == null || prj._f4252_ == null) return false;

					if (circuit_ids.Contains(circ.ID)) return true;
				}
				catch { }

				return false;
			}
			public void ClearSelection()
			{
				if (circuit_ids != null) circuit_ids.Clear();
			}
			/// <summary>
			/// A name matches either directly or, when user_attribs_override_catalog_data is set,
			/// through the translation of a selected attribute into lang; a null name never
			/// matches.
			/// </summary>
			public bool IsSelectedAttrib(string name, string lang)
			{
				if (name == null || selected_attribs == null) return false;

				if (selected_attribs.Contains(name)) return true;

				if (user_attribs_override_catalog_data)
				{
					foreach (string attrib in selected_attribs)
						if (SharedResources.TransDoc(attrib, lang, false) == name) return true;
				}

				return false;
			}
			public void ClearSelectedAttribs()
			{
				if (selected_attribs != null) selected_attribs.Clear();
			}
			/// <summary>
			/// Returns the column headers for the list and fills circs with the circuits whose
			/// labels were read.
			/// </summary>
			public List<string> GetHeaders(FTCircuit ref_circ, FTProject project, string lang, out List<FTCircuit> circs)
			{
				List<string> headers = new List<string>();
				// Capacity only: the number of circuits under _f4252_ when a project is present,
				// otherwise 1.
				circs = new List<FTCircuit>(project == null || project._f4252_ == null ? 1 : project._f4252_.AllCircuits.Count);
				// Only all_circuits and user_select with a usable project read several circuits;
				// without a project both fall back to ref_circ alone.
				bool cross_circuit = (selection == CircuitSelection.all_circuits || selection == CircuitSelection.user_select) && project != null && project._f4252_ != null;
				// Holds both the text and the translation of every header already taken, so a
				// later label whose text equals an earlier translation, or the reverse, adds no
				// second column.
				Hashtable added = new Hashtable();

				if (cross_circuit)
				{
					foreach (FTCircuit circ in (IEnumerable)project._f4252_)
						if (selection == CircuitSelection.all_circuits || ContainsCircuit(circ, project))
							AddLabelHeaders(circ, circs, headers, added, lang);
				}
				else
					AddLabelHeaders(ref_circ, circs, headers, added, lang);

				// The fixed columns are added only when attributes are selected or everything is
				// listed; ListSelectedAttribs with an empty selection yields just the label
				// headers.
				if (SelectedAttribCount() > 0 || list_mode == ListMode.ListAll)
				{
					// Example: labels A and B with ListAll and show_first_column set give
					// NumberOfItems, ItemPos, A, B, FindTarget.
					headers.Insert(0, FTConst.ColumnHeaderItemPos);
					headers.Add(FTConst.ColumnHeaderFindTarget);

					// When the count column is not wanted, a label header that has the same text
					// is also removed.
					if (show_first_column)
						headers.Insert(0, FTConst.ColumnHeaderNumberOfItems);
					else if (headers.Contains(FTConst.ColumnHeaderNumberOfItems))
						headers.Remove(FTConst.ColumnHeaderNumberOfItems);
				}

				// SortHeaders returns null on an empty selection, which is why it is called only
				// when at least one attribute is selected.
				if (SelectedAttribCount() > 0)
					headers = SortHeaders(headers, lang, list_mode == ListMode.ListAll);

				return headers;
			}
			/// <summary>
			/// Circuits with no labels are not added to circs.
			/// </summary>
			private void AddLabelHeaders(FTCircuit circ, List<FTCircuit> circs, List<string> headers, Hashtable added, string lang)
			{
				if (circ.binding_list.labels == null) return;

				circs.Add(circ);

				foreach (LabelJob job in circ.binding_list.labels)
				{
					// Outside ListAll, a label is kept when its text or its translation is
					// selected.
					if (list_mode != ListMode.ListAll && !IsSelectedAttrib(job.text, lang) && !IsSelectedAttrib(job.text_translation, lang))
						continue;

					// A non-null translation wins even when it is empty, unlike LabelJob.ToString,
					// which falls back to text on an empty translation.
					string header = job.text_translation != null ? job.text_translation : job.text;

					if (headers.Contains(header) || added.ContainsKey(header))
						continue;

					headers.Add(header);
					if (job.text_translation != null) added[job.text_translation] = true;
					if (job.text != null) added[job.text] = true;
				}
			}
			/// <summary>
			/// Takes the selected attributes, in selection order, out of Headers, matching each
			/// either as is or in its lang translation, and appends whatever is left only when
			/// list_all is set. The passed list is changed.
			/// </summary>
			public List<string> SortHeaders(List<string> Headers, string lang, bool list_all)
			{
				if (selected_attribs == null || selected_attribs.Count == 0) return null;

				List<string> sorted = new List<string>(Headers.Count);

				// Example: Headers ItemPos, A, B, C, FindTarget with selection C, A gives C, A,
				// ItemPos, B, FindTarget when list_all is set, and just C, A when it is not, which
				// drops the fixed columns.
				foreach (string attrib in selected_attribs)
				{
					if (Headers.Contains(attrib))
					{
						Headers.Remove(attrib);
						sorted.Add(attrib);
					}
					else
					{
						string translated = SharedResources.TransDoc(attrib, lang, false);
						if (Headers.Contains(translated))
						{
							sorted.Add(translated);
							Headers.Remove(translated);
						}
					}
				}

				if (list_all) sorted.AddRange(Headers);

				return sorted;
			}
			/// <summary>
			/// Returns one value for change detection: the _f2e37_ of ref_circ for this_circuit,
			/// otherwise the XOR of _f2e37_ over every selected circuit. With no project or on any
			/// exception it returns 0.
			/// </summary>
			public long GetChecksum(FTCircuit ref_circ, FTProject prj)
			{
				try
				{
					if (selection == CircuitSelection.this_circuit) return ref_circ._f2e37_;

					if (prj != null && prj._f4252_ != null)
					{
						long checksum = 0L;

						// XOR does not depend on order; values 5 and 3 give 6. In user_select mode
						// with a null id list nothing matches and the result is 0.
						foreach (FTCircuit circ in (IEnumerable)prj._f4252_)
							if (selection == CircuitSelection.all_circuits || circuit_ids != null && circuit_ids.Contains(circ.ID))
								checksum ^= circ._f2e37_;

						return checksum;
					}
				}
				catch { }

				return 0L;
			}

			public CircuitSelection selection = CircuitSelection.this_circuit;
			public ListMode list_mode = ListMode.ListAll;
			public List<string> titles = null;
			public List<long> circuit_ids = null;
			public List<string> selected_attribs = null;
			public Dictionary<string, int> parts_list_column_width = null;
			/// <summary>
			/// Display order of the columns; null until set, and the memberwise copy in Clone
			/// shares the array.
			/// </summary>
			public int[] column_indices = null;
			public string sort_column = null;
			public bool sort_descending = false;
			public string font_name = SharedResources.FontName;	// Schriftart
			public double font_size = 10.0f;		// Schriftgrad
			public System.Drawing.Color fore_color = Color.Black;	// Vordergrundfarbe
			public System.Drawing.FontStyle font_style = FontStyle.Regular;	// Schriftstil
			public double leading_above = 0.0f;							// Abstand Oben (leading above)
			public double leading_below = 0.0f;							// Abstand Unten (leading below)
			public System.Drawing.Color frame_color = Color.Black;	// Rahmenfarbe
			public System.Drawing.Color header_bg_color = Color.LightGray;// Hintergrundfarbe hinter Kopfzeile
			public bool header_on = true;	    // Kopfzeile ein/aus (Header on/off)
			public bool wrap_text = false;
			public string[] header_texts = null;
			public bool header_visible = false;
			public bool show_in_cc_fg = false;
			public bool show_first_column = false;
			public bool group_rows = false;
			/// <summary>
			/// -1 while no source list is linked.
			/// </summary>
			public long source_list_id = -1L;
			public bool auto_update = true;
			public int user_col_widths = 0;
			public bool user_attribs_override_catalog_data = true;
			public int user_layout_flags = 0;
			public int row_count = 0;     // rows of the last evaluation
			public int rows_per_page = 0;     // rows per page (0: no paging)
		}

		public class CircuitAttribs
		{
			public string source_name;
			public long source_id;

			/// <summary>
			/// Shallow copy is enough here because every field is a value type, a Color or
			/// FontStyle struct, or an immutable string.
			/// </summary>
			public CircuitAttribs Clone()
			{
				CircuitAttribs clone = (CircuitAttribs)this.MemberwiseClone();

				return clone;
			}

			public string font_name = SharedResources.FontName;	// Schriftart
			public double font_size = 10.0f;		// Schriftgrad
			public System.Drawing.Color fore_color = Color.Black;	// Vordergrundfarbe
			public System.Drawing.FontStyle font_style = FontStyle.Regular;	// Schriftstil
			public double leading_above = 0.0f;							// Abstand Oben (leading above)
			public double leading_below = 0.0f;							// Abstand Unten (leading below)
			public System.Drawing.Color frame_color = Color.Black;	// Rahmenfarbe
			public System.Drawing.Color header_bg_color = Color.LightGray;// Hintergrundfarbe hinter Kopfzeile
			public bool header_on = true;	    // Kopfzeile ein/aus (Header on/off)
			public bool header_visible = false;
			public bool show_in_cc_fg = false;
			public int user_col_widths = 0;
			public int user_layout_flags = 0;
			public int row_count = 0;     // rows of the last evaluation
			public int rows_per_page = 0;     // rows per page (0: no paging)
		}

		public class GenericAttribs
		{
			public string reference_name;
			public long reference_id;

			public string template = null;									// Vorlage zur Generierung des Textes
			public string font_name = SharedResources.FontName;	// Schriftart
			public double font_size = 10.0f;									// Schriftgrad
			public System.Drawing.Color fore_color = Color.Black;				// Vordergrundfarbe
			public System.Drawing.FontStyle font_style = FontStyle.Regular;		// Schriftstil
			public double leading_above = 0.0f;									// Abstand Oben (leading above)
			public double leading_below = 0.0f;									// Abstand Unten (leading below)
			public System.Drawing.Color frame_color = Color.Black;	    		// Rahmenfarbe
			public System.Drawing.Color header_bg_color = Color.LightGray;	// Hintergrundfarbe hinter Kopfzeile
			public bool header_on = true;	    								// Kopfzeile ein/aus
			public bool header_visible = false;
			public bool show_in_cc_fg = false;
			public int user_col_widths = 0;
			public int user_layout_flags = 0;
			public int row_count = 0;     // rows of the last evaluation
			public int rows_per_page = 0;     // rows per page (0: no paging)

			/// <summary>
			/// All fields are value types or strings, so the memberwise copy is fully independent.
			/// </summary>
			public GenericAttribs Clone()
			{
				GenericAttribs clone = (GenericAttribs)this.MemberwiseClone();
				return clone;
			}
		}

		public class FlexListAttribs
		{
			public enum CircuitSelection { this_circuit = 0, all_circuits = 1, user_select = 2 }
			public CircuitSelection selection = CircuitSelection.this_circuit;			// this circuit default
			public List<long> circuit_ids = null;								// user specified circuit ids
			public List<string> titles = null;

			/// <summary>
			/// Copies both lists so selection changes on the copy do not show through in the
			/// original.
			/// </summary>
			public FlexListAttribs Clone()
			{
                FlexListAttribs clone = (FlexListAttribs)this.MemberwiseClone();
				if (circuit_ids != null) clone.circuit_ids = new List<long>(circuit_ids);
				if (titles != null) clone.titles = new List<string>(titles);
				return clone;
			}
			/// <summary>
			/// Clears both the ids and the titles, whereas SelectedAttribsList.ClearSelection
			/// clears only its ids.
			/// </summary>
			public void ClearSelection()
			{
				if (circuit_ids != null) circuit_ids.Clear();
				if (titles != null) titles.Clear();
			}
			public int TitleCount()
			{
				int c = (titles == null) ? 0 : titles.Count;
				return c;
			}
			/// <summary>
			/// Same rules as SelectedAttribsList.ContainsCircuit: null ids, a null project or a
			/// null _f4252_ give false, and so does any exception.
			/// </summary>
			public bool ContainsCircuit(FTCircuit circ, FTProject prj)
			{
				try
				{
					if (circuit_ids == null || prj == null || prj._f4252_ == null) return false;

					if (circuit_ids.Contains(circ.ID)) return true;
				}
				catch { }

				return false;
			}
		};
		#endregion

		#region ParameterDiagram
		public class ParameterDiagram
		{
			public DateTime start_time;

			/// <summary>
			/// With copy_primitives the copy starts with zoom 0 and an empty screen point list;
			/// without it the screen_points list is the same object as the original's. The
			/// components list is always rebuilt from clones of its non-null entries.
			/// </summary>
			public ParameterDiagram Clone(bool copy_primitives)
			{
				ParameterDiagram clone = (ParameterDiagram)this.MemberwiseClone();
				// Cleared so the copy's finalizer cannot flush or close a writer the original
				// still uses.
				clone.log_writer = null;

				if (copy_primitives)
				{
					clone.zoom = 0.0;
					clone.screen_points = new List<Point>();
				}

				clone.components = new List<ListComponent>(components.Count);

				foreach (ListComponent component in components)
					if (component != null) clone.components.Add(component.Clone(copy_primitives));

				return clone;
			}

			/// <summary>
			/// Flushes and closes the log writer when the diagram is collected; errors are
			/// swallowed, since an exception escaping a finalizer would end the process.
			/// </summary>
			~ParameterDiagram()
			{
				try
				{
					if (log_writer != null)
					{
						log_writer.Flush();
						log_writer.Close();
						log_writer = null;
					}
				}
				catch { }
			}

			/// <summary>
			/// Returns the cached entry for comp by ID, or builds one from its parameters and
			/// caches it. Returns null for a component without parameters and on any exception.
			/// </summary>
			public ListComponent GetListComponent(FTComponent comp, bool auto_activate)
			{
				try
				{
					if (comp == null || comp._f3406_ == null || comp._f3406_.Parameter == null) return null;

					foreach (ListComponent component in components)
					{
						if (component.component_id != comp.ID) continue;

						// An entry list with at least one active entry is left as it is; only when
						// none is active are all named entries switched on.
						if (auto_activate)
						{
							foreach (ListComponent.ListEntry entry in component.entries)
								if (entry != null && entry.active) return component;

							foreach (ListComponent.ListEntry entry in component.entries)
								if (entry != null && !string.IsNullOrEmpty(entry.name)) entry.active = true;
						}

						return component;
					}

					ListComponent new_component = null;
					List<ListComponent.ListEntry> entries = new List<ListComponent.ListEntry>();

					// The outer loop runs over the indices 0 to count-1 and the inner loop picks
					// the parameters with that Index, so the entries come out ordered by Index. A
					// parameter whose Index is outside that range is left out; parameters with
					// Index 1 and 0 give entries in the order 0, 1.
					for (int index = 0; index < comp._f3406_.Parameter.Values.Count; index++)
					{
						foreach (FTKB.FTClass.FTParameter parameter in comp._f3406_.Parameter.Values)
						{
							if (parameter.Index != index) continue;

							if (new_component == null)
							{
								new_component = new ListComponent();
								new_component.component_id = comp.ID;
								new_component.designation = comp.designation;
								new_component.description = comp.DKI.description;
							}

							ListComponent.ListEntry entry = new ListComponent.ListEntry();
							entries.Add(entry);
							entry.active = true;
							entry.name = parameter.name;
							entry.display_name = parameter.display_name;
							entry.key_name = parameter._f3c97_;
							entry.unit = parameter.unit.GetUnitString();
						}
					}

					// When no parameter matches an index, nothing is cached and null is returned.
					if (new_component != null)
					{
						new_component.entries = entries.ToArray();
						components.Add(new_component);
					}

					return new_component;
				}
				catch { }

				return null;
			}

			public System.Drawing.Color color = System.Drawing.Color.Blue;
			public System.Drawing.Color back_color = System.Drawing.Color.Transparent;
			public double start = 0.0;
			public double end = 100.0;
			public double grid_step = 10.0;
			public double value_offset = 0.0;
			public bool log_enabled = false;
			public string log_file_path = null;
			/// <summary>
			/// Private writer closed by the finalizer; Clone never copies it.
			/// </summary>
			private TextWriter log_writer = null;
			public double time_step = 0.01;
			public double lower_limit = -100.0;
			public bool running = false;
			public bool paused = false;
			public bool auto_range = false;
			public bool show_grid = true;
			public bool show_legend = true;
			public List<Point> screen_points = new List<Point>();
			public double zoom = 0.0;
			public double offset_x = 0.0;
			public double offset_y = 0.0;
			public double current_time = 0.0;
			public long selected_component_id = -1L;
			public List<ListComponent> components = new List<ListComponent>();

			// There is one component, one label associated for each list
			public class ListComponent
			{
				public long component_id;
				public string designation = null;				// component designation
				public string description = null;				// description of the component
				public string remark = null;

				/// <summary>
				/// Always builds a new entries array, cloning each non-null entry; null slots stay
				/// null and a null array stays null.
				/// </summary>
				public ListComponent Clone(bool copy_primitives)
				{
					ListComponent clone = (ListComponent)this.MemberwiseClone();

					if (entries != null)
					{
						clone.entries = new ListEntry[entries.Length];

						for (int i = 0; i < entries.Length; i++)
							if (entries[i] != null) clone.entries[i] = entries[i].Clone(copy_primitives);
					}

					return clone;
				}

				public ListComponent() // default
				{
				}

				public ListEntry[] entries = null;

				public class ListEntry
				{
					public bool active = false;

					/// <summary>
					/// Null when no parameter is bound.
					/// </summary>
					public FTKB.FTClass.FTParameter.ParameterClass ParameterClass { get { return param == null ? null : param._f2dc8_; } }

					public System.Drawing.Color color = System.Drawing.Color.Black;
					public double thickness = 3.0f;
					public LineStyle style = LineStyle.STY_STDLINE;
					public FTKB.FTClass.FTParameter param = null;
					public string key_name = null;
					public string unit = null;
					public string name = null;
					public string display_name = null;

					public double scale_factor = 1;
					public double decimals = 0;

					public List<PointD> points = new List<PointD>();
					public List<RectangleD> bounds = new List<RectangleD>();
					public RectangleD rect = new RectangleD();

					public double max_value = 0;
					public double max_value_width = 0;
					public double max_key_width = 0;
					public double max_name_width = 0;
					public double max_unit_width = 0;
					public double excess_spacing = 0;

					/// <summary>
					/// With copy_primitives the points and bounds lists are copied; without it the
					/// copy shares both lists with the original.
					/// </summary>
					public ListEntry Clone(bool copy_primitives)
					{
						ListEntry clone = (ListEntry)this.MemberwiseClone();

						if (copy_primitives)
						{
							clone.points = new List<PointD>(points);
							clone.bounds = new List<RectangleD>(bounds);
						}

						return clone;
					}
				};
			}
		}
		#endregion

		#region VariablePartRef
		public class VariablePartRef
		{
			public string relay = null;	// Name of relay 
			public long target_id;

			public VariablePartRef Clone()
			{
				VariablePartRef clone = (VariablePartRef)this.MemberwiseClone();
				return clone;
			}

			public string font_name = SharedResources.FontName;	// Schriftart
			/// <summary>
			/// Default text size is 8 here, where the other style types use 10.
			/// </summary>
			public double font_size = 8.0f;									// Schriftgrad
			public System.Drawing.Color fore_color = Color.Black;				// Vordergrundfarbe
			public System.Drawing.FontStyle font_style = FontStyle.Regular;	// Schriftstil
			public System.Drawing.Color back_color = Color.Black;	    // Hintergrundfarbe
			public bool header_visible = false;
			public bool show_in_cc_fg = false;
		};
		#endregion

		#region ListTextStyleWith3Attribs

		public class ListTextStyleWith3Attribs
		{
			/// <summary>
			/// The nested selection attributes are cloned so the style copy owns its own circuit id
			/// and title lists.
			/// </summary>
			public ListTextStyleWith3Attribs Clone()
			{
				ListTextStyleWith3Attribs clone = (ListTextStyleWith3Attribs)this.MemberwiseClone();
				if (flexList != null) clone.flexList = flexList.Clone();

				return clone;
			}
			public FTCircuit.FlexListAttribs flexList = new FTCircuit.FlexListAttribs();
			public string font_name = SharedResources.FontName;	// Schriftart
			public double font_size = 10.0f;		// Schriftgrad
			public System.Drawing.Color fore_color = Color.Black;	// Vordergrundfarbe
			public System.Drawing.FontStyle font_style = FontStyle.Regular;	// Schriftstil
			public double leading_above = 0.0f;							// Abstand Oben (leading above)
			public double leading_below = 0.0f;							// Abstand Unten (leading below)
			public System.Drawing.Color frame_color = Color.Black;	// Rahmenfarbe
			public System.Drawing.Color header_bg_color = Color.LightGray;// Hintergrundfarbe hinter Kopfzeile
			public bool header_on = true;	    // Kopfzeile ein/aus (Header on/off)
			public bool header_visible = false;
			public bool show_in_cc_fg = false;
			public int user_col_widths = 0;
			public int user_layout_flags = 0;
		};

		#endregion

		#region GenericTextWith3AttribsStyle
		public class GenericTextWith3AttribsStyle
		{
			/// <summary>
			/// Same deep copy of flexList as ListTextStyleWith3Attribs.Clone; the template string
			/// is immutable and can be shared.
			/// </summary>
			public GenericTextWith3AttribsStyle Clone()
			{
				GenericTextWith3AttribsStyle clone = (GenericTextWith3AttribsStyle)this.MemberwiseClone();
				if (flexList != null) clone.flexList = flexList.Clone();

				return clone;
			}
			public FTCircuit.FlexListAttribs flexList = new FTCircuit.FlexListAttribs();
			public string template = null;																						// Vorlage zur Generierung des Textes
			public string font_name = SharedResources.FontName;	// Schriftart
			public double font_size = 10.0f;		// Schriftgrad
			public System.Drawing.Color fore_color = Color.Black;	// Vordergrundfarbe
			public System.Drawing.FontStyle font_style = FontStyle.Regular;	// Schriftstil
			public double leading_above = 0.0f;							// Abstand Oben (leading above)
			public double leading_below = 0.0f;							// Abstand Unten (leading below)
			public System.Drawing.Color frame_color = Color.Black;	// Rahmenfarbe
			public System.Drawing.Color header_bg_color = Color.LightGray;// Hintergrundfarbe hinter Kopfzeile
			public bool header_on = true;	    // Kopfzeile ein/aus (Header on/off)
			public bool header_visible = false;
			public bool show_in_cc_fg = false;
			public int user_col_widths = 0;
			public int user_layout_flags = 0;
		};
		#endregion

		#region button tables

		public class FTButtonIn
		{
			public FTCircuit.ComponentList<FTComponent> comp = null;
			public string description = null;
			public FTTreeNode project_node = null;
			public int level = -1;
			public double scale = 1.0f;
			public string position_no = null;
			public bool sw = false;
			public bool preserve_layer = true;
			/// <summary>
			/// Stores the arguments as given; the project is kept only as its _f4252_ node, read
			/// once at construction, or as null when prj is null.
			/// </summary>
			public FTButtonIn(FTCircuit.ComponentList<FTComponent> comps,
				string description,
				FTProject prj,
				int level,
				double scale,
				string position_no,
				bool sw,
				bool preserve_layer)
			{
				this.comp = comps;
				this.description = description;
				this.project_node = prj != null ? prj._f4252_ : null;
				this.level = level;
				this.scale = scale;
				this.position_no = position_no;
				this.sw = sw;
				this.preserve_layer = preserve_layer;
			}
		}

		private class FTButtonInMultiple
		{
			public FTCircuit.ComponentList<FTComponent> comp = null;
			public double scale = 1.0f;
			public string position_no = null;
			public bool sw = false;
			public bool preserve_layer = true;
			/// <summary>
			/// Same settings as FTButtonIn without description, project node or level; the comps
			/// list is stored by reference, not copied.
			/// </summary>
			public FTButtonInMultiple(FTCircuit.ComponentList<FTComponent> comps,
				double scale,
				string position_no,
				bool sw,
				bool preserve_layer)
			{
				this.comp = comps;
				this.scale = scale;
				this.position_no = position_no;
				this.sw = sw;
				this.preserve_layer = preserve_layer;
			}
		}
		#endregion
	}
}
