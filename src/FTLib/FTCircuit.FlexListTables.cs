/*
 * Builds paged table content for components whose text box carries a table or a flex list. _f2fb1_
 * works out which rows belong to the circuit's current list page, exports that slice as a stream
 * through ToCirc, and imports the stream as a circuit. It then passes that circuit to _f2f9b_,
 * which replaces the component's contents. _f2fb4_ walks a component list, rebuilds each flex
 * list's circuit ids or titles from the project's circuits, and calls _f2fb5_, which evaluates the
 * list and does the same page slicing and import. Both paths rely on ref_circ.list_page_index and
 * use the placeholder circuit from _f2fb3_ when a later page has no rows. _f2fb7_ maps a
 * component's horizontal centre to a column label, and _f2fb8_ zero-pads numeric strings.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.IO;
using FTLib;
using ValdeVan.FluidTools.Table.Base;
using ValdeVan.FluidTools.FlexList.Base;
using FTLib.ListAndTables;

namespace FTLib
{
    public partial class FTCircuit
    {
        /// <summary>
        /// Returns true only when a circuit was built and passed to _f2f9b_, and false if any step
        /// throws. When rows_per_page is 0 or less, StartRow keeps whatever value
        /// ToCircExportParams starts with and no paging is applied.
        /// </summary>
        public static bool _f2fb1_(FTCircuit ref_circ, FTComponent comp, double _fea7_, FTCircuit.ComponentList<FTComponent> new_comps, SharedResources.TranslationTable translations, FTProject prj)
        {
            bool result = false;
            try
            {
                Table2D tab = comp.GraphProps.text_box._f35ad_.table;
                // The absolute scale values are taken here and later handed to _f2f9b_ as the size
                // to fit the imported circuit into.
                double w = Math.Abs(comp.GraphProps.scale_x);
                double h = Math.Abs(comp.GraphProps.scale_y);
                ToCircExportParams tps = new ToCircExportParams();
                if (comp.GraphProps.text_box._f35ad_.rows_per_page > 0)
                {
                    // This is the fallback start row if the computed start rows can't be obtained,
                    // because the empty catch below leaves it in place. For example, page 2 with
                    // 20 rows per page starts at row 40.
                    int offSetRows = ref_circ.list_page_index * comp.GraphProps.text_box._f35ad_.rows_per_page;
                    tps.StartRow = offSetRows;
                    try
                    {
                        int[] startRows = tab.CalculateStartRowsForExportOf(comp.GraphProps.text_box._f35ad_.rows_per_page);
                        if (ref_circ.list_page_index < startRows.Length)
                        {
                            tps.StartRow = startRows[ref_circ.list_page_index];
                        }
                        else
                        {
                            // A page index past the last computed page gets int.MaxValue, which
                            // skips the export below so that no table circuit is imported for this
                            // page.
                            tps.StartRow = int.MaxValue;
                        }
                    }
                    catch
                    {

                    }
                }
                FTCircuit cd = null;
                // The current page index is stored on the table holder before the export, whether
                // or not the export then happens.
                comp.GraphProps.text_box._f35ad_._f2db6_ = ref_circ.list_page_index;
                if (tps.StartRow < int.MaxValue)
                {
                    MemoryStream ms = tab.ToCirc(ref tps);
                    if (ms != null)
                    {
                        // The row count is refreshed only when ToCirc returned a stream.
                        comp.GraphProps.text_box._f35ad_.row_count = tab.Rows.Count;
                        XMLInOut xio = new XMLInOut(null);
                        xio.keep_wd_dim = true;
                        xio._f475c_ = true;
                        bool rr = xio.open_stream(ms);
                        if (rr)
                        {
                            cd = xio.Import_FT2(null, null);
                        }
                    }
                }
                // On page 0 an empty export does not trigger the placeholder, so cd can stay null
                // and the method returns false without replacing anything. NumberOfExportedRows is
                // the value ToCirc left through the ref parameter, or its initial value if the
                // export was skipped.
                if (ref_circ.list_page_index > 0 && tps.NumberOfExportedRows < 1)
                {
                    //Create an empty circuit to use instead of the previous.
                    cd = _f2fb3_(ref_circ);
                }
                if (cd != null)
                {
                    // replace old contents with new
                    _f2f9b_(ref_circ, new_comps, comp, w, h, cd, true);
                    // split text
                    foreach (FTComponent cc in new_comps)
                    {
                        // Only components in new_comps that have a text box get the flag. The flag
                        // is set after _f2f9b_ has run, so it applies to the components that call
                        // worked with.
                        if (cc.GraphProps.text_box != null)
                        {
                            cc.GraphProps.text_box._f35ac_ = true;
                        }
                    }
                    try
                    {
                        // A failure while translating is swallowed, so the method still reports
                        // success once the contents have been replaced.
                        if (translations != null)
                        {
                            cd._f12da_(translations, prj); //Translates the contained texboxes.
                        }
                    }
                    catch
                    {
                    }
                    // The update flag is cleared only on the success path, so a failed run leaves
                    // it as it was.
                    comp.GraphProps.text_box._f35ad_.update = false;

                    result = true;
                    // ok
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Builds a minimal circuit from two components: a group of type _e15b_ and a plain
        /// component. The plain component is the group's only child, has its GroupParent set to the
        /// group, and is also listed in the circuit's Components next to the group. Returns null if
        /// construction throws.
        /// </summary>
        private static FTCircuit _f2fb3_(FTCircuit ref_circ)
        {
            try
            {
                FTCircuit ct = new FTCircuit(null);
                FTComponent grp = new FTComponent(FTObject.ObjectType._e15b_);
                grp._f38a6_ = true;
                FTComponent c1 = new FTComponent(FTObject.ObjectType.Component);
                grp._f388a_ = new FTCircuit.ComponentList<FTComponent>(1, ref_circ._fea7_);
                grp._f388a_.Add(c1);
                c1.GroupParent = grp;
                ct.Components = new FTCircuit.ComponentList<FTComponent>(2, ref_circ._fea7_);
                ct.Components.Add(c1);
                ct.Components.Add(grp);
                return ct;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Does nothing unless the FlexList feature is enabled, and then returns comps unchanged.
        /// If the worker requests cancellation it returns null instead of comps, so callers must
        /// allow for a null result. Exceptions are caught per component, so one failing list does
        /// not stop the others. The components that _f2fb5_ generates are collected in tbds and
        /// appended to comps only after the loop has finished.
        /// </summary>
        private static FTCircuit.ComponentList<FTComponent> _f2fb4_(FTCircuit.ComponentList<FTComponent> comps, FTCircuit ref_circ, FTProject prj, Dictionary<string, List<XMLInOut.DkiDbStruct>> dbStructs, System.Collections.Hashtable circuitIds, SharedResources.TranslationTable translations, BackgroundWorker worker, IFlexListAdapterFactory flexListAdapterFactory)
        {
            try
            {
                FTCircuit.ComponentList<FTComponent> tbds = new FTCircuit.ComponentList<FTComponent>();
                bool has_flex_prof = SharedResources.IsFeatureEnabled(SharedResources.Features.FlexList);
                if (has_flex_prof)
                {
                    foreach (FTComponent comp in comps)
                    {
                        try
                        {
                            if (comp.GraphProps.text_box != null && comp.GraphProps.text_box.IsFlexList && comp.GraphProps.text_box._f35ae_ != null)
                            {
                                if (worker != null && worker.CancellationPending)
                                {
                                    return null;
                                }
                                // New format: circuit_ids decide the contents, and titles are
                                // rebuilt from scratch as the dotted page paths of every project
                                // circuit whose ID is in the list.
                                if (comp.GraphProps.text_box._f35ae_.flexList.circuit_ids != null)
                                {
                                    if (comp.GraphProps.text_box._f35ae_.flexList.titles == null)
                                    {
                                        comp.GraphProps.text_box._f35ae_.flexList.titles = new List<string>();
                                    }
                                    else
                                    {
                                        comp.GraphProps.text_box._f35ae_.flexList.titles.Clear();
                                    }
                                    if (prj != null && prj._f4252_ != null)
                                    {
                                        foreach (FTCircuit cs in prj._f4252_)
                                        {
                                            try
                                            {
                                                if (comp.GraphProps.text_box._f35ae_.flexList.circuit_ids.Contains(cs.ID))
                                                {
                                                    // Each circuit is wrapped in its own try, so a path
                                                    // lookup that throws skips only that circuit.
                                                    comp.GraphProps.text_box._f35ae_.flexList.titles.Add(prj._f4252_.GetDottedPagePath((cs)));
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                    }
                                    try //Trying to add the current root circuitwhen a module contains recursive references
                                    {
                                        // ref_circ is added by its _f2e24_ only when its ID is
                                        // listed and either prj is null or prj._f2dc7_(ref_circ)
                                        // is false.
                                        if (!(prj != null && prj._f2dc7_(ref_circ)) && (comp.GraphProps.text_box._f35ae_.flexList.circuit_ids.Contains(ref_circ.ID)))
                                        {
                                            comp.GraphProps.text_box._f35ae_.flexList.titles.Add(ref_circ._f2e24_);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                else  //Old list format
                                {
                                    // Old format: ids are rebuilt from titles. A circuit matches
                                    // if its dotted page path or its dotted path is among the
                                    // titles. If titles is null as well, neither list is touched,
                                    // but evaluation below still runs.
                                    if (comp.GraphProps.text_box._f35ae_.flexList.titles != null)
                                    {
                                        comp.GraphProps.text_box._f35ae_.flexList.circuit_ids = new List<long>();
                                        if (prj != null && prj._f4252_ != null)
                                        {
                                            foreach (FTCircuit cs in prj._f4252_)
                                            {
                                                try
                                                {
                                                    if (comp.GraphProps.text_box._f35ae_.flexList.titles.Contains(prj._f4252_.GetDottedPagePath((cs))))
                                                    {
                                                        comp.GraphProps.text_box._f35ae_.flexList.circuit_ids.Add(cs.ID);
                                                    }
                                                    else if (comp.GraphProps.text_box._f35ae_.flexList.titles.Contains(prj._f4252_.GetDottedPath(cs)))
                                                    {
                                                        comp.GraphProps.text_box._f35ae_.flexList.circuit_ids.Add(cs.ID);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                        try //Trying to add the current root circuitwhen a module contains recursive references
                                        {
                                            // Unlike the new-format branch, ref_circ matches here
                                            // if the titles contain either its _f2e24_ or its
                                            // description.
                                            if (!(prj != null && prj._f2dc7_(ref_circ)) && (comp.GraphProps.text_box._f35ae_.flexList.titles.Contains(ref_circ._f2e24_) || comp.GraphProps.text_box._f35ae_.flexList.titles.Contains(ref_circ.description)))
                                            {
                                                comp.GraphProps.text_box._f35ae_.flexList.circuit_ids.Add(ref_circ.ID);
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                {
                                    // The FlexListResult is not used here. Only the components
                                    // that _f2fb5_ appends to tbds are kept.
                                    ValdeVan.FluidTools.FlexList.FlexListResult flr;
                                    _f2fb5_(ref_circ, prj, dbStructs, comp, comps._fea7_, tbds, flexListAdapterFactory, out flr); //The result is added to the "tbds" und created later
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    if (tbds.Count > 0)
                    {
                        comps.AddRange(tbds);
                    }
                }
            }
            catch { }
            return comps;
        }

        /// <summary>
        /// Evaluates the flex list, then pages the result by the definition's NumberOfRows. When
        /// new_comps is null it returns true right after evaluation and paging, without importing
        /// anything. Otherwise it returns true only if a circuit was imported or a placeholder was
        /// built, and that circuit was passed to _f2f9b_. flr stays null if Evaluate throws.
        /// </summary>
        public static bool _f2fb5_(FTCircuit ref_circ, FTProject prj, Dictionary<string, List<XMLInOut.DkiDbStruct>> _f159c_, FTComponent comp, double _fea7_, FTCircuit.ComponentList<FTComponent> new_comps, IFlexListAdapterFactory flexListAdapterFactory, out ValdeVan.FluidTools.FlexList.FlexListResult flr)
        {
            flr = null;
            try
            {
                FTCircuit cd = null;

                flr = comp.GraphProps.text_box._f35ae_.Evaluate(ref_circ, prj, _f159c_, (flexListAdapterFactory)); //new flexlist table (the "flexlist circuit") 
                if (flr != null)
                {
                    double w = Math.Abs(comp.GraphProps.scale_x);
                    double h = Math.Abs(comp.GraphProps.scale_y);
                    ToCircExportParams tps = new ToCircExportParams();
                    // A value of 0 or less turns paging off, so StartRow keeps its initial value
                    // and list_index is set to 0.
                    int offSetRows = comp.GraphProps.text_box._f35ae_.definition.View.Display.NumberOfRows;
                    if (offSetRows > 0)
                    {
                        try
                        {
                            int[] startRows = flr.CalculateStartRowsForExportOf(offSetRows);
                            if (ref_circ.list_page_index < startRows.Length)
                            {
                                tps.StartRow = startRows[ref_circ.list_page_index];
                            }
                            else
                            {
                                tps.StartRow = int.MaxValue;
                            }
                            // list_index becomes the last page index. For example, start rows {0,
                            // 25, 50} give a value of 2.
                            comp.GraphProps.text_box._f35ae_.list_index = startRows.Length - 1; //Speichert die RecordAnzahl in den nächsten Frame
                        }
                        catch
                        {

                        }
                    }
                    else
                    {
                        comp.GraphProps.text_box._f35ae_.list_index = 0;
                    }
                    if (new_comps == null)
                    {
                        return true;
                    }
                    if (tps.StartRow < int.MaxValue)
                    {
                        MemoryStream ms = flr.ToCirc(ref tps);
                        if (ms != null)
                        {
                            XMLInOut xio = new XMLInOut(null);
                            // keep_wd_dim is not set on this importer, unlike the one in _f2fb1_.
                            xio._f475c_ = true;
                            bool rr = xio.open_stream(ms);
                            if (rr)
                            {
                                cd = xio.Import_FT2(null, null);
                            }
                        }
                    }
                    // This has the same rule as in _f2fb1_: a later page with no exported rows is
                    // replaced by the placeholder from _f2fb3_, while an empty page 0 leaves cd as
                    // it is.
                    if (ref_circ.list_page_index > 0 && tps.NumberOfExportedRows < 1)
                    {
                        //Create an empty circuit to use instead of the previous.
                        cd = _f2fb3_(ref_circ);
                    }
                    if (cd != null)
                    {
                        // replace old contents with new
                        _f2f9b_(ref_circ, new_comps, comp, w, h, cd, true);
                        return true;
                    }
                }
            }
            catch { return false; }
            return false;
        }

        /// <summary>
        /// With a project, the root object comes from _f5d8b_ and the translator is built with the
        /// project. Without one, the root object comes from _f5d8c_ and the translator is built
        /// from the circuit alone. If any step throws, the partly filled parameters are returned as
        /// they are.
        /// </summary>
        private static FlexListEvaluationParams _f2fb6_(FlexListDefinition fdata, FTProject prj, FTCircuit list_circ, Dictionary<string, List<XMLInOut.DkiDbStruct>> dbStructs, long[] circuitIds, IFlexListAdapterFactory flexListAdapterFactory)
        {
            FlexListEvaluationParams flep = new FlexListEvaluationParams();
            try
            {
                flep.ListDefinition = fdata;
                flep.DkiLanguage = list_circ._f2e4f_(prj);
                
                IFlexListObject liste;
                if (prj != null)
                {
                    liste = flexListAdapterFactory._f5d8b_(prj, list_circ, dbStructs);
                    flep.ContentTranslator = ContentTranslatorFactory.GetTranslator(list_circ, prj);
                }
                else
                {
                    liste = flexListAdapterFactory._f5d8c_(list_circ, null, dbStructs);
                    flep.ContentTranslator = ContentTranslatorFactory.GetTranslator(list_circ);
                }
                flep.RootObject = liste;
                
                // A null circuitIds leaves circuitIDs at its default instead of overwriting it.
                if (circuitIds != null)
                {
                    flep.circuitIDs = circuitIds;
                }
            }
            catch { }
            return flep;
        }

        /// <summary>
        /// Returns the label of the column that holds the component's horizontal centre, which is
        /// origin.X plus half the extent width. For example, positions {0, 100, 200} with labels
        /// {A, B} and a centre of 150 match at z = 2 and give B. Both bounds are inclusive and the
        /// scan stops at the first match, so a centre of exactly 100 gives A. Returns an empty
        /// string when divider is null, no column matches, or an index throws.
        /// </summary>
        public static string _f2fb7_(FTComponent comp, PageDivisionData divider)
        {
            if (divider != null)
            {
                try
                {
                    double cp_x = comp.GraphProps.origin.X + comp.GraphProps.extent.Width / 2d;
                    for (int z = 1; z < divider.ColumnPositions.Length; z++)
                    {
                        if (cp_x >= divider.ColumnPositions[z - 1] && cp_x <= divider.ColumnPositions[z])
                        {
                            return divider.ColumnLabels[z - 1];
                        }
                    }
                }
                catch
                {
                }
            }
            return "";
        }

        /// <summary>
        /// Integer text is padded to eight digits: "42" gives "00000042" and "-5" gives
        /// "-00000005". int.TryParse accepts surrounding whitespace, so " 42" also gives
        /// "00000042". Non-numeric text and values outside the int range come back unchanged.
        /// </summary>
        private static string _f2fb8_(string str)
        {
            int v;
            if (int.TryParse(str, out v))
            {
                str = $"{v:D8}";
            }
            return str;
        }
    }
}
