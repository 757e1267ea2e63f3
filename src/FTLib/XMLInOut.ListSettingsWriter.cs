/*
 * Serializes several kinds of list and table settings into the shared `output` XML writer. Most
 * Ser_ methods here open one _f459a_ element and give it a name attribute _f4576_. That name is
 * the caller's file name, or the constant _f48e3_ for management data. They then add optional
 * children and close the element, so the caller must already have a parent element open.
 * Ser_EndDesignationList and Ser_DisplayFileList instead write fragments into whatever element is
 * open. Values are usually written only when they differ from a default: either a literal such as
 * 10f, Color.Black or Color.LightGray, or the matching field of a freshly constructed instance
 * kept in a local named _init.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Drawing;
#pragma warning disable IDE0017
#pragma warning disable IDE0063
#pragma warning disable IDE0066

namespace FTLib
{
    public partial class XMLInOut
    {
#region Envelope

        /// <summary>
        /// 回路図情報を記録する
        /// </summary>
        /// <param name="get_data"> 取得する項目群 </param>
        /// <param name="get_file_name"> 取得するファイル名 </param>
        private void Ser_EnvelopeExport(FTCircuit.SelectedAttribsList get_data, string get_file_name)
        {
            // The default-constructed list is the baseline: when TitleBlockEqual finds no
            // difference between it and get_data, nothing at all is written for this list. Its
            // rows_per_page later serves as the default for that attribute.
            FTCircuit.SelectedAttribsList _init = new FTCircuit.SelectedAttribsList();
            if (!FTCompare.TitleBlockEqual(_init, get_data))
            {
                // From here the method writes one _f459a_ element. It holds flag attributes, then
                // in order an optional circuit list, the formatting element, an optional column
                // list and optional header texts.
                WriteStartElem(_f459a_);
                WriteStringAttribute(_f4576_, get_file_name);

                // Only the true state of show_first_column is written; when it is false the
                // attribute is left out.
                if (get_data.show_first_column)
                {
                    XMLWriteAttribute(_f469d_, get_data.show_first_column);
                }
                if (get_data.group_rows)
                {
                    // Grouping is recorded as the fixed string _f469f_ rather than as a boolean,
                    // and only when grouping is on.
                    WriteStringAttribute(_f469e_, _f469f_);
                }
                // A null sort column writes neither the column nor the direction, so
                // sort_descending on its own leaves no trace in the output.
                if (get_data.sort_column != null)
                {
                    WriteStringAttribute(_f46a3_, get_data.sort_column);
                    if (get_data.sort_descending)
                    {
                        WriteStringAttribute(_f46a4_, _f46a5_);
                    }
                }
                // Written only when false, so the value that reaches the file here is always
                // false.
                if (!get_data.user_attribs_override_catalog_data)
                {
                    XMLWriteAttribute(_f46ed_, get_data.user_attribs_override_catalog_data);
                }
                if (!get_data.auto_update)
                {
                    // The attribute holds the negation of auto_update and is written only when
                    // auto_update is false, so it only ever appears as true: auto_update = false
                    // writes _f4725_ = true, and auto_update = true writes nothing.
                    XMLWriteAttribute(_f4725_, !get_data.auto_update);
                }

                // this_circuit writes no circuit element. all_circuits writes a _f4613_ element
                // marked _f465f_ = _f4660_. Any other selection writes one _f4616_ child per
                // title, but only when there is at least one title; otherwise no circuit element
                // appears.
                if (get_data.selection != FTCircuit.SelectedAttribsList.CircuitSelection.this_circuit)
                {
                    if (get_data.selection == FTCircuit.SelectedAttribsList.CircuitSelection.all_circuits)
                    {
                        WriteStartElem(_f4613_);
                        WriteStringAttribute(_f465f_, _f4660_);
                        // Closes the all-circuits _f4613_ element, which has no children.
                        output.WriteEndElement();
                    }
                    else if (get_data.TitleCount() > 0 && get_data.titles != null)
                    {
                        WriteStartElem(_f4613_);
                        int n = 0;
                        // Circuit ids are paired with titles by position, and only when both lists
                        // have the same length. Three titles and three ids give each title the id
                        // at its own index; three titles and two ids write the titles alone. n
                        // advances only when an id is written.
                        List<long> ts = get_data.circuit_ids;
                        bool wdt = ts != null && ts.Count == get_data.titles.Count;
                        foreach (string dc in get_data.titles)
                        {
                            WriteStartElem(_f4616_);
                            WriteStringAttribute(_f459d_, dc);
                            if (wdt)
                            {
                                XMLWriteAttribute(_f4599_, ts[n++]);
                            }

                            output.WriteEndElement();
                        }
                        // Closes the _f4613_ list after its last _f4616_ child.
                        output.WriteEndElement();
                    }
                }

#region formatting
                // The formatting element is written even when every value matches its default, in
                // which case it carries no attributes at all.
                WriteStartElem(_f461f_);
                // The font name is compared with the constant _f456b_, not with _init.font_name as
                // the other table writers in this class do.
                if (get_data.font_name != _f456b_)
                {
                    WriteStringAttribute(_f456a_, get_data.font_name);
                }
                // The default size here is the literal 10f, compared through FTCompare.IsEqual;
                // only a different size is written.
                if (!FTCompare.IsEqual(get_data.font_size, 10f))
                {
                    XMLWriteAttribute(_f4555_, get_data.font_size);
                }
                if (get_data.font_style != FontStyle.Regular)
                {
                    XMLWriteAttribute(_f4550_, get_data.font_style);
                }
                // Colour defaults for this list are literals: Black for text and frame, LightGray
                // for the header background.
                if (!FTCompare.ColorEqual(get_data.fore_color, Color.Black))
                {
                    XMLWriteAttribute(_f4548_, get_data.fore_color);
                }
                // Leading above and below are each written only when FTCompare.IsZero says they
                // are not zero.
                if (!FTCompare.IsZero(get_data.leading_above))
                {
                    XMLWriteAttribute(_f46a8_, get_data.leading_above);
                }
                if (!FTCompare.IsZero(get_data.leading_below))
                {
                    XMLWriteAttribute(_f46a9_, get_data.leading_below);
                }
                if (!FTCompare.ColorEqual(get_data.frame_color, Color.Black))
                {
                    XMLWriteAttribute(_f454f_, get_data.frame_color);
                }
                if (!FTCompare.ColorEqual(get_data.header_bg_color, Color.LightGray))
                {
                    XMLWriteAttribute(_f4558_, get_data.header_bg_color);
                }
                // header_on is written only when false and wrap_text only when true, so each
                // attribute, when present, holds the non-default value.
                if (!get_data.header_on)
                {
                    XMLWriteAttribute(_f46aa_, get_data.header_on);
                }
                if (get_data.wrap_text)
                {
                    XMLWriteAttribute(_f46ab_, get_data.wrap_text);
                }
                // The row count default comes from _init, the same instance used in the
                // TitleBlockEqual test.
                if (get_data.rows_per_page != _init.rows_per_page)
                {
                    XMLWriteAttribute(_f45e5_, get_data.rows_per_page);
                }
                // Both display flags share the one attribute _f4521_ as a comma-separated list.
                // Both set gives the value of _f4525_, then ", ", then the value of _f4528_; one
                // set gives that value alone; neither leaves the attribute out.
                if (get_data.header_visible && get_data.show_in_cc_fg)
                {
                    WriteStringAttribute(_f4521_, _f4525_ + ", " + _f4528_);
                }
                else if (get_data.header_visible)
                {
                    WriteStringAttribute(_f4521_, _f4525_);
                }
                else if (get_data.show_in_cc_fg)
                {
                    WriteStringAttribute(_f4521_, _f4528_);
                }
                // Closes the formatting element before the column list, so formatting always
                // precedes columns inside _f459a_.
                output.WriteEndElement();
#endregion

                // The knowledge-base element is needed whenever the list mode is not ListAll or
                // any attributes are listed. Once the element is written, _f465f_ is always
                // present inside it; ListAll is written as _f4660_, which the reader (_f48b7_)
                // takes back as ListAll.
                if (get_data.list_mode != FTCircuit.SelectedAttribsList.ListMode.ListAll || get_data.SelectedAttribCount() > 0)
                {
                    WriteStartElem(_f45df_);
                    // ListSelectedAttribs maps to _f4661_; every mode other than ListAll and
                    // ListSelectedAttribs maps to _f4662_.
                    if (get_data.list_mode == FTCircuit.SelectedAttribsList.ListMode.ListAll)
                    {
                        WriteStringAttribute(_f465f_, _f4660_);
                    }
                    else if (get_data.list_mode == FTCircuit.SelectedAttribsList.ListMode.ListSelectedAttribs)
                    {
                        WriteStringAttribute(_f465f_, _f4661_);
                    }
                    else
                    {
                        WriteStringAttribute(_f465f_, _f4662_);
                    }

                    // Children describe columns: first each selected attribute in list order, then
                    // any width entry whose key is not selected. For example, selected [A, B] with
                    // widths {B: 40, C: 25, D: 0} writes A without a width, B with width 40, C
                    // with width 25 and _f462f_ false, and skips D.
                    if (get_data.SelectedAttribCount() > 0 || get_data.ColumnWidthCount() > 0)
                    {
                        if (get_data.SelectedAttribCount() > 0)
                        {
                            foreach (string key in get_data.selected_attribs)
                            {
                                WriteStartElem(_f45de_);
                                WriteStringAttribute(_f45ee_, key);

                                // A width is attached only for a key present in the map with a
                                // positive value; zero and negative widths are dropped.
                                if (get_data.parts_list_column_width != null && get_data.parts_list_column_width.ContainsKey(key))
                                {
                                    int width = get_data.parts_list_column_width[key];
                                    if (width > 0)
                                    {
                                        XMLWriteAttribute(_f4554_, width);
                                    }
                                }
                                output.WriteEndElement();
                            }
                        }

                        if (get_data.ColumnWidthCount() > 0)
                        {
                            // Width-only columns are keys missing from selected_attribs, or every
                            // key when selected_attribs is null. Like selected columns, they are
                            // written only with a positive width.
                            foreach (string key in get_data.parts_list_column_width.Keys)
                            {
                                if (get_data.selected_attribs == null || !get_data.selected_attribs.Contains(key))
                                {
                                    int width = get_data.parts_list_column_width[key];
                                    if (width > 0)
                                    {
                                        WriteStartElem(_f45de_);
                                        WriteStringAttribute(_f45ee_, key);
                                        XMLWriteAttribute(_f4554_, width);
                                        // Marks the width-only column with _f462f_ = false, the
                                        // same attribute Ser_ManageItem writes for a hidden item.
                                        XMLWriteAttribute(_f462f_, false);
                                        output.WriteEndElement();
                                    }
                                }
                            }
                        }
                    }
                    // Closes _f45de_ after its column children; a ListAll list with no selected
                    // attributes never reaches this block.
                    output.WriteEndElement();
                }
                // Header texts go in their own child element as content written by WriteString; a
                // null value omits the element.
                if (get_data.header_texts != null)
                {
                    WriteStartElem(_f46a7_);
                    WriteString(_f4568_, get_data.header_texts);
                    output.WriteEndElement();
                }
                // Closes the _f459a_ element opened at the start of the non-default branch.
                output.WriteEndElement();
            }
        }

        // 管理情報ファイルを記録する
        private void Ser_ManageItem(ManagementFile.Management fm)
        {
            // Unlike the other writers, the name attribute here is the constant _f48e3_ rather
            // than a file name supplied by the caller.
            WriteStartElem(_f459a_);
            XMLWriteAttribute(_f4576_, _f48e3_);
            // Each flag is written only in its non-default state: ReadOnly when true, EnabledWrite
            // when false.
            if (fm.ReadOnly)
            {
                XMLWriteAttribute(_f4625_, fm.ReadOnly);
            }

            if (!fm.EnabledWrite)
            {
                XMLWriteAttribute(_f48bf_, fm.EnabledWrite);
            }

            // Password is written only when it is non-empty.
            if (!string.IsNullOrEmpty(fm.Password))
            {
                XMLWriteAttribute(_f48be_, fm.Password);
            }

            // The key attribute is written only when non-empty and when fm.GetAttribute returns
            // something for that name; a key naming nothing is dropped.
            if (!string.IsNullOrEmpty(fm.KeyAttribute) && fm.GetAttribute(fm.KeyAttribute) != null)
            {
                XMLWriteAttribute(_f4585_, fm.KeyAttribute);
            }
            foreach (ManagementFile.Management.Item sma in fm.Items)
            {
                // Each item becomes a _f48c0_ child; Title, TextColor, BackColor and Shift are
                // written whatever their values.
                WriteStartElem(_f48c0_);

                XMLWriteAttribute(_f48c2_, sma.Title);
                // Title_c and Comment are written only when non-empty; Visible and Enabled below
                // only when false.
                if (!string.IsNullOrEmpty(sma.Title_c))
                {
                    XMLWriteAttribute(_f4612_, sma.Title_c);
                }
                if (!string.IsNullOrEmpty(sma.Comment))
                {
                    XMLWriteAttribute(_f4624_, sma.Comment);
                }
                if (!sma.Visible)
                {
                    XMLWriteAttribute(_f462f_, sma.Visible);
                }
                if (!sma.Enabled)
                {
                    XMLWriteAttribute(_f48c1_, sma.Enabled);
                }
                XMLWriteAttribute(_f48c5_, sma.TextColor);
                XMLWriteAttribute(_f48c6_, sma.BackColor);
                XMLWriteAttribute(_f48c7_, sma.Shift);
                // A negative value means unset for Width and MaxLength: -1 is omitted while 0 is
                // written.
                if (sma.Width >= 0)
                {
                    XMLWriteAttribute(_f48c8_, sma.Width);
                }
                if (sma.MaxLength >= 0)
                {
                    XMLWriteAttribute(_f48c9_, sma.MaxLength);
                }
                foreach (ManagementFile.Management.Item.KBItem kbi in sma.KBItems)
                {
                    // Each KB item becomes a _f48c3_ child of the item, holding its id, its count
                    // and any parameters.
                    WriteStartElem(_f48c3_);

                    // The id is written as the character 'O' followed by the number's text, so ID
                    // 123 becomes "O123". A char plus a string concatenates rather than adding.
                    XMLWriteAttribute(_f45cf_, 'O' + kbi.ID.ToString());
                    XMLWriteAttribute(_f48c4_, kbi.ItemCount);

                    // Parameters go one at a time to Ser_ManageItemDic, in the dictionary's value
                    // order; a null or empty Params writes none.
                    if (kbi.Params != null && kbi.Params.Count > 0)
                    {
                        foreach (FTKB.FTClass.FTParameter p in kbi.Params.Values)
                        {
                            Ser_ManageItemDic(p);
                        }
                    }
                    output.WriteEndElement();
                }
                // Closes the _f48c0_ item; the WriteEndElement after the loop closes _f459a_.
                output.WriteEndElement();
            }
            output.WriteEndElement();
        }

        // 指定された終端記号・端子台の一覧の型を記録する
        private void Ser_EndDesignationList(List<FTCircuit.EndDesignation> endde_list)
        {
            // A null or empty list writes nothing. No wrapping element is opened: each entry
            // becomes a _f45de_ element directly inside whatever element the caller has open.
            if ((endde_list != null) && (endde_list.Count > 0))
            {
                // Any exception in the loop is caught and ignored, so the remaining entries are
                // not written and the caller is not told.
                try
                {
                    foreach (FTCircuit.EndDesignation d in endde_list)
                    {
                        // An entry is skipped only when it is both hidden and default; a shown
                        // entry or any non-default entry is written.
                        if ((d.show) || !d.is_default)
                        {
                            WriteStartElem(_f45de_);
                            // is_attribute picks which attribute carries the name. _f45ee_ is the
                            // one used for column keys in Ser_EnvelopeExport; _f45cf_ is the one
                            // Ser_ManageItem uses for KB ids.
                            if (d.is_attribute)
                            {
                                XMLWriteAttribute(_f45ee_, d.name);
                            }
                            else
                            {
                                XMLWriteAttribute(_f45cf_, d.name);
                            }
                            // show is written only when true.
                            if (d.show)
                            {
                                XMLWriteAttribute(_f472d_, d.show);
                            }

                            // Ser_DeDic_EndDesignation writes this entry's designations before the
                            // position attribute.
                            Ser_DeDic_EndDesignation(d.designations);
                            // Position S is the default and is left out; any other position is
                            // written.
                            if (d.pos != DesignationPos.S)
                            {
                                XMLWriteAttribute(_f460e_, d.pos);
                            }

                            output.WriteEndElement();
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 端子接続table情報を記録する
        /// </summary>
        /// <param name="term_assign_data"> 取得する端子接続table情報 </param>
        /// <param name="get_file_name"> 取得するファイル名 </param>
        private void Ser_TermSelectOutput(FTCircuit.GenericAttribs term_assign_data, string get_file_name)
        {
            // Defaults come from a fresh GenericAttribs, so its constructor decides which
            // formatting values this method omits.
            FTCircuit.GenericAttribs _init = new FTCircuit.GenericAttribs();
            WriteStartElem(_f459a_);
            WriteStringAttribute(_f4576_, get_file_name);

            // The reference child is written when a name is set, and reference_id is then written
            // whatever its value. Ser_CableSelectOutput, by contrast, drops an id that is not
            // positive.
            if (!string.IsNullOrEmpty(term_assign_data.reference_name))
            {
                WriteStartElem(_f4650_);
                WriteStringAttribute(_f45e0_, term_assign_data.reference_name);
                XMLWriteAttribute(_f4590_, term_assign_data.reference_id);

                output.WriteEndElement();
            }

            // The template is stored as an attribute of its own child element, and only when
            // non-empty.
            if (!string.IsNullOrEmpty(term_assign_data.template))
            {
                WriteStartElem(_f4615_);
                WriteStringAttribute(_f4614_, term_assign_data.template);

                output.WriteEndElement();
            }

#region formatting
            // Font, colours and row count are compared with the same fields of _init.
            WriteStartElem(_f461f_);
            if (term_assign_data.font_name != _init.font_name)
            {
                WriteStringAttribute(_f456a_, term_assign_data.font_name);
            }
            if (!FTCompare.IsEqual(term_assign_data.font_size, _init.font_size))
            {
                XMLWriteAttribute(_f4555_, term_assign_data.font_size);
            }
            if (term_assign_data.font_style != _init.font_style)
            {
                XMLWriteAttribute(_f4550_, term_assign_data.font_style);
            }
            if (!FTCompare.ColorEqual(term_assign_data.fore_color, _init.fore_color))
            {
                XMLWriteAttribute(_f4548_, term_assign_data.fore_color);
            }
            // Leading is tested against zero rather than against _init.
            if (!FTCompare.IsZero(term_assign_data.leading_above))
            {
                XMLWriteAttribute(_f46a8_, term_assign_data.leading_above);
            }
            if (!FTCompare.IsZero(term_assign_data.leading_below))
            {
                XMLWriteAttribute(_f46a9_, term_assign_data.leading_below);
            }
            if (!FTCompare.ColorEqual(term_assign_data.frame_color, _init.frame_color))
            {
                XMLWriteAttribute(_f454f_, term_assign_data.frame_color);
            }
            if (!FTCompare.ColorEqual(term_assign_data.header_bg_color, _init.header_bg_color))
            {
                XMLWriteAttribute(_f4558_, term_assign_data.header_bg_color);
            }
            // This writer has no wrap_text attribute; header_on is written only when false.
            if (!term_assign_data.header_on)
            {
                XMLWriteAttribute(_f46aa_, term_assign_data.header_on);
            }
            if (term_assign_data.rows_per_page != _init.rows_per_page)
            {
                XMLWriteAttribute(_f45e5_, term_assign_data.rows_per_page);
            }
            // Same combined _f4521_ encoding as in Ser_EnvelopeExport.
            if (term_assign_data.header_visible && term_assign_data.show_in_cc_fg)
            {
                WriteStringAttribute(_f4521_, _f4525_ + ", " + _f4528_);
            }
            else if (term_assign_data.header_visible)
            {
                WriteStringAttribute(_f4521_, _f4525_);
            }
            else if (term_assign_data.show_in_cc_fg)
            {
                WriteStringAttribute(_f4521_, _f4528_);
            }
            output.WriteEndElement();

#endregion
            // Closes _f459a_; the element order is reference, template, formatting.
            output.WriteEndElement();
        }

        /// <summary>
        /// 電線接続table情報を記録する
        /// </summary>
        /// <param name="cable_map_data"> 取得する電線接続table情報 </param>
        /// <param name="get_file_name"> 取得するファイル名 </param>
        private void Ser_CableSelectOutput(FTCircuit.CircuitAttribs cable_map_data, string get_file_name)
        {
            // Same layout as Ser_TermSelectOutput without the template child: an optional source
            // child, then formatting compared with a fresh CircuitAttribs.
            FTCircuit.CircuitAttribs _init = new FTCircuit.CircuitAttribs();
            WriteStartElem(_f459a_);
            WriteStringAttribute(_f4576_, get_file_name);

            if (!string.IsNullOrEmpty(cable_map_data.source_name))
            {
                WriteStartElem(_f45aa_);
                WriteStringAttribute(_f45e0_, cable_map_data.source_name);
                // source_id is written only when greater than zero; 0 or a negative id is omitted
                // while the name stays.
                if (cable_map_data.source_id > 0L)
                {
                    XMLWriteAttribute(_f4590_, cable_map_data.source_id);
                }

                output.WriteEndElement();
            }

#region formatting
            // Formatting follows the same rules as Ser_TermSelectOutput: _init fields, zero
            // leading, header_on only when false.
            WriteStartElem(_f461f_);
            if (cable_map_data.font_name != _init.font_name)
            {
                WriteStringAttribute(_f456a_, cable_map_data.font_name);
            }
            if (!FTCompare.IsEqual(cable_map_data.font_size, _init.font_size))
            {
                XMLWriteAttribute(_f4555_, cable_map_data.font_size);
            }
            if (cable_map_data.font_style != _init.font_style)
            {
                XMLWriteAttribute(_f4550_, cable_map_data.font_style);
            }
            if (!FTCompare.ColorEqual(cable_map_data.fore_color, _init.fore_color))
            {
                XMLWriteAttribute(_f4548_, cable_map_data.fore_color);
            }
            if (!FTCompare.IsZero(cable_map_data.leading_above))
            {
                XMLWriteAttribute(_f46a8_, cable_map_data.leading_above);
            }
            if (!FTCompare.IsZero(cable_map_data.leading_below))
            {
                XMLWriteAttribute(_f46a9_, cable_map_data.leading_below);
            }
            if (!FTCompare.ColorEqual(cable_map_data.frame_color, _init.frame_color))
            {
                XMLWriteAttribute(_f454f_, cable_map_data.frame_color);
            }
            if (!FTCompare.ColorEqual(cable_map_data.header_bg_color, _init.header_bg_color))
            {
                XMLWriteAttribute(_f4558_, cable_map_data.header_bg_color);
            }
            if (!cable_map_data.header_on)
            {
                XMLWriteAttribute(_f46aa_, cable_map_data.header_on);
            }
            if (cable_map_data.rows_per_page != _init.rows_per_page)
            {
                XMLWriteAttribute(_f45e5_, cable_map_data.rows_per_page);
            }
            // Same combined _f4521_ encoding as in Ser_EnvelopeExport.
            if (cable_map_data.header_visible && cable_map_data.show_in_cc_fg)
            {
                WriteStringAttribute(_f4521_, _f4525_ + ", " + _f4528_);
            }
            else if (cable_map_data.header_visible)
            {
                WriteStringAttribute(_f4521_, _f4525_);
            }
            else if (cable_map_data.show_in_cc_fg)
            {
                WriteStringAttribute(_f4521_, _f4528_);
            }
            output.WriteEndElement();

#endregion
            // Closes _f459a_ after the formatting element.
            output.WriteEndElement();
        }

        /// <summary>
        /// 電線一覧情報を記録する
        /// </summary>
        /// <param name="cable_list_data"> 取得する電線一覧情報 </param>
        /// <param name="get_file_name"> 取得するファイル名 </param>
        private void Ser_CableListOutput(FTCircuit.CableList cable_list_data, string get_file_name)
        {
            FTCircuit.CableList _init = new FTCircuit.CableList();
            WriteStartElem(_f459a_);
            WriteStringAttribute(_f4576_, get_file_name);

            // Circuit coverage follows the same three-way rule as in Ser_EnvelopeExport, read from
            // covered_circuits.
            if (cable_list_data.covered_circuits.selection != FTCircuit.FlexListAttribs.CircuitSelection.this_circuit)
            {
                if (cable_list_data.covered_circuits.selection == FTCircuit.FlexListAttribs.CircuitSelection.all_circuits)
                {
                    WriteStartElem(_f4613_);
                    WriteStringAttribute(_f465f_, _f4660_);

                    output.WriteEndElement();
                }
                else
                {
                    // The title list is delegated to Ser_DisplayFileList, which writes nothing
                    // when there are no titles.
                    Ser_DisplayFileList(cable_list_data.covered_circuits);
                }
            }

#region formatting
            // Formatting defaults come from a fresh CableList; leading is tested against zero.
            WriteStartElem(_f461f_);
            if (cable_list_data.font_name != _init.font_name)
            {
                WriteStringAttribute(_f456a_, cable_list_data.font_name);
            }

            if (!FTCompare.IsEqual(cable_list_data.font_size, _init.font_size))
            {
                XMLWriteAttribute(_f4555_, cable_list_data.font_size);
            }

            if (cable_list_data.font_style != _init.font_style)
            {
                XMLWriteAttribute(_f4550_, cable_list_data.font_style);
            }

            if (!FTCompare.ColorEqual(cable_list_data.fore_color, _init.fore_color))
            {
                XMLWriteAttribute(_f4548_, cable_list_data.fore_color);
            }

            if (!FTCompare.IsZero(cable_list_data.leading_above))
            {
                XMLWriteAttribute(_f46a8_, cable_list_data.leading_above);
            }
            if (!FTCompare.IsZero(cable_list_data.leading_below))
            {
                XMLWriteAttribute(_f46a9_, cable_list_data.leading_below);
            }

            if (!FTCompare.ColorEqual(cable_list_data.frame_color, _init.frame_color))
            {
                XMLWriteAttribute(_f454f_, cable_list_data.frame_color);
            }

            if (!FTCompare.ColorEqual(cable_list_data.header_bg_color, _init.header_bg_color))
            {
                XMLWriteAttribute(_f4558_, cable_list_data.header_bg_color);
            }

            if (!cable_list_data.header_on)
            {
                XMLWriteAttribute(_f46aa_, cable_list_data.header_on);
            }

            if (cable_list_data.rows_per_page != _init.rows_per_page)
            {
                XMLWriteAttribute(_f45e5_, cable_list_data.rows_per_page);
            }

            // Same combined _f4521_ encoding as in Ser_EnvelopeExport.
            if (cable_list_data.header_visible && cable_list_data.show_in_cc_fg)
            {
                WriteStringAttribute(_f4521_, _f4525_ + ", " + _f4528_);
            }
            else if (cable_list_data.header_visible)
            {
                WriteStringAttribute(_f4521_, _f4525_);
            }
            else if (cable_list_data.show_in_cc_fg)
            {
                WriteStringAttribute(_f4521_, _f4528_);
            }
            output.WriteEndElement();

#endregion
            // Closes _f459a_; children are coverage, then formatting.
            output.WriteEndElement();
        }

        /// <summary>
        /// 展開対象一覧を記録する
        /// </summary>
        /// <param name="display_file_list"> 取得する展開対象一覧情報 </param>
        private void Ser_DisplayFileList(FTCircuit.FlexListAttribs display_file_list)
        {
            // With no titles nothing is written, not even an empty _f4613_.
            if (display_file_list.TitleCount() > 0)
            {
                WriteStartElem(_f4613_);
                // An exception while writing titles is swallowed, and the closing WriteEndElement
                // after the catch still runs.
                try
                {
                    int n = 0;
                    List<long> ts = display_file_list.circuit_ids;
                    // Ids are attached only when circuit_ids has exactly one entry per title. n
                    // advances only when an id is written, so title k gets circuit_ids[k].
                    bool wdt = ts != null && ts.Count == display_file_list.titles.Count;
                    foreach (string dc in display_file_list.titles)
                    {
                        WriteStartElem(_f4616_);
                        WriteStringAttribute(_f459d_, dc);
                        if (wdt)
                        {
                            XMLWriteAttribute(_f4599_, ts[n++]);
                        }

                        output.WriteEndElement();
                    }
                }
                catch
                {
                }
                // Closes the _f4613_ list opened above.
                output.WriteEndElement();
            }
        }

        /// <summary>
        /// 接続一覧情報を記録する
        /// </summary>
        /// <param name="connection_list_data"> 取得する接続一覧情報 </param>
        /// <param name="get_file_name"> 取得するファイル名 </param>
        private void Ser_ConnectionListOutput(FTCircuit.ConnectionList connection_list_data, string get_file_name)
        {
            // Combines the template child of Ser_TermSelectOutput with the coverage rule of
            // Ser_CableListOutput; the child order is template, coverage, formatting.
            FTCircuit.ConnectionList _init = new FTCircuit.ConnectionList();
            WriteStartElem(_f459a_);
            WriteStringAttribute(_f4576_, get_file_name);

            if (!string.IsNullOrEmpty(connection_list_data.template))
            {
                WriteStartElem(_f4615_);
                WriteStringAttribute(_f4614_, connection_list_data.template);

                output.WriteEndElement();
            }

            if (connection_list_data.covered_circuits.selection != FTCircuit.FlexListAttribs.CircuitSelection.this_circuit)
            {
                if (connection_list_data.covered_circuits.selection == FTCircuit.FlexListAttribs.CircuitSelection.all_circuits)
                {
                    WriteStartElem(_f4613_);
                    WriteStringAttribute(_f465f_, _f4660_);

                    output.WriteEndElement();
                }
                else
                {
                    // Non-all selections delegate to Ser_DisplayFileList, so an empty title list
                    // writes no coverage element.
                    Ser_DisplayFileList(connection_list_data.covered_circuits);
                }
            }

#region formatting
            // Formatting defaults come from a fresh ConnectionList.
            WriteStartElem(_f461f_);
            if (connection_list_data.font_name != _init.font_name)
            {
                WriteStringAttribute(_f456a_, connection_list_data.font_name);
            }
            if (!FTCompare.IsEqual(connection_list_data.font_size, _init.font_size))
            {
                XMLWriteAttribute(_f4555_, connection_list_data.font_size);
            }
            if (connection_list_data.font_style != _init.font_style)
            {
                XMLWriteAttribute(_f4550_, connection_list_data.font_style);
            }
            if (!FTCompare.ColorEqual(connection_list_data.fore_color, _init.fore_color))
            {
                XMLWriteAttribute(_f4548_, connection_list_data.fore_color);
            }
            if (!FTCompare.IsZero(connection_list_data.leading_above))
            {
                XMLWriteAttribute(_f46a8_, connection_list_data.leading_above);
            }
            if (!FTCompare.IsZero(connection_list_data.leading_below))
            {
                XMLWriteAttribute(_f46a9_, connection_list_data.leading_below);
            }
            if (!FTCompare.ColorEqual(connection_list_data.frame_color, _init.frame_color))
            {
                XMLWriteAttribute(_f454f_, connection_list_data.frame_color);
            }
            if (!FTCompare.ColorEqual(connection_list_data.header_bg_color, _init.header_bg_color))
            {
                XMLWriteAttribute(_f4558_, connection_list_data.header_bg_color);
            }
            if (!connection_list_data.header_on)
            {
                XMLWriteAttribute(_f46aa_, connection_list_data.header_on);
            }
            if (connection_list_data.rows_per_page != _init.rows_per_page)
            {
                XMLWriteAttribute(_f45e5_, connection_list_data.rows_per_page);
            }
            // Same combined _f4521_ encoding as in Ser_EnvelopeExport.
            if (connection_list_data.header_visible && connection_list_data.show_in_cc_fg)
            {
                WriteStringAttribute(_f4521_, _f4525_ + ", " + _f4528_);
            }
            else if (connection_list_data.header_visible)
            {
                WriteStringAttribute(_f4521_, _f4525_);
            }
            else if (connection_list_data.show_in_cc_fg)
            {
                WriteStringAttribute(_f4521_, _f4528_);
            }
            output.WriteEndElement();

#endregion
            // Closes _f459a_.
            output.WriteEndElement();
        }

        /// <summary>
        /// 切替table情報を記録する
        /// </summary>
        /// <param name="switching_table_data"> 取得する切替table情報 </param>
        /// <param name="get_file_name"> 取得するファイル名 </param>
        private void Ser_SwitchingTableOutput(FTCircuit.SwitchingElementsTable switching_table_data, string get_file_name)
        {
            // Formatting holds font name, size, style, text colour, line colour and the _f4521_
            // flags; rows_per_page and header_on are not written for this table.
            FTCircuit.SwitchingElementsTable _init = new FTCircuit.SwitchingElementsTable();
            WriteStartElem(_f459a_);
            WriteStringAttribute(_f4576_, get_file_name);

#region formatting
            // Font and text colour defaults come from _init.
            WriteStartElem(_f461f_);
            if (switching_table_data.font_name != _init.font_name)
            {
                WriteStringAttribute(_f456a_, switching_table_data.font_name);
            }
            if (!FTCompare.IsEqual(switching_table_data.font_size, _init.font_size))
            {
                XMLWriteAttribute(_f4555_, switching_table_data.font_size);
            }
            if (switching_table_data.font_style != _init.font_style)
            {
                XMLWriteAttribute(_f4550_, switching_table_data.font_style);
            }
            if (!FTCompare.ColorEqual(switching_table_data.fore_color, _init.fore_color))
            {
                XMLWriteAttribute(_f4548_, switching_table_data.fore_color);
            }
            // The line colour here is compared with Black instead of with _init.frame_color.
            // Switching tables have no spacing, toggle or tail-space settings.
            if (!FTCompare.ColorEqual(switching_table_data._f244_, Color.Black))
            {
                XMLWriteAttribute(_f454f_, switching_table_data._f244_);
            }
            // Same combined _f4521_ encoding as in Ser_EnvelopeExport.
            if (switching_table_data.header_visible && switching_table_data.show_in_cc_fg)
            {
                WriteStringAttribute(_f4521_, _f4525_ + ", " + _f4528_);
            }
            else if (switching_table_data.header_visible)
            {
                WriteStringAttribute(_f4521_, _f4525_);
            }
            else if (switching_table_data.show_in_cc_fg)
            {
                WriteStringAttribute(_f4521_, _f4528_);
            }
            output.WriteEndElement();

#endregion
            // Closes _f459a_ after its single formatting child.
            output.WriteEndElement();
        }

        /// <summary>
        /// フレキ一覧情報を記録する
        /// </summary>
        /// <param name="flex_list_data"> 取得するフレキ一覧情報 </param>
        /// <param name="flex_list_file_name"></param>
        private void Ser_FlexListOutput(FTCircuit.FlexList flex_list_data, string flex_list_file_name, string get_file_name)
        {
            FTCircuit.FlexList _init = new FTCircuit.FlexList();
            WriteStartElem(_f459a_);
            WriteStringAttribute(_f4576_, get_file_name);
            // The element carries two names: get_file_name as _f4576_ and flex_list_file_name as
            // _f4700_.
            WriteStringAttribute(_f4700_, flex_list_file_name);

            // Coverage is read from flexList and follows the same rule as the cable and connection
            // lists; this list writes no formatting element.
            if (flex_list_data.flexList.selection != FTCircuit.FlexListAttribs.CircuitSelection.this_circuit)
            {
                if (flex_list_data.flexList.selection == FTCircuit.FlexListAttribs.CircuitSelection.all_circuits)
                {
                    WriteStartElem(_f4613_);
                    WriteStringAttribute(_f465f_, _f4660_);

                    output.WriteEndElement();
                }
                else
                {
                    Ser_DisplayFileList(flex_list_data.flexList);
                }
            }

            // Closes _f459a_, which holds at most the coverage child.
            output.WriteEndElement();
        }

        /// <summary>
        /// 固定端子情報を記録する
        /// </summary>
        /// <param name="atatic_table_data"> 取得する固定端子情報 </param>
        /// <param name="atatic_table_file_name"></param>
        private void Ser_AtaticTableOutput(FTCircuit.Table atatic_table_data, string atatic_table_file_name, string get_file_name)
        {
            FTCircuit.Table _init = new FTCircuit.Table();
            WriteStartElem(_f459a_);
            WriteStringAttribute(_f4576_, get_file_name);
            // As in Ser_FlexListOutput, the second file name is written as _f4700_.
            WriteStringAttribute(_f4700_, atatic_table_file_name);

#region formatting
            // Formatting holds only rows_per_page, compared with a fresh Table, and the _f4521_
            // flags; an all-default table still gets an empty formatting element.
            WriteStartElem(_f461f_);
            if (atatic_table_data.rows_per_page != _init.rows_per_page)
            {
                XMLWriteAttribute(_f45e5_, atatic_table_data.rows_per_page);
            }

            // Same combined _f4521_ encoding as in Ser_EnvelopeExport.
            if (atatic_table_data.header_visible && atatic_table_data.show_in_cc_fg)
            {
                WriteStringAttribute(_f4521_, _f4525_ + ", " + _f4528_);
            }
            else if (atatic_table_data.header_visible)
            {
                WriteStringAttribute(_f4521_, _f4525_);
            }
            else if (atatic_table_data.show_in_cc_fg)
            {
                WriteStringAttribute(_f4521_, _f4528_);
            }
            output.WriteEndElement();

#endregion formatting
            // Closes _f459a_.
            output.WriteEndElement();
        }
        #endregion Envelope
    }
}
