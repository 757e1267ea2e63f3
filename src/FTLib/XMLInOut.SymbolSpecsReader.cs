/*
 * Reads and writes an XML document of symbol specifications, and reads one parts-list options
 * element. XMLReadSymbolSpecs walks the section elements named by _f459a_ and uses each section's
 * type attribute to pick a parser. Those parsers build SymbolSpec rows keyed by upper-cased name,
 * attach requirement and element lists to those rows, and fill the caller's dictionaries and
 * SharedResources.PartNoRemapping. _f48b5_ writes SharedResources.SymbolSpecification and
 * PartNoRemapping back in the same section layout, with _f48b6_ writing requirement children. The
 * readers share the input field and the writers share the output field, so calls on one instance
 * must not overlap.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using static FTLib.FTComponent;
namespace FTLib
{
    public partial class XMLInOut
    {
        /// <summary>
        /// Returns a new dictionary of SymbolSpec rows keyed by upper-cased name. It returns null
        /// when the stream is null or when any exception is raised while parsing. sym_update and
        /// _f1b69_ are filled in place, and passing null for either makes its section be skipped.
        /// Section order matters: the requirements section only attaches to names already read from
        /// the _f4578_ section, while the _f457b_ section creates rows it does not find.
        /// </summary>
        public Dictionary<string, SymbolSpec> XMLReadSymbolSpecs(Stream stream, Dictionary<string, string> sym_update, Dictionary<string, Dictionary<string, string>> _f1b69_)
        {
            // A null stream goes straight to the final return null and leaves the input field
            // untouched.
            if (stream != null)
            {
                // Keys are upper-cased names. When one name appears more than once in the spec
                // section, the first row wins.
                Dictionary<string, SymbolSpec> symbol_spec = new Dictionary<string, SymbolSpec>();
                // Any exception throws away the whole partial result. Entries already added to
                // sym_update, _f1b69_ or SharedResources.PartNoRemapping stay as they are.
                try
                {
                    if (stream != null)
                    {
                        // The reader is kept in the input field and not in a local variable,
                        // because the ReadString family of attribute helpers and SkipElement work on the
                        // current node of that field.
                        input = XmlReader.Create(stream);
                        if (input == null)
                            return null;
                    }
                    {
                        // Records every part-number object id seen during this read. The first
                        // mapping met for an id clears that id's existing shared entry, and later
                        // mappings for the same id only update it.
                        HashSet<string> part_numbers = new HashSet<string>();
                        // Outer loop. It stops at the first end tag it reads at this level.
                        // Section parsers consume their own section's end tag, so in a single-root
                        // document this is the root's end tag.
                        while (input.Read())
                        {
                            if (input.NodeType == XmlNodeType.Element)
                            {
                                // Only elements named by _f459a_ start a section. Any other
                                // element, such as the enclosing root, is neither handled nor
                                // skipped, so the next Read enters it and its children are still
                                // scanned. Empty section elements produce no content and are
                                // ignored.
                                if (input.Name == _f459a_)
                                {
                                    if (!input.IsEmptyElement)
                                    {
                                        if (input.HasAttributes)
                                        {
                                            // The type attribute of each top-level section picks
                                            // which of the section parsers below runs. A section
                                            // of an unknown type is passed to SkipElement.
                                            String type = ReadString(_f4576_, "");

                                            // Spec section: each _f459b_ child that has attributes
                                            // becomes one SymbolSpec. Other child elements are
                                            // skipped with their content, and the loop ends at the
                                            // first end tag it meets.
                                            if (type == _f4578_)
                                            {
                                                while (input.Read())
                                                {
                                                    if (input.NodeType == XmlNodeType.Element)
                                                    {
                                                        if (input.Name == _f459b_)
                                                        {
                                                            if (input.HasAttributes)
                                                            {
                                                                SymbolSpec row = new SymbolSpec();
                                                                // Upper-casing here matches the upper-casing done in
                                                                // the later sections, so lookups by name ignore
                                                                // case.
                                                                row.name = ReadString(_f45ee_, "").ToUpper();
                                                                // The comparison is case-sensitive. "E" selects
                                                                // Electric and "A" selects UserDefined. Any other
                                                                // value, including a missing attribute, stays
                                                                // Standard, which matches the writer omitting the
                                                                // attribute for Standard.
                                                                string ds = ReadString(_f45f3_, "");
                                                                row.designating_system = DesignatingSystem.Standard;
                                                                if (ds == "E")
                                                                    row.designating_system = DesignatingSystem.Electric;
                                                                if (ds == "A")
                                                                    row.designating_system = DesignatingSystem.UserDefined;
                                                                row.mo_class = ReadString(_f460f_, "");
                                                                // The designation value is stored in both
                                                                // designation and _f16b7_.
                                                                row.designation = row._f16b7_ = ReadString(_f45fe_, "");
                                                                row._f3d38_ = ReadString("designation_us", "");

                                                                // The rule string is split on ";" and then on ":".
                                                                // For example, "A:1;B:2;C" gives {A→1, B→2}: "C" is
                                                                // dropped because it does not split into exactly two
                                                                // parts. "A:1;A:3" leaves A→3 because a later pair
                                                                // overwrites an earlier one. An empty or missing
                                                                // rule leaves connector_mapping as it was.
                                                                string smap = ReadString("rule", "");
                                                                if (!String.IsNullOrEmpty(smap))
                                                                {
                                                                    row.connector_mapping = new Dictionary<string, string>();
                                                                    string[] mappings = smap.Split(";".ToCharArray());
                                                                    foreach (string temp_map in mappings)
                                                                    {
                                                                        string[] map = temp_map.Split(":".ToCharArray());
                                                                        if (map.Length == 2)
                                                                            row.connector_mapping[map[0]] = map[1];
                                                                    }
                                                                }

                                                                // A missing attribute gives false. The writer only
                                                                // writes this flag when it is true, so the round
                                                                // trip keeps the value.
                                                                row._f3d39_ = ReadBoolAttribute(_f460c_, false);
                                                                // NW is the default when the attribute is missing.
                                                                // The writer omits NW, so a missing attribute reads
                                                                // back as NW.
                                                                row._f3954_ = _f47dd_(_f460e_, DesignationPos.NW);

                                                                row.connectors = ReadString("connectors", "");

                                                                // A later spec element with the same upper-cased
                                                                // name is ignored rather than replacing the first
                                                                // one.
                                                                if (!symbol_spec.ContainsKey(row.name))
                                                                    symbol_spec.Add(row.name, row);
                                                            }
                                                        }
                                                        else
                                                            SkipElement();
                                                    }
                                                    else
                                                    {
                                                        // An end tag here closes the spec section and
                                                        // returns control to the outer loop.
                                                        if (input.NodeType == XmlNodeType.EndElement)
                                                            break;
                                                    }
                                                }
                                            }
                                            else if (type == _f4579_)
                                            {
                                                // Requirements section: it attaches
                                                // SymbolRequirement entries to rows that already
                                                // exist. Spec elements whose name is not yet in
                                                // symbol_spec are skipped together with their
                                                // children.
                                                while (input.Read())
                                                {
                                                    if (input.NodeType == XmlNodeType.Element)
                                                    {
                                                        if (input.Name == _f459b_)
                                                        {
                                                            if (input.HasAttributes)
                                                            {
                                                                String symbor = ReadString(_f45ee_, "").ToUpper();
                                                                if (symbol_spec.ContainsKey(symbor))
                                                                {
                                                                    SymbolSpec row = symbol_spec[symbor];
                                                                    // An empty spec element has no children, so it adds
                                                                    // no requirements.
                                                                    if (!input.IsEmptyElement)
                                                                    {
                                                                        // Reads the _f457a_ children of one spec element.
                                                                        // The loop ends at that spec element's end tag.
                                                                        while (input.Read())
                                                                        {
                                                                            if (input.NodeType == XmlNodeType.Element)
                                                                            {
                                                                                if (input.Name == _f457a_)
                                                                                {
                                                                                    if (input.HasAttributes)
                                                                                    {
                                                                                        // The list is created only when a requirement is
                                                                                        // found. Rows without requirements keep null, which
                                                                                        // the writer checks for before writing this section.
                                                                                        if (row.requirements == null)
                                                                                            row.requirements = new List<SymbolRequirement>();

                                                                                        SymbolRequirement req = new SymbolRequirement();
                                                                                        // Symbol and connector are upper-cased. A missing
                                                                                        // count defaults to 1, which the writer omits, and a
                                                                                        // missing _f3d36_ defaults to "L".
                                                                                        req.symbol = ReadString(_f45ee_, "").ToUpper();
                                                                                        req.connector = ReadString(_f456f_, "").ToUpper();
                                                                                        req.count = ReadIntegerAttribute(_f4571_, 1);
                                                                                        req._f3d36_ = ReadString(_f4572_, "L");

                                                                                        row.requirements.Add(req);
                                                                                    }
                                                                                }
                                                                                else
                                                                                    SkipElement();
                                                                            }
                                                                            else
                                                                            {
                                                                                if (input.NodeType == XmlNodeType.EndElement)
                                                                                    break;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Skipping here also discards the requirement
                                                                    // children of a name that has no row.
                                                                    SkipElement();
                                                                }
                                                            }
                                                        }
                                                        else
                                                            SkipElement();
                                                    }
                                                    else
                                                    {
                                                        if (input.NodeType == XmlNodeType.EndElement)
                                                            break;
                                                    }
                                                }
                                            }
                                            else if (type == _f457b_)
                                            {
                                                // Element-list section: each _f457c_ child names a
                                                // symbol in its _f4576_ attribute and holds _f457d_
                                                // items that are appended to that symbol's _f3d3a_
                                                // list.
                                                while (input.Read())
                                                {
                                                    if (input.NodeType == XmlNodeType.Element)
                                                    {
                                                        if (input.Name == _f457c_)
                                                        {
                                                            if (input.HasAttributes)
                                                            {
                                                                // The writer stores this name lower-cased.
                                                                // Upper-casing it here brings it back to the
                                                                // dictionary key form.
                                                                String symbol = ReadString(_f4576_, "").ToUpper();

                                                                // An empty _f457c_ element neither creates nor
                                                                // changes a row.
                                                                if (!input.IsEmptyElement)
                                                                {
                                                                    SymbolSpec row;
                                                                    // Unlike the requirements section, this one adds a
                                                                    // bare row with only its name set when the symbol
                                                                    // was not defined in the spec section.
                                                                    if (symbol_spec.ContainsKey(symbol))
                                                                        row = symbol_spec[symbol];
                                                                    else
                                                                    {
                                                                        row = new SymbolSpec();
                                                                        row.name = symbol;
                                                                        symbol_spec.Add(symbol, row);
                                                                    }

                                                                    while (input.Read())
                                                                    {
                                                                        if (input.NodeType == XmlNodeType.Element)
                                                                        {
                                                                            if (input.Name == _f457d_)
                                                                            {
                                                                                if (input.HasAttributes)
                                                                                {
                                                                                    // Like requirements, the list is created on first
                                                                                    // use, so rows without items keep null.
                                                                                    if (row._f3d3a_ == null)
                                                                                        row._f3d3a_ = new List<SymbolElement>();

                                                                                    SymbolElement item = new SymbolElement();
                                                                                    // Missing pin attributes become empty strings.
                                                                                    item.type = ReadString(_f4576_, "");
                                                                                    item.pin1 = ReadString(_f457e_, "");
                                                                                    item.pin2 = ReadString(_f457f_, "");
                                                                                    item.pin3 = ReadString(_f4580_, "");

                                                                                    row._f3d3a_.Add(item);
                                                                                }
                                                                            }
                                                                            else
                                                                                SkipElement();
                                                                        }
                                                                        else
                                                                        {
                                                                            // An end tag here is the _f457c_ element's own end
                                                                            // tag, and it returns control to the section loop.
                                                                            if (input.NodeType == XmlNodeType.EndElement)
                                                                                break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                            SkipElement();
                                                    }
                                                    else
                                                    {
                                                        if (input.NodeType == XmlNodeType.EndElement)
                                                            break;
                                                    }
                                                }
                                            }
                                            else if (type == "symbol-files" && sym_update != null)
                                            {
                                                // curr_level counts the open non-empty _f459b_
                                                // elements. Every end tag decrements it, and the end
                                                // tag that takes it below zero is the section's own.
                                                // For example, one non-empty entry raises the count
                                                // to 1, its end tag lowers it to 0, and the section
                                                // end tag lowers it to -1, which stops the loop.
                                                int curr_level = 0;
                                                while (input.Read())
                                                {
                                                    if (input.NodeType == XmlNodeType.Element)
                                                    {
                                                        if (input.Name == _f459b_)
                                                        {
                                                            if (!input.IsEmptyElement)
                                                                curr_level++;

                                                            if (input.HasAttributes)
                                                            {
                                                                String symbol = ReadString(_f45ee_, "").ToUpper();
                                                                String file = ReadString(_f467a_, "").ToUpper();
                                                                // The path is upper-cased too. It is empty when the
                                                                // attribute is missing.
                                                                String path = ReadString("path", "").ToUpper();
                                                                // An entry needs both a symbol and a file. File
                                                                // "VALVES" and symbol "V1" give the key "VALVES:V1"
                                                                // mapped to the path. Keys already in the caller's
                                                                // dictionary are not overwritten.
                                                                if (!String.IsNullOrEmpty(symbol) && !String.IsNullOrEmpty(file))
                                                                {
                                                                    String full_name = file + ":" + symbol;
                                                                    if (!sym_update.ContainsKey(full_name))
                                                                        sym_update.Add(full_name, path);
                                                                }
                                                            }
                                                        }
                                                        else
                                                            SkipElement();
                                                    }
                                                    else
                                                    {
                                                        if (input.NodeType == XmlNodeType.EndElement)
                                                        {
                                                            if (--curr_level < 0)
                                                                break;
                                                        }
                                                    }
                                                }
                                            }
                                            else if (type == "part-number-mapping")
                                            {
                                                // Same depth counting as the symbol-files section,
                                                // here over "mapping" elements.
                                                int curr_level = 0;
                                                while (input.Read())
                                                {
                                                    if (input.NodeType == XmlNodeType.Element)
                                                    {
                                                        if (input.Name == "mapping")
                                                        {
                                                            if (!input.IsEmptyElement)
                                                                curr_level++;

                                                            if (input.HasAttributes)
                                                            {
                                                                // Both ids are upper-cased before they are compared
                                                                // or stored.
                                                                string obj_id = ReadString(_f45fc_, "").ToUpper();
                                                                string p_id = ReadString(_f45fd_, "").ToUpper();
                                                                if (!String.IsNullOrEmpty(obj_id))
                                                                {
                                                                    // The first mapping for an id in this read removes
                                                                    // any existing shared entry. For example, if
                                                                    // PartNoRemapping holds X→A and the file lists X
                                                                    // with an empty target, X ends up removed. If the
                                                                    // file lists X→B and then X→C, the old entry is
                                                                    // dropped, B is added, and it is then updated to C.
                                                                    if (!part_numbers.Contains(obj_id) && SharedResources.PartNoRemapping.ContainsKey(obj_id))
                                                                    {
                                                                        SharedResources.PartNoRemapping.Remove(obj_id);
                                                                    }

                                                                    part_numbers.Add(obj_id);

                                                                    if (!String.IsNullOrEmpty(p_id))
                                                                    {
                                                                        // An existing entry keeps its object and only its
                                                                        // SymbolName is replaced. Otherwise a new
                                                                        // PartNoMapping is stored.
                                                                        if (SharedResources.PartNoRemapping.ContainsKey(obj_id))
                                                                            SharedResources.PartNoRemapping[obj_id].SymbolName = p_id;
                                                                        else
                                                                            SharedResources.PartNoRemapping[obj_id] = new SharedResources.PartNoMapping(p_id);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                            SkipElement();
                                                    }
                                                    else
                                                    {
                                                        if (input.NodeType == XmlNodeType.EndElement)
                                                        {
                                                            if (--curr_level < 0)
                                                                break;
                                                        }
                                                    }
                                                }
                                            }
                                            else if (type == _f4513_ && _f1b69_ != null)
                                            {
                                                // Each _f4568_ element becomes one dictionary of its
                                                // other attributes, keyed in _f1b69_ by its _f45cf_
                                                // value. A repeated key replaces the earlier
                                                // dictionary. A missing key attribute gives the key
                                                // "".
                                                int curr_level = 0;
                                                while (input.Read())
                                                {
                                                    if (input.NodeType == XmlNodeType.Element)
                                                    {
                                                        if (input.Name == _f4568_)
                                                        {
                                                            if (!input.IsEmptyElement)
                                                                curr_level++;

                                                            if (input.HasAttributes)
                                                            {
                                                                String key = ReadString(_f45cf_, "");
                                                                Dictionary<string, string> mapping = new Dictionary<string, string>();
                                                                if (_f1b69_.ContainsKey(key))
                                                                    _f1b69_.Remove(key);
                                                                _f1b69_.Add(key, mapping);

                                                                // Walks every attribute of the element and copies
                                                                // each name and value into the mapping, except the
                                                                // key attribute itself.
                                                                input.MoveToFirstAttribute();

                                                                do
                                                                {
                                                                    if (input.Name != _f45cf_)
                                                                    {
                                                                        if (!mapping.ContainsKey(input.Name))
                                                                            mapping.Add(input.Name, input.Value);
                                                                    }
                                                                } while (input.MoveToNextAttribute());

                                                                // Returns the reader from the last attribute to the
                                                                // element node, so the next Read continues from the
                                                                // element the way it does in the other branches.
                                                                input.MoveToElement();
                                                            }
                                                        }
                                                        else
                                                            SkipElement();
                                                    }
                                                    else
                                                    {
                                                        if (input.NodeType == XmlNodeType.EndElement)
                                                        {
                                                            if (--curr_level < 0)
                                                                break;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                                SkipElement();
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // An end tag at the outer level ends the read.
                                if (input.NodeType == XmlNodeType.EndElement)
                                    break;
                            }
                        }
                    }
                }
                catch
                {
                    // Discards the rows built so far so that callers see the same null as for a
                    // missing stream.
                    symbol_spec = null;
                }
                // The reader is closed and the field is cleared after both success and failure, so
                // later attribute helpers do not work on a stale reader.
                input.Close();
                input = null;
                return symbol_spec;
            }
            return null;
        }

        /// <summary>
        /// Writes the shared SymbolSpecification and PartNoRemapping to filename under a root
        /// _f4593_ element, in four sections in the order the reader expects: specs, requirements,
        /// element lists and part-number mappings. Specs come before requirements because the
        /// reader only attaches requirements to names it already has. Returns true after the file
        /// is flushed and closed, and false when any exception is raised.
        /// </summary>
        public bool _f48b5_(String filename)
        {
            try
            {
                // Indented output is only for readability. The reader ignores whitespace nodes.
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                output = XmlWriter.Create(filename, settings);
                output.WriteStartDocument();
                output.WriteStartElement(_f4593_);

                // Spec section. Every symbol in SymbolSpecification gets one _f459b_ element, even
                // when the symbol has no other data.
                output.WriteStartElement(_f459a_);
                WriteStringAttribute(_f4576_, _f4578_);
                foreach (string symbol in SharedResources.SymbolSpecification.Keys)
                {
                    output.WriteStartElement(_f459b_);
                    SymbolSpec symbol_info = SharedResources.SymbolSpecification[symbol];
                    WriteStringAttribute(_f45ee_, symbol);
                    // Standard writes nothing, and the reader maps a missing attribute back to
                    // Standard.
                    if (symbol_info.designating_system == DesignatingSystem.Electric)
                        WriteStringXAttribute(_f45f3_, "E");
                    else if (symbol_info.designating_system == DesignatingSystem.UserDefined)
                        WriteStringXAttribute(_f45f3_, "A");
                    WriteStringXAttribute(_f460f_, symbol_info.mo_class);
                    WriteStringXAttribute(_f45fe_, symbol_info.designation);
                    WriteStringXAttribute("designation_us", symbol_info._f3d38_);
                    // The mapping goes back into the "1:P;2:T" form the reader splits.
                    if (symbol_info.connector_mapping != null)
                        WriteStringXAttribute("rule", string.Join(";", symbol_info.connector_mapping.Select(m => m.Key + ":" + m.Value)));
                    // NW and false are the reader's defaults, so they are left out of the file.
                    if (symbol_info._f3954_ != DesignationPos.NW)
                        XMLWriteAttribute(_f460e_, symbol_info._f3954_);
                    WriteStringXAttribute("connectors", symbol_info.connectors);
                    if (symbol_info._f3d39_)
                        XMLWriteAttribute(_f460c_, symbol_info._f3d39_);
                    output.WriteEndElement();
                }
                output.WriteEndElement();

                // Requirements section, written after the specs so that the reader can find each
                // row.
                output.WriteStartElement(_f459a_);
                WriteStringAttribute(_f4576_, _f4579_);
                foreach (string symbol in SharedResources.SymbolSpecification.Keys)
                {
                    SymbolSpec symbol_info = SharedResources.SymbolSpecification[symbol];
                    // Symbols with a null or empty requirements list get no element in this
                    // section.
                    if (symbol_info.requirements != null && symbol_info.requirements.Count > 0)
                    {
                        output.WriteStartElement(_f459b_);
                        WriteStringAttribute(_f45ee_, symbol);
                        _f48b6_(symbol_info.requirements);
                        output.WriteEndElement();
                    }
                }
                output.WriteEndElement();

                // Element-list section. Only symbols with at least one _f3d3a_ item appear.
                output.WriteStartElement(_f459a_);
                WriteStringAttribute(_f4576_, _f457b_);
                foreach (string symbol in SharedResources.SymbolSpecification.Keys)
                {
                    SymbolSpec symbol_info = SharedResources.SymbolSpecification[symbol];
                    if (symbol_info._f3d3a_ != null && symbol_info._f3d3a_.Count > 0)
                    {
                        output.WriteStartElement(_f457c_);
                        // The name is written lower-case, and the reader upper-cases it back to
                        // the key form.
                        WriteStringAttribute(_f4576_, symbol.ToLower());
                        foreach (SymbolElement item in symbol_info._f3d3a_)
                        {
                            output.WriteStartElement(_f457d_);
                            WriteStringAttribute(_f4576_, item.type);
                            WriteStringXAttribute(_f457e_, item.pin1);
                            WriteStringXAttribute(_f457f_, item.pin2);
                            WriteStringXAttribute(_f4580_, item.pin3);
                            output.WriteEndElement();
                        }
                        output.WriteEndElement();
                    }
                }   output.WriteEndElement();

                // Part-number section, one "mapping" element per object id. The key attribute
                // holds the id and the target holds SymbolName.
                output.WriteStartElement(_f459a_);
                WriteStringAttribute(_f4576_, "part-number-mapping");
                foreach (string obj_id in SharedResources.PartNoRemapping.Keys)
                {
                    output.WriteStartElement("mapping");
                    WriteStringAttribute(_f45fc_, obj_id);
                    WriteStringXAttribute(_f45fd_, SharedResources.PartNoRemapping[obj_id].SymbolName);
                    output.WriteEndElement();
                }

                output.WriteEndElement();

                // Closes the root element. Flush before Close makes sure the buffered content
                // reaches the file before the method reports success.
                output.WriteEndElement();
                output.WriteEndDocument();
                output.Flush();
                output.Close();

                return true;
            }
            catch
            { }

            return false;
        }

        /// <summary>
        /// Writes one _f457a_ element per requirement inside whatever element is currently open on
        /// output, and does nothing for a null list. count is omitted when it is 1, which is the
        /// reader's default. Exceptions are caught here and do not reach _f48b5_'s handler.
        /// </summary>
        void _f48b6_(List<SymbolRequirement> requirements)
        {
            try
            {
                if (requirements == null)
                    return;

                foreach (SymbolRequirement requirement in requirements)
                {
                    output.WriteStartElement(_f457a_);
                    WriteStringAttribute(_f460f_, requirement.mo_class);
                    WriteStringAttribute(_f45ee_, requirement.symbol);
                    WriteStringAttribute(_f456f_, requirement.connector);
                    if (requirement.count != 1)
                        XMLWriteAttribute(_f4571_, requirement.count);
                    if (!String.IsNullOrEmpty(requirement._f3d36_))
                        WriteStringAttribute(_f4572_, requirement._f3d36_);
                    output.WriteEndElement();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Builds an FTCircuit.SelectedAttribsList from the element the input reader is positioned
        /// on, so it must be called with input on that element. Attributes fall back to the values
        /// the new object already holds. When the element is not empty, the loop reads its children
        /// up to the first end tag it meets at this level.
        /// </summary>
        FTCircuit.SelectedAttribsList _f48b7_()
        {
            List<string> cols_pl_order = new List<string>();
            List<long> width = new List<long>();
            List<string> part_lists_attributes = new List<string>();
            Dictionary<string, int> parts_list_column_width = new Dictionary<string, int>();
            string[] favorite_attribs = null;

            FTCircuit.SelectedAttribsList options = new FTCircuit.SelectedAttribsList();

            if (input.HasAttributes)
            {
                options.show_first_column = ReadBoolAttribute(_f469d_, options.show_first_column);
                // group_rows and sort_descending are true only when the attribute equals the
                // expected token. A missing attribute gives false.
                options.group_rows = ReadString(_f469e_, "") == _f469f_;
                options.sort_column = ReadString(_f46a3_, options.sort_column);
                options.sort_descending = ReadString(_f46a4_, "") == _f46a5_;
                options.user_attribs_override_catalog_data = ReadBoolAttribute(_f46ed_, options.user_attribs_override_catalog_data);
                // The attribute stores the inverse of auto_update, and the default passed in is
                // also inverted so that a missing attribute keeps the current value. For example,
                // with auto_update true the default is false, a missing attribute reads false, and
                // the negation gives back true.
                options.auto_update = !ReadBoolAttribute(_f4725_, !options.auto_update);
            }

            if (!input.IsEmptyElement)
            {
                while (input.Read())
                {
                    if (input.NodeType == XmlNodeType.Element)
                    {
                        // A set value of _f4660_ selects all circuits, and the children are then
                        // not passed on. Otherwise a non-empty element switches to user selection
                        // and passes both lists to ReadParameterEntries.
                        if (input.Name == _f4613_)
                        {
                            if (input.HasAttributes)
                            {
                                String set = ReadString(_f465f_, "");
                                if (set == _f4660_)
                                    options.selection = FTCircuit.SelectedAttribsList.CircuitSelection.all_circuits;
                            }
                            if (!input.IsEmptyElement && !(options.selection == FTCircuit.SelectedAttribsList.CircuitSelection.all_circuits))
                            {
                                options.selection = FTCircuit.SelectedAttribsList.CircuitSelection.user_select;
                                ReadParameterEntries(cols_pl_order, width);
                            }
                        }
                        else if (input.Name == _f45df_)
                        {
                            // _f4661_ selects ListSelectedAttribs and any other set value selects
                            // ListAll. Without attributes the current list_mode stays.
                            if (input.HasAttributes)
                            {
                                String set = ReadString(_f465f_, "");
                                if (set == _f4661_)
                                    options.list_mode = FTCircuit.SelectedAttribsList.ListMode.ListSelectedAttribs;
                                else
                                    options.list_mode = FTCircuit.SelectedAttribsList.ListMode.ListAll;
                            }

                            if (!input.IsEmptyElement)
                            {
                                while (input.Read())
                                {
                                    if (input.NodeType == XmlNodeType.Element)
                                    {
                                        if (input.Name == _f45de_)
                                        {
                                            if (input.HasAttributes)
                                            {
                                                // Entries need a non-empty name. A missing selected
                                                // attribute counts as selected. A width is recorded
                                                // only when it is positive. A second positive-width
                                                // entry with the same name makes Dictionary.Add
                                                // throw, and this method has no handler for that.
                                                String name = ReadString(_f45ee_, null);
                                                Int32 col_width = ReadIntegerAttribute(_f4554_, 0);
                                                Boolean selected = ReadBoolAttribute(_f462f_, true);
                                                if (name != null && name.Length > 0)
                                                {
                                                    if (selected)
                                                        part_lists_attributes.Add(name);
                                                    if (col_width > 0)
                                                        parts_list_column_width.Add(name, col_width);
                                                }
                                            }
                                        }
                                        else
                                            SkipElement();
                                    }
                                    else
                                    {
                                        if (input.NodeType == XmlNodeType.EndElement)
                                            break;
                                    }
                                }
                            }
                        }
                        else if (input.Name == _f46a7_)
                        {
                            // The favourites element is read through ReadStringArray with the
                            // _f4568_ name and a null default.
                            favorite_attribs = ReadStringArray(_f4568_, null);
                        }
                        else if (input.Name == _f461f_)
                        {
                            // Font and layout attributes each fall back to the current value when
                            // missing.
                            if (input.HasAttributes)
                            {
                                options.font_name = ReadString(_f456a_, options.font_name);
                                options.font_size = ReadDoubleAttribute(_f4555_, options.font_size);
                                options.font_style = ReadFontStyleAttribute(_f4550_, options.font_style);
                                options.fore_color = ReadColorAttribute(_f4548_, options.fore_color);
                                options.frame_color = ReadColorAttribute(_f454f_, options.frame_color);
                                options.header_bg_color = ReadColorAttribute(_f4558_, options.header_bg_color);
                                options.leading_above = ReadDoubleAttribute(_f46a8_, options.leading_above);
                                options.leading_below = ReadDoubleAttribute(_f46a9_, options.leading_below);
                                options.header_on = ReadBoolAttribute(_f46aa_, options.header_on);
                                options.wrap_text = ReadBoolAttribute(_f46ab_, options.wrap_text);
                                options.rows_per_page = ReadIntegerAttribute(_f45e5_, options.rows_per_page);
                                // Area tokens are found by substring, so one attribute value can
                                // turn on both flags. These flags are only ever set to true here
                                // and never cleared.
                                String areas = ReadString(_f4521_, "");
                                if (areas.Contains(_f4525_))
                                    options.header_visible = true;
                                if (areas.Contains(_f4528_))
                                    options.show_in_cc_fg = true;
                            }
                        }
                        else
                            SkipElement();
                    }
                    else
                    {
                        if (input.NodeType == XmlNodeType.EndElement)
                            break;
                    }
                }
            }

            // Collected lists replace the defaults only when they have content, so a file without
            // them keeps the object's own values.
            if (cols_pl_order.Count > 0)
                options.titles = cols_pl_order;
            // circuit_ids is taken only when width has exactly as many entries as cols_pl_order.
            // Three titles and three entries assign it, three and two do not, and zero and zero
            // assign an empty list.
            if (width.Count == cols_pl_order.Count)
                options.circuit_ids = width;
            if (part_lists_attributes.Count > 0)
                options.selected_attribs = part_lists_attributes;
            if (parts_list_column_width.Count > 0)
                options.parts_list_column_width = parts_list_column_width;
            // Any array returned for the favourites, even an empty one, replaces header_texts.
            if (favorite_attribs != null)
                options.header_texts = favorite_attribs;

            // For files written by two specific program names at one exact version each,
            // user_attribs_override_catalog_data is forced to false whatever the attribute said.
            // The name test upper-cases the program name, so it ignores case. Either check alone
            // is enough to force false.
            if (program_name != null && file_version != null)
            {
                bool disable_user_attribs_override_catalog_data =
                    program_name.ToUpper().Contains("FLUIDDRAW") &&
                    FTCompare.CompareVersions(file_version, "5.3.387.0") == 0;
                if (disable_user_attribs_override_catalog_data)
                    options.user_attribs_override_catalog_data = false;

                bool disable_for_fluidsim_version =
                    program_name.ToUpper().Contains("FLUIDSIM") &&
                    FTCompare.CompareVersions(file_version, "5.2.1.10") == 0;
                if (disable_for_fluidsim_version)
                    options.user_attribs_override_catalog_data = false;
            }

            return options;
        }
    }
}
