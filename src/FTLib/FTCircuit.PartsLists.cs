/*
 * Fills parts-list text boxes with tab-separated rows, sets connection-link positions from
 * terminal strips, runs a fixed chain of post-processing passes over a component list, and
 * attaches generated table components to their owner. `_f2f98_` first removes generated tables
 * that no text box keeps. It then passes the list through seven passes in order, each taking the
 * previous result. A null return from any pass means cancellation and ends the chain. The optional
 * BackgroundWorker is polled for cancellation, and most failures are swallowed, so a component
 * that throws keeps its earlier state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Xml.XPath;
using System.Xml.Serialization;
using FTLib.ListAndTables;
using FTLib;

namespace FTLib
{
	public partial class FTCircuit
	{
		/// <summary>
		/// For each text box flagged as a parts list with settings, syncs circuit ids and titles,
		/// builds a header line plus one line per row, sorts, keeps the current sheet's slice, and
		/// writes the lines and font settings back. Returns the same list, or null once
		/// cancellation is pending.
		/// </summary>
		public static ComponentList<FTComponent> _f2f7f_(
			ComponentList<FTComponent> comps,
			FTCircuit ref_circ,
			FTProject prj,
			List<XMLInOut.DkiDbStruct> _f1860_,
			SharedResources.TranslationTable translations,
			string _f3e_,
			BackgroundWorker _f30eb_)
		{
			foreach (FTComponent comp in comps)
			{
				try
				{
					if (comp.GraphProps.text_box != null && comp.GraphProps.text_box.IsPartsList && comp.GraphProps.text_box.PartsListSettings != null)
					{
						// Cancellation is polled only for parts-list components, so a list with
						// none of them always runs to completion.
						if (_f30eb_ != null && _f30eb_.CancellationPending) return null;

						// D E S I G N A T I O N - S T R I N G

						if (comp.GraphProps.text_box.PartsListSettings.circuit_ids != null)
						{
							// When ids exist they win, and titles are rebuilt from them on every
							// call.
							if (comp.GraphProps.text_box.PartsListSettings.titles == null)
								comp.GraphProps.text_box.PartsListSettings.titles = new List<string>();
							else
								comp.GraphProps.text_box.PartsListSettings.titles.Clear();

							if (prj != null && prj._f4252_ != null)
							{
								// Titles follow project order, each matching circuit adding its
								// dotted page path.
								foreach (FTCircuit circ in prj._f4252_)
								{
									try
									{
										if (comp.GraphProps.text_box.PartsListSettings.circuit_ids.Contains(circ.ID))
											comp.GraphProps.text_box.PartsListSettings.titles.Add(prj._f4252_.GetDottedPagePath(circ));
									}
									catch { }
								}
							}

							try
							{
								// ref_circ is added by its _f2e24_ only when the project loop
								// cannot have covered it, that is, with no project list or when
								// _f2dc7_ is false for it.
								if ((prj == null || prj._f4252_ == null || !prj._f2dc7_(ref_circ)) && comp.GraphProps.text_box.PartsListSettings.circuit_ids.Contains(ref_circ.ID))
									comp.GraphProps.text_box.PartsListSettings.titles.Add(ref_circ._f2e24_);
							}
							catch { }
						}
						else if (comp.GraphProps.text_box.PartsListSettings.titles != null)
						{
							// Only designations are stored, so ids are recovered by matching each
							// circuit's designation or the alternate string from GetDottedPath.
							comp.GraphProps.text_box.PartsListSettings.circuit_ids = new List<long>();

							if (prj != null && prj._f4252_ != null)
							{
								foreach (FTCircuit circ in prj._f4252_)
								{
									try
									{
										// The else-if keeps each circuit from being added twice,
										// even when both path forms are stored as titles.
										if (comp.GraphProps.text_box.PartsListSettings.titles.Contains(prj._f4252_.GetDottedPagePath(circ)))
											comp.GraphProps.text_box.PartsListSettings.circuit_ids.Add(circ.ID);
										else if (comp.GraphProps.text_box.PartsListSettings.titles.Contains(prj._f4252_.GetDottedPath(circ)))
											comp.GraphProps.text_box.PartsListSettings.circuit_ids.Add(circ.ID);
									}
									catch { }
								}
							}

							try
							{
								// Here ref_circ matches on either its _f2e24_ or its description.
								if ((prj == null || prj._f4252_ == null || !prj._f2dc7_(ref_circ)) &&
									(comp.GraphProps.text_box.PartsListSettings.titles.Contains(ref_circ._f2e24_) ||
										 comp.GraphProps.text_box.PartsListSettings.titles.Contains(ref_circ.description)))
									comp.GraphProps.text_box.PartsListSettings.circuit_ids.Add(ref_circ.ID);
							}
							catch { }
						}

						// PARTS-LIST

						bool merge_columns = true;
						string root_name = ref_circ._f2e4f_(prj);
						List<FTCircuit> column_sources;
						// column_sources receives the circuits whose rows are appended below. The
						// find-target header is removed so it never becomes a column.
						List<string> names = comp.GraphProps.text_box.PartsListSettings.GetHeaders(ref_circ, prj, ref_circ._f2e4f_(prj),
							out column_sources);
						names.Remove(FTConst.ColumnHeaderFindTarget);

						// Lives outside the retry loop, so whatever AppendCircuitRows stores here
						// carries into later passes and changes which names merge.
						Dictionary<string, bool> excluded_columns = new Dictionary<string, bool>();

						List<string> lines;
						StringBuilder sb;
						Hashtable element_table;
						List<string[]> elements;
						List<int> column_widths;
						int index;
						Dictionary<string, int> names_index, output_names_index;
						// Each pass rebuilds headers, widths and rows from scratch. The loop ends
						// once every column source is appended without AppendCircuitRows returning
						// false.
						while (true)
						{
							lines = new List<string>();
							sb = new StringBuilder();
							column_widths = new List<int>(names.Count);
							index = 0;
							names_index = new Dictionary<string, int>(names.Count);
							output_names_index = new Dictionary<string, int>(names.Count);
							foreach (string name in names)
							{
								// A repeated header name keeps its first index and adds no second
								// cell.
								if (names_index.ContainsKey(name)) continue;
								string output_name = SharedResources.TransDoc(name, root_name, false);

								// A translation-table entry overrides TransDoc. Tabs are trimmed
								// because they would split the header line.
								if (translations != null && translations.Texts.ContainsKey(name))
									output_name = translations.Texts[name].Trim('\t');
								// Names with equal output text share one column unless either is
								// excluded. With "A" and "B" both shown as "Type", A gets index 0,
								// B maps to 0, and only one "Type" header is written.
								if (merge_columns && output_names_index.ContainsKey(output_name) && !excluded_columns.ContainsKey(name) && !excluded_columns.ContainsKey(output_name))
								{
									names_index[name] = output_names_index[output_name];
									continue;
								}

								if (merge_columns)
									output_names_index[output_name] = index;

								// index counts distinct output columns and is also handed to
								// AppendCircuitRows.
								names_index[name] = index++;
								try
								{
									// A column with no stored width gets 0.
									int w = 0;
									if (comp.GraphProps.text_box.PartsListSettings.parts_list_column_width != null)
										comp.GraphProps.text_box.PartsListSettings.parts_list_column_width.TryGetValue(name, out w);
									column_widths.Add(w);
								}
								catch { }
								sb.Append(output_name + "\t"); //--> sb.ToString().TrimEnd('\t') et voila !
							}
							// Widths are stored in header order, one per emitted header cell.
							comp.GraphProps.text_box.PartsListSettings.column_indices = column_widths.ToArray();
							lines.Add(sb.ToString().TrimEnd('\t'));
							element_table = new Hashtable();
							elements = new List<string[]>();
							// Shared across all column sources of a single pass and reset on a
							// retry.
							HashSet<long> getAttributeValueSharedVisitedCircuitIds = new HashSet<long>();
							bool restart = false;
							foreach (FTCircuit circ in column_sources)
								if (!AppendCircuitRows(circ, index, names_index, element_table, elements, _f1860_, _f3e_, comp.GraphProps.text_box.PartsListSettings.show_first_column, comp.GraphProps.text_box.PartsListSettings.user_attribs_override_catalog_data, translations, true, excluded_columns, comp.GraphProps.text_box.PartsListSettings.auto_update, getAttributeValueSharedVisitedCircuitIds))
									if (merge_columns)
									{
										restart = true;
										break;
									}
							if (!restart)
								break;
						}

						// $-colum-sort-directive
						int sort_index = -1;
						// Sorting happens only when sort_column is a known header name. Going
						// through names_index means a merged name sorts its merged column. A
						// failed sort leaves the order as appended.
						if (sort_index < 0 && comp.GraphProps.text_box.PartsListSettings.sort_column != null && names_index.ContainsKey(comp.GraphProps.text_box.PartsListSettings.sort_column))
						{
							try
							{
								sort_index = names_index[comp.GraphProps.text_box.PartsListSettings.sort_column];
								IComparer<string[]> comparer = new RowComparer(sort_index, comp.GraphProps.text_box.PartsListSettings.sort_descending, comp.GraphProps.text_box.PartsListSettings.group_rows);
								elements.Sort(comparer);
							}
							catch
							{
								//-- just do not sort..?
							}

							// renumber?
							try
							{
								// Only after a sort, the item-position column is renumbered 1, 2,
								// 3… in the new row order, overwriting the old numbers.
								if (names_index.ContainsKey(FTConst.ColumnHeaderItemPos))
								{
									int i1 = names_index[FTConst.ColumnHeaderItemPos];
									if (i1 >= 0)
									{
										int p = 1;
										foreach (string[] element in elements)
										{
											element[i1] = p.ToString();
											p++;
										}
									}
								}
							}
							catch { }
						}

						bool split_tabulars = false;

						// row_count holds the total before any sheet slicing.
						comp.GraphProps.text_box.PartsListSettings.row_count = (int) elements.Count;
						if (comp.GraphProps.text_box.PartsListSettings.rows_per_page > 0)
						{
							if (ref_circ.list_page_index > 0)
							{
								// Sheet splitting: with 10 rows per sheet and list_page_index = 2, rows
								// 0–19 are skipped and at most rows 20–29 stay.
								int offset = ref_circ.list_page_index * comp.GraphProps.text_box.PartsListSettings.rows_per_page;
								// Clearing avoids RemoveRange throwing when the offset runs past
								// the end. An offset equal to the count also yields an empty list.
								if (offset > elements.Count)
									elements.Clear();
								else
									elements.RemoveRange(0, offset);
								split_tabulars = true;
							}
							// Keeps only the first rows_per_page rows. With 10 per page and 14
							// left, rows 10–13 are dropped.
							if (elements.Count > comp.GraphProps.text_box.PartsListSettings.rows_per_page)
								elements.RemoveRange(comp.GraphProps.text_box.PartsListSettings.rows_per_page, elements.Count - comp.GraphProps.text_box.PartsListSettings.rows_per_page);
						}

						// un-tabulate elements
						foreach (string[] element in elements)
						{
							// Row arrays carry one trailing slot beyond the visible columns, and
							// it is dropped from the output.
							string[] simple_element = new string[element.Length - 1];
							for (int i1 = 0; i1 < simple_element.Length; i1++)
								simple_element[i1] = element[i1];
							// Trailing empty cells disappear, so short rows have fewer tab fields
							// than the header.
							string element_str = String.Join("\t", simple_element).TrimEnd('\t');
							if (!element_str.Contains("\n"))
								lines.Add(element_str);
							else
								try
								{
									int j = 0;
									while (true)
									{
										string output_line = j > 0 ? "¶" : "";
										bool contains_output_data = false;
										foreach (string cell in simple_element)
										{
											if (cell != null && cell.Contains("\n"))
											{
												string[] cell_lines = cell.Split('\n');
												if (cell_lines.Length > j)
												{
													output_line += cell_lines[j] + "\t";
													contains_output_data = true;
												}
												else
													output_line += "\t";
											}
											else
												output_line += j < 1 ? cell + "\t" : "\t";
										}

										// Stops at the first j where no multi-line cell still has
										// a part.
										if (contains_output_data)
										{
											j++;
											lines.Add(output_line.TrimEnd('\t'));
										}
										else
											break;
									}
								}
								catch
								{
									// On failure the row is added as one line with its raw
									// newlines.
									lines.Add(element_str);
								}
						}

						//-- F I N I S H + A S S I G N !
						if (split_tabulars && elements.Count < 1)
							comp.GraphProps.text_box.lines = null; // remove empty tabulars!
						else
							comp.GraphProps.text_box.lines = lines.ToArray();
						// The text box takes its font, style, size and color from the parts-list
						// settings, overwriting earlier values.
						comp.GraphProps.text_box.font_name = comp.GraphProps.text_box.PartsListSettings.font_name;
						comp.GraphProps.text_box.font_style = comp.GraphProps.text_box.PartsListSettings.font_style;
						comp.GraphProps.text_box.height = comp.GraphProps.text_box.PartsListSettings.font_size;
						comp.GraphProps.text_box.color = comp.GraphProps.text_box.PartsListSettings.fore_color;
						// Alignment carries header_visible and show_in_cc_fg as value 2 or 1 only
						// for the GetTextBounds call, then is reset to Left/Top. The reset must
						// follow that call.
						comp.GraphProps.text_box.halign = (FTComponent.ComponentGraphics._f354f_)(comp.GraphProps.text_box.PartsListSettings.header_visible ? 2 : 1);
						comp.GraphProps.text_box.valign = (FTComponent.ComponentGraphics._f3550_)(comp.GraphProps.text_box.PartsListSettings.show_in_cc_fg ? 2 : 1);
						comp.GraphProps.GetTextBounds();
						comp.GraphProps.text_box.halign = FTComponent.ComponentGraphics._f354f_.Left;
						comp.GraphProps.text_box.valign = FTComponent.ComponentGraphics._f3550_.Top;
					}
				}
				catch
				{
				}
			} //for-each
			// The same list instance is returned, with its text boxes changed in place.
			return comps;
		}

		/// <summary>
		/// Sets each link component's connlink.position to its index on the terminal strip of the
		/// component named by the link label. Holds a lock on circ for the whole loop, and a
		/// cancellation returns early, leaving later links unchanged.
		/// </summary>
		public static void _f2f89_(
			FTComponent[] comps,
			FTCircuit circ,
			FTProject prj,
			BackgroundWorker _f30eb_)
		{
			lock (circ)
			{
				foreach (FTComponent comp in comps)
				{
					if (_f30eb_ != null && _f30eb_.CancellationPending) return;
					if (comp.ObjType == FTObject.ObjectType._e15a_ && comp.connlink != null)
					{
						FTCircuit circ2 = circ;
						// The label is searched in circ first. Project-wide lookup, which can also
						// change circ2, is tried only when _f2dc7_ holds for circ.
						FTComponent extension_comp = circ._f1f89_(comp.connlink.label, prj);
						if (extension_comp == null && prj != null && prj._f4252_ != null && prj._f2dc7_(circ))
							extension_comp = prj._f1f89_(comp.connlink.label, out circ2);
						if (extension_comp != null && circ2 != null)
						{
							// A found component without a terminal strip leaves the position as it
							// was.
							if (extension_comp.TerminalStrip != null && extension_comp.TerminalStrip.terminals != null)
							{
								// Index 0 and negative results both become 0.
								int position = extension_comp.TerminalStrip.IndexOfTerminal(comp.ID);
								if (position > 0)
									comp.connlink.position = position;
								else
									comp.connlink.position = 0;
							}
						}
						else
							comp.connlink.position = 0;
					}
				}
			}
		}

		/// <summary>
		/// Removes generated tables not kept by a text box, then runs the pass chain. _f251_ comes
		/// back true when the component count changed or when _f2fb0_ sets it. A null return means
		/// cancellation.
		/// </summary>
		public static ComponentList<FTComponent> _f2f98_(
			ComponentList<FTComponent> comps,
			FTCircuit ref_circ,
			FTProject prj,
			FTComponent[] _f2ff3_,
			out bool _f251_,
			System.Collections.Generic.Dictionary<string, List<XMLInOut.DkiDbStruct>> _f159c_,
			SharedResources.TranslationTable translations,
			Hashtable _f1c6e_,
			double contact_image_font_size,
			BackgroundWorker _f30eb_,
			IFlexListAdapterFactory flexListAdapterFactory)
		{
			_f251_ = false;
			
			//-- collect project-wide id's
			if (_f1c6e_ == null)
				if (prj != null && prj._f4252_ != null)
					_f1c6e_ = prj.CollectObjectIDs(ref_circ);
				else
					_f1c6e_ = ref_circ.CollectObjectIDs();

			// Counted before the removal below, so dropping tables alone also sets _f251_.
			int comps_count = comps.Count;
			try
			{
				//-- retrieve graphically embedded tables
				Dictionary<long, bool> in_text_box = new Dictionary<long, bool>();
				// A component keeps its generated table when its text box has _f35ba_ set and its
				// _f35ad_ is not marked for update. The ID of its _f388b_ marks the table to keep.
				foreach (FTComponent tbl_comp in comps)
					if (tbl_comp.GraphProps.text_box != null && tbl_comp.GraphProps.text_box._f35ba_ && tbl_comp._f388b_ != null && tbl_comp.GraphProps.text_box._f35ad_ != null && !tbl_comp.GraphProps.text_box._f35ad_.update)
						in_text_box[tbl_comp._f388b_.ID] = true;
				List<FTComponent> tables_to_remove = new List<FTComponent>();
				// Every other _f38aa_ component is removed, together with its _f388a_ members, and
				// is taken out of its group parent's _f388a_.
				foreach (FTComponent tbl_comp in comps)
					if (tbl_comp._f38aa_ && !in_text_box.ContainsKey(tbl_comp.ID))
						tables_to_remove.Add(tbl_comp);
				foreach (FTComponent tbl_comp in tables_to_remove)
				{
					if (tbl_comp._f388a_ != null)
						foreach (FTComponent sub_comp in tbl_comp._f388a_)
							comps.Remove(sub_comp);
					comps.Remove(tbl_comp);
					if (tbl_comp.GroupParent != null)
						tbl_comp.GroupParent._f388a_.Remove(tbl_comp);
				}
				// The order is fixed, and each pass gets the previous pass's list. An exception
				// ends the chain, and whatever list was last assigned is returned.
				if ((comps = _f2f8d_(comps, ref_circ, prj, _f1c6e_, translations, _f30eb_)) == null) return null;
				if ((comps = _f2fb9_(comps, ref_circ, prj, _f1c6e_, translations, _f30eb_)) == null) return null;
				if ((comps = _f2fc2_(comps, ref_circ, prj, _f1c6e_, translations, _f30eb_)) == null) return null;
				if ((comps = CVPostProcess(comps, ref_circ, prj, _f2ff3_, _f1c6e_, translations, _f30eb_)) == null) return null;
				if ((comps = _f2f9c_(comps, ref_circ, prj, _f1c6e_, translations, contact_image_font_size, _f30eb_)) == null) return null;
				if ((comps = _f2fb4_(comps, ref_circ, prj, _f159c_, _f1c6e_, translations, _f30eb_, flexListAdapterFactory)) == null) return null;
				if ((comps = _f2fb0_(comps, ref_circ, prj, _f1c6e_, translations, ref _f251_, _f30eb_)) == null) return null;
				if (comps.Count != comps_count) _f251_ = true;
			}
			catch
			{
			}
			return comps;
		}

		/// <summary>
		/// add border & background to generated table!
		/// </summary>
		private static void _f2f9b_(FTCircuit ref_circ,
			ComponentList<FTComponent> new_comps,
			FTComponent comp,
			double scale_x, double scale_y,
			FTCircuit table_circ, bool ellipsis)
		{
			// The temporary circuit's file name is derived from ref_circ's. Text components get
			// _f35b2_ according to their content-info placeholder. When a border exists, its size
			// and position are fitted to comp, and everything is appended to new_comps.
			table_circ.file_name = ref_circ.file_name + ".table_tmp";
			FTComponent border_comp = null;
			// The last component with _f38a6_ becomes the border.
			foreach (FTComponent c in table_circ.Components)
				if (c._f38a6_)
					border_comp = c;
				else if (c.ObjType == FTObject.ObjectType.Text && c.GraphProps.text_box != null)
				{
					string content_info = c.GetAttributeValue("content-info");
					// If there is no such placeholder or user doesn't want it to be the designation of the contact, then skip it
					if (String.IsNullOrEmpty(content_info) || (!content_info.Contains(".user-attribute[") && !content_info.Contains(".designation") && !content_info.Contains(".description") && !content_info.Contains(".text")))
						c.GraphProps.text_box._f35b2_ = true;
					else if (content_info.Contains(".user-attribute["))
						try
						{
							// Area of support "Choose whether or not a connector designation is taken from the property dialog of a referenced device" #2903
							// We need to check if we have an attribute reference that is not void: "$[O2;O5].user-attribute[x05j]"
							String[] parts = content_info.Split(".".ToCharArray());
							// For "$[O2;O5].user-attribute[x05j]", parts[1] is
							// "user-attribute[x05j]" and attrName becomes "x05j". A name
							// containing a dot fails this check and is skipped.
							if (parts[1].StartsWith("user-attribute[") && parts[1].EndsWith("]"))
							{
								String attrName = parts[1].Substring("user-attribute[".Length);
								attrName = attrName.Substring(0, attrName.Length - 1);
								// If the attribute is not empty and refers not to void
								if (attrName != FTConst.DKIIdentCode1 && attrName != FTConst.DKIIdentCode2 && attrName != FTConst.DKIDescription)
								{
									// Extract @id from the string "[O2;O3;O5]"
									String[] str_ids = null;
									if (parts[0].Contains("[O"))
									{
										// "$[O2;O5]" gives "O2;O5" and then ids "O2" and "O5".
										// Substring(1) below drops the leading letter, giving 2
										// and 5.
										str_ids = parts[0].Substring(parts[0].IndexOf("[O")).Trim("[]".ToCharArray()).Split(";".ToCharArray());
									}
									else
									{
										// Without a bracket the whole prefix is one id, and its
										// first character is dropped before parsing.
										str_ids = new String[] { parts[0] };
									}
									if (str_ids != null)
									{
										// Loop for the array @id values
										foreach (String str_id in str_ids)
										{
											long id;
											if (long.TryParse(str_id.Substring(1), out id))
											{
												FTComponent contact = ref_circ.FindComponent(id);
												if (contact != null)
												{
													FTComponent.ComponentAttribute attr = contact._f3420_(attrName);
													// Any referenced component with a flagged attribute,
													// or a web-link name with no attribute, sets the
													// flag and stops the search.
													if ((null != attr && attr._f3884_)
														||																								// Property dialog attribute value is not void
													    (attr == null && FTConst.IsWebLink(attrName)))								// Default attribute value not void
													{
														c.GraphProps.text_box._f35b2_ = true;
														break;
													}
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
				}
			if (border_comp != null)
			{
				// Every table component copies comp's selection state and layer. Its present
				// geometry is saved as the before-move values.
				foreach (FTComponent c in table_circ.Components)
				{
					if (c.ObjType == FTObject.ObjectType.Text && c.GraphProps.text_box != null)
						c.GraphProps.text_box.ellipsis = true;
					if (comp.GraphProps.state == FTComponent.ComponentGraphics.HighlightState.Selected)
						c.GraphProps.state = FTComponent.ComponentGraphics.HighlightState.Selected; // select generated tables!
					c.GraphProps.originBeforeMove = c.GraphProps.origin; // remind default-origin!
					c.GraphProps.extentBeforeMove = c.GraphProps.extent;
					c.GraphProps.scaleXBeforeMove = c.GraphProps.scale_x;
					c.GraphProps.scaleYBeforeMove = c.GraphProps.scale_y;
					c.GraphProps.rotationBeforeMove = c.GraphProps.rotation;
					c.GraphProps.layer = comp.GraphProps.layer;
				}
				RectangleD border_extent = border_comp.GraphProps.GetRealExtent();
				// If the diff is smaller than 5 pixels just ignore
				if (Math.Abs(border_comp.GraphProps.extent.Width - border_extent.Width) > 5)
					border_comp.GraphProps.extent.Width = border_extent.Width;
				border_comp._f38aa_ = true;
				border_comp.display_in_parts_lists = false;
				// comp's extent is the border size divided by the scale. A 100-wide border at
				// scale_x 2 gives 50, so comp's scaled size matches the border.
				comp.GraphProps._f3571_(new RectangleD(
					0,
					0,
					border_comp.GraphProps.extent.Width / scale_x,
					border_comp.GraphProps.extent.Height / scale_y));
				double old_height = comp.GraphProps.extent.Height;
				border_comp._f38b9_(border_comp, Math.Sign(comp.GraphProps.scale_x), Math.Sign(comp.GraphProps.scale_y), comp.GraphProps.rotation,
					border_comp.GraphProps.center.X,
					border_comp.GraphProps.center.Y,
					true, true);
				// The offset is comp's center minus half its scaled width and half the scaled
				// height captured above.
				border_comp.GraphProps.Offset(
					comp.GraphProps.center.X - comp.GraphProps.extent.Width / 2 * scale_x,
					comp.GraphProps.center.Y - old_height / 2 * scale_y);
				border_comp.GraphProps.layer = comp.GraphProps.layer;
				// With a transparent comp color and a non-black text color, the border takes the
				// text color.
				if (FTCompare.ColorEqual(comp.GraphProps.color, Color.Transparent) && comp.GraphProps.text_box != null && !FTCompare.ColorEqual(comp.GraphProps.text_box.color, Color.Black))
					border_comp.GraphProps.color = comp.GraphProps.text_box.color; //--> table_border_color = text_box_color
				new_comps.AddRange(table_circ.Components);
				// Linking the border through _f388b_ is what lets _f2f98_ keep this table on a
				// later run.
				comp._f388b_ = border_comp;
				if (comp.GroupParent != null)
				{
					border_comp.GroupParent = comp.GroupParent;
					comp.GroupParent._f388a_.Add(border_comp);
				}
			}
		}
	}
}
