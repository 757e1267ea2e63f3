/**********************************
 * XML file format operations
 **********************************/
namespace FTLib
    {
        using System ;
        using System.Drawing ;
        using System.IO ;
        using System.Text ;
        using System.Xml ;
        using System.Xml.XPath ;
        using System.Xml.Schema ;
        using System.Collections.Generic;
        using ValdeVan.FluidTools.Table.Base;
        using FTLib ;
        using FTIdent ;

        public partial class XMLInOut
            {
            /* -----------------------------------------------------
            * Read the instruction header and its line entries
            ------------------------------------------------------*/
            private ManagementFile.Management ReadInstructionHeader()
                {
                // Builds a Management object from the element the shared `input` reader is
                // positioned on. Attributes fill the header fields. Child elements of the
                // recognised item type become Items. A text node carrying BinHex data is decoded
                // and parsed as a nested document instead. Any exception is swallowed, so the
                // caller gets whatever was filled in before the failure rather than an error.
                ManagementFile.Management hdr = new ManagementFile.Management();
                // Stays 0 unless the data-length attribute is present and positive; with 0 any
                // text content is passed over and never decoded.
                int length = 0;             // Length of the encoded content

                // Decode other data from the XML file
                try
                    {
                    // The Read* helpers read attributes of the current node. For the boolean
                    // fields, the field's own current value is passed as the second argument,
                    // while the two strings pass null.
                    if(input.HasAttributes)
                        {    
                        // ReadString here passes null rather than the current field value as its
                        // second argument.
                        hdr.Password  = ReadString( _f48be_ , null ) ;   // instruction-locking password
                        // Passing hdr.ReadOnly as the second argument means the value the
                        // Management constructor set is what the call receives as its fallback.
                        hdr.ReadOnly  = ReadBoolAttribute( _f4625_ , hdr.ReadOnly ) ;
                        hdr.EnabledWrite = ReadBoolAttribute( _f48bf_ , hdr.EnabledWrite ) ;
                        hdr.KeyAttribute  = ReadString( _f4585_ , null ) ;  // revision host system id
                        // This length is the byte count requested from the BinHex decoder below,
                        // not a character count of the text node.
                        length = ReadIntegerAttribute(ATTR_DATA_LENGTH, 0);
                        }
                
                    // Skip read to end element
                    if(!input.IsEmptyElement)
                        {
                        // A do-while, so the node the reader already sits on is examined before
                        // the first Read; the loop ends at the first EndElement seen at this level
                        // or when the reader runs out of nodes.
                        do {
                            // Encoded content
                            if(input.NodeType == XmlNodeType.Text)
                                {
                                // The encoded payload is decoded chunk by chunk into a
                                // MemoryStream. Each request asks for no more than the bytes still
                                // owed. For length 10000 the requests are 4096, 4096 and 1808
                                // bytes.
                                if(length > 0)
                                    {
                                    byte[] buf;
                                    using(MemoryStream content = new MemoryStream())
                                        {
                                        // The chunk buffer is capped at 4096 bytes but shrinks for
                                        // small payloads: a length of 300 allocates only 300
                                        // bytes.
                                        byte[] chunk = new byte[Math.Min(length, 4096)];
                                        int remaining = length;
                                        int count;
                                        // ReadContentAsBinHex returns 0 once the text content is
                                        // exhausted. The loop therefore also stops early when the
                                        // data is shorter than the declared length, and buf then
                                        // holds fewer bytes than length.
                                        while(remaining > 0 && (count = input.ReadContentAsBinHex(chunk, 0, Math.Min(chunk.Length, remaining))) > 0)
                                            {
                                            content.Write(chunk, 0, count);
                                            remaining -= count;
                                            }
                                        // ToArray copies only the bytes actually written, so
                                        // buf.Length is the decoded count, not the declared
                                        // length.
                                        buf = content.ToArray();
                                        }
                                    // Encoding.Unicode is UTF-16 little-endian, so the decoded
                                    // bytes must be two per character; an odd trailing byte cannot
                                    // form a whole character.
                                    string s = Encoding.Unicode.GetString(buf);

                                    // ReadString, SkipElement and the recursive call all work on
                                    // the `input` field. Swapping that field to a reader over the
                                    // decoded text routes every one of them to the nested
                                    // document. The finally block puts the outer reader back even
                                    // when the nested parse throws.
                                    XmlReader save_reader = input;
                                    try
                                    {
                                    // Get a reader from the string. Use it to process the decoded XML.
                                    var strReader = new System.IO.StringReader(s);
                                    // The reader is created over a StringReader with default
                                    // XmlReaderSettings. Malformed decoded text throws here or on
                                    // Read, and the outer catch absorbs it.
                                    var myxmlread = System.Xml.XmlReader.Create(strReader);
                                    // From here until the finally block, every helper call reads
                                    // the decoded document rather than the file.
                                    input = myxmlread;

                                    // Iterate over the read elements
                                    while(input.Read())
                                        {
                                        // Only start elements and end elements matter here; text,
                                        // whitespace and declarations in the decoded document fall
                                        // through both branches.
                                        if(input.NodeType == XmlNodeType.Element)
                                            {
                                            // Only an element with this name whose type attribute
                                            // equals the instruction-header value is parsed; every
                                            // other element is skipped whole.
                                            if(input.Name == _f459a_ && ReadString( _f4576_ , "" ) == _f48e3_ )
                                                {
                                                // The recursive result replaces hdr outright, so
                                                // attributes read from the outer element are dropped
                                                // in favour of the nested header. That nested header
                                                // may itself hold further encoded text, handled the
                                                // same way.
                                                hdr = ReadInstructionHeader() ;  // read data level for new XML	
                                                }
                                            else
                                                SkipElement();
                                            }
                                        else
                                            if(input.NodeType == XmlNodeType.EndElement)
                                            break ;
                                        }   // End read all attributes and elements
                                    // Only the nested reader is closed here; the outer reader
                                    // saved in save_reader stays open for the caller.
                                    input.Close();
                                    }
                                    finally
                                        {
                                        // Restoring in finally keeps the object's reader
                                        // consistent even if the nested parse threw partway
                                        // through.
                                        input = save_reader;
                                        }
                                    // Once encoded content has been handled, the outer do-while
                                    // stops. Element children that follow the text in the outer
                                    // element are not read by this loop.
                                    break ;
                                    }
                                }
                            else
                                {
                                // The non-text branch: recognised item elements are parsed, other
                                // elements are skipped whole, and an end tag finishes the header.
                                if(input.NodeType == XmlNodeType.Element)
                                    {
                                    if(input.Name == _f48c0_)
                                        {
                                        // One Item is created per recognised element. It is
                                        // appended to hdr.Items only after all of its children
                                        // have been consumed.
                                        ManagementFile.Management.Item flines = new ManagementFile.Management.Item("") ;

                                        // Get attributes
                                        if(input.HasAttributes)
                                            {
                                            // The three text fields pass an empty string as the
                                            // second argument, not null.
                                            flines.Title = ReadString(_f48c2_, "");
                                            flines.Title_c = ReadString(_f4612_, "");
                                            flines.Comment = ReadString(_f4624_, ""); 
                                            // Visible and Enabled receive true as their second
                                            // argument when read, while Width and MaxLength
                                            // receive -1 and the colours and Shift receive the
                                            // Item's own current values.
                                            flines.Visible = ReadBoolAttribute(_f462f_, true);
                                            flines.Enabled = ReadBoolAttribute(_f48c1_, true);
                                            flines.TextColor = ReadColorAttribute(_f48c5_, flines.TextColor);
                                            flines.BackColor = ReadColorAttribute(_f48c6_, flines.BackColor);
                                        	// Shift is read with the double reader, unlike the
                                        	// integer Width and MaxLength that follow.
                                        	flines.Shift = ReadDoubleAttribute(_f48c7_, flines.Shift);
                                            flines.Width = ReadIntegerAttribute(_f48c8_, -1);
                                            flines.MaxLength = ReadIntegerAttribute(_f48c9_, -1);
                                            }
                                        
                                        // Skip read to end element
                                        if(!input.IsEmptyElement)
                                            {
                                            // The same do-while pattern at item level: it ends at
                                            // the first EndElement, which belongs to the item, so
                                            // the outer loop resumes after the item.
                                            do {
                                                // Find reference elements
                                                if(input.NodeType == XmlNodeType.Element)
                                                    {
                                                    // Elements with this name become KBItem labels; any
                                                    // other child of the item is skipped whole.
                                                    if(input.Name == _f48c3_)
                                                        {
                                                        ManagementFile.Management.Item.KBItem flabel = new ManagementFile.Management.Item.KBItem();

                                                        // Get attributes
                                                        if(input.HasAttributes)
                                                            {
                                                            // The id attribute's first character is dropped and
                                                            // the rest parsed as a long, e.g. "O42" becomes 42.
                                                            // This matches the "O" + number keys that
                                                            // FindComponent and FindLine build.
                                                            string srefid = ReadString(_f45cf_, "");

                                                            try
                                                                {
                                                                // An empty string makes Substring(1) throw and
                                                                // non-numeric text makes long.Parse throw; both land
                                                                // in the catch and give an ID of 0.
                                                                flabel.ID = long.Parse(srefid.Substring(1));
                                                                }
                                                            catch
                                                                {
                                                                flabel.ID = 0 ;
                                                                }

                                                            // ItemCount is read after the ID and passes the
                                                            // KBItem's current ItemCount as its second argument.
                                                            flabel.ItemCount = ReadIntegerAttribute(_f48c4_, flabel.ItemCount) ;

                                                            // Only labels with a positive ID are kept. A label
                                                            // with ID 0 or below still has its child inputs read
                                                            // below, so the reader stays in step, but those
                                                            // inputs are not kept with the item.
                                                            if(flabel.ID > 0)
                                                                flines.KBItems.Add(flabel);

                                                            // Skip read to end element
                                                            if(!input.IsEmptyElement)
                                                                {
                                                                // A third nested do-while collects input children of
                                                                // the label and stops at the label's end tag.
                                                                do {
                                                                    // Find input elements
                                                                    if(input.NodeType == XmlNodeType.Element)
                                                                        {
                                                                        if(input.Name == TAG_INPUT)
                                                                            {
                                                                            // All three attributes are read before any is
                                                                            // checked, so the order of the attributes in the
                                                                            // file does not matter.
                                                                            string sname = ReadString(_f45cf_, "");
                                                                            string sconnector = ReadString(_f456f_, "");
                                                                            string spath = ReadString(_f45e0_, "");

                                                                            // An input is kept only when name, connector and
                                                                            // path are all non-empty; if any is missing, the
                                                                            // whole input is dropped.
                                                                            if(!string.IsNullOrEmpty(sname) && !string.IsNullOrEmpty(sconnector) && !string.IsNullOrEmpty(spath))
                                                                                {
                                                                                // The Connectors list is created lazily, so a label
                                                                                // with no valid inputs keeps whatever Connectors
                                                                                // value its constructor gave it.
                                                                                if(flabel.Connectors == null)
                                                                                    flabel.Connectors = new List<ManagementFile.Management.Item.KBItem.ConnectorPosition>();

                                                                                // The constructor takes name, path, connector, which
                                                                                // is not the order in which the three attributes
                                                                                // were read above.
                                                                                ManagementFile.Management.Item.KBItem.ConnectorPosition ip = new ManagementFile.Management.Item.KBItem.ConnectorPosition(sname, spath, sconnector);
                                                                                flabel.Connectors.Add(ip);
                                                                                }
                                                                            }
                                                                        else
                                                                            SkipElement();
                                                                        }
                                                                    else
                                                                        if(input.NodeType == XmlNodeType.EndElement)
                                                                        break ;
                                                                    }
                                                                while(input.Read()) ;
                                                                }
                                                            }
                                                        }
                                                    else
                                                        SkipElement();
                                                    }
                                                else
                                                    if(input.NodeType == XmlNodeType.EndElement)
                                                    break ;
                                                }
                                            while(input.Read()) ;
                                            }
                                        // The item is added even when it had no attributes or no
                                        // labels, so every recognised element yields exactly one
                                        // entry.
                                        hdr.Items.Add(flines);
                                        }
                                    else 
                                        SkipElement();
                                    }
                                else 
                                    if(input.NodeType == XmlNodeType.EndElement)
                                    {
                                        // The header's own end tag ends the loop, so later
                                        // siblings are left for the caller.
                                        break ;
                                    }
                                }
                            }
                        while(input.Read()) ;
                        }
                    }// Parse XML data
                    catch
                        {
                        }
                
                    // Reached both on success and after a swallowed exception; in the second case
                    // hdr holds only what was parsed before the failure.
                    return(hdr);
                }
            /// <summary>
            /// Reads the children of the current element into a GenericAttribs. A reference child
            /// supplies the name and, only when readIds is true, the id. A template child supplies
            /// the template, and a formatting child supplies font, colour, spacing, paging and
            /// scheme flags. Unknown children are skipped. An empty element returns the constructor
            /// defaults unchanged.
            /// </summary>
            private FTCircuit.GenericAttribs ReadComponentDefinition(bool readIds)
                {
                FTCircuit.GenericAttribs hdr = new FTCircuit.GenericAttribs();
                // Skip read to end element
                if(!input.IsEmptyElement)
                    {
                    // A while loop advances before testing, so unlike the do-while loops in
                    // ReadInstructionHeader the starting element itself is never examined. The
                    // loop ends at the first EndElement at this level.
                    while(input.Read()) {
                        if(input.NodeType == XmlNodeType.Element)
                            {
                            if(input.Name == _f4650_)
                                {
                                if(input.HasAttributes)
                                    {
                                    hdr.reference_name = ReadString( _f45e0_ , hdr.reference_name ) ;
                                    // With readIds false, reference_id keeps its constructor value
                                    // even when the attribute is present in the file.
                                    if(readIds)
                                        {
                                        hdr.reference_id = ReadLongAttribute(_f4590_, hdr.reference_id);
                                        }
                                    }
                                }
                            else if(input.Name == _f4615_)
                                {
                                // Template passes null, not the current field value, as its second
                                // argument.
                                hdr.template = ReadString(_f4614_, null); 
                                }	
                            else if(input.Name == _f461f_)
                                {
                                // Get saved attributes
                                if(input.HasAttributes)
                                    {
                                    // Each format field passes its current value as the second
                                    // argument, so the defaults set by the constructor are what
                                    // the calls receive.
                                    hdr.font_name = ReadString(_f456a_, hdr.font_name) ;
                                    hdr.font_size = ReadDoubleAttribute(_f4555_, hdr.font_size);
                                    hdr.font_style = ReadFontStyleAttribute(_f4550_, hdr.font_style);
                                    hdr.fore_color = ReadColorAttribute(_f4548_, hdr.fore_color);
                                    hdr.frame_color = ReadColorAttribute(_f454f_, hdr.frame_color);
                                    hdr.header_bg_color = ReadColorAttribute(_f4558_, hdr.header_bg_color);
                                    hdr.leading_above = ReadDoubleAttribute(_f46a8_, hdr.leading_above);
                                    hdr.leading_below = ReadDoubleAttribute(_f46a9_, hdr.leading_below);
                                    hdr.header_on = ReadBoolAttribute(_f46aa_, hdr.header_on);
                                    hdr.rows_per_page = ReadIntegerAttribute(_f45e5_, hdr.rows_per_page);

                                    // Schemes is a single string tested by substring containment,
                                    // so several markers can appear in one value and their order
                                    // does not matter.
                                    string sschemes = ReadString(_f4521_, "");

                                    // Scheme flags are only ever set to true here and never
                                    // cleared. A string containing both markers sets both flags; a
                                    // string containing neither leaves the constructor values in
                                    // place.
                                    if(sschemes.Contains(_f4525_))
                                        hdr.header_visible = true;

                                    if(sschemes.Contains(_f4528_))
                                        hdr.show_in_cc_fg = true;

                                    }
                                }
                            else
                                SkipElement();
                            }
                        else
                            if(input.NodeType == XmlNodeType.EndElement)
                            {
                                break ;
                            }
                        }
                    }

                // Returned even when no recognised child was found.
                return(hdr) ;
                }
            /// <summary>
            /// Reads the same formatting block as ReadComponentDefinition into a CircuitAttribs.
            /// The reference child is replaced by a source element that supplies source_name and,
            /// when readIds is true, source_id. There is no template element here; unknown children
            /// are skipped and the loop ends at the first end tag.
            /// </summary>
            private FTCircuit.CircuitAttribs ReadDirectoryDefinition(bool readIds)
                {
                    FTCircuit.CircuitAttribs atex = new FTCircuit.CircuitAttribs();

                // Skip read to end element
                if(!input.IsEmptyElement)
                    {
                    // Advances before testing, so the starting element is not re-examined. An
                    // empty element returns constructor defaults.
                    while(input.Read()) {
                        if(input.NodeType == XmlNodeType.Element)
                            {
                            if(input.Name == _f45aa_)
                                {
                                // Get saved attributes
                                if(input.HasAttributes)
                                    {
                                    atex.source_name = ReadString( _f45e0_ , atex.source_name ) ;

                                    // source_id is read only when readIds is true; otherwise it
                                    // keeps its constructor value.
                                    if(readIds)
                                        {
                                        atex.source_id = ReadLongAttribute(_f4590_, atex.source_id);
                                        }
                                    }
                                }
                            else if(input.Name == _f461f_)
                                {
                                // Get saved attributes
                                if(input.HasAttributes)
                                    {
                                    atex.font_name = ReadString(_f456a_, atex.font_name);
                                    atex.font_size = ReadDoubleAttribute(_f4555_, atex.font_size);
                                    atex.font_style = ReadFontStyleAttribute(_f4550_, atex.font_style);
                                    atex.fore_color = ReadColorAttribute(_f4548_, atex.fore_color);
                                    atex.frame_color = ReadColorAttribute(_f454f_, atex.frame_color);
                                    atex.header_bg_color = ReadColorAttribute(_f4558_, atex.header_bg_color);
                                    atex.leading_above = ReadDoubleAttribute(_f46a8_, atex.leading_above);
                                    atex.leading_below = ReadDoubleAttribute(_f46a9_, atex.leading_below);
                                    atex.header_on = ReadBoolAttribute(_f46aa_, atex.header_on);
                                    atex.rows_per_page = ReadIntegerAttribute(_f45e5_, atex.rows_per_page);

                                    // The same containment test as the other readers, so the two
                                    // scheme flags can only be switched on.
                                    string sschemes = ReadString(_f4521_, "");

                                    if(sschemes.Contains(_f4525_))
                                        atex.header_visible = true;

                                    if(sschemes.Contains(_f4528_))
                                        atex.show_in_cc_fg = true;
                                    }
                                }
                            else
                                SkipElement();
                            }
                        else
                            if(input.NodeType == XmlNodeType.EndElement)
                            {
                                break ;
                            }
                        }
                    }
                // Returned with whatever fields were found; unread fields keep their constructor
                // values.
                return(atex) ;
                }
            /// <summary>
            /// Reads a CableList. A selection child decides whether it covers all circuits or a
            /// user-chosen list. The chosen list is gathered by ReadParameterEntries into two local
            /// lists that are copied onto the result only after the element has been fully read. A
            /// formatting child fills the usual fields.
            /// </summary>
            private FTCircuit.CableList ReadParameterDefinition(bool readIds)
            {
                FTCircuit.CableList prms = new FTCircuit.CableList();
                // The names and ids are collected separately because ReadParameterEntries drops
                // empty names and non-positive ids independently; the counts are compared at the
                // end.
                List<string> elem_list = new List<string>();
                List<long> index_list = new List<long>();

                // Skip read to end element
                if(!input.IsEmptyElement)
                    {
                    while(input.Read()) {
                        if(input.NodeType == XmlNodeType.Element)
                            {
                            if(input.Name == _f4613_)
                                {
                                // Get saved attributes
                                if(input.HasAttributes)
                                    {
                                    string type = ReadString( _f465f_ , "");

                                    // Only the all-circuits type value switches the selection to
                                    // all_circuits; any other value leaves the selection as the
                                    // constructor set it.
                                    if(type == _f4660_)
                                        {
                                        prms.covered_circuits.selection = FTCircuit.FlexListAttribs.CircuitSelection.all_circuits ;
                                        }
                                    }
                                // A selection element with children switches to user_select and
                                // reads its entries, unless all_circuits was already chosen by the
                                // attribute above.
                                if(!input.IsEmptyElement && prms.covered_circuits.selection != FTCircuit.FlexListAttribs.CircuitSelection.all_circuits)
                                    {
                                    prms.covered_circuits.selection = FTCircuit.FlexListAttribs.CircuitSelection.user_select;
                                    // ReadParameterEntries consumes up to and including the
                                    // selection element's end tag, so this loop resumes at the
                                    // following sibling.
                                    ReadParameterEntries( elem_list , index_list ) ;
                                    }
                                }
                            else if(input.Name == _f461f_)
                                {
                                // Get saved attributes
                                if(input.HasAttributes)
                                    {
                                    prms.font_name = ReadString(_f456a_, prms.font_name);
                                    // font_size here is cast to float, unlike the component,
                                    // directory and value readers, which assign the double
                                    // directly.
                                    prms.font_size = (float)ReadDoubleAttribute(_f4555_, prms.font_size);
                                    prms.font_style = ReadFontStyleAttribute(_f4550_, prms.font_style);
                                    prms.fore_color = ReadColorAttribute(_f4548_, prms.fore_color);
                                    prms.frame_color = ReadColorAttribute(_f454f_, prms.frame_color);
                                    prms.header_bg_color = ReadColorAttribute(_f4558_, prms.header_bg_color);
                                    prms.leading_above = ReadDoubleAttribute(_f46a8_, prms.leading_above);
                                    prms.leading_below = ReadDoubleAttribute(_f46a9_, prms.leading_below);
                                    prms.header_on = ReadBoolAttribute(_f46aa_, prms.header_on);
                                    prms.rows_per_page = ReadIntegerAttribute(_f45e5_, prms.rows_per_page);

                                    string sschemes = ReadString(_f4521_, "");

                                    if(sschemes.Contains(_f4525_))
                                        prms.header_visible = true;

                                    if(sschemes.Contains(_f4528_))
                                        prms.show_in_cc_fg = true;
                                    }
                                }
                            else
                                SkipElement();
                            }
                        else
                            if(input.NodeType == XmlNodeType.EndElement)
                            {
                                break ;
                            }
                        }
                    }

                // Titles are replaced only when at least one name was collected; with none, the
                // constructor's titles value stays.
                if(elem_list.Count > 0)
                    prms.covered_circuits.titles = elem_list;

                // Ids are attached only when every entry contributed both a name and a positive
                // id. With 3 names and 3 ids they are stored; with 3 names and 2 ids they are not.
                // With no entries at all, both counts are 0 and an empty id list is assigned.
                if(index_list.Count == elem_list.Count)
                    prms.covered_circuits.circuit_ids = index_list;

                // Returned regardless of whether any selection element was seen.
                return(prms) ;
            }

            /// <summary>
            /// Builds a FlexList. The current element's key attribute is looked up in
            /// flex_list_map. If found, the stored text is UTF-8 encoded and loaded as a
            /// FlexListDefinition. The element's children are then scanned for a selection element,
            /// handled exactly as in ReadParameterDefinition.
            /// </summary>
            private FTCircuit.FlexList ReadFlexListDefinition(Dictionary<string, string> flex_list_map, bool readIds)
            {
                FTCircuit.FlexList fldef = new FTCircuit.FlexList();
                // The key is read before the child loop because attributes belong to the element
                // the reader is on now; once Read advances, they are no longer reachable.
                string s = ReadString( _f4700_ , "" ) ;

                if(s != null && s.Length>0)
                    {
                    // A key that is absent from the map leaves definition at its constructor value
                    // without raising an error.
                    if(flex_list_map.ContainsKey(s))
                        {
                        string raw_data = flex_list_map[s];
                        fldef.definition = new ValdeVan.FluidTools.FlexList.Base.FlexListDefinition();
                        // The map holds text, so it is turned back into bytes with UTF-8 to give
                        // Load a stream; the stream is disposed right after loading.
                        using(var ms = new MemoryStream(Encoding.UTF8.GetBytes(raw_data)))
                            fldef.definition.Load(ms);
                        }
                    }

                List<string> elem_list = new List<string>();
                List<long> index_list = new List<long>();

                    // Skip read to end element
                    if(!input.IsEmptyElement)
                        {
                        // Only selection children are recognised; every other child, formatting
                        // included, is skipped.
                        while(input.Read()) {
                            if(input.NodeType == XmlNodeType.Element)
                                {
                                if(input.Name == _f4613_)
                                    {
                                    // Get saved attributes
                                    if(input.HasAttributes)
                                        {
                                        string type = ReadString( _f465f_ , "");

                                        if(type == _f4660_)
                                            {
                                            fldef.flexList.selection = FTCircuit.FlexListAttribs.CircuitSelection.all_circuits ;
                                            }
                                        }
                                    // The same rule as ReadParameterDefinition: entries are read
                                    // only for a non-empty selection element that did not already
                                    // select all circuits.
                                    if(!input.IsEmptyElement && fldef.flexList.selection != FTCircuit.FlexListAttribs.CircuitSelection.all_circuits)
                                        {
                                        fldef.flexList.selection = FTCircuit.FlexListAttribs.CircuitSelection.user_select;
                                        ReadParameterEntries( elem_list , index_list ) ;
                                        }
                                    }
                                else
                                    SkipElement();
                                }
                            else
                                if(input.NodeType == XmlNodeType.EndElement)
                                {
                                    break ;
                                }
                            }
                        }

                        // Names and ids are applied with the same rules as the other
                        // covered-circuit readers.
                        if(elem_list.Count > 0)
                            fldef.flexList.titles = elem_list;

                        // Equal counts include the case of no entries, which assigns an empty id
                        // list.
                        if(index_list.Count == elem_list.Count)
                            fldef.flexList.circuit_ids = index_list;

                        // Returned even when the key was missing and no selection was found.
                        return(fldef) ;
            }

            /// <summary>
            /// Builds a Table. The key attribute is looked up in static_table_map, and the stored
            /// text is loaded as a Table2D. The formatting child contributes only rows_per_page and
            /// the two scheme flags. readIds is not consulted here.
            /// </summary>
            private FTCircuit.Table ReadStaticTableDefinition(Dictionary<string, string> static_table_map, bool readIds)
            {
                FTCircuit.Table sdef = new FTCircuit.Table();

                // As in ReadFlexListDefinition, the key attribute is taken from the current
                // element before the child loop moves the reader away.
                string s = ReadString( _f4700_ , "" ) ;

                if(s != null && s.Length > 0)
                    {
                    // A key missing from the map leaves sdef.table at its constructor value.
                    if(static_table_map.ContainsKey(s))
                        {
                        string raw_data = static_table_map[s];
                        sdef.table = new ValdeVan.FluidTools.Table.Base.Table2D();
                        // The stored text is UTF-8 encoded into a MemoryStream that is disposed
                        // once Table2D.Load returns.
                        using(var ms = new MemoryStream(Encoding.UTF8.GetBytes(raw_data)))
                            sdef.table.Load(ms);
                        }
                    }

                    // Skip read to end element
                    if(!input.IsEmptyElement)
                        {
                        while(input.Read()) {
                            if(input.NodeType == XmlNodeType.Element)
                                {
                                // Only the formatting child is recognised; all other children,
                                // including selection elements, are skipped.
                                if(input.Name == _f461f_)
                                    {
                                    // Get saved attributes
                                    if(input.HasAttributes)
                                        {
                                        sdef.rows_per_page = ReadIntegerAttribute(_f45e5_, sdef.rows_per_page);

                                        string sschemes = ReadString(_f4521_, "");

                                        if(sschemes.Contains(_f4525_))
                                            sdef.header_visible = true;

                                        if(sschemes.Contains(_f4528_))
                                            sdef.show_in_cc_fg = true;
                                        }
                                    }
                                else
                                    SkipElement();
                                }
                            else
                                if(input.NodeType == XmlNodeType.EndElement)
                                {
                                    break ;
                                }
                            }
                        }
                    // Returned with constructor values for anything not present in the file.
                    return(sdef) ;
            }
            /// <summary>
            /// Builds a ConnectionList by combining the three patterns above: a selection child
            /// filling covered_circuits through ReadParameterEntries, a template child, and the
            /// full formatting block. The collected names and ids are applied after the loop.
            /// </summary>
            private FTCircuit.ConnectionList ReadValueDefinition(bool readIds)
            {
                FTCircuit.ConnectionList videf = new FTCircuit.ConnectionList();
                List<string> elem_list = new List<string>();
                List<long> index_list = new List<long>();

                // Skip read to end element
                if(!input.IsEmptyElement)
                    {
                    // Advances before testing, so the element the caller positioned on is not
                    // re-examined.
                    while(input.Read()) {
                        if(input.NodeType == XmlNodeType.Element)
                            {
                            if(input.Name == _f4613_)
                                {
                                // Get saved attributes
                                if(input.HasAttributes)
                                    {
                                    string type = ReadString( _f465f_ , "");

                                    if(type == _f4660_)
                                        {
                                        videf.covered_circuits.selection = FTCircuit.FlexListAttribs.CircuitSelection.all_circuits ;
                                        }
                                    }
                                // Entries are read only when the selection element has children
                                // and all circuits were not already chosen.
                                if(!input.IsEmptyElement && videf.covered_circuits.selection != FTCircuit.FlexListAttribs.CircuitSelection.all_circuits)
                                    {
                                    videf.covered_circuits.selection = FTCircuit.FlexListAttribs.CircuitSelection.user_select;
                                    ReadParameterEntries( elem_list , index_list ) ;
                                    }
                                }
                            else if(input.Name == _f4615_)
                                {
                                // Template passes null, not the current field value, as its second
                                // argument.
                                videf.template = ReadString(_f4614_, null); 
                                }	
                            else if(input.Name == _f461f_)
                                {
                                // Get saved attributes
                                if(input.HasAttributes)
                                    {
                                    videf.font_name = ReadString(_f456a_, videf.font_name);
                                    videf.font_size = ReadDoubleAttribute(_f4555_, videf.font_size);
                                    videf.font_style = ReadFontStyleAttribute(_f4550_, videf.font_style);
                                    videf.fore_color = ReadColorAttribute(_f4548_, videf.fore_color);
                                    videf.frame_color = ReadColorAttribute(_f454f_, videf.frame_color);
                                    videf.header_bg_color = ReadColorAttribute(_f4558_, videf.header_bg_color);
                                    videf.leading_above = ReadDoubleAttribute(_f46a8_, videf.leading_above);
                                    videf.leading_below = ReadDoubleAttribute(_f46a9_, videf.leading_below);
                                    videf.header_on = ReadBoolAttribute(_f46aa_, videf.header_on);
                                    videf.rows_per_page = ReadIntegerAttribute(_f45e5_, videf.rows_per_page);

                                    string sschemes = ReadString(_f4521_, "");

                                    // Scheme flags are set by substring containment and never
                                    // cleared.
                                    if(sschemes.Contains(_f4525_))
                                        videf.header_visible = true;

                                    if(sschemes.Contains(_f4528_))
                                        videf.show_in_cc_fg = true;
                                    }
                                }
                            else
                                SkipElement();
                            }
                        else
                            if(input.NodeType == XmlNodeType.EndElement)
                            {
                                break ;
                            }
                        }
                    }
                // Titles are replaced only when at least one name was collected.
                if(elem_list.Count > 0)
                    videf.covered_circuits.titles = elem_list;

                // Ids are attached only when the name and id counts match.
                if(index_list.Count == elem_list.Count)
                    videf.covered_circuits.circuit_ids = index_list;
                return(videf) ;
            }
            /// <summary>
            /// Reads the children of the current selection element and stops at its end tag. Each
            /// entry element may add one name and one id. A name is added only when non-empty and
            /// an id only when greater than 0, so the two lists can fall out of step. For entries
            /// (A,5), (B,0), (C,7) the result is names [A,B,C] and ids [5,7], which the callers
            /// then refuse to attach.
            /// </summary>
            private void ReadParameterEntries(List<string> names, List<long> indices)
                {
                // Advances before testing, so the selection element itself is not revisited; the
                // first EndElement reached is the selection's own end tag.
                while(input.Read()) {
                    // Find parameter entry elements
                    if(input.NodeType == XmlNodeType.Element)
                        {
                        if(input.Name == _f4616_)
                            {
                            if(input.HasAttributes)
                                {
                                // Passing null means a missing name is dropped by the null check
                                // below rather than added.
                                string s = ReadString(_f459d_, null);
                                if(s != null && s.Length>0)
                                    names.Add(s);

                                // The id passes 0 as its second argument, and only values above 0
                                // are kept.
                                long tindex = ReadLongAttribute(_f4599_, 0);

                                if(tindex > 0)
                                    indices.Add(tindex);
                                }
                            }
                        else
                            SkipElement();
                        }
                    else
                        if(input.NodeType == XmlNodeType.EndElement)
                        {
                            break ;
                        }
                    }
                }

            /// <summary>
            /// Builds a SwitchingElementsTable from a formatting child: font, fore colour, one
            /// further colour into _f244_, and the scheme flags. Other children are skipped and the
            /// loop stops at the first end tag.
            /// </summary>
            private FTCircuit.SwitchingElementsTable ReadPlotDefinition(bool readIds)
            {
                FTCircuit.SwitchingElementsTable pldef = new FTCircuit.SwitchingElementsTable();
                // Skip read to end element
                if(!input.IsEmptyElement)
                    {
                    while(input.Read()) {
                        if(input.NodeType == XmlNodeType.Element)
                            {
                            if(input.Name == _f4650_)
                                {
                                }
                            else if(input.Name == _f461f_)
                                {
                                // Get saved attributes
                                if(input.HasAttributes)
                                    {
                                    // Only the font, the two colours and the scheme string are
                                    // read here; spacing, header and paging attributes are not
                                    // read for this table.
                                    pldef.font_name = ReadString(_f456a_, pldef.font_name);
                                    pldef.font_size = ReadDoubleAttribute(_f4555_, pldef.font_size);
                                    pldef.font_style = ReadFontStyleAttribute(_f4550_, pldef.font_style);
                                    pldef.fore_color = ReadColorAttribute(_f4548_, pldef.fore_color);
                                    pldef._f244_ = ReadColorAttribute(_f454f_, pldef._f244_);

                                    string sschemes = ReadString(_f4521_, "");

                                    if(sschemes.Contains(_f4525_))
                                        pldef.header_visible = true;

                                    if(sschemes.Contains(_f4528_))
                                        pldef.show_in_cc_fg = true;
                                    }
                                }
                            else
                                SkipElement();
                            }
                        else
                            if(input.NodeType == XmlNodeType.EndElement)
                            {
                                break ;
                            }
                        }
                    }

                // Returned with constructor values for any field not present.
                return(pldef) ;
            }
            /* -----------------------------------------------------
            * Read an image from the XML file
            ------------------------------------------------------*/
            public Bitmap ReadPreviewImage(string filename)
            {
                // With no open reader, a missing or nonexistent file returns null before anything
                // else is tried.
                if(input == null && (filename == null || !File.Exists(filename)))
                    return null ;

                // An encrypted file yields an embedded lock image rather than its own preview. The
                // exception is a filename equal to one of the two password-outcome paths, which
                // falls through to a normal read.
                if(filename != null && IsEncryptedFluidFile(filename) &&
                        !FTCompare.IsEqual(filename, SharedResources.PasswordCancelledPath) && 
                        !FTCompare.IsEqual(filename, SharedResources.PasswordIgnoredPath))
                    {// Did not want the bmp read to happen because the _PLS_PATH_ was returned when password prompt was cancelled.
                    try
                        {
                        // The Bitmap(Type, string) constructor loads a manifest resource located
                        // by the type. If that fails, the exception is swallowed and null is
                        // returned.
                        return(new Bitmap(GetType(), "passwordlock.bmp"));
                        }
                    catch
                        {
                        }
                    return(null);
                    }

                // A reader already open on this object is reused; otherwise the file is opened,
                // and a failed open returns null.
                if(input == null && !OpenInput(filename))
                    return null ;
    
                try
                    {
                        // Scans top-level elements for the preview block. Other elements are
                        // skipped unless IsFT2Tag reports a container to descend into. A matching
                        // element name with a different type attribute ends the scan.
                        while(input.Read())
                            {
                                if(input.NodeType == XmlNodeType.Element)
                                    {
                                    if(input.Name == _f459a_)
                                        {
                                        if(ReadString( _f4576_ , "") == _f4583_)
                                            {
                                            // An empty preview element has no image child, so the
                                            // scan stops at the preview element's end instead.
                                            if(!input.IsEmptyElement)
                                                {
                                                while(input.Read())
                                                    {
                                                    if(input.NodeType == XmlNodeType.Element)
                                                        {
                                                        if(input.Name == _f467e_)
                                                            {
                                                            if(input.HasAttributes)
                                                                {
                                                                // Width and height pass 0 as their second argument
                                                                // and bits per pixel passes 16, so a missing size
                                                                // prevents any bitmap from being built.
                                                                int width = ReadIntegerAttribute( _f4554_ , 0);
                                                                int height = ReadIntegerAttribute(_f4555_, 0);
                                                                int bits_per_pixel = ReadIntegerAttribute(_f4557_, 16);

                                                                if(width > 0 && height > 0)
                                                                    {
                                                                    // The pixel bytes come from _f47e7_; a null or
                                                                    // zero-length result leaves the loop running to the
                                                                    // next node.
                                                                    byte[] pixel_buffer = _f47e7_();

                                                                    if(pixel_buffer != null && pixel_buffer.Length > 0)
                                                                        {
                                                                        // The bits-per-pixel value is mapped to a
                                                                        // PixelFormat before the raw buffer is wrapped into
                                                                        // a Bitmap of the given width and height.
                                                                        Bitmap bitmap = BitmapUtilities.GetBitmap(pixel_buffer, width, height, 
                                                                                                    SharedResources.GetPixelFormat(bits_per_pixel));
                                                                        // The reader is closed and cleared before returning,
                                                                        // so the object holds no open input after a
                                                                        // successful read.
                                                                        input.Close();
                                                                        input = null ;
                                                                        return(bitmap);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        else
                                                            SkipElement();
                                                        }
                                                    else if(input.NodeType == XmlNodeType.EndElement)
                                                        {
                                                        break ;
                                                        }
                                                    }
                                                }
                                            }
                                        else
                                            break ;
                                        }
                                    else if(!IsFT2Tag())
                                        {
                                        // Skipping the element whole prevents its descendants from
                                        // being mistaken for a preview block.
                                        SkipElement();
                                        }
                                    }
                                else if(input.NodeType == XmlNodeType.EndElement)
                                    {
                                    break ;
                                    }
                            }
                }
                catch
                    {
                    }
                
                // Every path that finds no image, including one after a swallowed exception, ends
                // here and also closes and clears the reader.
                input.Close();
                input = null ;
                return(null);
            }
            /* -----------------------------------------------------
            * Get the version number from the XML file header
            ------------------------------------------------------*/
            public static int GetFileVersion(string filename)
                {
                // A throwaway XMLInOut is used so the version probe never disturbs another
                // instance's reader.
                XMLInOut xif = new XMLInOut(null);
                // -1 marks an unknown version; it is returned for a null or empty name, a file
                // that cannot be opened, a parse error, or no matching element.
                int ver = -1 ;

                if(!string.IsNullOrEmpty(filename))
                    {
                    // open the specified file
                     if(xif.OpenInput(filename))
                        {
                        try
                            {
                            while(xif.input.Read())
                                {
                                // Only the first element whose name starts with the version prefix
                                // is examined; the break below ends the scan there.
                                if(xif.input.NodeType ==  XmlNodeType.Element && 
                                        xif.input.Name.StartsWith(_f4593_))
                                    {
                                    // The bare prefix means version 1. Otherwise the text after
                                    // the prefix is parsed: a prefix followed by 3 gives 3.
                                    // Non-numeric text makes TryParse fail, and ver is then reset
                                    // from TryParse's 0 to -1.
                                    if(xif.input.Name == _f4593_)
                                        ver = 1 ;
                                    else if(!int.TryParse(xif.input.Name.Substring(_f4593_.Length), 
                                                        out ver))
                                        ver = -1 ;

                                    break ;
                                    }
                                }
                            }
                        catch
                            {
                            // A read error after the reader opened also reports -1; the reader is
                            // still closed below.
                            ver = -1 ;
                            }
                        // The temporary reader is closed and cleared after a successful open,
                        // whether or not a version was found.
                        xif.input.Close();
                        xif.input = null ;
                        }
                    }

                return(ver) ;
                }
            /* -----------------------------------------------------
            * Get the header from the gzip file
            ------------------------------------------------------*/
            public static string XMLGetHeaderDate(string filename)
                {
                // Any failure in opening or decompressing falls to the outer catch and yields
                // null.
                try
                    {
                    // test existence of the file
                     if(filename != null && File.Exists(filename))
                        {
                        // Create a GZip stream to decompress the file
                        System.IO.Compression.GZipStream gzStream = null;

                        // FileShare.Read lets other readers keep the file open while it is probed.
                        using( FileStream fillStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                            // A file that is not gzip returns null before any decompression is
                            // attempted.
                            if(!IsGZipStream(fillStream))
                                return null;
                            using(gzStream = new System.IO.Compression.GZipStream(fillStream, System.IO.Compression.CompressionMode.Decompress))
                                {
                                // create a reader from the gzip stream
                                XmlReaderSettings xrs = new XmlReaderSettings();
                                // CloseInput set to true makes disposing the XmlReader also close
                                // the decompression stream it reads from.
                                xrs.CloseInput = true ;
                                using(XmlReader xmlReader = XmlReader.Create(gzStream, xrs))
                                    {
                                    try
                                        {
                                        // Read xml
                                        int numRead = 0;
                                        // Only the first nodes of the decompressed document are
                                        // examined for the date attribute.
                                        while(xmlReader.Read())
                                            {
                                            // The post-increment means the check fails first when
                                            // numRead is 101, so at most 101 nodes are examined
                                            // before giving up with null.
                                            if(numRead++ > 100)  // Too many reads without encountering XMLDate, bail out
                                                return null;

                                            // GetAttribute looks only at the current node; on
                                            // non-element nodes it returns null, so only elements
                                            // can supply the date.
                                            if(xmlReader.GetAttribute(_f4724_) != null)
                                                {
                                                string sdate = xmlReader.GetAttribute(_f4724_);
                                                // The attribute text is returned as-is, without
                                                // parsing or validation.
                                                return(sdate);
                                                }
                                            }
                                        }
                                    catch
                                        {
                                        // exception occurs when the xml file is not well-formed
                                        return("2000-01-01");
                                        }
                                    }
                                }
                            }
                        }
                    }
                catch
                    {
                    }

                // possibly reading an encrypted file
                return null;
                }
            /// <summary>
            /// A key that cannot be looked up, such as a null key or a null dictionary, raises an
            /// exception that the catch turns into null. A missing key also returns null.
            /// </summary>
            private static FTComponent FindComponent(Dictionary<string, FTComponent> components, string key)
                {
                try
                    {
                    if(components.ContainsKey(key))
                        return(components[key]);
                    }
                catch
                    {
                    }

                return(null);
                }
            /// <summary>
            /// Ids below 1 return null immediately. A positive id is looked up under "O" plus its
            /// digits, e.g. 42 becomes "O42", the same shape ReadInstructionHeader strips with
            /// Substring(1).
            /// </summary>
            private static FTComponent FindComponent(Dictionary<string, FTComponent> components, long key)
                {
                if(key < 1)
                    return(null);

                return(FindComponent(components, "O" + key.ToString()));
                }
            /// <summary>
            /// Same lookup as FindComponent but over line entries: a missing key, or a lookup that
            /// throws, gives null.
            /// </summary>
            private static FTLine FindLine(Dictionary<string, FTLine>line_numbers, string key)
                {
                try
                    {
                    if(line_numbers.ContainsKey(key))
                        return(line_numbers[key]);
                    }
                catch
                    {
                    }

                return(null);
                }
            /// <summary>
            /// Ids below 1 return null. Any other id is formatted as "O" plus its digits before the
            /// string lookup.
            /// </summary>
            private static FTLine FindLine(Dictionary<string, FTLine>line_numbers, long key)
                {
                if(key < 1)
                    return(null);

                return(FindLine(line_numbers, "O" + key.ToString()));
                }
            // Read metadata element and its inner elements
            private void ReadConnectorMetadata(FTConnector con)
                {

                // A do-while, so the node the reader is on is examined first. Metadata entries go
                // to ReadMetadataEntry, other elements are skipped whole, and the first EndElement
                // at this level stops the loop.
                do {
                    if(input.NodeType == XmlNodeType.Element)
                        {
                        if(input.Name == TAG_METADATA_ENTRY)
                            {
                            ReadMetadataEntry() ;               
                            }
                        else
                            SkipElement();
                        }
                    else
                        if(input.NodeType == XmlNodeType.EndElement)
                        {
                            // Stops on the enclosing element's end tag, leaving the reader there
                            // for the caller.
                            break ;
                            }
                        }
                while(input.Read()) ;
                }
        }
        }
