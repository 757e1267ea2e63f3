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
            private InstructionData.Header ReadInstructionHeader()
                {
                InstructionData.Header hdr = new InstructionData.Header();
                int length = 0;             // Length of the encoded content

                // Decode other data from the XML file
                try
                    {
                    // Each attribute read keeps its default when the attribute is missing.
                    // Password and revision host id become null.
                    if(input.HasAttributes)
                        {    
                        hdr.Password  = ReadString( ATTR_PASSWORD , null ) ;   // instruction-locking password
                        hdr.ReadOnly  = ReadBoolAttribute( _f4625_ , hdr.ReadOnly ) ;
                        hdr.Enabled = ReadBoolAttribute( ATTR_ENABLED , hdr.Enabled ) ;
                        hdr.RevisionHostId  = ReadString( ATTR_REVISION_HOST_ID , null ) ;  // revision host system id
                        // A data length of zero means there is no decoded block to read, even if
                        // text content is present.
                        length = ReadIntegerAttribute(ATTR_DATA_LENGTH, 0);
                        }
                
                    // Skip read to end element
                    if(!input.IsEmptyElement)
                        {
                        do {
                            // Encoded content
                            if(input.NodeType == XmlNodeType.Text)
                                {
                                // Text content is decoded only when a positive length attribute
                                // was read. With a length of zero or no length, the text node is
                                // passed over and the loop goes on to the next node.
                                if(length > 0)
                                    {
                                    byte[] buf;
                                    using(MemoryStream content = new MemoryStream())
                                        {
                                        // The chunk size is capped by the declared length, so a
                                        // length of 100 gives a 100-byte buffer and a length of
                                        // 10000 gives 4096.
                                        byte[] chunk = new byte[Math.Min(length, 4096)];
                                        int remaining = length;
                                        int count;
                                        // Read the BinHex text in chunks of at most 4096 bytes,
                                        // never asking for more than the declared length. The loop
                                        // ends when the length is used up or the reader returns no
                                        // more bytes, so a short payload gives a shorter buffer
                                        // and no error.
                                        while(remaining > 0 && (count = input.ReadContentAsBinHex(chunk, 0, Math.Min(chunk.Length, remaining))) > 0)
                                            {
                                            content.Write(chunk, 0, count);
                                            remaining -= count;
                                            }
                                        buf = content.ToArray();
                                        }
                                    // The decoded bytes are taken as UTF-16 text. A payload of 8
                                    // bytes gives a string of 4 characters.
                                    string s = Encoding.Unicode.GetString(buf);

                                    // The shared reader is swapped for one over the decoded string
                                    // so that the same Read helpers and the recursive call work on
                                    // it. The finally block puts the outer reader back even when
                                    // parsing the inner XML throws.
                                    XmlReader save_reader = input;
                                    try
                                    {
                                    // Get a reader from the string. Use it to process the decoded XML.
                                    var strReader = new System.IO.StringReader(s);
                                    var myxmlread = System.Xml.XmlReader.Create(strReader);
                                    input = myxmlread;

                                    // Iterate over the read elements
                                    while(input.Read())
                                        {
                                        if(input.NodeType == XmlNodeType.Element)
                                            {
                                            if(input.Name == _f459a_ && ReadString( _f4576_ , "" ) == DOCUMENT_TYPE_INSTRUCTIONS )
                                                {
                                                // The recursive call replaces the whole header with
                                                // the one read from the decoded document. Lines read
                                                // before this point are dropped.
                                                hdr = ReadInstructionHeader() ;  // read data level for new XML	
                                                }
                                            else
                                                SkipElement();
                                            }
                                        else
                                            if(input.NodeType == XmlNodeType.EndElement)
                                            break ;
                                        }   // End read all attributes and elements
                                    input.Close();
                                    }
                                    finally
                                        {
                                        input = save_reader;
                                        }
                                    // After the decoded block is read, the outer loop stops
                                    // without reading past the text node. Any elements after it in
                                    // the outer document are not read here.
                                    break ;
                                    }
                                }
                            else
                                {
                                if(input.NodeType == XmlNodeType.Element)
                                    {
                                    if(input.Name == _f4541_)
                                        {
                                        InstructionData.Header.Line flines = new InstructionData.Header.Line("") ;

                                        // Get attributes
                                        if(input.HasAttributes)
                                            {
                                            flines.Title = ReadString(ATTR_TITLE, "");
                                            flines.Label = ReadString(_f4584_, "");
                                            flines.Comment = ReadString(_f4624_, ""); 
                                            flines.Visible = ReadBoolAttribute(_f462f_, true);
                                            flines.Active = ReadBoolAttribute(ATTR_ACTIVE, true);
                                            flines.ForegroundColor = ReadColorAttribute(ATTR_LINE_FOREGROUND_COLOR, flines.ForegroundColor);
                                            flines.BackgroundColor = ReadColorAttribute(ATTR_LINE_BACKGROUND_COLOR, flines.BackgroundColor);
                                        	flines.Size = ReadDoubleAttribute(_f4681_, flines.Size);
                                            // A start or end index of -1 means the attribute was
                                            // not present.
                                            flines.StartIndex = ReadIntegerAttribute(_f455f_, -1);
                                            flines.EndIndex = ReadIntegerAttribute(_f4560_, -1);
                                            }
                                        
                                        // Skip read to end element
                                        if(!input.IsEmptyElement)
                                            {
                                            do {
                                                // Find reference elements
                                                if(input.NodeType == XmlNodeType.Element)
                                                    {
                                                    if(input.Name == TAG_REFERENCE)
                                                        {
                                                        InstructionData.Header.Line.Reference flabel = new InstructionData.Header.Line.Reference();

                                                        // Get attributes
                                                        if(input.HasAttributes)
                                                            {
                                                            string srefid = ReadString(ATTR_IDREF, "");

                                                            try
                                                                {
                                                                // The reference id is stored with a one-character
                                                                // prefix that is removed before parsing. An empty,
                                                                // malformed or too-short value gives id 0.
                                                                flabel.ID = long.Parse(srefid.Substring(1));
                                                                }
                                                            catch
                                                                {
                                                                flabel.ID = 0 ;
                                                                }

                                                            flabel.Index = ReadIntegerAttribute(ATTR_INDEX, flabel.Index) ;

                                                            // A reference with id 0 or below is not added, but
                                                            // the loop still reads its child elements.
                                                            if(flabel.ID > 0)
                                                                flines.References.Add(flabel);

                                                            // Skip read to end element
                                                            if(!input.IsEmptyElement)
                                                                {
                                                                do {
                                                                    // Find input elements
                                                                    if(input.NodeType == XmlNodeType.Element)
                                                                        {
                                                                        if(input.Name == TAG_INPUT)
                                                                            {
                                                                            string sname = ReadString(ATTR_IDREF, "");
                                                                            string sconnector = ReadString(_f456f_, "");
                                                                            string spath = ReadString(ATTR_PATH, "");

                                                                            // A connector position is added only when all three
                                                                            // attributes are non-empty. The list is created on
                                                                            // the first valid input, so a reference with none
                                                                            // keeps Connectors null.
                                                                            if(!string.IsNullOrEmpty(sname) && !string.IsNullOrEmpty(sconnector) && !string.IsNullOrEmpty(spath))
                                                                                {
                                                                                if(flabel.Connectors == null)
                                                                                    flabel.Connectors = new List<InstructionData.Header.Line.Reference.ConnectorPosition>();

                                                                                InstructionData.Header.Line.Reference.ConnectorPosition ip = new InstructionData.Header.Line.Reference.ConnectorPosition(sname, spath, sconnector);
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
                                        // The line is added even if it has no attributes or
                                        // references.
                                        hdr.Lines.Add(flines);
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
                        while(input.Read()) ;
                        }
                    }// Parse XML data
                    catch
                        {
                        }
                
                    // Any exception during parsing is swallowed, and the header holds whatever was
                    // read before the failure.
                    return(hdr);
                }
            /// <summary>
            /// Reads a component definition up to the end element of the current node. The id is
            /// read only when readIds is true; otherwise it keeps its default.
            /// </summary>
            private FTCircuit.ComponentDefinition ReadComponentDefinition(bool readIds)
                {
                FTCircuit.ComponentDefinition hdr = new FTCircuit.ComponentDefinition();
                // Skip read to end element
                if(!input.IsEmptyElement)
                    {
                    do {
                        if(input.NodeType == XmlNodeType.Element)
                            {
                            if(input.Name == _f4570_)
                                {
                                if(input.HasAttributes)
                                    {
                                    hdr.Path = ReadString( ATTR_PATH , hdr.Path ) ;
                                    if(readIds)
                                        {
                                        hdr.Id = ReadLongAttribute(ATTR_ID, hdr.Id);
                                        }
                                    }
                                }
                            else if(input.Name == _f4615_)
                                {
                                hdr.template = ReadString(_f4615_, null); 
                                }	
                            else if(input.Name == TAG_THEME)
                                {
                                // Get saved attributes
                                if(input.HasAttributes)
                                    {
                                    hdr.font_name = ReadString(ATTR_FONT_NAME, hdr.font_name) ;
                                    hdr.FontSize = ReadFloatAttribute(_f4555_, hdr.FontSize);
                                    hdr.FontStyle = ReadFontStyleAttribute(ATTR_FONT_STYLE, hdr.FontStyle);
                                    hdr.ForegroundColor = ReadColorAttribute(ATTR_FOREGROUND_COLOR, hdr.ForegroundColor);
                                    hdr.BackgroundColor = ReadColorAttribute(ATTR_BACKGROUND_COLOR, hdr.BackgroundColor);
                                    hdr.header_bg_color = ReadColorAttribute(ATTR_HEADER_BG_COLOR, hdr.header_bg_color);
                                    hdr.PrintHeaderDate = ReadFloatAttribute(ATTR_PRINT_HEADER_DATE, hdr.PrintHeaderDate);
                                    hdr.PrintHeaderPath = ReadFloatAttribute(ATTR_PRINT_HEADER_PATH, hdr.PrintHeaderPath);
                                    hdr.PrintHeaderEnabled = ReadBoolAttribute(ATTR_PRINT_HEADER_ENABLE, hdr.PrintHeaderEnabled);
                                    hdr.NumPrintedPages = ReadIntegerAttribute(ATTR_NUM_PRINTED_PAGES, hdr.NumPrintedPages);

                                    // Schemes are matched by substring, so one attribute can turn
                                    // on both flags. A missing attribute leaves both flags as they
                                    // were.
                                    string sschemes = ReadString(ATTR_SCHEMES, "");

                                    if(sschemes.Contains(SCHEME_PRIMARY))
                                        hdr.PrimaryScheme = true;

                                    if(sschemes.Contains(SCHEME_SECONDARY))
                                        hdr.SecondaryScheme = true;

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
                    while(input.Read()) ;
                    }

                return(hdr) ;
                }
            /// <summary>
            /// This is the same layout as the component definition, without a template element.
            /// </summary>
            private FTCircuit.DirectoryDefinition ReadDirectoryDefinition(bool readIds)
                {
                    FTCircuit.DirectoryDefinition atex = new FTCircuit.DirectoryDefinition();

                // Skip read to end element
                if(!input.IsEmptyElement)
                    {
                    do {
                        if(input.NodeType == XmlNodeType.Element)
                            {
                            if(input.Name == TAG_DIRECTORY)
                                {
                                // Get saved attributes
                                if(input.HasAttributes)
                                    {
                                    atex.Path = ReadString( ATTR_PATH , atex.Path ) ;

                                    if(readIds)
                                        {
                                        atex.Id = ReadLongAttribute(ATTR_ID, atex.Id);
                                        }
                                    }
                                }
                            else if(input.Name == TAG_THEME)
                                {
                                // Get saved attributes
                                if(input.HasAttributes)
                                    {
                                    atex.font_name = ReadString(ATTR_FONT_NAME, atex.font_name);
                                    atex.FontSize = ReadFloatAttribute(_f4555_, atex.FontSize);
                                    atex.FontStyle = ReadFontStyleAttribute(ATTR_FONT_STYLE, atex.FontStyle);
                                    atex.ForegroundColor = ReadColorAttribute(ATTR_FOREGROUND_COLOR, atex.ForegroundColor);
                                    atex.BackgroundColor = ReadColorAttribute(ATTR_BACKGROUND_COLOR, atex.BackgroundColor);
                                    atex.header_bg_color = ReadColorAttribute(ATTR_HEADER_BG_COLOR, atex.header_bg_color);
                                    atex.PrintHeaderDate = ReadFloatAttribute(ATTR_PRINT_HEADER_DATE, atex.PrintHeaderDate);
                                    atex.PrintHeaderPath = ReadFloatAttribute(ATTR_PRINT_HEADER_PATH, atex.PrintHeaderPath);
                                    atex.PrintHeaderEnabled = ReadBoolAttribute(ATTR_PRINT_HEADER_ENABLE, atex.PrintHeaderEnabled);
                                    atex.NumPrintedPages = ReadIntegerAttribute(ATTR_NUM_PRINTED_PAGES, atex.NumPrintedPages);

                                    string sschemes = ReadString(ATTR_SCHEMES, "");

                                    if(sschemes.Contains(SCHEME_PRIMARY))
                                        atex.PrimaryScheme = true;

                                    if(sschemes.Contains(SCHEME_SECONDARY))
                                        atex.SecondaryScheme = true;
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
                    while(input.Read()) ;
                    }
                return(atex) ;
                }
            /// <summary>
            /// Reads a parameter definition. With a non-descending order attribute, the entries are
            /// not read. A non-empty parameters element without it is treated as an explicit order
            /// and its entries are read.
            /// </summary>
            private FTCircuit.ParameterDefinition ReadParameterDefinition(bool readIds)
            {
                FTCircuit.ParameterDefinition prms = new FTCircuit.ParameterDefinition();
                List<string> elem_list = new List<string>();
                List<long> index_list = new List<long>();

                // Skip read to end element
                if(!input.IsEmptyElement)
                    {
                    do {
                        if(input.NodeType == XmlNodeType.Element)
                            {
                            if(input.Name == TAG_PARAMETERS)
                                {
                                // Get saved attributes
                                if(input.HasAttributes)
                                    {
                                    string type = ReadString( ATTR_ORDER , "");

                                    if(type == ORDER_NON_DESCENDING)
                                        {
                                        prms.Parameters.Order = FTCircuit.ParameterList.OrderType.NonDescending ;
                                        }
                                    }
                                // An empty parameters element keeps the default order and reads no
                                // entries.
                                if(!input.IsEmptyElement && prms.Parameters.Order != FTCircuit.ParameterList.OrderType.NonDescending)
                                    {
                                    prms.Parameters.Order = FTCircuit.ParameterList.OrderType.Explicit;
                                    ReadParameterEntries( elem_list , index_list ) ;
                                    }
                                }
                            else if(input.Name == TAG_THEME)
                                {
                                // Get saved attributes
                                if(input.HasAttributes)
                                    {
                                    prms.font_name = ReadString(ATTR_FONT_NAME, prms.font_name);
                                    prms.FontSize = ReadFloatAttribute(_f4555_, prms.FontSize);
                                    prms.FontStyle = ReadFontStyleAttribute(ATTR_FONT_STYLE, prms.FontStyle);
                                    prms.ForegroundColor = ReadColorAttribute(ATTR_FOREGROUND_COLOR, prms.ForegroundColor);
                                    prms.BackgroundColor = ReadColorAttribute(ATTR_BACKGROUND_COLOR, prms.BackgroundColor);
                                    prms.header_bg_color = ReadColorAttribute(ATTR_HEADER_BG_COLOR, prms.header_bg_color);
                                    prms.PrintHeaderDate = ReadFloatAttribute(ATTR_PRINT_HEADER_DATE, prms.PrintHeaderDate);
                                    prms.PrintHeaderPath = ReadFloatAttribute(ATTR_PRINT_HEADER_PATH, prms.PrintHeaderPath);
                                    prms.PrintHeaderEnabled = ReadBoolAttribute(ATTR_PRINT_HEADER_ENABLE, prms.PrintHeaderEnabled);
                                    prms.NumPrintedPages = ReadIntegerAttribute(ATTR_NUM_PRINTED_PAGES, prms.NumPrintedPages);

                                    string sschemes = ReadString(ATTR_SCHEMES, "");

                                    if(sschemes.Contains(SCHEME_PRIMARY))
                                        prms.PrimaryScheme = true;

                                    if(sschemes.Contains(SCHEME_SECONDARY))
                                        prms.SecondaryScheme = true;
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
                    while(input.Read()) ;
                    }

                // Names are replaced only when at least one name was read, so the default list is
                // kept otherwise.
                if(elem_list.Count > 0)
                    prms.Parameters.Names = elem_list;

                // Indices are set only when the count matches the names. Entries with a
                // non-positive index are not added, so any such entry leaves Indices unset. Two
                // empty lists also match, which sets an empty index list.
                if(index_list.Count == elem_list.Count)
                    prms.Parameters.Indices = index_list;

                return(prms) ;
            }

            /// <summary>
            /// The attached list data is looked up by table name in flex_list_map and loaded from
            /// its UTF-8 bytes. An unknown or empty name leaves FlexList unset. The attribute is
            /// read before the element's contents are read.
            /// </summary>
            private FTCircuit.FlexListEntry ReadFlexListDefinition(Dictionary<string, string> flex_list_map, bool readIds)
            {
                FTCircuit.FlexListEntry fldef = new FTCircuit.FlexListEntry();
                string s = ReadString( ATTR_TABLE_NAME , "" ) ;

                if(s != null && s.Length>0)
                    {
                    if(flex_list_map.ContainsKey(s))
                        {
                        string raw_data = flex_list_map[s];
                        fldef.FlexList = new ValdeVan.FluidTools.FlexList.Base.FlexListDefinition();
                        using(var ms = new MemoryStream(Encoding.UTF8.GetBytes(raw_data)))
                            fldef.FlexList.Load(ms);
                        }
                    }

                List<string> elem_list = new List<string>();
                List<long> index_list = new List<long>();

                    // Skip read to end element
                    if(!input.IsEmptyElement)
                        {
                        do {
                            if(input.NodeType == XmlNodeType.Element)
                                {
                                if(input.Name == TAG_PARAMETERS)
                                    {
                                    // Get saved attributes
                                    if(input.HasAttributes)
                                        {
                                        string type = ReadString( ATTR_ORDER , "");

                                        if(type == ORDER_NON_DESCENDING)
                                            {
                                            fldef.Parameters.Order = FTCircuit.ParameterList.OrderType.NonDescending ;
                                            }
                                        }
                                    if(!input.IsEmptyElement && fldef.Parameters.Order != FTCircuit.ParameterList.OrderType.NonDescending)
                                        {
                                        fldef.Parameters.Order = FTCircuit.ParameterList.OrderType.Explicit;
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
                        while(input.Read()) ;
                        }

                        if(elem_list.Count > 0)
                            fldef.Parameters.Names = elem_list;

                        if(index_list.Count == elem_list.Count)
                            fldef.Parameters.Indices = index_list;

                        return(fldef) ;
            }

            /// <summary>
            /// The table data is looked up by name in static_table_map and loaded from UTF-8 bytes.
            /// From the theme element, only the page count and schemes are read.
            /// </summary>
            private FTCircuit.StaticTableEntry ReadStaticTableDefinition(Dictionary<string, string> static_table_map, bool readIds)
            {
                FTCircuit.StaticTableEntry sdef = new FTCircuit.StaticTableEntry();

                string s = ReadString( ATTR_TABLE_NAME , "" ) ;

                if(s != null && s.Length > 0)
                    {
                    if(static_table_map.ContainsKey(s))
                        {
                        string raw_data = static_table_map[s];
                        sdef.Table = new ValdeVan.FluidTools.Table.Base.Table2D();
                        using(var ms = new MemoryStream(Encoding.UTF8.GetBytes(raw_data)))
                            sdef.Table.Load(ms);
                        }
                    }

                    // Skip read to end element
                    if(!input.IsEmptyElement)
                        {
                        do {
                            if(input.NodeType == XmlNodeType.Element)
                                {
                                if(input.Name == TAG_THEME)
                                    {
                                    // Get saved attributes
                                    if(input.HasAttributes)
                                        {
                                        sdef.NumPrintedPages = ReadIntegerAttribute(ATTR_NUM_PRINTED_PAGES, sdef.NumPrintedPages);

                                        string sschemes = ReadString(ATTR_SCHEMES, "");

                                        if(sschemes.Contains(SCHEME_PRIMARY))
                                            sdef.PrimaryScheme = true;

                                        if(sschemes.Contains(SCHEME_SECONDARY))
                                            sdef.SecondaryScheme = true;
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
                        while(input.Read()) ;
                        }
                    return(sdef) ;
            }
            /// <summary>
            /// This follows the parameter definition layout, plus the template element.
            /// </summary>
            private FTCircuit.ValueDefinition ReadValueDefinition(bool readIds)
            {
                FTCircuit.ValueDefinition videf = new FTCircuit.ValueDefinition();
                List<string> elem_list = new List<string>();
                List<long> index_list = new List<long>();

                // Skip read to end element
                if(!input.IsEmptyElement)
                    {
                    do {
                        if(input.NodeType == XmlNodeType.Element)
                            {
                            if(input.Name == TAG_PARAMETERS)
                                {
                                // Get saved attributes
                                if(input.HasAttributes)
                                    {
                                    string type = ReadString( ATTR_ORDER , "");

                                    if(type == ORDER_NON_DESCENDING)
                                        {
                                        videf.Parameters.Order = FTCircuit.ParameterList.OrderType.NonDescending ;
                                        }
                                    }
                                if(!input.IsEmptyElement && videf.Parameters.Order != FTCircuit.ParameterList.OrderType.NonDescending)
                                    {
                                    videf.Parameters.Order = FTCircuit.ParameterList.OrderType.Explicit;
                                    ReadParameterEntries( elem_list , index_list ) ;
                                    }
                                }
                            else if(input.Name == _f4615_)
                                {
                                videf.template = ReadString(_f4615_, null); 
                                }	
                            else if(input.Name == TAG_THEME)
                                {
                                // Get saved attributes
                                if(input.HasAttributes)
                                    {
                                    videf.font_name = ReadString(ATTR_FONT_NAME, videf.font_name);
                                    videf.FontSize = ReadFloatAttribute(_f4555_, videf.FontSize);
                                    videf.FontStyle = ReadFontStyleAttribute(ATTR_FONT_STYLE, videf.FontStyle);
                                    videf.ForegroundColor = ReadColorAttribute(ATTR_FOREGROUND_COLOR, videf.ForegroundColor);
                                    videf.BackgroundColor = ReadColorAttribute(ATTR_BACKGROUND_COLOR, videf.BackgroundColor);
                                    videf.header_bg_color = ReadColorAttribute(ATTR_HEADER_BG_COLOR, videf.header_bg_color);
                                    videf.PrintHeaderDate = ReadFloatAttribute(ATTR_PRINT_HEADER_DATE, videf.PrintHeaderDate);
                                    videf.PrintHeaderPath = ReadFloatAttribute(ATTR_PRINT_HEADER_PATH, videf.PrintHeaderPath);
                                    videf.PrintHeaderEnabled = ReadBoolAttribute(ATTR_PRINT_HEADER_ENABLE, videf.PrintHeaderEnabled);
                                    videf.NumPrintedPages = ReadIntegerAttribute(ATTR_NUM_PRINTED_PAGES, videf.NumPrintedPages);

                                    string sschemes = ReadString(ATTR_SCHEMES, "");

                                    if(sschemes.Contains(SCHEME_PRIMARY))
                                        videf.PrimaryScheme = true;

                                    if(sschemes.Contains(SCHEME_SECONDARY))
                                        videf.SecondaryScheme = true;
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
                    while(input.Read()) ;
                    }
                if(elem_list.Count > 0)
                    videf.Parameters.Names = elem_list;

                if(index_list.Count == elem_list.Count)
                    videf.Parameters.Indices = index_list;
                return(videf) ;
            }
            /// <summary>
            /// Reads parameter entries until the end element that closes the parameters element.
            /// Names and indices are added to separate lists, so an entry with an empty name and a
            /// positive index, or the reverse, shifts the pairing.
            /// </summary>
            private void ReadParameterEntries(List<string> names, List<long> indices)
                {
                do {
                    // Find parameter entry elements
                    if(input.NodeType == XmlNodeType.Element)
                        {
                        if(input.Name == TAG_PARAMETER_ENTRY)
                            {
                            if(input.HasAttributes)
                                {
                                string s = ReadString(_f45ee_, null);
                                if(s != null && s.Length>0)
                                    names.Add(s);

                                // A table index of zero or below, or a missing one, is not
                                // recorded.
                                long tindex = ReadLongAttribute(ATTR_TABLE_INDEX, 0);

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
                while(input.Read()) ;
                }

            /// <summary>
            /// Only font and colour values and schemes are read from the theme element; print
            /// settings are not.
            /// </summary>
            private FTCircuit.PlotDefinition ReadPlotDefinition(bool readIds)
            {
                FTCircuit.PlotDefinition pldef = new FTCircuit.PlotDefinition();
                // Skip read to end element
                if(!input.IsEmptyElement)
                    {
                    do {
                        if(input.NodeType == XmlNodeType.Element)
                            {
                            // Component elements are read past with no action, so their attributes
                            // are ignored.
                            if(input.Name == _f4570_)
                                {
                                }
                            else if(input.Name == TAG_THEME)
                                {
                                // Get saved attributes
                                if(input.HasAttributes)
                                    {
                                    pldef.font_name = ReadString(ATTR_FONT_NAME, pldef.font_name);
                                    pldef.FontSize = ReadFloatAttribute(_f4555_, pldef.FontSize);
                                    pldef.FontStyle = ReadFontStyleAttribute(ATTR_FONT_STYLE, pldef.FontStyle);
                                    pldef.ForegroundColor = ReadColorAttribute(ATTR_FOREGROUND_COLOR, pldef.ForegroundColor);
                                    pldef.BackgroundColor = ReadColorAttribute(ATTR_BACKGROUND_COLOR, pldef.BackgroundColor);

                                    string sschemes = ReadString(ATTR_SCHEMES, "");

                                    if(sschemes.Contains(SCHEME_PRIMARY))
                                        pldef.PrimaryScheme = true;

                                    if(sschemes.Contains(SCHEME_SECONDARY))
                                        pldef.SecondaryScheme = true;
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
                    while(input.Read()) ;
                    }

                return(pldef) ;
            }
            /* -----------------------------------------------------
            * Read an image from the XML file
            ------------------------------------------------------*/
            public Bitmap ReadPreviewImage(string filename)
            {
                // With no open reader and no existing file there is nothing to read.
                if(input == null && (filename == null || !File.Exists(filename)))
                    return null ;

                // For a password-protected file, a lock bitmap from the resources is shown instead
                // of the preview. The exception is when the prompt was cancelled or ignored for
                // this path. If the resource cannot be loaded, null is returned.
                if(filename != null && IsPasswordProtected(filename) &&
                        !PathEquals(filename, SharedResources.PasswordCancelledPath) && 
                        !PathEquals(filename, SharedResources.PasswordIgnoredPath))
                    {// Did not want the bmp read to happen because the _PLS_PATH_ was returned when password prompt was cancelled.
                    try
                        {
                        return(new Bitmap(GetType(), "passwordlock.bmp"));
                        }
                    catch
                        {
                        }
                    return(null);
                    }

                // The reader is opened here only if none is already open, so a caller's open
                // reader is used from its current position.
                if(input == null && !OpenInput(filename))
                    return null ;
    
                try
                    {
                        while(input.Read())
                            {
                                if(input.NodeType == XmlNodeType.Element)
                                    {
                                    if(input.Name == _f459a_)
                                        {
                                        // A document of any other type ends the search, so the
                                        // preview must come before other documents.
                                        if(ReadString( _f4576_ , "") == _f4583_)
                                            {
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
                                                                int width = ReadIntegerAttribute( _f4554_ , 0);
                                                                int height = ReadIntegerAttribute(_f4555_, 0);
                                                                int bits_per_pixel = ReadIntegerAttribute(_f4557_, 16);

                                                                // Pixel data is read only for a positive width and
                                                                // height. Bits per pixel defaults to 16 when
                                                                // missing.
                                                                if(width > 0 && height > 0)
                                                                    {
                                                                    byte[] pixel_buffer = _f47e7_();

                                                                    if(pixel_buffer != null && pixel_buffer.Length > 0)
                                                                        {
                                                                        Bitmap bitmap = BitmapUtilities.GetBitmap(pixel_buffer, width, height, 
                                                                                                    SharedResources.GetPixelFormat(bits_per_pixel));
                                                                        // On success the reader is closed and cleared before
                                                                        // returning, the same as on the failure path below.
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
                                    else if(!ProcessHeaderElement())
                                        {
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
                
                // Errors during the search are swallowed. The reader is always closed and null is
                // returned when no image was found.
                input.Close();
                input = null ;
                return(null);
            }
            /* -----------------------------------------------------
            * Get the version number from the XML file header
            ------------------------------------------------------*/
            public static int GetFileVersion(string filename)
                {
                // Uses a separate instance so that a shared reader is not disturbed.
                XMLInOut xif = new XMLInOut(null);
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
                                if(xif.input.NodeType ==  XmlNodeType.Element && 
                                        xif.input.Name.StartsWith(ROOT_TAG))
                                    {
                                    // The version comes from the root tag name. A bare root tag is
                                    // version 1, a numbered suffix such as ROOT_TAG followed by 3
                                    // is version 3, and any other suffix gives -1.
                                    if(xif.input.Name == ROOT_TAG)
                                        ver = 1 ;
                                    else if(!int.TryParse(xif.input.Name.Substring(ROOT_TAG.Length), 
                                                        out ver))
                                        ver = -1 ;

                                    // Only the first matching element is checked.
                                    break ;
                                    }
                                }
                            }
                        catch
                            {
                            // A read error gives -1, the same as an unreadable name, a missing
                            // file or an empty filename.
                            ver = -1 ;
                            }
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
                try
                    {
                    // test existence of the file
                     if(filename != null && File.Exists(filename))
                        {
                        // Create a GZip stream to decompress the file
                        System.IO.Compression.GZipStream gzStream = null;

                        using( FileStream fillStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                            // Files that are not gzip streams return null without being
                            // decompressed.
                            if(!IsGZipStream(fillStream))
                                return null;
                            using(gzStream = new System.IO.Compression.GZipStream(fillStream, System.IO.Compression.CompressionMode.Decompress))
                                {
                                // create a reader from the gzip stream
                                XmlReaderSettings xrs = new XmlReaderSettings();
                                // CloseInput passes disposal of the gzip stream to the XML reader.
                                // The using blocks also dispose it.
                                xrs.CloseInput = true ;
                                using(XmlReader xmlReader = XmlReader.Create(gzStream, xrs))
                                    {
                                    try
                                        {
                                        // Read xml
                                        int numRead = 0;
                                        while(xmlReader.Read())
                                            {
                                            // Stops after about 100 nodes so that a large file
                                            // without the date attribute is not read in full.
                                            if(numRead++ > 100)  // Too many reads without encountering XMLDate, bail out
                                                return null;

                                            if(xmlReader.GetAttribute(FTConst.XML_HEADER_DATE) != null)
                                                {
                                                string sdate = xmlReader.GetAttribute(FTConst.XML_HEADER_DATE);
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
            /// A missing key returns null. A null key throws in ContainsKey and also returns null
            /// here.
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
            /// Numeric ids below 1 are treated as none. Other ids are looked up with the same
            /// one-character prefix used in the file, so 42 becomes "O42".
            /// </summary>
            private static FTComponent FindComponent(Dictionary<string, FTComponent> components, long key)
                {
                if(key < 1)
                    return(null);

                return(FindComponent(components, "O" + key.ToString()));
                }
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
            /// This uses the same prefix rule as the component lookup, and ids below 1 give null.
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
                            break ;
                            }
                        }
                while(input.Read()) ;
                }
        }
        }
