/*
 * Translates the texts and part data of a drawing's components, keeps the undo history in step,
 * and answers yes/no questions about the drawing. The language-based _f2e58_ first indexes the DKI
 * records by part number. For each component it then translates the description and the "~" user
 * attribute names with SharedResources.TransDoc, and either refills the DKI attributes from a
 * matching record (SetAllDkiDbPropsEng) or relabels the ones already there (SetAllDkiDbPropsIn);
 * connector lines get the same treatment, and "~" text boxes are translated last. The table-based
 * _f2e58_ overload instead translates text boxes and attributes through a TranslationTable with
 * _f2e62_, which splits text on the separator char from _f2e60_. The history members move history
 * arrays between circuits, swap levels out to files and read them back, and the boolean properties
 * scan Components and return true at the first match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace FTLib
{
    using System.IO;

    /// <summary>
    /// Zeichnung.
    /// </summary>
    public partial class FTCircuit
    {
        /// <summary>
        /// Übersetzt DKI-Angaben, Benutzerattribute und Textboxen der Komponenten in die angegebene Sprache.
        /// </summary>
        /// <param name="comps">Komponenten der Zeichnung.</param>
        /// <param name="dkiDb">DKI-Datensätze (optional).</param>
        /// <param name="language">Sprachkürzel.</param>
        /// <param name="worker">Hintergrundprozess für Abbruchanforderungen (optional).</param>
        /// <returns>Etwas geändert (true), ansonsten (false).</returns>
        public static bool _f2e58_(ComponentList<FTComponent> comps, List<XMLInOut.DkiDbStruct> dkiDb, string language, BackgroundWorker worker)
        {
            // Returns false without touching anything when the DebugMenu feature is on or no
            // language is given, so callers see "nothing changed".
            if (SharedResources.IsFeatureEnabled(SharedResources.Features.DebugMenu)) return false;
            if (string.IsNullOrEmpty(language)) return false;

            // Holds the overall result across all phases: only DKI refills or relabels and text
            // box rewrites set it, while description and user-attribute name translations leave it
            // unchanged.
            var result = false;
            // This outer try covers the whole component loop, so an exception the inner blocks do
            // not catch skips the remaining components, but the text-box phase below still runs.
            try
            {
                // Hash-Tabelle für schnelle Suche anlegen
                Dictionary<string, XMLInOut.DkiDbStruct> part_nr_mapping = null;
                if (dkiDb != null)
                {
                    // The capacity is the full record count, so records with duplicate part
                    // numbers only leave a few slots unused.
                    part_nr_mapping = new Dictionary<string, XMLInOut.DkiDbStruct>(dkiDb.Count);
                    foreach (var item in dkiDb)
                    {
                        // The first record for a part number wins; for example two records with
                        // partno "X" keep the earlier one.
                        if (!part_nr_mapping.ContainsKey(item.partno))
                            part_nr_mapping.Add(item.partno, item);
                        else
                            continue;       // Die Doppelten werden einfach ignoriert                             
                    }
                }

                // Alle DKI-Komponenten durchgehen
                foreach (FTComponent complib in comps)
                {
                    // Cancellation returns false even when earlier components were already
                    // changed, so the return value does not report partial work.
                    if (worker != null && worker.CancellationPending)
                    {
                        return false;
                    }

                    // DKI-Info in Komponente selbst
                    if (complib.DKI.description != null)
                    {
                        // Failures while translating one component's description are swallowed, so
                        // the loop goes on with its other data.
                        try
                        {
                            // The trimmed description is the lookup key for TransDoc; the result
                            // goes both into the DKI field and into the component attribute, and
                            // the attribute's existing comment is kept.
                            complib.DKI.description = SharedResources.TransDoc(complib.DKI.description.Trim(), language, false);
                            complib.SetAttribute(FTConst.DKIDescription, complib.DKI.description, complib.GetAttributeComment(FTConst.DKIDescription));
                        }
                        catch
                        {
                        }
                    }

                    // Benutzerdefinierter Text
                    if (complib.UserAttributes != null)
                    {
                        foreach (FTComponent.ComponentAttribute att in complib.UserAttributes)
                        {
                            try
                            {
                                // _f3880_ is cleared for every attribute first, so any attribute
                                // whose name lacks the "~" prefix, or whose translation still
                                // starts with "~", ends with null.
                                att._f3880_ = null;
                                if (!string.IsNullOrEmpty(att.name) && att.name.StartsWith("~"))
                                {
                                    var va = SharedResources.TransDoc(att.name, language, false);
                                    // A result that still starts with "~" counts as untranslated;
                                    // for example "~Foo" coming back unchanged leaves _f3880_
                                    // null.
                                    if (!va.StartsWith("~"))
                                    {
                                        att._f3880_ = va;
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }

                    // Referenznummer (evtl. ändern)
                    try
                    {
                        // A null _f1c1c_ selects a refill from the DKI records by part number;
                        // otherwise, when _f3914_ is set, only the labels of the existing
                        // attributes are translated again.
                        if (complib.DKI._f1c1c_ == null)
                        {
                            // The symbol-name key and its translation go to _f3916_ before the
                            // lookup, whether or not a matching record exists.
                            complib.DKI._f3916_(FTConst.DKISymbolName, SharedResources.TransDoc(FTConst.DKISymbolName, language, false));

                            // Nach DKI Bezeichnung suchen
                            if (complib.DKI.part_nr != null && complib.DKI.part_nr.Length > 0)
                            {
                                // part_nr_mapping is null when no dkiDb was passed, so in that
                                // case entries with a null _f1c1c_ are never refilled.
                                if (part_nr_mapping != null && part_nr_mapping.ContainsKey(complib.DKI.part_nr))
                                {
                                    // SetAllDkiDbPropsEng indexes part_nr_mapping[dki.part_nr]
                                    // directly; the ContainsKey check above ensures that key is
                                    // there.
                                    if (SetAllDkiDbPropsEng(language, part_nr_mapping, complib.DKI))
                                    {
                                        result = true;
                                    }
                                }
                            }
                        }
                        else
                            if (complib.DKI._f3914_ != null)
                        {
                            // Übersetzung DKI
                            if (SetAllDkiDbPropsIn(language, complib.DKI))
                            {
                                result = true;
                            }
                        }
                    }
                    catch
                    {
                    }

                    // DKI-Zeile
                    foreach (FTConnector cln in complib.GetAllConnectors())
                    {
                        // A connector line gets the same two-way choice as the component's own DKI
                        // entry, but without the symbol-name call before the lookup.
                        if (cln.line != null && cln.line.DKI != null)
                        {
                            try
                            {
                                var dkiline = cln.line;
                                // Null _f1c1c_ means a refill from the records, provided the part
                                // number is known; otherwise an existing _f3914_ leads to
                                // relabelling only.
                                if (dkiline.DKI._f1c1c_ == null)
                                {
                                    // Nach DKI Bezeichnung suchen
                                    if (dkiline.DKI.part_nr != null && dkiline.DKI.part_nr.Length > 0)
                                    {
                                        if (part_nr_mapping != null && part_nr_mapping.ContainsKey(dkiline.DKI.part_nr))
                                        {
                                            if (SetAllDkiDbPropsEng(language, part_nr_mapping, dkiline.DKI))
                                            {
                                                result = true;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Übersetzung DKI
                                    if (dkiline.DKI._f3914_ != null)
                                    {
                                        if (SetAllDkiDbPropsIn(language, dkiline.DKI))
                                        {
                                            result = true;
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            // Text-Box
            try
            {
                // This second pass runs over all components, even when the DKI pass above stopped
                // on an exception. It does not run after a cancellation, because that returns
                // early.
                foreach (var complib in comps)
                {
                    // Only layer-0 text boxes that are not dialog elements qualify, and only when
                    // the first entry of lines or of displayLines starts with "~"; a "~" line
                    // further down does not trigger translation.
                    if (complib.GraphProps.layer == 0 &&
                        complib.GraphProps.text_box != null && !complib.GraphProps.text_box.IsDialogElement &&
                        (complib.GraphProps.text_box.lines != null && complib.GraphProps.text_box.lines.Length > 0 && complib.GraphProps.text_box.lines[0].StartsWith("~") ||
                        complib.GraphProps.text_box.displayLines != null && complib.GraphProps.text_box.displayLines.Length > 0 && complib.GraphProps.text_box.displayLines[0].StartsWith("~")))
                    {
                        // displayLines, when present, holds the untranslated source lines;
                        // otherwise a copy of lines is used, so the source and translated arrays
                        // stay separate.
                        var ltargs = complib.GraphProps.text_box.displayLines ?? (string[])complib.GraphProps.text_box.lines.Clone();
                        var ltboxText = new string[ltargs.Length];
                        var updated = false;

                        for (int i = 0; i < ltargs.Length; i++)
                        {
                            // Null source lines become empty strings in the output.
                            string t = ltargs[i] ?? "";

                            // Only lines starting with "~" are translated; for example ["~Title",
                            // "42"] becomes [TransDoc("~Title"), "42"].
                            if (t.StartsWith("~"))
                            {
                                t = SharedResources.TransDoc(t, language, false);
                            }

                            ltboxText[i] = t;
                            // A change is detected by comparing each result with the current entry
                            // of lines at the same index.
                            if (complib.GraphProps.text_box.lines[i] != t)
                            {
                                updated = true;
                            }
                        }

                        if (updated)
                        {
                            // lines receives the translated text while displayLines keeps the "~"
                            // sources, so a later call can translate from the originals again, for
                            // example into another language.
                            complib.GraphProps.text_box.lines = ltboxText;
                            complib.GraphProps.text_box.displayLines = ltargs;
                            result = true;
                            // When _f359d_ is set, the text bounds are recomputed because the line
                            // contents changed.
                            if (complib.GraphProps.text_box._f359d_)
                            {
                                complib.GraphProps.GetTextBounds();
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Dieses Unterprogramm übersetzt einen in Englisch beschrifteten DKI Eintrag in die eingestellte Sprache.
        /// </summary>
        /// <param name="language">Sprachkürzel.</param>
        /// <param name="dki">Device Know-How Informationen.</param>
        /// <returns>Eintrag geändert (true), ansonsten (false).</returns>
        private static bool SetAllDkiDbPropsIn(string language, FTComponent.DkiAttributes dki)
        {
            // Stays false if _f3914_ is null, if nothing differs afterwards, or if any step
            // throws.
            var result = false;

            try
            {
                if (dki._f3914_ != null)
                {
                    // The clone taken before any edit is compared at the end, so true reports an
                    // actual difference and not just that calls were made.
                    var dkibak = dki.Clone(false);

                    // Each fixed DKI key is passed together with its TransDoc translation; no
                    // record values are involved in this relabel path.
                    dki._f3916_(FTConst.DKIPartNumber, SharedResources.TransDoc(FTConst.DKIPartNumber, language, false));
                    dki._f3916_(FTConst.DKISymbolName, SharedResources.TransDoc(FTConst.DKISymbolName, language, false));
                    // The price attribute is handled only when GetAttribute finds it already
                    // present on this entry.
                    if (dki.GetAttribute(FTConst.DKIListPriceUnitEUR) != null)
                        dki._f3916_(FTConst.DKIListPriceUnitEUR, SharedResources.TransDoc(FTConst.DKIListPriceUnitEUR, language, false));
                    dki._f3916_(FTConst.DKIType, SharedResources.TransDoc(FTConst.DKIType, language, false));
                    dki._f3916_(FTConst.DKIPackagingUnit, SharedResources.TransDoc(FTConst.DKIPackagingUnit, language, false));
                    dki._f3916_(FTConst.DKIArticleDesignation, SharedResources.TransDoc(FTConst.DKIArticleDesignation, language, false));
                    dki._f3916_(FTConst.DKIOther, SharedResources.TransDoc(FTConst.DKIOther, language, false));
                    dki._f3916_(FTConst.DKIUnit, SharedResources.TransDoc(FTConst.DKIUnit, language, false));
                    dki._f3916_(FTConst.DKIIdentCode1, SharedResources.TransDoc(FTConst.DKIIdentCode1, language, false));
                    dki._f3916_(FTConst.DKIIdentCode2, SharedResources.TransDoc(FTConst.DKIIdentCode2, language, false));

                    // If every translation matches what the entry already had, the comparison
                    // finds them equal and false is returned.
                    if (!FTCompare.DkiAttributesEqual(dkibak, dki))
                        result = true;
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Fills the DKI entry from the record stored under dki.part_nr, passing key, translated
        /// label, value and an empty string to _f3915_. Callers must ensure the key exists;
        /// otherwise the lookup throws, the catch swallows it and false is returned.
        /// </summary>
        private static bool SetAllDkiDbPropsEng(string language, Dictionary<string, XMLInOut.DkiDbStruct> part_nr_mapping, FTComponent.DkiAttributes dki)
        {
            var result = false;

            try
            {
                // Without _f3914_ nothing is read or written and the result stays false.
                if (dki._f3914_ != null)
                {
                    var dkibak = dki.Clone(false);
                    // The record is fetched once and supplies most of the values set below.
                    var newdkirec = part_nr_mapping[dki.part_nr];

                    // Neue Referenznummer setzen
                    dki._f3915_(FTConst.DKIPartNumber, SharedResources.TransDoc(FTConst.DKIPartNumber, language, false), newdkirec.partno, "");

                    // Schaltzeichenname ist doppelt, es wird der Wert der Komponente mit der Priorität des benutzerdefinierten Wertes verwendet, ansonsten der der Klassenbibliothek
                    if (! string.IsNullOrEmpty(dki.sym_name))
                    {
                        // The component's own sym_name takes precedence; the record's sym is used
                        // only when sym_name is null or empty.
                        dki._f3915_(FTConst.DKISymbolName, SharedResources.TransDoc(FTConst.DKISymbolName, language, false), dki.sym_name, "");
                    }
                    else
                    {
                        dki._f3915_(FTConst.DKISymbolName, SharedResources.TransDoc(FTConst.DKISymbolName, language, false), newdkirec.sym, "");
                    }

                    // The price is written only when the attribute already exists;
                    // FloatFormat.Price gets the record's list_price and the translated
                    // "~DKIOnRequest" text.
                    if (dki.GetAttribute(FTConst.DKIListPriceUnitEUR) != null)
                        dki._f3915_(FTConst.DKIListPriceUnitEUR, SharedResources.TransDoc(FTConst.DKIListPriceUnitEUR, language, false), FloatFormat.Price(newdkirec.list_price, SharedResources.TransDoc("~DKIOnRequest", language, false)), "");
                    // IdentCode1 is read before its label is handled at the end, so its current
                    // value is the one used for the type choice.
                    var ltxt = dki.GetAttributeValue(FTConst.DKIIdentCode1);
                    var typeName = newdkirec.type;
                    // With OptionFlag18 set and a non-empty IdentCode1, the type value is taken
                    // from IdentCode1, otherwise from the record; for example flag true and
                    // IdentCode1 "A12" give type "A12".
                    dki._f3915_(FTConst.DKIType, SharedResources.TransDoc(FTConst.DKIType, language, false), SharedResources.OptionFlag18 && !string.IsNullOrEmpty(ltxt) ? ltxt : typeName, "");
                    dki._f3915_(FTConst.DKIPackagingUnit, SharedResources.TransDoc(FTConst.DKIPackagingUnit, language, false), newdkirec.packaging_unit_text, "");
                    dki._f3915_(FTConst.DKIArticleDesignation, SharedResources.TransDoc(FTConst.DKIArticleDesignation, language, false), newdkirec.article_designation, "");
                    dki._f3915_(FTConst.DKIOther, SharedResources.TransDoc(FTConst.DKIOther, language, false), newdkirec.other_info, "");
                    dki._f3915_(FTConst.DKIUnit, SharedResources.TransDoc(FTConst.DKIUnit, language, false), newdkirec.quantity_unit, "");
                    // The ident codes only get their translated labels; no record values are
                    // written for them.
                    dki._f3916_(FTConst.DKIIdentCode1, SharedResources.TransDoc(FTConst.DKIIdentCode1, language, false));
                    dki._f3916_(FTConst.DKIIdentCode2, SharedResources.TransDoc(FTConst.DKIIdentCode2, language, false));

                    // Returns true only when the clone and the updated entry differ, for example
                    // when the record brought a new article designation.
                    if (!FTCompare.DkiAttributesEqual(dkibak, dki))
                        result = true;
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Dieses Unterprogramm übersetzt alle Texte und Beschriftungen der Zeichnung.
        /// </summary>
        /// <param name="translations">Schlüsselworte und Übersetzungen.</param>
        /// <param name="prj">Projektreferenz.</param>
        public void _f12da_(SharedResources.TranslationTable translations, FTProject prj)
        {
            // With a null table nothing happens at all, and the changed flag is not set either.
            if (translations != null)
            {
                // Runs the table-based overload with this circuit as ref_circ and no worker; its
                // return value is ignored and SetChangedFlag is called anyway.
                _f2e58_(Components, this, prj, translations, null);
                SetChangedFlag();
            }
        }


        /// <summary>
        /// Dieses Unterprogramm übersetzt alle Texte und Beschriftungen der Zeichnung.
        /// </summary>
        /// <param name="comps">Komponenten der Zeichnung.</param>
        /// <param name="ref_circ">Zugehörige Zeichnung.</param>
        /// <param name="prj">Projektreferenz.</param>
        /// <param name="translations">Schlüsselworte und Übersetzungen.</param>
        /// <param name="worker">Hintergrundprozess für Abbruchanforderungen (optional).</param>
        public static bool _f2e58_(ComponentList<FTComponent> comps, FTCircuit ref_circ, FTProject prj, SharedResources.TranslationTable translations,
            BackgroundWorker worker)
        {
            // Set only by text box changes; the attribute phase further down never changes it.
            var result = false;

            try
            {
                // Übersetzung - Komponenten
                foreach (var complib in comps)
                {
                    // A member of a group whose parent has _f38aa_ is skipped unless its own text
                    // box has _f35ac_ set.
                    if (complib.GroupParent != null && complib.GroupParent._f38aa_ && (complib.GraphProps.text_box == null || !complib.GraphProps.text_box._f35ac_))
                    {
                        // Gruppierung und andere Textbox
                        continue;
                    }
                    else if (complib._f38ab_ && complib.GraphProps.text_box.lines != null)
                    {
                        // Cancellation is checked only for components that passed the filters
                        // above, and it returns false regardless of earlier changes.
                        if (worker != null && worker.CancellationPending)
                        {
                            return false;
                        }

                        // Text boxes marked with "~" are left to the language-based overload and
                        // skipped here.
                        if (complib.GraphProps.layer == 0 &&
                            complib.GraphProps.text_box != null && !complib.GraphProps.text_box.IsDialogElement &&
                            (complib.GraphProps.text_box.lines != null && complib.GraphProps.text_box.lines.Length > 0 && complib.GraphProps.text_box.lines[0].StartsWith("~") ||
                            complib.GraphProps.text_box.displayLines != null && complib.GraphProps.text_box.displayLines.Length > 0 && complib.GraphProps.text_box.displayLines[0].StartsWith("~")))
                        {
                            // Skips to the next component without touching this text box.
                            continue;
                        }

                        // Tracks whether this one text box changed; result is set from it further
                        // down.
                        var changed = false;
                        var translations2 = translations;
                        // A text box with _f2276_ set gets its own table from GetTranslationTable,
                        // and that table may be null.
                        if (complib.GraphProps.text_box._f2276_ != null)
                        {
                            translations2 = SharedResources.GetTranslationTable(complib, ref_circ, prj);
                        }

                        // With no table, the stored originals in displayLines are moved back into
                        // lines and displayLines is cleared, which undoes an earlier translation.
                        if (translations2 == null)
                        {
                            if (complib.GraphProps.text_box.displayLines != null)
                            {
                                complib.GraphProps.text_box.lines = complib.GraphProps.text_box.displayLines;
                                complib.GraphProps.text_box.displayLines = null;
                                changed = true;
                            }
                        }
                        else
                        {
                            // Uses the same source/target split as the language-based overload:
                            // originals from displayLines or a copy of lines.
                            var ltargs = complib.GraphProps.text_box.displayLines ?? (string[])complib.GraphProps.text_box.lines.Clone();
                            var ltboxText = new string[ltargs.Length];
                            for (int i = 0; i < ltargs.Length; i++)
                            {
                                var t = ltargs[i] ?? "";
                                // Each line goes through _f2e62_ with the separator from _f2e60_;
                                // a null prj gives '\0'.
                                var u = _f2e62_(translations2, t, ref_circ._f2e60_(prj));
                                ltboxText[i] = u;
                                if (complib.GraphProps.text_box.lines[i] != u)
                                {
                                    changed = true;
                                }
                            }

                            // The arrays are replaced only when at least one line differs from the
                            // current lines.
                            if (changed)
                            {
                                complib.GraphProps.text_box.lines = ltboxText;
                                complib.GraphProps.text_box.displayLines = ltargs;
                            }
                        }

                        // Both the restore path and the translate path lead here, so either can
                        // set result and trigger the bounds update.
                        if (changed)
                        {
                            result = true;
                            if (complib.GraphProps.text_box._f359d_)
                            {
                                complib.GraphProps.GetTextBounds();
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            // Übersetzung - Attribute
            try
            {
                // The same list instance is handed to every GetAllConnectors call in this loop.
                var lt_all_connectors = new List<FTConnector>();

                foreach (FTComponent lc in comps)
                {
                    // A component's own user attributes are translated only when _f3957_ is
                    // positive, but its connector lines are processed for every component.
                    if (lc._f3957_ > 0)
                    {
                        if (worker != null && worker.CancellationPending)
                        {
                            return false;
                        }

                        // 1) Komponenten
                        foreach (var ka in lc.UserAttributes)
                        {
                            // The separator is recomputed from prj for each attribute.
                            TranslateAttribute(translations, ka, ref_circ._f2e60_(prj));
                        }
                    }

                    // DKI-Verbindung
                    foreach (FTConnector lco in lc.GetAllConnectors(lt_all_connectors))
                    {
                        // Connector lines without user attributes are skipped.
                        if (lco.line != null && lco.line.UserAttributes != null)
                        {
                            foreach (var ka in lco.line.UserAttributes)
                            {
                                TranslateAttribute(translations, ka, ref_circ._f2e60_(prj));
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Ersatztrennzeichen bestimmen.
        /// </summary>
        /// <param name="prj">Projektheader.</param>
        /// <returns>Ersatztrennzeichen.</returns>
        public char _f2e60_(FTProject prj)
        {
            // The separator char comes from the project; _f2e62_ and _f2e66_ split text on it.
            if (prj != null)
            {
                return prj.GetPrefixChar();
            }
            else
            {
                // Without a project the separator is '\0', so segment-wise translation applies
                // only to text that actually contains that char.
                return '\0';
            }
        }

        /// <summary>
        /// Übersetze einzelnes Attribut.
        /// </summary>
        /// <param name="translations">Übersetzungsliste.</param>
        /// <param name="attrib">Attribut.</param>
        /// <param name="separator">Ersatztrennzeichen.</param>
        private static void TranslateAttribute(SharedResources.TranslationTable translations, FTComponent.ComponentAttribute attrib, char separator)
        {
            // With a null table the attribute is left unchanged.
            if (translations != null)
            {
                if (attrib.name != null)
                {
                    // The name translation goes into _f3882_ only on an exact key match; otherwise
                    // _f3882_ keeps its previous value.
                    if (translations.Texts.ContainsKey(attrib.name))
                    {
                        attrib._f3882_ = translations.Texts[attrib.name];
                    }
                    // For a non-null value, _f3881_ is always assigned, because _f2e62_ returns
                    // the value unchanged when it finds no translation.
                    if (attrib.value != null)
                    {
                        attrib._f3881_ = _f2e62_(translations, attrib.value, separator);
                    }
                }
            }
        }


        /// <summary>
        /// Übersetze einzelnen Textbox-Inhalt.
        /// </summary>
        /// <param name="translations">Übersetzungsliste.</param>
        /// <param name="str">Textpassage.</param>
        /// <param name="separator">Ersatztrennzeichen.</param>
        public static string _f2e62_(SharedResources.TranslationTable translations, string str, char separator)
        {
            try
            {
                // Null or empty text and a null table return the input unchanged.
                if (string.IsNullOrEmpty(str) || translations == null)
                {
                    return str;
                }
                else if (translations.Texts.ContainsKey(str))
                {
                    // A whole-string match takes precedence over segment-wise translation.
                    return translations.Texts[str];
                }
                else if (str.Contains(separator))
                {
                    var sb = new StringBuilder();
                    // Each element from SplitOnCharQuoted has three parts: the first and third are
                    // copied unchanged and only the middle one is looked up. For example, if the
                    // table maps "Pump" to "Pumpe", a middle part "Pump" comes out as "Pumpe"
                    // between its unchanged neighbours.
                    foreach (var a in FTComponent.ComponentGraphics.FTTextBox.SplitOnCharQuoted(str, separator))
                    {
                        var lvr = a[0];
                        var lvi = a[1];
                        var lvl = a[2];
                        sb.Append(lvr);
                        sb.Append(translations.Texts.ContainsKey(lvi) ? translations.Texts[lvi] : lvi);
                        sb.Append(lvl);
                    }
                    return sb.ToString();
                }
            }
            catch
            {
            }

            // Reached when there is neither a whole match nor a separator, or after an exception;
            // the input comes back unchanged.
            return str;
        }

        /// <summary>
        /// Zerlegt die Textpassage am Trennzeichen und fügt die Teile ohne Trennzeichen wieder zusammen.
        /// </summary>
        /// <param name="str">Textpassage.</param>
        /// <param name="separator">Ersatztrennzeichen.</param>
        public static string _f2e66_(string str, char separator)
        {
            // The pieces from QuotedSplit are joined with nothing between them, so the separator
            // disappears wherever QuotedSplit splits on it.
            try
            {
                if (string.IsNullOrEmpty(str))
                {
                    return str;
                }
                else if (str.Contains(separator))
                {
                    var sb = new StringBuilder();
                    var lvi = ValdeVan.Common.StringHelper.QuotedSplit(str, separator, StringSplitOptions.None);
                    foreach (var a in lvi)
                    {
                        sb.Append(a);
                    }
                    return sb.ToString();
                }
            }
            catch
            {
            }

            // Text without the separator, or text that caused an exception, comes back unchanged.
            return str;
        }

        /// <summary>
        /// Zahl der gültigen History-Einträge.
        /// </summary>
        public int ValidCount
        {
            // Equals CurrentLevel, which also bounds the scan in _f2e74_.
            get
            {
                return CurrentLevel;
            }
        }


        /// <summary>  H i s t o r y _ G e t L e v e l ( )
        /// </summary>
        public int UsedCount
        {
            get
            {
                // Returns MarkedLevel unchanged.
                return MarkedLevel;
            }
        }

        /// <summary>
        /// H i s t o r y _ M o v e F r o m 
        /// </summary>
        public void _f2e71_(FTCircuit circ)
        {
            // Moves the history of circ into this circuit: highlight state on circ is reset first,
            // then the array and the three level counters are taken over.
            circ.SetHighlighted(false);                          // Herumliegenden Speicherplatz löschen 
            // Array.Clone gives a new array holding the same elements, so this circuit no longer
            // depends on circ's array reference.
            History = (UndoState[])circ.History.Clone();       // Array kopieren 
            SavedLevel = circ.SavedLevel;
            CurrentLevel = circ.CurrentLevel;
            MarkedLevel = circ.MarkedLevel;

            // Komplett entsorgen 
            circ.History = null;
            // After History is set to null, circ keeps its level counters but no history entries.
            circ.ClearHighlighted();
        }

        // Liefert den ersten belegten Eintrag des History-Stapels als Datensatz
        //
        public HistoryLevel _f2e74_(string description)
        {
            // Without a history array the result is null.
            if (History != null)
            {
                try
                {
                    var lt = new List<HistoryLevel>();
                    // Levels are scanned from 0 upward, only below CurrentLevel.
                    for (int i = 0; i < CurrentLevel; i++)
                    {
                        if (History[i].Components != null)
                        {
                            // The HistoryLevel records the level index i and the level's
                            // components, project, timestamp and further fields.
                            var ph = new HistoryLevel(History[i].Components, description, History[i]._f2e67_, i, History[i]._fea7_, History[i]._f2e3b_,
                                History[i]._f2e6b_, History[i]._f2da1_);
                            lt.Add(ph);
                            // The list has just received an entry, so the loop stops at the first
                            // level that still has Components; levels swapped out to files are
                            // passed over.
                            if (lt.Count > 0) break;
                        }
                    }

                    // Null when no level below CurrentLevel holds Components.
                    return lt.Count > 0 ? lt[0] : null;
                }
                catch
                {
                }
            }

            return null;
        }

        // Lagert einen Eintrag in externe Dateien aus und gibt dessen Speicher frei
        //
        public void _f2e75_(int level, string circuitFile, string projectFile, double timestamp)
        {
            // Only a level below CurrentLevel that still has components in memory is swapped out;
            // this method records the file paths but writes nothing, and _f2e76_ and _f2e77_ later
            // read from these paths.
            if (History != null && CurrentLevel > level && History[level].Components != null)
            {
                History[level].circuit_file = circuitFile;
                History[level].project_file = projectFile;

                // Zeitstempel
                History[level]._fea7_ = timestamp;

                // Dropping Components and the project _f2e67_ releases the level's in-memory copy;
                // the timestamp stays with the level.
                History[level].Components = null;
                History[level]._f2e67_ = null;
            }
        }

        // Liefert die Komponenten-Library die zu einem bestimmten Level gehört
        //
        private ComponentList<FTComponent> _f2e76_(int level)
        {
            // Returns null when there is no history; otherwise it returns whatever the level holds
            // after an attempted reload, which can still be null.
            var comps = default(ComponentList<FTComponent>);
            if (History != null)
            {
                string myFileName;
                try
                {
                    // Wenn noch nicht gemappt, suchen
                    if (History[level].Components == null && History[level].circuit_file != null && File.Exists(History[level].circuit_file))
                    {
                        // The level's components are read back only when they are not in memory
                        // and the recorded file exists.
                        myFileName = History[level].circuit_file;
                        if (myFileName != null && File.Exists(myFileName))
                        {
                            var xmlin = new XMLInOut(_f12fb_);
                            xmlin.program_name = SharedResources.LastFileName;
                            xmlin.read_ids = true;
                            // The file is imported with read_ids set, and only the imported
                            // circuit's Components are kept.
                            FTCircuit cir = xmlin.Import_FT2(myFileName, null);
                            if (cir != null)
                                History[level].Components = cir.Components;
                            // The file is deleted and its path cleared even when the import
                            // returned null, so each swapped-out file is read at most once.
                            File.Delete(myFileName);
                            History[level].circuit_file = null;
                        }
                    }
                }
                catch
                {
                }

                // Alles Comps mit passendem Zeitstempel ausstatten
                if (History[level].Components != null)
                {
                    // The components receive the level's stored timestamp.
                    History[level].Components._fea7_ = History[level]._fea7_;
                }

                comps = History[level].Components;
            }

            return comps;
        }

        // Liefert das Projekt, das zu einem Level gehört
        //
        private FTProject _f2e77_(int level, string folder)
        {
            // Returns the level's project after an attempted reload from project_file, or null
            // when there is no history.
            if (History != null)
            {
                try
                {
                    // Wenn noch nicht gemappt, suchen
                    if (History[level]._f2e67_ == null && History[level].project_file != null && File.Exists(History[level].project_file))
                    {
                        // Same reload-once pattern as _f2e76_: read the file, then delete it and
                        // clear the path.
                        var myFileName = History[level].project_file;
                        if (myFileName != null && File.Exists(myFileName))
                        {
                            var myXMLInOut = new XMLInOut(_f12fb_);
                            myXMLInOut.read_ids = true;
                            var prj = myXMLInOut.XMLReadProject(myFileName, null);
                            if (prj != null)
                            {
                                // Speicherorte der Zeichnungen anpassen
                                if (prj._f4252_ != null)
                                {
                                    // _f41f9_ on the drawing list is set to false before the
                                    // drawing paths are adjusted.
                                    prj._f4252_._f41f9_ = false;
                                    foreach (FTCircuit circ in prj._f4252_)
                                    {
                                        // A drawing whose path does not start with folder is moved
                                        // into folder by file name; for example folder "work" and
                                        // "old\a.ft" become "work\a.ft".
                                        if (folder != null && !circ.file_name.StartsWith(folder))
                                        {
                                            circ.file_name = Path.Combine(folder, Path.GetFileName(circ.file_name));
                                        }

                                        // Zu ersetzende Datei existiert nicht
                                        if (!File.Exists(circ.file_name))
                                        {
                                            // A drawing whose target file does not exist is marked
                                            // as changed.
                                            circ.IsChanged = true;
                                        }
                                    }
                                }

                                History[level]._f2e67_ = prj;
                            }

                            // Deleted even if reading the project failed, so the level's project
                            // stays null afterwards.
                            File.Delete(myFileName);
                            History[level].project_file = null;
                        }
                    }
                }
                catch
                {
                }

                // Zeichnung mit passendem Zeitstempel ausstatten
                if (Components != null)
                {
                    // The circuit's own _fea7_ takes the level's timestamp, provided Components is
                    // not null.
                    _fea7_ = History[level]._fea7_;
                }

                return History[level]._f2e67_;
            }

            return null;
        }

        /// <summary>
        /// Hole Connector-Identifikator.
        /// </summary>
        /// <param name="direction">Richtung auf der Netzliste (Output oder Input).</param>
        /// <param name="n">Anschluss (Rückgabewert) aufsteigend beginnend mit 0.</param>
        /// <returns>Connector-Identifikator oder null.</returns>
        public string _f2e78_(FTObject.Domain direction, int n)
        {
            return null;
        }

        /// <summary>
        /// Prüft, ob das Textbox-Element, welches auf dessen Mutterkomponente verweist, zu deren
        /// Attributen gehört. Ist die Textbox dann leer, wird das Element dort entfernt.
        /// </summary>
        /// <param name="components">Sammlung der Komponenten.</param>
        /// <returns>Element entfernt (true), ansonsten (false).</returns>
        public static bool _f2e79_(ComponentList<FTComponent> components)
        {
            // True if at least one text element was unlinked from its owner.
            var result = false;

            foreach (var com in components)
            {
                try
                {
                    // Only layer-0 dialog-element text boxes whose parent_object is an FTComponent
                    // are examined.
                    if (com.GraphProps.layer == 0 && com.GraphProps.text_box != null && com.GraphProps.text_box.IsDialogElement &&
                        com.parent_object != null & com.parent_object is FTComponent)
                    {
                        var vat1 = (FTComponent)com.parent_object;
                        if (vat1.GraphProps.layer == 0)
                        {
                            // Besitzer gefunden
                            if (vat1.UserAttributes != null)
                            {
                                foreach (var a in vat1.UserAttributes)
                                {
                                    // An element is unlinked only when the owner's attribute that
                                    // points to it has a null or empty value; the break stops
                                    // after the first such attribute.
                                    if (a.text_component == com && string.IsNullOrEmpty(a.value))
                                    {
                                        // Both directions of the link are cleared: the attribute's
                                        // text_component, the element's parent_object and its
                                        // attributeIds.
                                        a.text_component = null;
                                        com.parent_object = null;
                                        com.GraphProps.text_box.attributeIds = null;
                                        result = true;
                                        break;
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
            return result;
        }

        /// <summary>
        /// Entferne leere Textboxen.
        /// </summary>
        public void _f2e7a_()
        {
            try
            {
                // Candidates are collected first and removed afterwards, so Components is not
                // modified while it is being enumerated.
                var lcl = new List<FTComponent>();
                foreach (var lc in Components)
                {
                    // Only ungrouped text boxes without a visible label, with _f3957_ and DKI
                    // _f3913_ below 1, and that are neither tables nor terminal strips, are
                    // candidates.
                    if (lc.GroupParent == null && lc.GraphProps.text_box != null && 
                        (lc.label_component == null || !lc.label_component.GraphProps.visible) &&
                        lc._f3957_ < 1 && lc.DKI._f3913_ < 1 &&
                        lc.ObjType != FTObject.ObjectType.Table && lc.ObjType != FTObject.ObjectType.TerminalStrip)
                    {
                        // A plain text box counts as empty when lines is null, has no entries, or
                        // holds one empty entry; [""] is removed, while ["", ""] is kept.
                        if (!lc.GraphProps.text_box.IsDialogElement &&
                            (lc.GraphProps.text_box.lines == null || lc.GraphProps.text_box.lines.Length < 1 ||
                            lc.GraphProps.text_box.lines.Length  == 1 && string.IsNullOrEmpty(lc.GraphProps.text_box.lines[0])))
                        {
                            lcl.Add(lc);
                        }
                        else
                            if (lc.GraphProps.text_box.IsDialogElement &&
                            (lc.GraphProps.text_box.variableLines == null || lc.GraphProps.text_box.variableLines.Length < 1))
                        {
                            // A dialog element counts as empty when variableLines is null or has
                            // no entries.
                            lcl.Add(lc);
                        }
                    }
                }
                foreach (var l in lcl)
                {
                    Components.Remove(l);
                }
            }
            catch
            {
            }

            // The changed flag is set even when nothing was removed or an exception stopped the
            // scan.
            SetChangedFlag();
        }

        /// <summary>
        /// Gibt es Textboxen mit Verbindungsliste.
        /// </summary>
        public bool _f2e7b_
        {
            // Like the other properties below, any exception during the scan yields false, even if
            // a later component would have matched.
            get
            {
                try
                {
                    if (Components != null)
                    {
                        foreach (var lc in Components)
                        {
                            // Requires a switching element or switching table text box with a
                            // non-null ConnectionList.
                            if (lc.GraphProps.text_box != null && 
                                (lc.GraphProps.text_box.IsSwitchingElement || lc.GraphProps.text_box.IsSwitchingElementsTable) && 
                                lc.GraphProps.text_box.ConnectionList != null)
                            {
                                return true;
                            }
                        }
                    }
                }
                catch
                {
                }

                return false;
            }
        }

        /// <summary>
        /// Gibt es rotatorische Anschlüsse.
        /// </summary>
        public bool _f2e7c_
        {
            get
            {
                try
                {
                    if (Components != null)
                    {
                        // One list instance is handed to every GetAllConnectors call in this scan.
                        var lc = new List<FTConnector>();
                        foreach (var lo in Components)
                        {
                            foreach (var i in lo.GetAllConnectors(lc))
                            {
                                // True at the first connector in the Rotational domain.
                                if (i.domain  == FTObject.Domain.Rotational)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }

                return false;
            }
        }

        /// <summary>
        /// Gibt es elektrische Anschlüsse.
        /// </summary>
        public bool _f2e7d_
        {
            get
            {
                try
                {
                    if (Components != null)
                    {
                        // One list instance is handed to every GetAllConnectors call in this scan.
                        var lc = new List<FTConnector>();
                        foreach (var lo in Components)
                        {
                            foreach (var i in lo.GetAllConnectors(lc))
                            {
                                // True at the first connector in the Electric domain.
                                if (i.domain  == FTObject.Domain.Electric)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }

                return false;
            }
        }

        /// <summary>
        /// Gibt es Komponenten mit gesetztem Dokumentverweis.
        /// </summary>
        public bool _f2e7e_
        {
            get
            {
                try
                {
                    if (Components != null)
                    {
                        foreach (var lc in Components)
                        {
                            // True at the first component whose _f3406_ has a non-null _f3849_.
                            if (lc._f3406_._f3849_ != null)
                            {
                                return true;
                            }
                        }
                    }
                }
                catch
                {
                }

                return false;
            }
        }

        /// <summary>
        /// Gibt es Textboxen mit Verknüpfungsanforderung.
        /// </summary>
        public bool _f2e7f_
        {
            get
            {
                try
                {
                    if (Components != null)
                    {
                        foreach (var lc in Components)
                        {
                            // Requires a flex-list text box with a non-null _f35ae_.
                            if (lc.GraphProps.text_box != null && lc.GraphProps.text_box.IsFlexList && lc.GraphProps.text_box._f35ae_ != null)
                            {
                                return true;
                            }
                        }
                    }
                }
                catch
                {
                }

                return false;
            }
        }

        /// <summary>
        /// Gibt es Textboxen mit Verknüpfungsanforderung.
        /// </summary>
        public bool _f2e80_
        {
            get
            {
                try
                {
                    if (Components != null)
                    {
                        foreach (var lc in Components)
                        {
                            // Requires a text box with _f35ba_ set and a non-null _f35ad_.
                            if (lc.GraphProps.text_box != null && lc.GraphProps.text_box._f35ba_ && lc.GraphProps.text_box._f35ad_ != null)
                            {
                                return true;
                            }
                        }
                    }
                }
                catch
                {
                }

                return false;
            }
        }

        /// <summary>
        /// Gibt es "schlechte" Fluid-Komponenten.
        /// </summary>
        public bool _f2e81_
        {
            get
            {
                try
                {
                    if (Components != null)
                    {
                        foreach (var lc in Components)
                        {
                            // True for any component that has a connlink whose level is not Fluid.
                            if (lc.connlink != null && lc.connlink.level != FTLib.FTComponent.ComponentGraphics.GraphicalLevel.Fluid)
                            {
                                return true;
                            }
                        }
                    }
                }
                catch
                {
                }

                return false;
            }
        }

        /// <summary>
        /// Gibt es exportierte Komponenten.
        /// </summary>
        public bool _f2e82_
        {
            get
            {
                try
                {
                    if (Components != null)
                    {
                        foreach (var lc in Components)
                        {
                            // True at the first component with _f3529_ set.
                            if (lc._f3529_)
                            {
                                return true;
                            }
                        }
                    }
                }
                catch
                {
                }

                return false;
            }
        }

        /// <summary>
        /// Gibt es Ebenen mit Schraffur im Grafikspeicher der Komponenten.
        /// </summary>
        public bool _f2e83_
        {
            get
            {
                try
                {
                    if (Components != null)
                    {
                        foreach (var lc in Components)
                        {
                            // Every layer of every component is examined, and any hatching at all
                            // counts.
                            foreach (var le in lc.GraphProps.Layers)
                            {
                                if (le.Hatching != null)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }

                return false;
            }
        }

        /// <summary>
        /// Gibt es Ebenen mit besonderer Schraffur im Grafikspeicher der Komponenten.
        /// </summary>
        public bool _f2e84_
        {
            get
            {
                try
                {
                    if (Components != null)
                    {
                        foreach (var lc in Components)
                        {
                            foreach (var le in lc.GraphProps.Layers)
                            {
                                // Unlike the previous property, only hatchings with _f35f0_ or
                                // _f1213_ set count.
                                if (le.Hatching != null && (le.Hatching._f35f0_ || le.Hatching._f1213_))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }

                return false;
            }
        }

        /// <summary>
        /// Gibt es besondere Zeichnungen, die auf Ebene1 stehen.
        /// </summary>
        public bool _f2e85_
        {
            get
            {
                try
                {
                    if (Components != null)
                    {
                        foreach (var lc in Components)
                        {
                            // Only tfNet components whose first layer has _f36f2_ equal to 1 are
                            // examined, and only their first primitive is checked.
                            if (lc.ObjType == FTObject.ObjectType.tfNet)
                            {
                                var vac = lc.GraphProps.Layers[0].Primitives;
                                if (vac != null && lc.GraphProps.Layers[0]._f36f2_ == 1)
                                {
                                    if (vac[0]._f35fc_)     // Special-Netzlabel - herausgezeichnet
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }

                return false;
            }
        }
    }
}
