/*
 * Reads two kinds of XML data for XMLInOut: per-language string tables and part catalog entries.
 * The string reader opens a file through OpenInput or, failing that, as plain or gzip-compressed
 * XML. It then walks a _f4593_ element's text and symbol sections and merges each entry's
 * per-language values into the caller's language dictionaries, optionally collecting ids, language
 * lists and program languages. The part reader walks a _f468f_ element of part entries, creating
 * DkiDbStruct items or updating those already in a supplied list, with nested diameter and
 * property lists, and then applies part-number remapping. Both use the instance field input, read
 * from it when it is already open and the filename is null, close and clear it on normal exit, and
 * return null when parsing throws.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace FTLib
{
    public partial class XMLInOut
    {
        /// <summary>
        /// Returns text unchanged unless it holds a line break; then a warning box showing the text
        /// is raised and each break becomes a space. Environment.NewLine is replaced first so that,
        /// where it is \r\n, the pair turns into one space rather than two: "a\r\nb" gives "a b",
        /// while a lone "\r" or "\n" is handled by the later replacements. Null and empty text pass
        /// straight through.
        /// </summary>
        static string _f486f_(string text)
        {
            // An exception in the check or the dialog is swallowed, and the text is returned with
            // whatever replacements had already been made.
            try
            {
                if (!string.IsNullOrEmpty(text) && (text.Contains(Environment.NewLine) || text.Contains("\r") || text.Contains("\n")))
                {
                    MessageBox.Show("Text contains linebreak: " + text, "FluidTools", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    text = text.Replace(Environment.NewLine, " ");
                    text = text.Replace("\r", " ");
                    text = text.Replace("\n", " ");
                }
            }
            catch { }
            return text;
        }

        /// <summary>
        /// Merges language strings from one file into lang_list and returns it, or returns null
        /// when the file is skipped, missing or fails to parse. Keys of lang_list are language
        /// codes taken from section attributes; each value maps an entry id to its text. lang_list
        /// is changed in place, so entries added before a parse error stay in the caller's
        /// dictionary even though null is returned. With create_string_list the id and language
        /// outputs are filled; otherwise the id lists come back null.
        /// </summary>
        private Dictionary<string, SharedResources.LanguageDictionary> _f486d_(string filename, Dictionary<string, SharedResources.LanguageDictionary> lang_list, out AdoDb.LanguageInfo[] prog_languages, out List<string> dki_ids, out string[] dki_languages, out List<string> symbol_ids, out string[] symbol_languages, out List<string> fs_ids, out string[] fs_languages, bool create_string_list, bool override_strings, string fs_language_override, bool read_fs_sym_strings = false)
        {
            // Every out parameter is set before the early returns below, as the language requires;
            // the id lists exist only when create_string_list asks for them.
            prog_languages = null;
            if (create_string_list)
            {
                dki_ids = new List<string>(1000);
                symbol_ids = new List<string>(1000);
                fs_ids = new List<string>(1000);
            }
            else
            {
                dki_ids = null;
                symbol_ids = null;
                fs_ids = null;
            }
            dki_languages = null;
            symbol_languages = null;
            fs_languages = null;
            // languages holds the language list of the section being read and is replaced by each
            // new section header. ftool records whether the current text section is a _f4511_ one,
            // whose ids and languages go to the fs outputs, rather than _f4512_, which feeds the
            // dki outputs.
            string[] languages = new string[0];
            var ftool = false;
            // The attribute key for program-side languages is the section key _f4515_ with "-p"
            // appended.
            var fs_prefix = _f4515_ + "-p";
            // When nothing is to be collected and nothing overridden, only files ending in .db are
            // read; any other name returns null before the file is touched. A null filename skips
            // this and the existence check and reads from the input already open.
            if (!create_string_list && !override_strings && filename != null && !filename.EndsWith(".db", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            if (filename != null && !System.IO.File.Exists(filename))
            {
                return null;
            }
            try
            {
                if (filename != null)
                {
                    // If OpenInput does not report success, the file is opened here directly, and
                    // its first line decides the format: text starting with <?xml is read as plain
                    // XML, anything else as a gzip stream. An empty file gives a null first line,
                    // and the StartsWith call then throws into the outer catch, so null is
                    // returned.
                    if (!OpenInput(filename))
                    {
                        string first_line = string.Empty;
                        using (StreamReader sr = new StreamReader(filename))
                        {
                            first_line = sr.ReadLine();
                        }

                        if (first_line.StartsWith("<?xml", StringComparison.OrdinalIgnoreCase))
                        {
                            input = System.Xml.XmlReader.Create(filename);
                        }
                        else
                        {
                            // The FileStream is kept in its own variable so it can be closed if
                            // creating the reader fails; with CloseInput set, closing the reader
                            // later closes the gzip stream and, through it, the file stream.
                            System.IO.Compression.GZipStream gzip_stream = null;
                            var gz_stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
                            gzip_stream = new System.IO.Compression.GZipStream(gz_stream, System.IO.Compression.CompressionMode.Decompress);
                            var settings = new XmlReaderSettings() { CloseInput = true };
                            try
                            {
                                input = System.Xml.XmlReader.Create(gzip_stream, settings);
                            }
                            catch
                            {
                                gz_stream.Close();
                                return null;
                            }
                        }
                    }
                }
                try
                {
                    // The outer loop reads forward until it meets an element named _f4593_.
                    // Elements of other names at this level are read through rather than skipped,
                    // so a _f4593_ nested inside them is still found.
                    while (input.Read())
                    {
                        if (input.NodeType == System.Xml.XmlNodeType.Element && input.Name == _f4593_)
                        {
                            while (input.Read())
                            {
                                // Children of _f4593_ are dispatched by name: text sections
                                // (_f4511_ or _f4512_), symbol sections (_f4513_, or _f4514_ when
                                // read_fs_sym_strings is set), the prog-langs element, and
                                // everything else, which is skipped whole. The first end tag at
                                // this level, normally the closing tag of _f4593_, ends the loop.
                                if (input.NodeType == System.Xml.XmlNodeType.Element)
                                {
                                    if (input.Name == _f4511_ || input.Name == _f4512_)
                                    {
                                        ftool = (input.Name == _f4511_);
                                        // An empty section element has no entries and leaves
                                        // languages and all outputs as they were.
                                        if (!input.IsEmptyElement)
                                        {
                                            // Without a language attribute the section is read as
                                            // ENUS and DE. _f4511_ sections read the list from the
                                            // "-p" key, _f4512_ sections from _f4515_ itself, and
                                            // fs_language_override, when given, replaces the list
                                            // for _f4511_ sections only.
                                            var lang_attr = "ENUS,DE";
                                            if (input.HasAttributes)
                                            {
                                                if (ftool)
                                                    lang_attr = ReadString(fs_prefix, lang_attr);
                                                else
                                                    lang_attr = ReadString(_f4515_, lang_attr);
                                            }
                                            if (ftool && !string.IsNullOrEmpty(fs_language_override))
                                                lang_attr = fs_language_override;
                                            // Commas, semicolons, spaces and tabs all separate
                                            // codes. Empty entries are kept, so "ENUS, DE" splits
                                            // into "ENUS", an empty string and "DE", and the empty
                                            // string then serves as a language key like the
                                            // others.
                                            languages = lang_attr.Split(new[] { ',', ';', ' ', '\t' });
                                            // When lists are requested, the languages of the
                                            // latest non-empty section of each kind are reported;
                                            // a later section of the same kind replaces the
                                            // earlier list.
                                            if (create_string_list)
                                            {
                                                if (ftool)
                                                    fs_languages = languages;
                                                else
                                                    dki_languages = languages;
                                            }
                                            // Each listed language gets a dictionary in lang_list
                                            // if it lacks one, so the per-entry lookups below
                                            // always find their key.
                                            foreach (string lang_key in languages)
                                            {
                                                if (!lang_list.ContainsKey(lang_key))
                                                    lang_list.Add(lang_key, new SharedResources.LanguageDictionary());
                                            }
                                            // The first non-empty _f4511_ section supplies the
                                            // program languages unless a prog-langs element has
                                            // already set them; later _f4511_ sections leave them
                                            // alone. Each entry keeps the code as ident and a name
                                            // formed from it, so DE becomes ~P_LANGUAGE_ISO_DE.
                                            if (ftool && prog_languages == null)
                                            {
                                                prog_languages = new AdoDb.LanguageInfo[languages.Length];
                                                var idx = 0;
                                                foreach (string lang in languages)
                                                {
                                                    AdoDb.LanguageInfo entry = new AdoDb.LanguageInfo();
                                                    entry.ident = lang;
                                                    entry.name = "~P_LANGUAGE_ISO_" + lang;
                                                    prog_languages[idx++] = entry;
                                                }
                                            }
                                            // Entry loop of a text section: each _f4568_ element
                                            // is read from its attributes, and other elements are
                                            // skipped whole.
                                            while (input.Read())
                                            {
                                                if (input.NodeType == System.Xml.XmlNodeType.Element)
                                                {
                                                    if (input.Name == _f4568_)
                                                    {
                                                        if (input.HasAttributes)
                                                        {
                                                            // Entries without a _f45cf_ value are ignored
                                                            // entirely; with one, that value is the id under
                                                            // which every language's text is stored.
                                                            var s_1 = this.ReadString(_f45cf_, null);
                                                            if (s_1 != null)
                                                            {
                                                                if (create_string_list)
                                                                {
                                                                    // Ids are collected once each in first-seen order,
                                                                    // into fs_ids for _f4511_ sections and dki_ids for
                                                                    // _f4512_ sections. List.Contains scans the whole
                                                                    // list, so each check costs time in proportion to
                                                                    // the ids already held.
                                                                    if (ftool)
                                                                    {
                                                                        if (!fs_ids.Contains(s_1))
                                                                            fs_ids.Add(s_1);
                                                                    }
                                                                    else
                                                                    {
                                                                        if (!dki_ids.Contains(s_1))
                                                                            dki_ids.Add(s_1);
                                                                    }
                                                                }
                                                                // For each section language, the value under that
                                                                // language code, with line breaks replaced, is
                                                                // stored under the id; a language with no value
                                                                // leaves its dictionary untouched for this id.
                                                                foreach (string l in languages)
                                                                {
                                                                    var list = lang_list[l];
                                                                    var res = this.ReadString(l, null);
                                                                    if (res != null)
                                                                    {
                                                                        res = _f486f_(res);
                                                                        // The first value met for an id is kept, even when
                                                                        // lang_list came in already filled, unless
                                                                        // override_strings is set. Then a later non-empty
                                                                        // value replaces it, but one starting with ~ never
                                                                        // does: with "Pump" stored, a later "Pumpe" replaces
                                                                        // it, while "" or "~X" leave "Pump" in place.
                                                                        if (!list.ContainsKey(s_1))
                                                                            list.Add(s_1, res);
                                                                        else
                                                                        {
                                                                            if (override_strings)
                                                                            {
                                                                                if (res.Length > 0 && !res.StartsWith("~")) //never override already defined string with tilde
                                                                                    list[s_1] = res;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        this.SkipElement();
                                                    }
                                                }
                                                else
                                                {
                                                    // End tags named text are passed over; any other end
                                                    // tag, normally the section's own closing tag, ends
                                                    // the entry loop and returns to the section
                                                    // dispatch.
                                                    if (input.NodeType == System.Xml.XmlNodeType.EndElement && input.Name != "text")
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                    else if (input.Name == _f4513_ || (input.Name == _f4514_ & read_fs_sym_strings))
                                    {
                                        if (!input.IsEmptyElement)
                                        {
                                            // Symbol sections default to ENUS alone and read their
                                            // list from _f4515_; fs_language_override does not
                                            // apply here.
                                            string sym_lang_attr = "ENUS";
                                            if (input.HasAttributes)
                                            {
                                                sym_lang_attr = ReadString(_f4515_, sym_lang_attr);
                                            }
                                            languages = sym_lang_attr.Split(new[] { ',', ';', ' ', '\t' });
                                            // Both symbol section kinds report into
                                            // symbol_languages, so the latest non-empty one read
                                            // decides it.
                                            if (create_string_list)
                                                symbol_languages = languages;

                                            foreach (string lang_key in languages)
                                            {
                                                if (!lang_list.ContainsKey(lang_key))
                                                    lang_list.Add(lang_key, new SharedResources.LanguageDictionary());
                                            }
                                            while (input.Read())
                                            {
                                                if (input.NodeType == System.Xml.XmlNodeType.Element)
                                                {
                                                    if (input.Name == _f4568_)
                                                    {
                                                        if (input.HasAttributes)
                                                        {
                                                            // The entry id comes from _f45cf_ if present, else
                                                            // from _f459d_, and use_default records which;
                                                            // entries with neither are skipped.
                                                            var use_default = false;
                                                            var s_1 = this.ReadString(_f45cf_, null);
                                                            if (s_1 != null)
                                                            {
                                                                use_default = true;
                                                            }
                                                            else
                                                            {
                                                                s_1 = this.ReadString(_f459d_, null);//alter name
                                                            }
                                                            if (s_1 != null)
                                                            {
                                                                if (create_string_list)
                                                                {
                                                                    // Symbol ids from every symbol section share one
                                                                    // list, each id once, in first-seen order.
                                                                    if (!symbol_ids.Contains(s_1))
                                                                        symbol_ids.Add(s_1);
                                                                }
                                                                foreach (string l in languages)
                                                                {
                                                                    // As a worked case, with languages ENUS and DE and
                                                                    // the id taken from _f459d_, only the ENUS value is
                                                                    // stored; with the id from _f45cf_ both are.
                                                                    if (use_default || l != "DE") // default language keyword is name, otherwise use the (old fashion) name-DE keyword
                                                                    {
                                                                        var list = lang_list[l];
                                                                        var res = this.ReadString(l, null);
                                                                        if (res != null)
                                                                        {
                                                                            res = _f486f_(res);
                                                                            // The same keep-first rule as in text sections
                                                                            // holds: only with override_strings can a non-empty
                                                                            // value without a leading ~ replace a stored one.
                                                                            if (!list.ContainsKey(s_1))
                                                                                list.Add(s_1, res);
                                                                            else
                                                                            {
                                                                                if (override_strings)
                                                                                {
                                                                                    if (res.Length > 0 && !res.StartsWith("~")) //never override already defined string with tilde
                                                                                        list[s_1] = res;
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        this.SkipElement();
                                                    }
                                                }
                                                else
                                                {
                                                    // As in text sections, only an end tag not named
                                                    // text ends the entry loop.
                                                    if (input.NodeType == System.Xml.XmlNodeType.EndElement && input.Name != "text")
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                    else if (input.Name == "prog-langs")
                                    {
                                        // A prog-langs element with attributes sets the program
                                        // languages from its "-p" key, defaulting to ENUS alone,
                                        // and replaces any list built earlier, including one from
                                        // a _f4511_ section; without attributes it changes
                                        // nothing.
                                        if (input.HasAttributes)
                                        {
                                            var lang_attr = "ENUS";
                                            lang_attr = ReadString(fs_prefix, lang_attr);
                                            languages = lang_attr.Split(new[] { ',', ';', ' ', '\t' });
                                            prog_languages = new AdoDb.LanguageInfo[languages.Length];
                                            var idx = 0;
                                            foreach (string lang in languages)
                                            {
                                                AdoDb.LanguageInfo strr = new AdoDb.LanguageInfo();
                                                strr.ident = lang;
                                                strr.name = "~P_LANGUAGE_ISO_" + lang;
                                                prog_languages[idx++] = strr;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        this.SkipElement();
                                    }
                                }
                                else
                                {
                                    if (input.NodeType == System.Xml.XmlNodeType.EndElement)
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // After the _f4593_ loop returns, the outer loop keeps reading, so a
                            // later sibling _f4593_ would be read too; the next end tag at this
                            // level stops the scan.
                            if (input.NodeType == System.Xml.XmlNodeType.EndElement)
                                break;
                        }
                    }
                }
                catch
                {
                    // Any exception while reading the XML makes the method return null.
                    lang_list = null;
                }
            }
            catch
            {
                // Errors while opening the file, including an empty first line, also yield null.
                lang_list = null;
            }
            // The reader is closed and cleared on every path that reaches here, errors included,
            // so the next read starts with no open input.
            input?.Close();
            input = null;
            // Program languages are sorted with AdoDb.LanguageInfo.Compare when there are at least
            // two; this happens even when lang_list has become null.
            if (prog_languages != null && prog_languages.Length > 1)
                Array.Sort(prog_languages, AdoDb.LanguageInfo.Compare);
            return lang_list;
        }

#region PumpStrainer
        /// <summary>
        /// Reads a part file into a new list, or updates and extends existing_list, discarding the
        /// version found in the file. The worker, when given, can cancel the read, which then
        /// returns null.
        /// </summary>
        public List<XMLInOut.DkiDbStruct> XMLReadDkiDb(string filename, bool set_default_sub_id, bool force_same_version, List<XMLInOut.DkiDbStruct> existing_list, System.ComponentModel.BackgroundWorker worker)
        {
            string dummy_version;
            List<XMLInOut.DkiDbStruct> list = XMLReadDkiDb(filename, set_default_sub_id, force_same_version, out dummy_version, false, existing_list, worker);
            return list;
        }
        /// <summary>
        /// Returns only the value read from the _f4598_ key of the file's _f468f_ element, or "0"
        /// when that element has no attributes or the file is refused. The read stops at that
        /// element when it has attributes; without them the parts are parsed in full and discarded.
        /// </summary>
        public string _f48a4_(string filename)
        {
            string db_version;
            XMLReadDkiDb(filename, false,false, out db_version, true, null, null);
            return db_version;
        }
        /// <summary>
        /// Reads _f468d_ part elements under a _f468f_ element into DkiDbStruct items. When list is
        /// given, items are matched by partno and updated in place, and only unknown parts are
        /// appended; otherwise a new list is built. Returns null when the file is refused, the
        /// version check fails, only the version is wanted, the worker cancels, or parsing throws.
        /// </summary>
        private List<XMLInOut.DkiDbStruct> XMLReadDkiDb(string filename, bool set_default_sub_id, bool force_same_version, out string stk_version, bool get_only_dki_version, List<XMLInOut.DkiDbStruct> list, System.ComponentModel.BackgroundWorker worker)
        {
            // stk_version starts as "0" so every return path, the early ones included, yields a
            // value.
            stk_version = "0";
            // With set_default_sub_id, parts without a _f4622_ value get the subset id 0; without
            // it, their subset_ids are left as they were.
            var default_sub_id = set_default_sub_id ? "0" : null;
            Dictionary<string, XMLInOut.DkiDbStruct> existing = null;
            if (list == null)
                list = new List<XMLInOut.DkiDbStruct>(30000);
            else
            {
                // The lookup maps partno to the item already in the list; if the list holds two
                // items with one partno, the later one is the one updated.
                existing = new Dictionary<string, XMLInOut.DkiDbStruct>(list.Count);
                foreach (XMLInOut.DkiDbStruct s in list)
                {
                    existing[s.partno] = s;
                }
            }
            // Any file not ending in .db is refused whatever the flags; a null filename reads from
            // the input already open.
            if (filename != null && !filename.EndsWith(".db", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            if (filename != null && !System.IO.File.Exists(filename))
            {
                return null;
            }

            try
            {
                if (filename != null)
                {
                    // Only OpenInput is tried here; when it fails, null is returned without
                    // reading.
                    if (!OpenInput(filename))
                        return null;
                }
                try
                {
                    // Scanning goes on until the _f468f_ element, whose non-empty form holds the
                    // parts; the first end tag met outside it stops the scan.
                    while (input.Read())
                    {
                        if (input.NodeType == System.Xml.XmlNodeType.Element)
                        {
                            if (input.Name == _f468f_)
                            {
                                if (!input.IsEmptyElement)
                                {
                                    string version = null;
                                    if (input.HasAttributes)
                                    {
                                        // The attributes give a version (_f4597_), a manufacturer
                                        // (_f4596_) and the value returned as stk_version
                                        // (_f4598_, "0" if absent). Any manufacturer other than
                                        // the one literal compared here, a missing one included,
                                        // sets SharedResources.StateFlag; nothing here clears it.
                                        version = this.ReadString(_f4597_, null);
                                        var manufacturer = this.ReadString(_f4596_, null);
                                        if (manufacturer != "HelpTool")
                                            SharedResources.StateFlag = true;
                                        stk_version = this.ReadString(_f4598_, "0");
                                        // For a version-only read the list is dropped and scanning
                                        // stops right after these attributes.
                                        if (get_only_dki_version)
                                        {
                                            list = null;
                                            break;
                                        }
                                    }
                                    // With force_same_version, a root without a version, or with
                                    // one that differs from this.file_version, refuses the whole
                                    // file with null.
                                    if (force_same_version)
                                    {
                                        if (version == null || this.file_version != version)
                                        {
                                            list = null;
                                            break;
                                        }
                                    }
                                    while (input.Read())
                                    {
                                        // Cancellation is checked before each node of the part
                                        // loop and returns null at once, with no partial list.
                                        if (worker != null && worker.CancellationPending)
                                        {
                                            return null;
                                        }
                                        if (input.NodeType == System.Xml.XmlNodeType.Element)
                                        {
                                            // Each _f468d_ element with attributes is one part;
                                            // other elements at this level are skipped whole, and
                                            // nothing is built for a part element without
                                            // attributes.
                                            if (input.Name == _f468d_)
                                            {
                                                if (input.HasAttributes)
                                                {
                                                    // A missing part number reads as an empty string,
                                                    // which is then matched and stored like any other.
                                                    var part_no = this.ReadString(_f45fc_, "");
                                                    bool is_new = false;
                                                    XMLInOut.DkiDbStruct item;
                                                    if (existing != null && existing.ContainsKey(part_no))
                                                    {
                                                        // The item is the same object held in list, so an
                                                        // existing part changes in place and is not appended
                                                        // again.
                                                        item = existing[part_no];
                                                    }
                                                    else
                                                    {
                                                        // A part not yet known starts from Init's values
                                                        // with its part number set, and is marked for
                                                        // appending once its children are read.
                                                        item = new XMLInOut.DkiDbStruct();
                                                        item.Init();
                                                        item.partno = part_no;
                                                        is_new = true;
                                                    }
                                                    // Most fields fall back to the item's current value,
                                                    // so attributes absent from this file keep what an
                                                    // earlier read or Init set. list_price and
                                                    // quantity_unit do not: a missing list price becomes
                                                    // -1 and a missing unit becomes STK even for an
                                                    // existing part.
                                                    item.sym = this.ReadString(_f45fd_, item.sym);
                                                    item.list_price = this.ReadDoubleAttribute(_f468c_, -1);
                                                    item._f489c_ = this.ReadBoolAttribute(_f46e5_, item._f489c_);
                                                    item._f4886_ = this.ReadString(_f4697_, item._f4886_);
                                                    item._f4884_ = this.ReadDoubleAttribute(_f4693_, item._f4884_);
                                                    item._f4887_ = this.ReadDoubleAttribute(_f4694_, item._f4887_);
                                                    item._f4888_ = this.ReadDoubleAttribute(_f4695_, item._f4888_);
                                                    item._f4889_ = this.ReadDoubleAttribute(_f4696_, item._f4889_);
                                                    item._f488a_ = this.ReadString(_f4698_, item._f488a_);
                                                    item.type = this.ReadString(_f4576_, item.type);
                                                    item.packaging_unit = this.ReadDoubleAttribute(_f468e_, item.packaging_unit);
                                                    item.article_designation = this.ReadString(_f45fe_, item.article_designation);
                                                    item.other_info = this.ReadString(_f4612_, item.other_info);
                                                    item.quantity_unit = this.ReadString(_f4685_, "STK");
                                                    item._f1e91_ = this.ReadBoolAttribute(_f4621_, item._f1e91_);
                                                    item.image = this.ReadString(_f46a6_, item.image);
                                                    item.ident1 = this.ReadString(_f45cf_, item.ident1);
                                                    // When OptionFlag18 and set_default_sub_id are both
                                                    // on, a part with no ident1 but a type takes the
                                                    // type as ident1.
                                                    if (SharedResources.OptionFlag18 && set_default_sub_id)
                                                    {
                                                        if (string.IsNullOrEmpty(item.ident1) && !string.IsNullOrEmpty(item.type))
                                                        {
                                                            item.ident1 = item.type;
                                                        }
                                                    }
                                                    // The subset value is a ;-separated list whose
                                                    // non-integer parts are dropped, so "1;x;3" gives
                                                    // [1, 3]. An empty or absent value leaves subset_ids
                                                    // as it was, unless set_default_sub_id supplies "0",
                                                    // which gives [0]. A non-empty value replaces the
                                                    // list rather than adding to it.
                                                    var str = this.ReadString(_f4622_, default_sub_id);
                                                    if (str != null && str.Length > 0)
                                                    {
                                                        item.subset_ids = new List<int>();
                                                        foreach (string s in str.Split(new[] { ';' }))
                                                        {
                                                            try
                                                            {
                                                                if (int.TryParse(s, out int i))
                                                                {
                                                                    item.subset_ids.Add(i);
                                                                }
                                                            }
                                                            catch { }
                                                        }
                                                    }
                                                    // Accessory part numbers are replaced only by a
                                                    // non-empty value; otherwise the earlier value
                                                    // stays.
                                                    var part_nos = this.ReadString(_f46d4_, null);
                                                    if (!string.IsNullOrEmpty(part_nos))
                                                    {
                                                        item.accessory_part_nos = part_nos;
                                                    }
                                                    // Every part read from this file gets _f489d_ set to
                                                    // 1, whether existing or new.
                                                    item._f489d_ = 1;
                                                    // A non-empty part element may hold a _f45df_ list
                                                    // of diameters and a _f46d9_ list of properties;
                                                    // other children are skipped, and the part's closing
                                                    // tag ends this loop.
                                                    if (!input.IsEmptyElement)
                                                    {
                                                        while (input.Read())
                                                        {
                                                            if (input.NodeType == System.Xml.XmlNodeType.Element)
                                                            {
                                                                if (input.Name == _f45df_)
                                                                {
                                                                    if (!input.IsEmptyElement)
                                                                    {
                                                                        // Each _f45de_ child with a _f45ee_ value adds a
                                                                        // pair of that value and its _f45e0_ text, the
                                                                        // latter defaulting to empty; children without
                                                                        // _f45ee_ are dropped.
                                                                        List<string[]> diameters = new List<string[]>();
                                                                        while (input.Read())
                                                                        {
                                                                            if (input.NodeType == System.Xml.XmlNodeType.Element)
                                                                            {
                                                                                if (input.Name == _f45de_)
                                                                                {
                                                                                    if (input.HasAttributes)
                                                                                    {
                                                                                        var dn = this.ReadString(_f45ee_, null);
                                                                                        string descr = this.ReadString(_f45e0_, "");
                                                                                        if (dn != null)
                                                                                        {
                                                                                            diameters.Add(new[] { dn, descr });
                                                                                        }
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    this.SkipElement();
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                if (input.NodeType == System.Xml.XmlNodeType.EndElement)
                                                                                    break;
                                                                            }
                                                                        }
                                                                        // The diameter list is assigned only when it has
                                                                        // entries, so an empty _f45df_ keeps the part's
                                                                        // previous list.
                                                                        if (diameters.Count > 0)
                                                                            item._f1e99_ = diameters;
                                                                    }
                                                                }
                                                                else if (input.Name == _f46d9_)
                                                                {
                                                                    if (!input.IsEmptyElement)
                                                                    {
                                                                        // Each _f45fc_ child with attributes becomes one
                                                                        // property of four strings, any of which may be null
                                                                        // when its attribute is absent.
                                                                        List<XMLInOut.DkiDbStruct._c274_> properties = new List<XMLInOut.DkiDbStruct._c274_>();
                                                                        while (input.Read())
                                                                        {
                                                                            if (input.NodeType == System.Xml.XmlNodeType.Element)
                                                                            {
                                                                                if (input.Name == _f45fc_)
                                                                                {
                                                                                    if (input.HasAttributes)
                                                                                    {
                                                                                        XMLInOut.DkiDbStruct._c274_ property = new DkiDbStruct._c274_();
                                                                                        property._f4874_ = this.ReadString(_f46da_, null);
                                                                                        property._f4875_ = this.ReadString(_f46db_, null);
                                                                                        property.ident1 = this.ReadString(_f45cf_, null);
                                                                                        property.ident2 = this.ReadString("ident2", null);
                                                                                        properties.Add(property);
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    this.SkipElement();
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                if (input.NodeType == System.Xml.XmlNodeType.EndElement)
                                                                                    break;
                                                                            }
                                                                        }
                                                                        // As with diameters, the properties are assigned
                                                                        // only when at least one was read, so an existing
                                                                        // part keeps its earlier ones otherwise.
                                                                        if (properties.Count > 0)
                                                                            item._f16f7_ = properties;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    this.SkipElement();
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (input.NodeType == System.Xml.XmlNodeType.EndElement)
                                                                    break;
                                                            }
                                                        }
                                                    }
                                                    // Only parts not found in the supplied list are
                                                    // appended, in file order.
                                                    if (is_new)
                                                        list.Add(item);
                                                }
                                            }
                                            else
                                            {
                                                this.SkipElement();
                                            }
                                        }
                                    }

                                }
                            }
                        }
                        else
                        {
                            // At the outer level the first end tag ends the scan.
                            if (input.NodeType == System.Xml.XmlNodeType.EndElement)
                                break;
                        }
                    }
                }
                catch
                {
                    // Any exception during parsing makes the result null; items of a supplied list
                    // may already have been changed by then.
                    list = null;
                }
            }
            catch
            {
                list = null;
            }
            input.Close();
            input = null;
            try
            {
                // With set_default_sub_id, each part whose partno is a key in
                // SharedResources.PartNoRemapping gets _f487c_ set to that entry's SymbolName; an
                // exception here is ignored and the list is still returned.
                if (list != null && set_default_sub_id)
                {
                    foreach (var x in list)
                    {
                        if (SharedResources.PartNoRemapping.ContainsKey(x.partno))
                            x._f487c_ = SharedResources.PartNoRemapping[x.partno].SymbolName;
                    }
                }
            }
            catch
            {
            }
            return list;
        }
#endregion
    }
}
