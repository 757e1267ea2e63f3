/*
 * Builds display and table text for circuit items from their attributes. ResolveTextTokens turns
 * the text lines of a component's label into values, using attributes of the object the component
 * is attached to, a reference dictionary, the component's own attributes and quoted literals.
 * AppendCircuitRows walks a circuit's binding list and writes one row per item into a shared
 * table, mapping each binding column to a table column by label. When a column is marked for
 * catalog data, it asks LookupDkiField for the part-number entry. With grouping on, identical rows
 * are merged and their quantity is counted. SyncComponentChanges chains the sync steps and ORs
 * their change flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.IO.Compression;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Linq;
using Microsoft.Win32;
using System.Runtime.Caching;
using System.Security.Cryptography.X509Certificates;



namespace FTLib {
  public partial class FTCircuit {
    #region methods
    /// <summary>
    /// Returns one resolved string per entry of text, or null when references or text is empty,
    /// when any token cannot be resolved, or when an exception is thrown. attributeIds and
    /// attributeIdLists are replaced only on success, with the chosen id per line and the id per
    /// token. On failure the caller's arrays stay as they were. attributeIds is also read as input,
    /// both for preset values and to keep the attribute picked on an earlier call.
    /// </summary>
    private static string[] ResolveTextTokens(string prefix, FTObject.IdTextDictionary references, FTComponent comp, string[] text, string[] values, DesignationFormat format, string designationPart1, string designationPart2, string designationPart3, string circuitTitle, FTProject prj, long preferredId, char separator, ref long[] attributeIds, ref long[][] attributeIdLists) {
      try {
        if(references != null && references.Count > 0 && text != null && text.Length > 0) {
          bool success = true;

          // These three arrays run in parallel and are indexed by the line index i.
          long[] ids = new long[text.Length];
          List<long>[] idLists = new List<long>[text.Length];
          string[] result = new string[text.Length];

          for(int i = 0; i < text.Length; i++) {
            bool attrib_found = false;
            idLists[i] = new List<long>();

            bool graph_prop = true;
            // A separated text counts as a graphical value only when a prefix is given and the
            // first variable line starts with it. Otherwise any preset value for this line is
            // ignored. When prefix is null the text box is never read.
            if(text[i].Contains(separator) && (prefix == null || !comp.GraphProps.text_box.VariableLines[0].StartsWith(prefix)))
              graph_prop = false;     // TSearch stuff doesn't wanna be used as a graphical value... but I don't think, that will ever happen in the dki anyway!

            // A preset value is taken only if attributeIds also has a slot for this line; without
            // one the line is resolved like any other.
            if(values != null && values.Length > i && values[i] != null && graph_prop) {
              // text/value has been deliberately set!! --> write into list and continue!
              if(attributeIds != null && attributeIds.Length > i) {
                ids[i] = attributeIds[i];
                result[i] = values[i];
                idLists[i].Add(attributeIds[i]);
                attrib_found = true;
                continue;
              }
            }
            // Blank lines leave result[i] null and record a single id of -1.
            if(!string.IsNullOrWhiteSpace(text[i])) {      // TSearch
              string match_str = text[i];
              bool value_found = false;
              // When attached to a component, a token ending in the object-id suffix gives the
              // parent's designation. Any other token gives the first parent attribute whose name
              // or id matches after a dot.
              if(comp.parent_object != null && comp.parent_object is FTComponent) {
                FTComponent other_comp = (FTComponent)comp.parent_object;
                if(match_str.EndsWith(FTConst.DotObjectID)) {
                  // The title of the circuit holding the master device replaces circuitTitle,
                  // which the designation builder then uses. The change also carries over to later
                  // lines of this call.
                  if(comp.master_device_id > 0 && prj != null) {
                    FTComponent top_comp = prj.FindComponent(comp.master_device_id, out FTCircuit top_circ);
                    if(top_comp != null && top_circ != null) {
                      circuitTitle = top_circ.title;
                    }
                  }
                  if(other_comp._f340c_.AutoDesignation) {
                    result[i] = other_comp._f341a_(format, designationPart1, designationPart2, designationPart3, circuitTitle);
                  } else {
                    result[i] = other_comp.designation;
                  }
                  ids[i] = other_comp.ID;
                  value_found = true;
                } else {
                  foreach(FTComponent.ComponentAttribute attr in other_comp._f344f_) {
                    if(match_str.EndsWith("." + attr.name) || (!string.IsNullOrWhiteSpace(attr.id) && match_str.EndsWith("." + attr.id))) {
                      // A matching attribute with an empty value is used only when references has
                      // no entry for the whole text. The search still stops at the first name
                      // match, so otherwise token resolution runs below.
                      if(attr.value != null && attr.value.Length > 0 || references.GetValue(match_str) == null) {
                        result[i] = attr.value;
                        ids[i] = attr.ID;
                        value_found = true;
                      }
                      break;
                    }
                  }
                }
              } else if(comp.parent_object != null && comp.parent_object is FTConnector) {
                FTConnector conn = (FTConnector)comp.parent_object;
                if(conn.component != null) {
                  if(match_str.EndsWith(FTConst.DotObjectID)) {
                    result[i] = conn._f39b0_;
                    ids[i] = conn.ID;
                    value_found = true;
                  }
                }
              } else if(comp.parent_object != null && comp.parent_object is FTLine) {
                FTLine other_line = (FTLine)comp.parent_object;
                if(match_str.EndsWith(FTConst.DotObjectID)) {
                  if(other_line._f340c_ != null && other_line._f340c_.AutoDesignation) {
                    result[i] = other_line._f341a_(format, designationPart1, designationPart2, designationPart3, circuitTitle);
                  } else {
                    result[i] = other_line.designation;
                  }
                  ids[i] = other_line.ID;
                  value_found = true;
                } else {
                  foreach(FTComponent.ComponentAttribute attr in other_line._f344f_) {
                    if(match_str.EndsWith("." + attr.name) || (!string.IsNullOrWhiteSpace(attr.id) && match_str.EndsWith("." + attr.id))) {
                      if(attr.value != null && attr.value.Length > 0 || references.GetValue(match_str) == null) {
                        result[i] = attr.value;
                        ids[i] = attr.ID;
                        value_found = true;
                      }
                      break;
                    }
                  }
                }
              }

              // Falls back to splitting the text into tokens. Each token is a triple of leading
              // text, lookup key and trailing text. With a matching prefix, the split is on the
              // null character instead of the separator.
              if(!value_found) {
                result[i] = "";
                string[][] match_pairs;
                if(prefix != null && match_str.StartsWith(prefix))
                  match_pairs= FTComponent.ComponentGraphics.FTTextBox.SplitOnCharQuoted(match_str, '\0');
                else
                  match_pairs = FTComponent.ComponentGraphics.FTTextBox.SplitOnCharQuoted(match_str, separator);
                foreach(string[] token in match_pairs) {
                  long token_id = -1;
                  value_found = false;
                  string prefix_text = token[0];
                  match_str = token[1];
                  string suffix_text = token[2];
                  result[i] += prefix_text;

                  // The key is tried as given first, then with the prefix in front.
                  Dictionary<long, string> attrib = references.GetValue(match_str);
                  if(attrib == null)
                    attrib = references.GetValue(prefix + match_str);
                  if(attrib != null && attrib.Count > 0) {
                    // The key is chosen in this order: the id stored for this line on an earlier
                    // call, then preferredId, then the first key. Example: attrib {5:"A", 7:"B"}
                    // with attributeIds[i]=7 gives "B". With attributeIds[i]=-1 and preferredId=5
                    // it gives "A".
                    long key = -1;
                    if(attributeIds != null && attributeIds.Length > i && attributeIds[i] >= 0) {
                      if(attrib.ContainsKey(attributeIds[i]))
                        key = attributeIds[i];
                    }
                    if(key < 0) {
                      if(attrib.ContainsKey(preferredId))
                        key = preferredId;
                    }
                    if(key < 0)
                      key = attrib.Keys.First();
                    string value = attrib[key];
                    // A null value leaves the token unresolved, so the component attributes are
                    // searched next.
                    if(value != null) {
                      result[i] += value;
                      ids[i] = key;
                      token_id = key;
                      value_found = true;
                    }
                  }

                  if(!value_found) {
                    foreach(FTComponent.ComponentAttribute attr in comp._f344f_) {
                      // Matching against the component's own attributes is by exact name. Keys
                      // starting with "~" match by id. Keys starting with ".~" match by id after
                      // the dot is dropped.
                      if((attr.name == match_str) || (match_str.StartsWith("~") && attr.id == match_str) || (match_str.StartsWith(".~") && attr.id == match_str.Substring(1))) {
                        result[i] += attr.value;
                        ids[i] = attr.ID;
                        token_id = attr.ID;
                        value_found = true;

                        break;
                      }
                    }
                  }

                  if(!value_found) {
                    // Only with the FluidDrawV6 feature does a quoted token count as a literal;
                    // the quotes are trimmed off. ids[i] is reset to -1 here even when the token
                    // is not quoted.
                    if(SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV6)) {
                      if(match_str.StartsWith("\"") && match_str.EndsWith("\"")) {
                        value_found = true;
                        result[i] += match_str.Trim("\"".ToCharArray());
                      }
                      ids[i] = -1;
                    }
                  }

                  // The separator follows every token, including the last. Example: tokens
                  // resolving to "A" and "B" with ';' and no surrounding text give "A;B;".
                  result[i] += suffix_text + separator;
                  idLists[i].Add(token_id);

                  // A single unresolved token marks the whole call as failed, so null is returned
                  // at the end.
                  if(!attrib_found && !value_found)
                    success = false;
                }

                // A line that resolved to nothing is reported as null, not as an empty string.
                if(string.IsNullOrEmpty(result[i]))
                  result[i] = null;
              }

              attrib_found |= value_found;
            } else
              idLists[i].Add(-1);
          }

          // Each token's id list is copied into a jagged array. Tokens that matched nothing hold
          // -1.
          if(success) {
            attributeIds = ids;
            attributeIdLists = new long[idLists.Length][];
            for(int i = 0; i < attributeIdLists.Length; i++) {
              attributeIdLists[i] = idLists[i].ToArray();
            }

            return result;
          }
        }
      } catch {
        // do nothing!
      }

      // Reached on failure, on empty input or after a swallowed exception.
      return null;
    }
    /// <summary>
    /// Returns the value of the first user attribute with exactly this name. Null can mean no such
    /// attribute or a null value; HasAttribute tells them apart.
    /// </summary>
    public string GetAttributeValue(string name) {
      if(UserAttributes != null) {
        foreach(FTComponent.ComponentAttribute attrib in UserAttributes) {
          if(attrib.name == name) {
            return attrib.value;
          }
        }
      }
      return null;
    }
    /// <summary>
    /// Linear search by exact name. A null attribute list counts as no match.
    /// </summary>
    public bool HasAttribute(string name) {
      if(UserAttributes != null) {
        foreach(FTComponent.ComponentAttribute attrib in UserAttributes) {
          if(attrib.name == name) {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Maps a field id to the type or one of three fields of the catalog entry for the part number.
    /// Unknown ids, a null mapping or an unknown part number give null.
    /// </summary>
    public static string LookupDkiField(string id, string part_nr, Dictionary<string, XMLInOut.DkiDbStruct> part_nr_mapping) {
      try {
        if(part_nr_mapping != null && part_nr != null && part_nr_mapping.ContainsKey(part_nr)) {
          XMLInOut.DkiDbStruct str = part_nr_mapping[part_nr];
          if(id == FTConst.TypeField) return str.type;
          else if(id == FTConst.DkiField1) return str.Field1;
          else if(id == FTConst.DkiField2) return str.Field2;
          else if(id == FTConst.DkiField3) return str.Field3;
        }
      } catch {
        // do nothing!
      }
      return null;
    }
    /// <summary>
    /// Appends the rows of one circuit to table. Each row has header_count cells plus a last cell
    /// holding the item ID. Returns false only when abort_on_double_entries is set and two values
    /// clash in one cell. Exceptions are swallowed and still return true, leaving any rows already
    /// added. added_components and entries_by_id are shared across calls, so several circuits fill
    /// one table.
    /// </summary>
    private static bool AppendCircuitRows(FTCircuit circ, int header_count, Dictionary<string, int> column_indices, Hashtable entries_by_id, List<string[]> table, List<XMLInOut.DkiDbStruct> catalog_entries, string lang, bool group_entries, bool user_attribs_override_catalog_data, SharedResources.TranslationTable translations, bool abort_on_double_entries, Dictionary<string, bool> conflict_columns, bool include_hidden, HashSet<long> added_components) {
      try {
        if(circ.binding_list.lines != null) {
          Dictionary<string, XMLInOut.DkiDbStruct> catalog = null;
          if(catalog_entries != null) {
            // Catalog keyed by part number; for duplicates the first entry wins.
            catalog = new Dictionary<string, XMLInOut.DkiDbStruct>(catalog_entries.Count);
            foreach(XMLInOut.DkiDbStruct str in catalog_entries) {
              if(!catalog.ContainsKey(str.partno)) {
                catalog.Add(str.partno, str);
              }

            }
          }

          Dictionary<string, int> user_attribs = new Dictionary<string, int>();
          // Column names are mapped to their translated form, so binding labels in the document
          // language can find their column.
          if(user_attribs_override_catalog_data) { // sign synonym mapping
            foreach(string user_attrib in column_indices.Keys) {
              user_attribs[SharedResources.TransDoc(user_attrib, lang, false)] = column_indices[user_attrib];
            }
          }

          for(int line_idx = 0; line_idx < circ.binding_list.lines.Length; line_idx++) {
            ObjectRow line = circ.binding_list.lines[line_idx];
            // Marked lines are skipped unless hidden items are wanted. Items already added by this
            // or an earlier call are skipped too.
            if(!include_hidden && line.marked) continue;
            if(added_components.Contains(line.item.ID)) continue;
            added_components.Add(line.item.ID);

            // The extra last cell holds the item ID.
            string[] entry = new string[header_count + 1];      // to save the index column!
            int column_idx = 0;
            int title_location_index = -1;
            int description_index = -1;
            int def_values = 0;

            string[] user_values = new string[column_indices.Count];
            foreach(string column in line.columns) {
              int column_target_index = -1;

              // Labels run in parallel with line.columns. A match on the translation key wins over
              // a match on the plain label text.
              string column_type_string = circ.binding_list.labels[column_idx].text_translation;
              string text = circ.binding_list.labels[column_idx].text;
              if(text != null && column_indices.ContainsKey(text))
                column_target_index = column_indices[text];
              if(column_type_string != null && column_indices.ContainsKey(column_type_string))
                column_target_index = column_indices[column_type_string];

              if(user_attribs_override_catalog_data) { // sign synonym mapping
                // Fallback: the label is translated through the table, then looked up among the
                // translated column names.
                if(column_target_index < 0 && text != null) {
                  if(translations != null && translations.Texts.ContainsKey(text))
                    text = translations.Texts[text].Trim(new char[] { '\t' });
                  if(user_attribs.ContainsKey(text))
                    column_target_index = user_attribs[text];
                }
              }

              if(column_target_index >= 0) {
                if(column_target_index < header_count) {
                  // The first character of each cell is a marker ("-" means catalog data) and is
                  // dropped. Example: " Valve " with a marker in front becomes "Valve" after
                  // trimming.
                  string clean_column = string.IsNullOrEmpty(column) ? "" : column.Substring(1);
                  clean_column = clean_column.Trim(" \t\n\r".ToCharArray());  // trim only these characters from the beginning and the end, so "\" can be entered ...
                  if(!string.IsNullOrEmpty(clean_column)) {
                    string old_column_target_string = entry[column_target_index];
                    entry[column_target_index] = clean_column;

                    // The ID cell is filled when the first non-empty value lands in the row.
                    if(entry[header_count] == null)
                      entry[header_count] = line.item.ID.ToString();

                    if((column != null) && (column.Length > 0)) {
                      if((translations != null) && ((column_type_string == null) || !column.StartsWith("-")) && translations.Texts.ContainsKey(clean_column)) {							// use only lang translations (for user inserted values)... custom languages are no longer interesting...
                        entry[column_target_index] = translations.Texts[clean_column].Trim(new char[] { '\t' });
                      }

                      // Catalog cells take the catalog field only when the part did not resolve
                      // through references. Without a catalog value they fall back to the
                      // translated text.
                      if((column_type_string != null) && column.StartsWith("-")) {
                        string coll_name = "";
                        string coll_val = null;
                        if(line.item is FTComponent) {
                          coll_name = ((FTComponent)line.item).DKI.part_nr;
                          if(((FTComponent)line.item).DKI.ResolvedPart == null) {	// only ask the catalog IF we couldn't resolve the part through the references!
                            coll_val = LookupDkiField(column_type_string, coll_name, catalog);
                          }
                        } else if(line.item is FTLine) {
                          coll_name = ((FTLine)line.item).DKI.part_nr;
                          if(((FTLine)line.item).DKI.ResolvedPart == null) { // only ask the catalog IF we couldn't resolve the part through the references!
                            coll_val = LookupDkiField(column_type_string, coll_name, catalog);
                          }
                        }
                        if(coll_val != null) {
                          entry[column_target_index] = coll_val;
                        } else {
                          if((translations != null) && translations.Texts.ContainsKey(clean_column))
                            entry[column_target_index] = translations.Texts[clean_column].Trim(new char[] { '\t' });
                        }
                      }

                      // A different non-empty value already in this cell is a conflict. Every
                      // column name mapped to that cell is flagged. With CatalogPriority on the
                      // label, the earlier value is kept and this value is not counted.
                      if(!user_attribs_override_catalog_data && !string.IsNullOrEmpty(old_column_target_string) && old_column_target_string != entry[column_target_index]) {
                        foreach(string column_id in column_indices.Keys) {
                          if(column_indices[column_id] == column_target_index) {
                            conflict_columns[column_id] = true;
                          }
                        }
                        if(abort_on_double_entries) return false;
                        if(circ.binding_list.labels[column_idx].CatalogPriority) {	// catalog data gets higher prio ?
                          entry[column_target_index] = old_column_target_string;
                          column_idx++;
                          continue;
                        }
                      }
                      // def_values counts the cells filled, and a row with none is dropped unless
                      // a Number column exists.
                      def_values++;
                      if(group_entries) {
                        string identifier = column_type_string != null ? column_type_string : text;
                        if(identifier != null) {
                          // Description and title location are left out of the grouping key, so
                          // items that differ only there still merge. Their texts are appended to
                          // the merged row instead.
                          if(identifier == FTConst.Description)
                            description_index = column_idx;
                          else if(identifier == "~TitleLocation")
                            title_location_index = column_idx;
                          else
                            user_values[column_target_index] = (identifier.StartsWith("~") ? SharedResources.TransDoc(identifier, lang, false) : identifier) + column;
                        }
                      }
                    }
                  }
                }
              }

              column_idx++;
            }

            // The grouping key joins the values per target column, and null joins as empty.
            // Example: values "A" and null give "A+".
            string id = string.Join("+", user_values);

            // On a merge, no new row is added. The existing row's quantity goes up by one, for
            // example "1" to "2".
            if(group_entries && entries_by_id.ContainsKey(id)) {
              string[] em = (string[])entries_by_id[id];
              if(column_indices.ContainsKey(FTConst.TotalQuantity)) {		// found total_qty_index
                int total_qty_index = column_indices[FTConst.TotalQuantity];
                if(total_qty_index >= 0 && total_qty_index < header_count) {
                  em[total_qty_index] = (int.Parse(em[total_qty_index]) + 1) + "";
                }
              }
              if(column_indices.ContainsKey(FTConst.Description)) {	// found descr_index
                int descr_index = column_indices[FTConst.Description];
                if(descr_index >= 0 && descr_index < header_count && description_index >= 0 && description_index < line.columns.Length) {
                  string description = line.columns[description_index];
                  // Descriptions are added comma-separated without their marker character.
                  em[descr_index] += (description == null || description.Length < 1 ? "" : ", " + description.Substring(1));
                }
              }
              if(column_indices.ContainsKey("~TitleLocation")) { // found title location index
                int title_location_column_target_index = column_indices["~TitleLocation"];
                if(title_location_column_target_index >= 0 && title_location_column_target_index < header_count && title_location_index >= 0 && title_location_index < line.columns.Length) {
                  string title_location = line.columns[title_location_index];
                  em[title_location_column_target_index] += (title_location == null || title_location.Length < 1 ? "" : ", " + title_location.Substring(1));
                }
              }
            } else {
              // A new row gets quantity "1" and is stored under its key even when grouping is off.
              // In that case the stored key is never used for merging.
              if((def_values > 0) || column_indices.ContainsKey(FTConst.Number)) {
                if(column_indices.ContainsKey(FTConst.TotalQuantity)) {		// found total_qty_index
                  int total_qty_index = column_indices[FTConst.TotalQuantity];
                  if(total_qty_index >= 0 && total_qty_index < header_count) {
                    entry[total_qty_index] = "1";
                  }
                }

                table.Add(entry);
                entries_by_id[id] = entry;

                if(column_indices.ContainsKey(FTConst.Position)) {		// found pos_index
                  int pos_index = column_indices[FTConst.Position];
                  if(pos_index >= 0 && pos_index < header_count) {
                    // The position is the 1-based count of rows in the shared table, including
                    // rows from earlier circuits.
                    entry[pos_index] = (table.Count + "");
                  }
                }
              }
            }
          }
        }
      } catch {
        // do nothing!
      }

      return true;
    }

    /// <summary>
    /// Returns the same list it receives; change is true if any sync step reported a change. The
    /// language steps run only with the CustomLanguages feature, and the circuit step runs only
    /// with both translations and a circuit.
    /// </summary>
    public static ComponentList<FTComponent> SyncComponentChanges(ComponentList<FTComponent> comps, FTCircuit ref_circ, FTProject prj, string catalog_name, List<XMLInOut.DkiDbStruct> catalog_entries, SharedResources.TranslationTable translations, out bool change, BackgroundWorker worker) {
      change = false;

      // A null list or a pending cancellation skips every step and leaves change false.
      if(comps == null || (worker != null && worker.CancellationPending)) {
        return comps;
      }

      change = _f2e58_(comps, catalog_entries, catalog_name, worker);
      if(SharedResources.IsFeatureEnabled(SharedResources.Features.CustomLanguages)) {
        change |= _f2e58_(comps, ref_circ, prj, translations, worker);
        if(translations != null && ref_circ != null) {
          change |= ref_circ._f2e20_(translations, prj);
        }
      }
      return comps;
    }

    public static ComponentList<FTComponent> ValidateComponents(ComponentList<FTComponent> comps, FTCircuit circ, FTKB FtKb, BackgroundWorker worker) {
      if(comps == null || (worker != null && worker.CancellationPending)) {
        return comps;
      } else {
        return comps;
      }
    }

    public static double[] ComputeLoads(ComponentList<FTComponent> comps, FTCircuit circ, BackgroundWorker worker) {
      double[] data = null;
      return data;
    }
    #endregion methods
  }
}
