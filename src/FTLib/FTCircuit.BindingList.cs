/*
 * Builds a bill-of-materials table for one circuit as a LabelParts holding column headers (labels)
 * and rows (lines) of prefixed cell strings. ComputeBindingList can first add components taken
 * from subcircuits. It then makes four header-collecting passes: component DKI attributes,
 * component user attributes, line DKI attributes and line user attributes. These passes also
 * decide which components and lines become rows, and each row is then filled through a
 * key-to-column index. A BackgroundWorker can cancel the build, which returns a partial result.
 * ResolveCircuitElements separately re-links group parent and child references among loaded
 * components.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace FTLib;

/// <summary>
/// Represents an individiual drawing or schematic within a project
/// </summary>
public partial class FTCircuit
{
  /// <summary>
	/// Calculates the components and lines in the specified circuit that can be used to fill in a bill of materials.
	/// </summary>
	/// <param name="circ_comps">The circ_comps.</param>
	/// <param name="ref_circ">The ref_circ.</param>
  /// <param name="prj">The prj.</param>
  /// <param name="references">The references.</param>
  /// <param name="ref_tree">The ref_tree.</param>
  /// <param name="component_circuits">The component_circuits.</param>
  /// <param name="Layers">The Layers.</param>
  /// <param name="AllLayers">The AllLayers.</param>
  /// <param name="worker">The worker.</param>
	public static LabelParts ComputeBindingList(ComponentList<FTComponent> circ_comps, FTCircuit ref_circ, FTProject prj, FTObject.IdTextDictionary? references, FTProject.ReferenceTree? ref_tree, Dictionary<long, FTCircuit>? component_circuits, DrawingLayer[] Layers, bool AllLayers, BackgroundWorker? worker)
	{
		// Only the final step sets something_selected to true, so any early return leaves it false
		// while keeping whatever labels and rows were already filled.
		LabelParts result = new();

		// Circuits flagged _f2d04_ or IsVirtualObjects get an empty result with no headers and no
		// rows.
		if (ref_circ._f2d04_ || ref_circ.IsVirtualObjects)
		{
			return result;
		}

		ComponentList<FTComponent> component_list = circ_comps;
		// Holds the IDs of components copied in from subcircuits; each component row later sets
		// its marked flag when its item's ID is in this set.
		HashSet<long> used_reference_ids = new();
		// References are collected here only when the caller passed none and the project has
		// _f4252_; the call overwrites the ref_tree and references parameters.
		if (references == null && prj != null && prj._f4252_ != null)
		{
			prj.CollectReferences(ref_circ, out ref_tree, out references, true, true, true, true, true, false, false, true, false);
		}
		// Any exception thrown while pulling in subcircuit components is discarded, and
		// component_list keeps whatever was added before it.
		try
		{
			if (component_circuits != null)
			{
				// A new list object, so the loop below can read circ_comps while appending to
				// component_list.
				component_list = new(circ_comps);
				foreach (FTComponent component in circ_comps)
				{
					// Candidates are blueprint objects with a positive designation_id that is
					// found in component_circuits and points to a virtual-objects circuit.
					if (component._f340c_.blueprint_object && component._f340c_.designation_id > 0 && !used_reference_ids.Contains(component._f340c_.designation_id))
					{
						bool present = component_circuits.ContainsKey(component._f340c_.designation_id);
						if (present)
						{
							var circ = component_circuits[component._f340c_.designation_id];
							bool is_subcircuit = circ is not null && circ.IsVirtualObjects;
							if (is_subcircuit)
							{
								var subcirc_component = circ.FindComponent(component._f340c_.designation_id);
								bool is_deep_reference = subcirc_component is not null && subcirc_component._f34d6_;
								if (is_deep_reference)
								{
									// Only the clone is appended, so every later pass sees it as
									// an ordinary member of component_list.
									component_list.Add(subcirc_component.Clone(false, false, true));
									used_reference_ids.Add(subcirc_component.ID);
								}
							}
						}
					}
				}
			}
		}
		catch
		{
		}
		SharedResources.TranslationTable? cref = SharedResources.GetTranslationTable(ref_circ, prj);
		result.something_selected = false;
		// 100 is only the starting capacity; the list grows as attribute columns are found.
		List<LabelJob> col_headings = new(100);
		// Collects the components that become rows; the Contains checks before each add keep a
		// component from appearing twice.
		ComponentList<FTComponent> ex_comps = new(component_list.Count, component_list._fea7_);
		List<FTLine> lines = new(component_list.Count);

		Dictionary<string, bool> col_check = new();
		// The fixed columns are added first and in this order, so they take the lowest column
		// indexes; Quantity through Manufacturer are added as not translatable.
		AddUniqueHeader(new() { text = FTConst.Designation, text_translation = FTConst.Designation, is_translatable = true }, col_headings, col_check);
		AddUniqueHeader(New(FTConst.Quantity, false), col_headings, col_check);
		AddUniqueHeader(New(FTConst.Article, false), col_headings, col_check);
		AddUniqueHeader(New(FTConst.Description, false), col_headings, col_check);
		AddUniqueHeader(New(FTConst.Manufacturer, false), col_headings, col_check);
		AddUniqueHeader(New(FTConst.DefaultArticle, true), col_headings, col_check);
		AddUniqueHeader(New(FTConst.DefaultDescription, true), col_headings, col_check);
		AddUniqueHeader(New(FTConst.LocFunc, true), col_headings, col_check);
		AddUniqueHeader(New(FTConst.DTDI, true), col_headings, col_check);

		// First pass. Its skip conditions match those of the second pass exactly, so both passes
		// consider the same components.
		foreach (FTComponent comp in component_list)
		{
			if (!comp._f34d6_ || comp._f35b6_ || comp.IsPinAttribute || comp._f34d7_ || comp._f34da_)
			{
				continue;
			}
			int layer = comp.GraphProps.layer;
			// With a Layers array, only layers 1 to 255 are used as indexes, so layer 0 or 300 is
			// skipped. A null entry counts as visible, and AllLayers ignores the visible flag.
			if (Layers is not null)
			{
				// FT-614: Skip components on invalid layers when filtering
				if (layer <= 0 || layer > 255 || layer < 1)
				{
					continue;
				}
				if (!AllLayers && Layers[layer] is not null && !Layers[layer].visible)
				{
					continue;
				}
			}
			if (comp.is_cross_reference_object || comp.ObjType is FTObject.ObjectType._e162_ or FTObject.ObjectType.LineEnd)
			{
				continue;
			}
			// Invisible components are dropped, except TerminalStrip and _e160_ objects, which are
			// kept even when hidden.
			if (!comp.GraphProps.visible && comp.ObjType is not FTObject.ObjectType.TerminalStrip and not FTObject.ObjectType._e160_)
			{
				continue;
			}
			if (comp._f389f_)
			{
				continue;
			}
			// Cancellation returns at once with the partly built result.
			if (worker is not null && worker.CancellationPending)
			{
				return result;
			}
			// A top-level component with a designation becomes a row even when it has no
			// attributes.
			if (comp.parent_object is null && comp.designation is not null && !comp.IsPinAttribute)
			{
				ex_comps.Add(comp);
			}
			// A component whose DKI._f3913_ is positive also becomes a row. Each DKI attribute
			// that has a value adds a column keyed by its id.
			if (comp.DKI._f3913_ > 0)
			{
				if (!ex_comps.Contains(comp))
				{
					ex_comps.Add(comp);
				}
				foreach (FTComponent.ComponentAttribute component_attribute in comp.DKI)
				{
					if (!string.IsNullOrEmpty(component_attribute.value))
					{
						bool skip = LabelParts.HeaderAdded(col_check, component_attribute.id);
						if (!skip)
						{
							string col_name = component_attribute.name;
							AddUniqueHeader(new() { text_translation = component_attribute.id, is_translatable = true }, col_headings, col_check);
						}
					}
				}
			}
		}
		// collect all distinct user attributes assigned to objects
		foreach (FTComponent comp in component_list)
		{
			if (!comp._f34d6_ || comp._f35b6_ || comp.IsPinAttribute || comp._f34d7_ || comp._f34da_)
			{
				continue;
			}
			int layer = comp.GraphProps.layer;
			if (Layers is not null)
			{
				// FT-614: Skip components on invalid layers when filtering
				if (layer <= 0 || layer > 255 || layer < 1)
				{
					continue;
				}
				if (!AllLayers && Layers[layer] is not null && !Layers[layer].visible)
				{
					continue;
				}
			}
			if (comp.is_cross_reference_object || comp.ObjType is FTObject.ObjectType._e162_ or FTObject.ObjectType.LineEnd)
			{
				continue;
			}
			if (!comp.GraphProps.visible && comp.ObjType is not FTObject.ObjectType.TerminalStrip and not FTObject.ObjectType._e160_)
			{
				continue;
			}
			if (comp._f389f_)
			{
				continue;
			}
			if (worker is not null && worker.CancellationPending)
			{
				return result;
			}
			// Any component with user attributes becomes a row; attributes flagged _f3885_ add no
			// column.
			if (comp.UserAttributes is not null && comp.UserAttributes.Count > 0)
			{
				if (!ex_comps.Contains(comp))
				{
					ex_comps.Add(comp);
				}
				foreach (FTComponent.ComponentAttribute uca in comp.UserAttributes)
				{
					if (!uca._f3885_)
					{
						string col_name = uca.name;
						bool skip = LabelParts.HeaderAdded(col_check, col_name);
						if (!skip)
						{
							// User attribute columns are keyed by display name (text), while DKI
							// columns are keyed by id (text_translation); column_index holds both kinds of
							// key in one dictionary.
							AddUniqueHeader(new() { text = col_name }, col_headings, col_check);
						}
					}
				}
			}
		}

		// collect all distinct attributes assigned to lines
		List<FTConnector> all_connectors = new();
		// Lines are reached through the connectors of every entry in component_list, without the
		// component skip conditions used in the first two passes; all_connectors is passed to
		// every GetAllConnectors call.
		foreach (FTComponent comp in component_list)
		{
			if (worker is not null && worker.CancellationPending)
			{
				return result;
			}
			foreach (FTConnector conn in comp.GetAllConnectors(all_connectors))
			{
				// Only lines flagged display_in_parts_lists become rows or columns; the layer filter matches the
				// one used for components.
				if (conn.line is not null && conn.line.display_in_parts_lists)
				{
					FTLine line = conn.line;
					int layer = line.GraphProps.layer;
					if (Layers is not null)
					{
						// FT-614: Skip components on invalid layers when filtering
						if (layer <= 0 || layer > 255 || layer < 1)
						{
							continue;
						}
						if (!AllLayers && Layers[layer] is not null && !Layers[layer].visible)
						{
							continue;
						}
					}
					// Lines are de-duplicated by a linear Contains search, so a line reached
					// through several connectors gives one row.
					if (!lines.Contains(line))
					{
						lines.Add(line);
					}
					foreach (FTComponent.ComponentAttribute component_attribute in conn.line.DKI)
					{
						if (!string.IsNullOrEmpty(component_attribute.value))
						{
							bool skip = LabelParts.HeaderAdded(col_check, component_attribute.id);
							if (!skip)
							{
								AddUniqueHeader(new() { text_translation = component_attribute.id, is_translatable = true }, col_headings, col_check);
							}
						}
					}
				}
			}
		}
		// Fourth pass. It considers only lines that have user attributes, and the same line filter
		// and de-duplication apply here.
		foreach (FTComponent comp in component_list)
		{
			if (worker is not null && worker.CancellationPending)
			{
				return result;
			}
			foreach (FTConnector conn in comp.GetAllConnectors(all_connectors))
			{
				if (conn.line is not null && conn.line.display_in_parts_lists && conn.line.UserAttributes is not null && conn.line.UserAttributes.Count > 0)
				{
					FTLine line = conn.line;
					int layer = line.GraphProps.layer;
					if (Layers is not null)
					{
						// FT-614: Skip components on invalid layers when filtering
						if (layer <= 0 || layer > 255 || layer < 1)
						{
							continue;
						}
						if (!AllLayers && Layers[layer] is not null && !Layers[layer].visible)
						{
							continue;
						}
					}
					if (!lines.Contains(line))
					{
						lines.Add(line);
					}
					foreach (FTComponent.ComponentAttribute uca in line.UserAttributes)
					{
						if (!uca._f3885_)
						{
							string col_name = uca.name;
							bool skip = LabelParts.HeaderAdded(col_check, col_name);
							if (!skip)
							{
								AddUniqueHeader(new() { text = col_name }, col_headings, col_check);
							}
						}
					}
				}
			}
		}

		// From this point the column set is fixed, and every row gets exactly labels.Length cells.
		result.labels = new LabelJob[col_headings.Count];
		col_headings.CopyTo(result.labels);
		col_headings = null;

		// Component rows come first and line rows follow. If the build is cancelled during row
		// filling, the remaining array slots stay null.
		result.lines = new ObjectRow[ex_comps.Count + lines.Count];

		int line_index = 0;
		Dictionary<string, int> column_index = new();
		// When a column's text and text_translation are equal, both map to the same index. If two columns
		// share a key, the later one wins.
		for (int c = 0; c < result.labels.Length; c++)
		{
			if (!string.IsNullOrEmpty(result.labels[c].text))
			{
				column_index[result.labels[c].text] = c;
			}
			if (!string.IsNullOrEmpty(result.labels[c].text_translation))
			{
				column_index[result.labels[c].text_translation] = c;
			}
		}
		// Component circuits are fetched here only when the caller gave none and the project
		// conditions hold; GetItemReferenceText receives them below.
		if (component_circuits == null && prj != null && prj._f4252_ != null && prj._f2dc7_(ref_circ))
		{
			component_circuits = prj.GetComponentCircuits();
		}
		foreach (FTComponent comp in ex_comps)
		{
			if (worker is not null && worker.CancellationPending)
			{
				return result;
			}
			ObjectRow bom_line = new();

			bom_line.columns = new string[result.labels.Length];
			bom_line.item = comp;
			bom_line.marked = used_reference_ids.Contains(comp.ID);

			if (column_index.ContainsKey(FTConst.Designation))
			{
				// The designation cell takes a "+" prefix and the other fixed cells take "-"; for
				// example, designation K1 gives "+K1".
				bom_line.columns[column_index[FTConst.Designation]] = "+" + comp.designation;
			}
			// When _f2cfc_ is set, the first column whose text_translation matches is written as
			// well. If two columns share that key, column_index points at the later one and this
			// loop fills the earlier one, so both end up filled.
			if (_f2cfc_)
			{
				for (int c = 0; c < result.labels.Length; c++)
				{
					if (result.labels[c].text_translation == FTConst.Designation)
					{
						if (bom_line.columns[c] != "+" + comp.designation)
						{
							bom_line.columns[c] = "+" + comp.designation;
						}
						break;
					}
				}
			}
			if (column_index.ContainsKey(FTConst.DefaultArticle))
			{
				string article = GetItemReferenceText(prj, ref_circ, comp, false, component_circuits);

				// A "<?>" result is shown as an empty article, so the cell becomes "-".
				if (article == "<?>")
				{
					article = "";
				}
				// FT-556: Replace \n escape sequences with spaces for BOM display
				if (!string.IsNullOrEmpty(article) && article.Contains("\\n"))
				{
					// The two-character sequence backslash-n is replaced by a space, so a stored
					// article text of A\nB shows as "A B".
					article = article.Replace("\\n", " ");
				}
				bom_line.columns[column_index[FTConst.DefaultArticle]] = "-" + article;
			}
			if (_f2cfc_)
			{
				for (int c = 0; c < result.labels.Length; c++)
				{
					if (result.labels[c].text_translation == FTConst.DefaultArticle)
					{
						// The rescan calls GetItemReferenceText again and applies the same "<?>"
						// and backslash-n clean-up as above.
						string article = GetItemReferenceText(prj, ref_circ, comp, false, component_circuits);

						if (article == "<?>")
						{
							article = "";
						}
						// FT-556: Replace \n escape sequences with spaces for BOM display
						if (!string.IsNullOrEmpty(article) && article.Contains("\\n"))
						{
							article = article.Replace("\\n", " ");
						}
						if (bom_line.columns[c] != "-" + article)
						{
							bom_line.columns[c] = "-" + article;
						}
						break;
					}
				}
			}
			if (column_index.ContainsKey(FTConst.DefaultDescription))
			{
				bom_line.columns[column_index[FTConst.DefaultDescription]] = "-" + _f320d_(comp);
			}
			if (_f2cfc_)
			{
				for (int c = 0; c < result.labels.Length; c++)
				{
					if (result.labels[c].text_translation == FTConst.DefaultDescription)
					{
						if (bom_line.columns[c] != "-" + _f320d_(comp))
						{
							bom_line.columns[c] = "-" + _f320d_(comp);
						}
						break;
					}
				}
			}

			foreach (FTComponent.ComponentAttribute component_attribute in comp.DKI)
			{
				// A null DKI value still writes a bare "-" cell for components; line rows, by
				// contrast, skip attributes with empty values.
				string value = component_attribute.value;
				if (value == null)
				{
					value = "";
				}
				if (column_index.ContainsKey(component_attribute.id))
				{
					bom_line.columns[column_index[component_attribute.id]] = "-" + value;
				}
				if (_f2cfc_)
				{
					for (int c = 0; c < result.labels.Length; c++)
					{
						if (result.labels[c].text_translation == component_attribute.id)
						{
							if (bom_line.columns[c] != "-" + value)
							{
								bom_line.columns[c] = "-" + value;
							}
							break;
						}
					}
				}
			}
			// Add the user attributes of the component
			if (comp.UserAttributes is not null)
			{
				foreach (FTComponent.ComponentAttribute uca in comp.UserAttributes)
				{
					if (!string.IsNullOrEmpty(uca.value) && !string.IsNullOrEmpty(uca.name))
					{
						string col_name = uca.name;
						if (column_index.ContainsKey(col_name))
						{
							// The prefix is "-" when _f3884_ is set and "+" otherwise; for
							// example, value 24V with _f3884_ false gives "+24V".
							bom_line.columns[column_index[col_name]] = (uca._f3884_ ? "-" : "+") + uca.value;
						}
						if (_f2cfc_)
						{
							for (int c = 0; c < result.labels.Length; c++)
							{
								// The rescan matches by text, or by text_translation only for names starting
								// with "~".
								bool name_match = result.labels[c].text == col_name
									|| (col_name.StartsWith("~") && result.labels[c].text_translation != null && result.labels[c].text_translation == col_name);
								if (name_match)
								{
									if (bom_line.columns[c] != (uca._f3884_ ? "-" : "+") + uca.value)
									{
										bom_line.columns[c] = (uca._f3884_ ? "-" : "+") + uca.value;
									}
									break;
								}
							}
						}
					}
				}
			}
			// line_index is shared by both row loops, so line rows continue right after the
			// component rows.
			result.lines[line_index++] = bom_line;
		}

		foreach (FTLine line in lines)
		{
			if (worker is not null && worker.CancellationPending)
			{
				return result;
			}
			// Line rows leave marked at its default, because only component rows are checked
			// against used_reference_ids.
			ObjectRow bom_line = new();
			bom_line.columns = new string[result.labels.Length];
			bom_line.item = line;

			if (column_index.ContainsKey(FTConst.Designation))
			{
				bom_line.columns[column_index[FTConst.Designation]] = "+" + line.designation;
			}
			// Location, Function, DT and DI are not among the fixed headers, so these cells are
			// filled only when a collected column carries one of those keys.
			if (column_index.ContainsKey(FTConst.Location))
			{
				bom_line.columns[column_index[FTConst.Location]] = "-" + line._f3408_;
			}
			if (column_index.ContainsKey(FTConst.Function))
			{
				bom_line.columns[column_index[FTConst.Function]] = "-" + line._f3409_;
			}
			if (column_index.ContainsKey(FTConst.DT))
			{
				bom_line.columns[column_index[FTConst.DT]] = "-" + line._f340a_;
			}
			if (column_index.ContainsKey(FTConst.DI))
			{
				bom_line.columns[column_index[FTConst.DI]] = "-" + line._f340b_;
			}
			if (column_index.ContainsKey(FTConst.LocFunc))
			{
				// For example, _f3408_ L1 and _f3409_ F2 give "-L1:F2"; an empty _f3409_ gives
				// "-L1" with no colon.
				bom_line.columns[column_index[FTConst.LocFunc]] = "-" + line._f3408_ + (string.IsNullOrEmpty(line._f3409_) ? "" : ":" + line._f3409_);
			}
			if (column_index.ContainsKey(FTConst.DTDI))
			{
				bom_line.columns[column_index[FTConst.DTDI]] = "-" + line._f340a_ + (string.IsNullOrEmpty(line._f340b_) ? "" : ":" + line._f340b_);
			}
			if (_f2cfc_)
			{
				// Unlike the component rescans, this loop has no break, so it writes every column
				// whose text_translation matches one of these keys.
				for (int c = 0; c < result.labels.Length; c++)
				{
					if (result.labels[c].text_translation == FTConst.Designation)
					{
						bom_line.columns[c] = "+" + line.designation;
					}
					else if (result.labels[c].text_translation == FTConst.Location)
					{
						bom_line.columns[c] = "-" + line._f3408_;
					}
					else if (result.labels[c].text_translation == FTConst.Function)
					{
						bom_line.columns[c] = "-" + line._f3409_;
					}
					else if (result.labels[c].text_translation == FTConst.DT)
					{
						bom_line.columns[c] = "-" + line._f340a_;
					}
					else if (result.labels[c].text_translation == FTConst.DI)
					{
						bom_line.columns[c] = "-" + line._f340b_;
					}
					else if (result.labels[c].text_translation == FTConst.LocFunc)
					{
						bom_line.columns[c] = "-" + line._f3408_ + (string.IsNullOrEmpty(line._f3409_) ? "" : ":" + line._f3409_);
					}
					else if (result.labels[c].text_translation == FTConst.DTDI)
					{
						bom_line.columns[c] = "-" + line._f340a_ + (string.IsNullOrEmpty(line._f340b_) ? "" : ":" + line._f340b_);
					}
				}
			}
			foreach (FTComponent.ComponentAttribute component_attribute in line.DKI)
			{
				// Line DKI attributes with empty values write nothing, so their cells stay null.
				if (!string.IsNullOrEmpty(component_attribute.value))
				{
					if (column_index.ContainsKey(component_attribute.id))
					{
						bom_line.columns[column_index[component_attribute.id]] = "-" + component_attribute.value;
					}
					if (_f2cfc_)
					{
						for (int c = 0; c < result.labels.Length; c++)
						{
							if (result.labels[c].text_translation == component_attribute.id)
							{
								if (bom_line.columns[c] != "-" + component_attribute.value)
								{
									bom_line.columns[c] = "-" + component_attribute.value;
								}
								break;
							}
						}
					}
				}
			}
			// Add the user attributes of the line
			if (line.UserAttributes is not null)
			{
				foreach (FTComponent.ComponentAttribute uca in line.UserAttributes)
				{
					if (!string.IsNullOrEmpty(uca.value) && !string.IsNullOrEmpty(uca.name))
					{
						string col_name = uca.name;
						if (column_index.ContainsKey(col_name))
						{
							bom_line.columns[column_index[col_name]] = (uca._f3884_ ? "-" : "+") + uca.value;
						}
						if (_f2cfc_)
						{
							for (int c = 0; c < result.labels.Length; c++)
							{
								bool name_match = result.labels[c].text == col_name
									|| (col_name.StartsWith("~") && result.labels[c].text_translation != null && result.labels[c].text_translation == col_name);
								if (name_match)
								{
									if (bom_line.columns[c] != (uca._f3884_ ? "-" : "+") + uca.value)
									{
										bom_line.columns[c] = (uca._f3884_ ? "-" : "+") + uca.value;
									}
									break;
								}
							}
						}
					}
				}
			}
			result.lines[line_index++] = bom_line;
		}
		// Reached only when every row has been filled without cancellation.
		result.something_selected = true;
		return result;
	}

	/// <summary>
	/// text and text_translation are set to the same name, so column_index maps both to one column.
	/// </summary>
	private static LabelJob New(string name, bool flag) => new() { text = name, text_translation = name, is_translatable = flag };

	#region serialization methods

	/// <summary>
  /// Resolves the group containment relationships for the circuit elements by resolving the containeer IDs back to real Components or Lines.
  /// </summary>
  /// <param name="component_list">The component_list.</param>
  public static void ResolveCircuitElements(ComponentList<FTComponent> component_list)
	{
		// A null list leaves everything unchanged.
		if (component_list != null)
		{
			// _f2d41_ runs over the list before any lookup or re-linking is done.
			_f2d41_(component_list);

			Dictionary<long, FTComponent> lookup = new();

			foreach (FTComponent component in component_list)
			{
				// If two components share an ID, the later one replaces the earlier one in the
				// lookup.
				lookup[component.ID] = component;

				// _f3212_ is called only on _e15b_ objects, and the call is made in the same pass
				// that builds the lookup.
				if (component.ObjType == FTObject.ObjectType._e15b_)
				{
					component._f3212_();
				}
			}
			foreach (FTComponent component in component_list)
			{
				// Each pass takes the first listed child whose GroupParent is not this component,
				// moves it here and rescans. The loop ends once every child in _f388a_ points back
				// to this component.
				if (component._f388a_ != null)
				{
					while (true)
					{
						FTComponent child = null;

						foreach (FTComponent xrefC in component._f388a_)
						{
							if (xrefC.GroupParent != component)
							{
								child = xrefC;
								break;
							}
						}
						if (child == null)
						{
							break;
						}
						// The child is first detached from its previous parent's _f388a_ and
						// sub_graphics, so it does not stay listed under two groups.
						if (child.GroupParent != null)
						{
							child.GroupParent._f388a_.Remove(child);

							if (child.GroupParent.GraphProps.sub_graphics != null)
							{
								child.GroupParent.GraphProps.sub_graphics.Remove(child.GraphProps);
							}
						}
						child.GraphProps.parent_graphics = component.GraphProps;
						child.GroupParent = component;
					}
				}

				// The same rescan pattern applies to _f388c_. Each entry whose _f388d_ is not this
				// component's ID is reassigned to it until none is left.
				if (component._f388c_ != null)
				{
					while (true)
					{
						FTComponent parent = null;

						foreach (FTComponent groupP in component._f388c_)
						{
							if (groupP._f388d_ != component.ID)
							{
								parent = groupP; break;
							}
						}
						if (parent == null)
						{
							break;
						}
						// If the old _f388d_ names a known component, the entry is removed from
						// that component's _f388c_; an unknown ID is simply overwritten.
						if (lookup.ContainsKey(parent._f388d_))
						{
							FTComponent old_parrent = lookup[parent._f388d_];

							if (old_parrent._f388c_ != null)
							{
								old_parrent._f388c_.Remove(parent);
							}
						}
						parent._f388d_ = component.ID;
					}
				}
			}
		}
	}
	#endregion
}
