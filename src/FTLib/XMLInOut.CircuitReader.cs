/*
 * Reads one project document from an XmlReader into a new FTCircuit in two phases. The first phase
 * walks the top-level elements, dispatching on each one's save-type attribute, and gathers header
 * settings, embedded graphics, symbols, definitions, components, placeholder lines, connections
 * and fault data into local lists and maps; on cancellation or a parse error it closes the reader
 * if it opened it and returns null. The second phase runs only when a circuit header, a component
 * or a symbol was found. It resolves the name and id references recorded during parsing, repairs
 * and prunes components, and copies the collected settings onto the circuit. Fields such as input,
 * read_ids, _f4758_, legacy_format, program_name and connector_lines are shared with the helper
 * parsers and are read again in the later passes.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.IO.Compression;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using Microsoft.Win32;
using System.Data.Common;

namespace FTLib
{
    public partial class XMLInOut
    {
		//*******
		//import
		//*******
        public FTCircuit Import_FT2(
			string filename,
			string base_directory,
			Dictionary<string, FTCircuit> sym_lib_graphics,
			bool is_lib_symbol,
			BackgroundWorker worker)
        {
			// A cancelled shared token aborts before any file is opened, so nothing needs closing
			// here.
			if (cancellation_token.IsCancellationRequested)
				return null;

            // A null filename means the reader in input was set up by the caller; the method then
            // never opens or closes it.
            if (filename != null)
            {
                // A path that does not exist ends the import with null before any reader, password
                // or local state is touched.
                if (!File.Exists(filename))
                    return null;

                // The password callback runs before the file is opened, so the reader can use the
                // password; it is kept on the circuit only when the file was read from disk.
                if (FTFileEncrypted != null && IsEncryptedFluidFile(filename))
                {
                    // The returned value is stored in this instance's password field and stays
                    // there after the call returns; the circuit receives it only near the end, and
                    // only when a file name was given.
                    password = FTFileEncrypted(this, filename);
                }
            }
            else if (input == null || input.IsEmptyElement)
            {
                // With a caller-supplied reader, a missing reader or one standing on an empty
                // element has no content, so null is returned without parsing.
                return null;
            }

            // The lists and maps below collect everything first; cross-references between
            // components, lines, labels and connectors are only resolved after the whole document
            // has been read, because a reference can point forward in the file.
            List<FTComponent.ComponentGraphics> sym_list = new List<FTComponent.ComponentGraphics>();
            // Components in the order they are parsed; this local list is handed to the circuit
            // and walked by every relinking pass below.
            FTCircuit.ComponentList<FTComponent> components = new FTCircuit.ComponentList<FTComponent>();
            // Auto attribute display settings; the empty list is replaced only if the header has a
            // display element with content.
            List<FTCircuit.AttributeDisplay> display_settings_list = new List<FTCircuit.AttributeDisplay>();
            // Circuit-level user attributes; several attribute elements in the header all append
            // to this one list.
            List<FTComponent.ComponentAttribute> user_attributes = new List<FTComponent.ComponentAttribute>();
            // Symbol definitions read from their own section; they reach the circuit only when at
            // least one was read.
            List<FTCircuit.SymbolDefinition> symbol_definitions = new List<FTCircuit.SymbolDefinition>();

            // Symbol graphics by name, the lookup the component parser uses to find each
            // component's drawing.
            Dictionary<string, FTComponent.ComponentGraphics> list_sym_graphics = new Dictionary<string, FTComponent.ComponentGraphics>();
            // Raw XML of each symbol definition by name, kept unparsed until a component needs it.
            Dictionary<string, string> list_symbol_definitions = new Dictionary<string, string>();
            // Raw XML of each subcircuit definition by name, stored the same way as symbol
            // definitions.
            Dictionary<string, string> list_subcircuit_definitions = new Dictionary<string, string>();
            // Included binary data by file name, each paired with the version read from its
            // element.
            Dictionary<string, FTComponent.ModelParameters._c1af_> list_include_data = new Dictionary<string, FTComponent.ModelParameters._c1af_>();
            // Maps a component id to the id of its group parent; filled while components are
            // parsed and resolved in the group-parent pass.
            Dictionary<long, long> group_parent_mapping = new Dictionary<long, long>();
            // Embedded graphic tag to temp file name; used by the symbol and component parsers and
            // by the parts-list background rewrite.
            Dictionary<string, string> local_graphics_files = new Dictionary<string, string>();
            // Components by their file tag; nearly every name or id reference resolved after
            // parsing goes through this map.
            Dictionary<string, FTComponent> list_components = new Dictionary<string, FTComponent>();
            // Real lines by the line tag their connection named; only those lines can later take
            // labels or fault targets.
            Dictionary<string, FTLine> list_lines = new Dictionary<string, FTLine>();
            // Passed to the symbol and component parsers; this method never reads it itself.
            Dictionary<string, string> graphics_cache = new Dictionary<string, string>();
            // Lines are built in two steps: their attributes arrive under a line tag and are kept
            // here by name, and the real FTLine is created later by a connection element that
            // copies them over.
            Hashtable line_hash = new Hashtable();
            // Label, parent and connector-label links are recorded while parsing and resolved
            // after all components exist, since a label can appear before its owner.
            List<_s5c_> component_label_after_component_list = new List<_s5c_>();
            // Parent links whose child is named by tag and resolved once every component exists.
            List<_s5d_> parenting_after_component_list = new List<_s5d_>();
            // Attribute or plain labels of lines, resolved after the connections have created the
            // real lines.
            List<_s5e_> line_label_after_component_list = new List<_s5e_>();
            List<_s5b_> conn_label_after_component_list = new List<_s5b_>();//for conns only: need to assign symbols to labels in second pass

            // Stays null unless a parts-list settings section is read; only then does it replace
            // the circuit's settings.
            FTCircuit.SelectedAttribsList parts_list_settings = null;
            // The result; it stays null when nothing in the input marks it as a circuit.
            FTCircuit c = null;
            // Default view; switched only by the header's view element.
            FTCircuit.DefaultView dv = FTCircuit.DefaultView.Circuit;
            FTCircuit.DimensionDisplay dimension_display = FTCircuit.DimensionDisplay.Individual;
            // No element in this reader sets label_display, so the circuit always receives
            // Individual.
            FTCircuit.LabelDisplay label_display = FTCircuit.LabelDisplay.Individual;
			// Header view flags; each keeps the default given here when its attribute is missing.
			bool show_description = false;
            bool show_pin_numbers = false;
            bool show_device_tags = true;
            // Page format; its defaults are set a few lines below, before any attribute is read.
            PageSheetData sheet = new PageSheetData();
            PageMarginData extent = new PageMarginData();
            DesignationFormat designation_format = new DesignationFormat();
            PageDivisionData page_division_data = new PageDivisionData();
            // Replaced by Parse_Fault_Data when a faults section appears; the fault relinking pass
            // reads it.
            FaultData.Scenario fault_data = new FaultData.Scenario();
            // Raw inner XML of an evaluation section; stays null when there is none.
            string evaluation_xml = null;

            // Overwritten from the root tag only when reading a file; otherwise the import time is
            // kept.
            DateTime last_changed = DateTime.UtcNow;
            // For legacy files, maps a connector to every connector it was joined with while one
            // side was already connected; handed to the legacy flow converter at the end.
            Dictionary<FTConnector, List<FTConnector>> mating_connectors = new Dictionary<FTConnector, List<FTConnector>>();
            // Dock joints are applied at the end by shifting the second component so its connector
            // centre matches the first.
            List<FluidDrawJoint> fluid_draw_V4_joints = new List<FluidDrawJoint>();

            // Project link settings from the header; the strings stay null when absent.
            string project_path = null;
            string project_name = null;
            string project_page = null;
            string style_name = null;
            bool project_inherit = true;
            bool project_locked = false;
            // Style use starts at the shared constant default and is reset to it when the style
            // element lacks the attribute.
            bool use_style = FTConst.DEFAULT_USE_STYLE;

            // Line width factor, unit and auto flag from the header's line element; 1.0 and mm
            // when absent.
            double line_scale = 1.0;
            FTUnitLength line_unit = FTUnitLength.Unit_mm;
            bool auto_line = false;
            // Symbol location starts at None and is changed only by the view element.
            FTCircuit.SymbolLocation symbol_location = FTCircuit.SymbolLocation.None;

            // Tube labels and auto display both start switched on.
            bool show_tube_labels = true;
            bool auto_display = true;

            // Reset gives the page format and extent their defaults, so attributes missing from
            // the file keep those defaults.
            sheet.SetDefault();
            // Margins get their defaults the same way, before any margin attribute is read.
            extent.SetDefault();

            // Standard and scheme names stay null when the header has no matching element.
            string standard_name = null;
            string scheme_name = null;
            string font_path = null;
            string copyright_message = null;
            // Description and user data start as empty strings rather than null.
            string description = "";
            string user_data = "";
            string circuit_type = "";
            string circuit_subtype = "";
            // Stays 0 unless ids are read as stored.
            long next_id = 0;
            // Replaced when a drawing-layers section is parsed.
            FTCircuit.LayerSettings drawing_layers = new FTCircuit.LayerSettings();
            // Set only by the circuit header section, and one of the three ways the input counts
            // as valid.
            bool is_circuit_file = false;
            // Parts-list layout: raw XML and file name, collected from several sections.
            LayoutData parts_list = new LayoutData();
            // Buffer passed to the GetAllConnectors calls that take a list argument throughout
            // this method.
            List<FTConnector> connectors = new List<FTConnector>();

            // The outer catch swallows anything thrown while opening or closing, so such a failure
            // falls through to the validity check with whatever was collected; a failed open
            // leaves nothing collected and yields null.
            try
            {
                if (filename != null)
                {
                    // OpenInput sets up the input field used by all parsing below; a false result
                    // ends with null.
                    if (!OpenInput(filename))
                        return null;
                }

                // The inner catch turns any exception during parsing into a closed reader and a
                // null result.
                try
                {
                    // The top level holds several sibling FT elements, each told apart by its
                    // save-type attribute; one loop dispatches on that value. A read that
                    // already leaves the reader on the next node sets at_next_node, so that node
                    // is not read past.
                    bool at_next_node = false;
                    // Read is skipped when a nested read already positioned the reader on the node
                    // to process next.
                    while (at_next_node || input.Read())
                    {
                        // Cleared at once so only the node that set it is looked at without a
                        // Read.
                        at_next_node = false;
                        // Cancellation is checked per node and again after each costly parse; the
                        // reader is closed only when this method opened it.
                        if (worker != null && worker.CancellationPending)
                        {
                            if (filename != null)
                            {
                                // Closing and clearing input lets this instance open another file
                                // later.
                                input.Close();
                                input = null;
                            }
                            return null;
                        }

                        // Text, whitespace and other node types at this level are ignored.
                        if (input.NodeType == XmlNodeType.Element)
                        {
                            // Two sibling save types carry parts-list XML; whichever comes last
                            // wins, since each replaces xml_content.
                            if (input.Name == _f459a_ && ReadString(_f4576_, "") == XMLVAL_SAVE_TYPE_XML)
                            {
                                if (!input.IsEmptyElement)
                                {
                                    // ReadOuterXml moves the reader past the element; if it
                                    // already lands on the next element, the continue skips Read
                                    // so that element is not lost.
                                    parts_list.xml_content = input.ReadOuterXml();//workaround because inner stuff does not work in layered xml!
                                    // When the reader already stands on an element, that element
                                    // is handled by the checks further down in this same pass;
                                    // otherwise the loop reads on.
                                    if (input.NodeType != XmlNodeType.Element)
                                        continue;
                                }
                            }

                            // The list-definition save type is handled exactly like the one above.
                            if (input.Name == _f459a_ && ReadString(_f4576_, "") == "list-definition")
                            {
                                if (!input.IsEmptyElement)
                                {
                                    parts_list.xml_content = input.ReadOuterXml();
                                    // Same positioning rule as above: after ReadOuterXml the
                                    // reader may already stand on the next element.
                                    if (input.NodeType != XmlNodeType.Element)
                                        continue;
                                }
                            }

							// Only this header marks the input as a circuit file; a file without
							// it is still accepted when it yields components or symbols.
							if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f461f_)
							{
								//---------------
								//CIRCUIT HEADER
								//---------------
								is_circuit_file = true;

								// Header attributes are read only when present; each keeps its
								// previous value when missing.
								if (input.HasAttributes)
								{
									// circuit_type reads the same attribute that selected this
									// section, so it takes that section value.
									description = ReadString(_f4612_, description);
									copyright_message = ReadString(XMLATT_COPYRIGHT, copyright_message);
									user_data = ReadString(_f45fb_, user_data);
									circuit_type = ReadString(_f4576_, circuit_type);
									circuit_subtype = ReadString(XMLATT_SUBTYPE, circuit_subtype);

									// The stored next id is used only when ids are read as-is;
									// otherwise it stays 0.
									if (read_ids)
									{
										// Uses the previous next_id, 0, as the default.
										next_id = ReadLongAttribute(XMLATT_NEXT_ID, next_id);
									}
								}

                                // Header children are read until the header's own end tag.
                                if (!input.IsEmptyElement)
                                {
                                    while (input.Read())
                                    {
                                        if (input.NodeType == XmlNodeType.Element)
                                        {
                                            // View element: default view, description, pin
                                            // numbers, device tags, dimensions, symbol location
                                            // and tube labels.
                                            if (input.Name == _f4667_)
                                            {
                                                if (input.HasAttributes)
                                                {
                                                    // Only the draw value switches the view; any other
                                                    // or missing value leaves the circuit view.
                                                    string design_av = ReadString(_f4668_, null);
                                                    // A missing attribute leaves dv at its starting
                                                    // value.
                                                    if (design_av != null)
                                                    {
                                                        if (design_av == _f4645_)
                                                        {
                                                            dv = FTCircuit.DefaultView.PartsList;
                                                        }
                                                    }

                                                    // Each remaining view flag defaults to its current
                                                    // value, so a missing attribute changes nothing.
                                                    show_description = ReadBoolAttribute(XMLATT_SHOW_DESCRIPTION, show_description);
                                                    show_pin_numbers = ReadBoolAttribute(XMLATT_PIN_NUMBERS, show_pin_numbers);
                                                    show_device_tags = ReadBoolAttribute(XMLATT_DEVICE_TAGS, show_device_tags);
                                                    dimension_display = GetEnumAttr(XMLATT_DIMENSIONS, dimension_display);
                                                    symbol_location = GetEnumAttr(XMLATT_SYMBOL_LOCATION, symbol_location);
                                                    show_tube_labels = ReadBoolAttribute(XMLATT_TUBE_LABELS, show_tube_labels);
                                                }
                                            }
                                            else if (input.Name == _f472c_)
                                            {
                                                // Display element: an auto flag and, with content,
                                                // the list of attribute display settings.
                                                if (input.HasAttributes)
                                                {
                                                    // The same attribute name is read as a flag by
                                                    // several header elements: auto display, auto line,
                                                    // parts-list inheritance, project inheritance and
                                                    // library page division.
                                                    auto_display = ReadBoolAttribute(_f4626_, auto_display);
                                                }

                                                if (!input.IsEmptyElement)
                                                {
                                                    // The returned list replaces the empty one created
                                                    // above.
                                                    display_settings_list = XMLReadAutoAttribDisplay();
                                                }
                                            }
                                            else if (input.Name == _f4684_)
                                            {
                                                // Sheet size, orientation, unit and frame; each
                                                // falls back to the defaults set before parsing.
                                                sheet.width = ReadDoubleAttribute(_f4554_, sheet.width);
                                                sheet.height = ReadDoubleAttribute(_f4555_, sheet.height);
                                                sheet.landscape = ReadBoolAttribute(_f4688_, sheet.landscape);
                                                sheet.unit = ReadFTUnitLength(_f4685_, sheet.unit);
                                                sheet.use_frame = ReadBoolAttribute(_f4689_, sheet.use_frame);
                                            }
                                            else if (input.Name == _f46eb_)
                                            {
                                                // Page margins on four sides plus their unit, each
                                                // falling back to its default.
                                                extent.left = ReadDoubleAttribute(_f4523_, extent.left);
                                                extent.top = ReadDoubleAttribute(_f4526_, extent.top);
                                                extent.right = ReadDoubleAttribute(_f4525_, extent.right);
                                                extent.bottom = ReadDoubleAttribute(_f4528_, extent.bottom);
                                                extent.unit = ReadFTUnitLength(_f4685_, extent.unit);
                                            }
                                            else if (input.Name == _f46ac_)
                                            {
                                                // The stored line width is relative to a 1.5 mm
                                                // base, so line_scale is the factor against that
                                                // base; for example 3 mm gives 3 / 1.5 = 2.0, and a
                                                // missing attribute gives 1.0.
                                                double width = ReadDoubleAttribute(_f46ae_, 1.5);
                                                // The width is interpreted in this unit, mm when
                                                // missing, and the unit is also stored on the
                                                // circuit.
                                                line_unit = ReadFTUnitLength(_f4685_, FTUnitLength.Unit_mm);

                                                line_scale = FTConvert.LengthValue2mm(width, line_unit) / 1.5;
                                                // Auto line keeps its previous value when missing.
                                                auto_line = ReadBoolAttribute(_f4626_, auto_line);
                                            }
                                            else if (input.Name == XMLTAG_STANDARD)
                                            {
                                                // Standard and scheme read the same name attribute
                                                // from two different elements.
                                                standard_name = ReadString(_f45ee_, null);
                                            }
                                            else if (input.Name == XMLTAG_SCHEME)
                                            {
                                                scheme_name = ReadString(_f45ee_, null);
                                            }
                                            else if (input.Name == _f456a_)
                                            {
                                                // The font path is first resolved against
                                                // base_directory; if that file is missing, it falls
                                                // back to the directory of the loaded file.
                                                font_path = GetAbsPath(ReadString(_f459d_, ""), base_directory);
                                                // The fallback is tried only when the first path is
                                                // missing and a file name exists to take a directory
                                                // from; with a caller-supplied reader the first path
                                                // is kept.
                                                bool not_exists = !File.Exists(font_path) && filename != null;

                                                if (not_exists)
                                                {
                                                    // The attribute is read again and resolved against
                                                    // the directory of the loaded file.
                                                    font_path = GetAbsPath(ReadString(_f459d_, ""), Path.GetDirectoryName(filename));
                                                }
                                            }
                                            else if (input.Name == _f45fb_)
                                            {
                                                if (!input.IsEmptyElement)
                                                {
                                                    // AddRange lets several attribute elements
                                                    // accumulate into one list.
                                                    user_attributes.AddRange(Parse_Attributes());
                                                }
                                            }
                                            else if (input.Name == _f4619_)
                                            {
                                                // Same two-step resolution as the font path, but the
                                                // existence check goes through BaseFileName.
                                                parts_list.file_name = GetAbsPath(ReadString(_f459d_, ""), base_directory);
                                                try
                                                {
                                                    // FullPath may throw on a malformed path; the catch
                                                    // keeps the path resolved against base_directory.
                                                    bool not_exists = !File.Exists(parts_list.BaseFileName) && filename != null;
                                                    if (not_exists)
                                                    {
                                                        parts_list.file_name =
                                                            GetAbsPath(ReadString(_f459d_, ""), Path.GetDirectoryName(filename));
                                                    }
                                                }
                                                catch
                                                {
                                                }

                                                // Inheritance of the parts list defaults to false
                                                // when missing.
                                                parts_list.is_inherited = ReadBoolAttribute(_f4626_, false);

                                                if (!input.IsEmptyElement)
                                                {
                                                    // Attributes are parsed into the parts-list object
                                                    // itself rather than into a returned list.
                                                    Parse_Attributes(parts_list);
                                                }
                                            }
                                            else if (input.Name == _f4534_)
                                            {
                                                // The designation format returned here replaces the
                                                // default one created above.
                                                designation_format = Get_Designation_Format();
                                            }
                                            else if (input.Name == XMLTAG_PROJECT)
                                            {
                                                // Project path, name and page stay null when
                                                // missing; inherit and locked keep their previous
                                                // values.
                                                project_path = ReadString(XMLATT_PROJECT_PATH, null);
                                                project_name = ReadString(XMLATT_PROJECT_NAME, null);
                                                project_page = ReadString(XMLATT_PROJECT_PAGE, null);
                                                project_inherit = ReadBoolAttribute(_f4626_, project_inherit);
                                                project_locked = ReadBoolAttribute(XMLATT_LOCKED, project_locked);
                                            }
                                            else if (input.Name == XMLTAG_DESIGNATION_STYLE)
                                            {
                                                style_name = ReadString(XMLATT_STYLE_NAME, null);
                                                use_style = ReadBoolAttribute(XMLATT_USE_STYLE, FTConst.DEFAULT_USE_STYLE);
                                            }
                                            else if (input.Name == _f461a_)
                                            {
                                                // Positions are numeric arrays and labels are one
                                                // space-separated string, so "A B C" gives three
                                                // labels; a missing attribute keeps the current
                                                // array.
                                                page_division_data.ColumnPositions = ReadDoubleArray(_f461b_, page_division_data.ColumnPositions);
                                                page_division_data.ColumnLabels = ReadString(_f461c_, null)?.Split(' ') ?? page_division_data.ColumnLabels;
                                                page_division_data.RowPositions = ReadDoubleArray(_f461d_, page_division_data.RowPositions);
                                                page_division_data.RowLabels = ReadString(_f461e_, null)?.Split(' ') ?? page_division_data.RowLabels;

                                                // Inheriting from the library wins over inheriting
                                                // from current paths when both flags are set; with
                                                // neither, the default mode is kept.
                                                bool inherit_from_library = ReadBoolAttribute(_f4626_, false);

                                                // The source stays at the value already in
                                                // page_division_data when neither flag is set.
                                                if (inherit_from_library)
                                                {
                                                    page_division_data.source = PageDivisionData.DivisionSource.Inherit;
                                                }
                                                else if (ReadBoolAttribute(string_inherit_from_current_paths, false))
                                                {
                                                    page_division_data.source = PageDivisionData.DivisionSource.CurrentPaths;
                                                }

                                                // Label display keeps its current value when
                                                // missing.
                                                page_division_data.show_labels = ReadBoolAttribute(XMLATT_SHOW_LABELS, page_division_data.show_labels);

                                                if (!input.IsEmptyElement)
                                                {
                                                    // This inner loop stops at the first EndElement,
                                                    // i.e. the end of the page-division element.
                                                    while (input.Read())
                                                    {
                                                        if (input.NodeType == XmlNodeType.Element)
                                                        {
                                                            // Column and row styles read the same style
                                                            // attribute from different children.
                                                            if (input.Name == XMLTAG_COLUMNS)
                                                            {
                                                                page_division_data.column_style = GetEnumAttr(_f45e0_, page_division_data.column_style);
                                                            }
                                                            else if (input.Name == XMLTAG_ROWS)
                                                            {
                                                                page_division_data.row_style = GetEnumAttr(_f45e0_, page_division_data.row_style);
                                                            }
                                                            else
                                                            {
                                                                // Unknown children of the page division are skipped
                                                                // whole.
                                                                SkipElement();
                                                            }
                                                        }
                                                        else if (input.NodeType == XmlNodeType.EndElement) break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Unknown header children are skipped whole so their
                                                // content is not mistaken for header elements.
                                                SkipElement();
                                            }
                                        }
                                        else if (input.NodeType == XmlNodeType.EndElement)
                                            break;
                                    }
                                }
							}
							else if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f4645_)
							{
								// The parts-list settings section is left entirely to its helper,
								// which receives the reader on the section element.
								parts_list_settings = _f48b7_();
							}
							else if (input.Name == _f459a_ && ReadString(_f4576_, "") == XMLVAL_SAVE_TYPE_FAULTS)
							{
								// Fault data is parsed by its own helper and checked only in the
								// fault relinking pass.
								fault_data = Parse_Fault_Data();
							}
							else if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f467c_)
							{
								// Embedded graphics section: each tagged entry holds bytes that
								// are written to a temp file.
								if (!input.IsEmptyElement)
								{
									// This loop shares at_next_node with the outer loop, because
									// the byte reader may stop on the following node.
									while (at_next_node || input.Read())
									{
										at_next_node = false;
										if (input.NodeType == XmlNodeType.Element)
										{
											if (input.Name == _f467e_)
											{
												if (input.HasAttributes)
												{
													// Entries without a tag are not read as bytes.
													string tag = ReadString(_f45cf_, "");
													if (tag.Length > 0)
													{
														// Embedded graphics are written to temp files;
														// identical bytes already cached reuse the cached
														// file, so the same image is not written twice.
														byte[] drawing = _f47e7_();
														// A non-null result means the byte reader has moved
														// on, so the loop must handle the current node
														// without another Read.
														at_next_node = drawing != null;
														// An empty byte array writes nothing and maps no
														// tag.
														if (drawing != null && drawing.Length != 0)
														{
															try
															{
																string graphics_file_name = null;
																SharedResources.CachedGraphic cached = SharedResources.FindCachedGraphic(drawing);
																if (cached != null)
																{
																	graphics_file_name = cached.file_name;
																}
																else
																{
																	// The bytes are written only when a usable temp name
																	// came back.
																	graphics_file_name = SharedResources.GetTempFileName();
																	if (graphics_file_name != null && graphics_file_name.Length > 0)
																	{
																		File.WriteAllBytes(graphics_file_name, drawing);
																	}
																}

																// The tag maps to the file name, which symbols and
																// the parts-list background images later look up;
																// write failures are swallowed and the tag stays
																// unmapped.
																if (graphics_file_name != null)
																{
																	// The indexer lets a repeated tag point at the file
																	// of the later entry.
																	local_graphics_files[tag] = graphics_file_name;
																}
															}
															catch
															{
															}
														}
													}
												}
											}
											else SkipElement();
										}
										else if (input.NodeType == XmlNodeType.EndElement)
										{
											// The end tag of the graphics section ends this loop.
											break;
										}
									}
								}
							}
							else if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f458d_)
							{
								// Symbol section: each named symbol element is parsed into
								// component graphics.
								if (!input.IsEmptyElement)
								{
									while (input.Read())
									{
										if (input.NodeType == XmlNodeType.Element)
										{
											// Other children of the symbol section are skipped
											// whole.
											if (input.Name == _f459b_)
											{
												if (!input.IsEmptyElement)
												{
													// Symbols without a name are skipped, because
													// components find their graphics by this name.
													string tag = ReadString(_f45cf_, "");
													if (tag != null && tag.Length > 0)
													{
														// The connector-label list is passed in so labels
														// found inside symbols are resolved after all
														// components exist.
														FTComponent.ComponentGraphics graphics = _f4800_(
															conn_label_after_component_list,
															local_graphics_files,
															graphics_cache);

														// Parsing a symbol can be long, so cancellation is
														// checked again right after it.
														if (worker != null && worker.CancellationPending)
														{
															if (filename != null)
															{
																input.Close();
																input = null;
															}
															return null;
														}

														// A repeated symbol name replaces the earlier
														// graphics in the map, but both remain in sym_list.
														list_sym_graphics[tag] = graphics;
														// sym_list keeps file order; its first entry becomes
														// the fallback component when the file has no
														// components.
														sym_list.Add(graphics);
													}
												}
											}
											else SkipElement();
										}
										else if (input.NodeType == XmlNodeType.EndElement)
										{
											break;
										}
									}
								}
							}
							else if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f46fe_)
							{
								// Symbol definitions: each named child is stored as raw XML.
								if (!input.IsEmptyElement)
								{
									while (at_next_node || input.Read())
									{
										at_next_node = false;
										if (input.NodeType == XmlNodeType.Element)
										{
											if (input.Name == _f46ff_)
											{
												if (!input.IsEmptyElement)
												{
													string tag = ReadString(_f45cf_, "");
													// The definition is kept as raw XML and parsed later
													// per component; a repeated name keeps the last one.
													list_symbol_definitions[tag] = input.ReadOuterXml();
													// ReadOuterXml leaves the reader on the following
													// node, so the next pass must start there.
													at_next_node = true;
												}
											}
											else SkipElement();
										}
										else if (input.NodeType == XmlNodeType.EndElement)
										{
											break;
										}
									}
								}
							}
							else if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f4707_)
							{
								if (!input.IsEmptyElement)
								{
									// Subcircuit definitions use the same raw-XML storage and
									// positioning as symbol definitions.
									while (at_next_node || input.Read())
									{
										at_next_node = false;
										if (input.NodeType == XmlNodeType.Element)
										{
											if (input.Name == _f4709_)
											{
												if (!input.IsEmptyElement)
												{
													// Unlike symbols, no tag check is made before
													// storing.
													string tag = ReadString(_f45cf_, "");
													list_subcircuit_definitions[tag] = input.ReadOuterXml();
													at_next_node = true;
												}
											}
											else SkipElement();
										}
										else if (input.NodeType == XmlNodeType.EndElement)
										{
											break;
										}
									}
								}
							}
							else if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f46f3_)
							{
								if (!input.IsEmptyElement)
								{
									// Include section: each child with a file name carries binary
									// data and a version.
									while (at_next_node || input.Read())
									{
										at_next_node = false;
										if (input.NodeType == XmlNodeType.Element)
										{
											if (input.Name == _f46f4_)
											{
												if (!input.IsEmptyElement)
												{
													string file = ReadString(_f45cf_, "");
													// A missing version reads as 0.
													int include_version = ReadIntegerAttribute(_f4597_, 0);
													if (file != null && file.Length > 0)
													{
														// The entry is stored even when no bytes came back,
														// with null as its data.
														byte[] data = _f47e7_();
														at_next_node = data != null;
														if (worker != null && worker.CancellationPending)
														{
															if (filename != null)
															{
																input.Close();
																input = null;
															}
															return null;
														}
														// A repeated file name keeps the last entry.
														list_include_data[file] = new FTComponent.ModelParameters._c1af_(data, include_version);
													}
												}
											}
											else SkipElement();
										}
										else if (input.NodeType == XmlNodeType.EndElement)
										{
											break;
										}
									}
								}
							}
							else if (input.Name == _f459a_ && ReadString(_f4576_, "") == XMLVAL_SAVE_TYPE_SYMBOL_DEFINITIONS)
							{
								// Symbol definitions with variants: each one is read completely
								// here instead of being kept as raw XML.
								if (!input.IsEmptyElement)
								{
									while (input.Read())
									{
										if (input.NodeType == XmlNodeType.Element)
										{
											if (input.Name == XMLTAG_SYMBOL_DEFINITION)
											{
												if (input.HasAttributes)
												{
													try
													{
														// A definition without a name, or any exception
														// while reading it, drops that definition only.
														string name = ReadString(_f45ee_, null);
														if (name != null && name.Length > 0)
														{
															// The definition is built from the name; the
															// attributes below fill in the rest.
															FTCircuit.SymbolDefinition definition = new FTCircuit.SymbolDefinition(name);
															definition.comment = ReadString(_f4624_, "");
															// A missing group attribute keeps the definition's
															// own group value.
															string group = ReadString(_f4574_, null);
															if (group != null)
															{
																definition.group = group;
															}
															// Visible by default; offsets 0; anchor in the
															// middle at 0.5, 0.5; text height 3, spacing 0.25,
															// text offset −2 when missing.
															definition.visible = ReadBoolAttribute(_f462f_, true);
															definition.offset_x = ReadDoubleAttribute(_f458a_, 0.0);
															definition.offset_y = ReadDoubleAttribute(_f458b_, 0.0);
															definition.anchor_x = ReadDoubleAttribute(XMLATT_ANCHOR_X, 0.5);
															definition.anchor_y = ReadDoubleAttribute(XMLATT_ANCHOR_Y, 0.5);
															definition.text_height = ReadDoubleAttribute(XMLATT_TEXT_HEIGHT, 3.0);
															definition.spacing = ReadDoubleAttribute(XMLATT_SPACING, 0.25);
															definition.text_offset = ReadDoubleAttribute(XMLATT_TEXT_OFFSET, -2.0);

															// Variants collect in file order and are stored as
															// an array at the end.
															List<FTCircuit.SymbolDefinition.Variant> variants = new List<FTCircuit.SymbolDefinition.Variant>();
															// Variant names must be unique within a definition;
															// later variants with an already seen name are
															// dropped.
															Dictionary<string, bool> variant_names = new Dictionary<string, bool>();

															if (!input.IsEmptyElement)
															{
																while (input.Read())
																{
																	if (input.NodeType == XmlNodeType.Element)
																	{
																		if (input.Name == XMLTAG_VARIANT)
																		{
																			if (input.HasAttributes)
																			{
																				FTCircuit.SymbolDefinition.Variant variant = new FTCircuit.SymbolDefinition.Variant();
																				variant.name = ReadString(_f4612_, "");
																				// Scales default to 1.0, rotation and position to 0.
																				variant.scale_x = ReadZeroDoubleAttribute(_f4588_, 1.0);
																				variant.scale_y = ReadZeroDoubleAttribute(_f4589_, 1.0);
																				variant.rotation = ReadDoubleAttribute(_f4564_, 0.0);
																				variant.x = ReadDoubleAttribute(XMLATT_X, 0.0);
																				variant.y = ReadDoubleAttribute(XMLATT_Y, 0.0);

																				// A variant's children are its text mappings.
																				if (!input.IsEmptyElement)
																				{
																					while (input.Read())
																					{
																						if (input.NodeType == XmlNodeType.Element)
																						{
																							// Each mapping child maps a path to a text value;
																							// mappings without a path are ignored.
																							if (input.Name == _f4644_)
																							{
																								string key = ReadString(_f459d_, "");
																								if (key.Length > 0)
																								{
																									string value = ReadString(_f4568_, "");
																									// A repeated mapping path keeps the last value.
																									if (variant.TextMapping == null)
																									{
																										variant.TextMapping = new Dictionary<string, string>();
																									}
																									else if (variant.TextMapping.ContainsKey(key))
																									{
																										variant.TextMapping.Remove(key);
																									}
																									// Removing first and then adding lets a later
																									// mapping replace an earlier one for the same path.
																									variant.TextMapping.Add(key, value);
																								}
																							}
																						}
																						else if (input.NodeType == XmlNodeType.EndElement)
																						{
																							break;
																						}
																					}
																				}

																				// A variant with no description has the empty name.
																				if (!variant_names.ContainsKey(variant.name))
																				{
																					// The first variant with a name wins; the dictionary
																					// only records which names are taken.
																					variant_names.Add(variant.name, true);
																					variants.Add(variant);
																				}
																			}
																		}
																		else SkipElement();
																	}
																	else if (input.NodeType == XmlNodeType.EndElement)
																	{
																		break;
																	}
																}
															}

															// An element without variant children still gets an
															// empty array rather than null.
															definition.variants = variants.ToArray();
															// Added only after the whole definition was read
															// without an exception.
															symbol_definitions.Add(definition);
														}
													}
													catch
													{
													}
												}
											}
											else SkipElement();
										}
										else if (input.NodeType == XmlNodeType.EndElement)
										{
											break;
										}
									}
								}
							}
							else if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f462b_)
							{
								// The drawing layers section replaces the default layer settings.
								drawing_layers = Parse_Drawing_Layers();
							}
							else if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f4591_)
							{
								// Components section: components, lines, docks and connections
								// appear side by side here.
								if (!input.IsEmptyElement)
								{
									while (input.Read())
									{
										if (input.NodeType == XmlNodeType.Element)
										{
											// All these element kinds share one parser;
											// Parse_Component registers each result in
											// list_components so that later references by name
											// resolve.
											if (input.Name == _f4570_
												|| input.Name == _f4574_
												|| input.Name == _f4575_
												|| input.Name == _f4573_
												|| input.Name == _f4645_
												|| input.Name == _f4646_
												|| input.Name == _f464c_
												|| input.Name == _f4652_
												|| input.Name == _f464b_
												|| input.Name == _f4650_
												|| input.Name == _f4649_
												|| input.Name == _f45aa_
												|| input.Name == _f464a_
												|| input.Name == _f46f5_)
											{
												// Components need attributes and a non-empty tag,
												// since the tag is the key that later lookups use.
												if (input.HasAttributes)
												{
													string tag = ReadString(_f45cf_, "");
													if (tag != null && tag.Length > 0)
													{
														// The call receives all the lookup maps and the
														// pending-link lists filled here, so it can find
														// symbols and definitions and queue labels and
														// parents.
														FTComponent comp = _f4825_(
															list_sym_graphics,
															list_symbol_definitions,
															list_subcircuit_definitions,
															list_include_data,
															list_components,
															components,
															component_label_after_component_list,
															parenting_after_component_list,
															group_parent_mapping,
															sym_lib_graphics,
															local_graphics_files,
															graphics_cache);

														// Cancellation is checked after each component, the
														// most costly step in this section.
														if (worker != null && worker.CancellationPending)
														{
															if (filename != null)
															{
																input.Close();
																input = null;
															}
															return null;
														}

														// When a component has no key attribute, it keeps
														// the key set by the parser.
														if (read_keys)
														{
															// With read_keys a non-empty key attribute replaces
															// the key on the parsed component.
															string key = ReadString(XMLATT_KEY, null);
															if (!String.IsNullOrEmpty(key))
															{
																comp.key = key;
															}
														}
													}
												}
											}
											else if (input.Name == _f4541_)
											{
												// Line element: its children collect properties,
												// fluid data, parameters and view flags on a
												// placeholder line under the element's tag.
												if (input.HasAttributes)
												{
													// The tag links this placeholder to a later
													// connection's line attribute; the type selects its
													// model.
													string tag = ReadString(_f45cf_, "");
													string line_type = ReadString(_f45d2_, "");

													if (!input.IsEmptyElement)
													{
														while (input.Read())
														{
															if (input.NodeType == XmlNodeType.Element)
															{
																// Properties, attribute and user-attribute children
																// all go through the same attribute parser.
																if (input.Name == _f45fa_
																	|| input.Name == _f465e_
																	|| input.Name == _f45fb_)
																{
																	if (!input.IsEmptyElement)
																	{
																		// Attributes for one line tag may come in several
																		// child elements; each adds to the same pending
																		// FTLine.
																		FTLine line = (FTLine)line_hash[tag];
																		// A placeholder line is created the first time a tag
																		// is seen and reused after that.
																		if (line == null)
																		{
																			line_hash.Add(tag, line = new FTLine(false, false));
																		}
																		// The tag and the line-label list are passed so
																		// attribute labels can be resolved against
																		// list_lines later.
																		Parse_Attributes(line, tag, line_label_after_component_list);
																	}
																}
																else if (input.Name == _f45a9_)
																{
																	// A fluid child replaces any fluid data set earlier
																	// on this placeholder.
																	FTLine line = (FTLine)line_hash[tag];
																	if (line == null)
																	{
																		line_hash.Add(tag, line = new FTLine(false, false));
																	}

																	line._f346d_ = new FTLine._c19e_();
																	if (input.HasAttributes)
																	{
																		// The fluid level defaults to 1; the plug type
																		// forces level 0.
																		line._f346d_.level = ReadIntegerAttribute(_f4581_, 1);
																		string fluid_type = ReadString(_f4576_, "");
																		if (fluid_type == _f45aa_)
																		{
																			line._f346d_.level = 0;
																		}
																	}
																}
																else if (input.Name == _f45db_
																	|| input.Name == _f45dc_
																	|| input.Name == _f45e6_
																	|| input.Name == _f45e7_)
																{
																	// Parameters need a line type to build the line's
																	// model; without one they are ignored.
																	if (!String.IsNullOrEmpty(line_type))
																	{
																		// Uses the line type so the placeholder carries a
																		// model whose parameters can be found by name.
																		FTLine line = Get_Or_Create_Line(line_hash, tag, line_type);
																		string param_name = ReadString(_f45cf_, "");
																		// Unknown parameter names are ignored.
																		FTKB.FTClass.FTParameter param = line._f3406_.FindParameter(param_name);
																		if (param != null)
																		{
																			string variable = ReadString(_f4584_, null);
																			// A controlling variable also brings its controller
																			// range, NaN when missing, and its step mode.
																			if (!String.IsNullOrWhiteSpace(variable))
																			{
																				param._f161d_ = variable;
																				param.controller_min = ReadDoubleAttribute(_f45ea_, double.NaN);
																				param.controller_max = ReadDoubleAttribute(_f45eb_, double.NaN);
																				// variable_type is 1 for an integer variable and 0
																				// otherwise.
																				param.stepwise_control = ReadBoolAttribute(_f46f1_, false) ? 1 : 0;
																			}

																			// A formula replaces the parameter's formula only
																			// when it is not blank.
																			string formula = ReadString(_f4539_, null);
																			if (!String.IsNullOrWhiteSpace(formula))
																			{
																				param.formula = formula;
																			}

																			// The file stores editable, which defaults to true.
																			param.Editable = ReadBoolAttribute(_f462e_, true);

																			// The unit is read once and used for the value and
																			// both slider limits.
																			string unit = ReadString(_f4685_, "");
																			// Only these four parameter kinds receive a value,
																			// each parsed from the same value attribute with its
																			// own default.
																			if (param is FTKB.FTClass.FTParameterReal)
																			{
																				param.SetValue(ReadDoubleAttribute(_f45e0_, 0.0), unit);
																				// Slider limits fall back to the parameter's
																				// defaults in the stored unit, so the unit must be
																				// read before them.
																				param.SetSliderMinValue(ReadDoubleAttribute(_f45ec_, param.GetMinValue(unit)), unit);
																				param.SetSliderMaxValue(ReadDoubleAttribute(_f45ed_, param.GetMaxValue(unit)), unit);
																			}

																			if (param is FTKB.FTClass.FTParameterInt)
																			{
																				// Integer values default to 0.
																				param.SetValue(ReadIntegerAttribute(_f45e0_, 0), unit);
																			}

																			if (param is FTKB.FTClass.FTParameterBool)
																			{
																				// Bool and string values are set without a unit.
																				param.SetValue(ReadBoolAttribute(_f45e0_, false));
																			}

																			if (param is FTKB.FTClass.FTParameterString)
																			{
																				param.SetValue(ReadString(_f45e0_, ""));
																			}
																		}
																	}
																}
																else if (legacy_format && input.Name == "text-display")
																{
																	// Legacy text displays are read onto the placeholder
																	// line with the same 8 by 8 values used for
																	// connectors.
																	if (!input.IsEmptyElement)
																	{
																		FTLine line = (FTLine)line_hash[tag];
																		if (line == null)
																		{
																			line_hash.Add(tag, line = new FTLine(false, false));
																		}
																		_f4815_(line, 8.0, 8.0);
																	}
																}
																else if (input.Name == _f4667_)
																{
																	// A view element on a line sets three model flags;
																	// the last two default to true.
																	if (input.HasAttributes)
																	{
																		FTLine line = Get_Or_Create_Line(line_hash, tag, line_type);
																		line._f3406_._f1582_ = ReadBoolAttribute(_f45ee_, false);
																		line._f3406_._f3844_ = ReadBoolAttribute(_f4686_, true);
																		line._f3406_._f1584_ = ReadBoolAttribute(_f4685_, true);
																	}
																}
																else SkipElement();
															}
															else if (input.NodeType == XmlNodeType.EndElement)
															{
																break;
															}
														}
													}
												}
											}
											else if (input.Name == "dock")
											{
												// Dock elements give "component.connector" pairs;
												// only the first dot splits, so connector names may
												// hold further dots.
												string from = ReadString(_f45d6_, "");
												// Both ends must be non-empty before any lookup is
												// tried.
												string to = ReadString(_f45d7_, "");
												FTConnector con1 = null;
												FTConnector con2 = null;

												if (from != null && from.Length > 0 && to != null && to.Length > 0)
												{
													string[] from_parts = from.Split('.');
													string[] to_parts = to.Split('.');

													// A reference without a dot names no connector and
													// is ignored.
													if (from_parts.Length > 1 && to_parts.Length > 1)
													{
														// For example "V1.P.2" looks up component V1 and
														// connector "P.2".
														FTComponent comp1 = FindComponent(list_components, from_parts[0]);
														FTComponent comp2 = FindComponent(list_components, to_parts[0]);

														if (comp1 != null && comp2 != null)
														{
															string con1_name = from.Substring(from.IndexOf('.') + 1);
															string con2_name = to.Substring(to.IndexOf('.') + 1);

															// A junction has one logical connector, so its first
															// connector is used whatever name the reference
															// gives.
															con1 = comp1.ObjType == FTObject.ObjectType.Junction ? comp1.GetFirstConnector() : comp1.FindConnectorByIdent(con1_name);
															con2 = comp2.ObjType == FTObject.ObjectType.Junction ? comp2.GetFirstConnector() : comp2.FindConnectorByIdent(con2_name);

															if (con1 != null && con2 != null)
															{
																// Only pairs where both connectors were found are
																// kept; others are dropped without notice.
																fluid_draw_V4_joints.Add(new FluidDrawJoint(comp1, comp2, con1, con2));
															}
														}
													}
												}
											}
											else if (input.Name == _f45d5_)
											{
												string from = ReadString(_f45d6_, "");
												string to = ReadString(_f45d7_, "");
												// Names the placeholder line whose properties the
												// created line takes.
												string line_tag = ReadString(_f458f_, null);
												// Read before the points, because the line's
												// properties are only applied once a connection is
												// made.
												bool transient = ReadBoolAttribute("transient", false);
												FTConnector con1 = null;
												FTConnector con2 = null;

												// Connections missing either end create nothing, but
												// their children are still consumed below.
												if (from != null && from.Length > 0 && to != null && to.Length > 0)
												{
													FTLine line = null;
													string[] from_parts = from.Split('.');
													string[] to_parts = to.Split('.');

													if (from_parts.Length > 1 && to_parts.Length > 1)
													{
														// The lookup only finds components read earlier in
														// the document, so a connection naming a later
														// component is not made.
														FTComponent comp1 = FindComponent(list_components, from_parts[0]);
														FTComponent comp2 = FindComponent(list_components, to_parts[0]);

														if (comp1 != null && comp2 != null)
														{
															string con1_name = from.Substring(from.IndexOf('.') + 1);
															string con2_name = to.Substring(to.IndexOf('.') + 1);

															// Same junction rule as for docks.
															con1 = comp1.ObjType == FTObject.ObjectType.Junction ? comp1.GetFirstConnector() : comp1.FindConnectorByIdent(con1_name);
															con2 = comp2.ObjType == FTObject.ObjectType.Junction ? comp2.GetFirstConnector() : comp2.FindConnectorByIdent(con2_name);

															if (con1 != null && con2 != null)
															{
																// For legacy files, pairs where either connector is
																// already connected are gathered for the
																// LegacyConverter run at the end.
																if (legacy_format)
																{
																	try
																	{
																		// Only pairs with an existing connection on either
																		// side are recorded; con1 is the key, so a connector
																		// joined to several mates collects them all.
																		if (con1.connection != null || con2.connection != null)
																		{
																			if (mating_connectors.ContainsKey(con1))
																			{
																				mating_connectors[con1].Add(con2);
																			}
																			else
																			{
																				List<FTConnector> mates = new List<FTConnector>();
																				mates.Add(con2);
																				mating_connectors.Add(con1, mates);
																			}
																		}
																	}
																	catch
																	{
																	}
																}

																// Points are space-separated "x,y" pairs in the
																// file's number format, e.g. "0,0 10,0 10,5" gives
																// three points; a single point means Connect without
																// a path.
																string point_string = ReadString(_f4567_, "0,0");
																if (point_string.Length > 0)
																{
																	string[] point_list = point_string.Split(' ');
																	int count = point_list.Length;
																	if (count > 1)
																	{
																		try
																		{
																			// The array has one slot per pair, so every pair
																			// becomes a point.
																			PointD[] points = new PointD[count];
																			for (int n = 0; n < count; n++)
																			{
																				string[] xy = point_list[n].Split(',');
																				if (xy.Length == 2)
																				{
																					// A pair without exactly one comma leaves that point
																					// at (0,0); a parse error drops the whole connection
																					// via the catch.
																					points[n].X = double.Parse(xy[0], number_format);
																					points[n].Y = double.Parse(xy[1], number_format);
																				}
																			}
																			// Connect creates the line; everything below only
																			// decorates the line it returns.
																			line = con1.Connect(con2, points, false, false);
																		}
																		catch
																		{
																		}
																	}
																	else
																	{
																		line = con1.Connect(con2, (PointD[])null, false, false);
																	}

																	// Without a line, nothing else of this connection is
																	// applied.
																	if (line != null)
																	{
																		// The pending line stored under the same tag hands
																		// its properties, attributes and model to the line
																		// just created; only then is it findable in
																		// list_lines for labels and faults.
																		if (line_tag != null && line_hash.ContainsKey(line_tag))
																		{
																			FTLine source = (FTLine)line_hash[line_tag];
																			// Properties, attributes, device data, wire data and
																			// fluid data are assigned from the placeholder.
																			line.properties = source.properties;
																			line.UserAttributes = source.UserAttributes;
																			line.DKI = source.DKI;
																			if (SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV7))
																			{
																				line.link_info = source.link_info;
																			}
																			line.Wire = source.Wire;
																			line._f346d_ = source._f346d_;
																			// An empty designation on the placeholder keeps the
																			// one the new line already has.
																			if (!String.IsNullOrEmpty(source.designation))
																			{
																				line.designation = source.designation;
																			}
																			// Add throws on a second connection naming the same
																			// line tag, and the parse catch then returns null
																			// for the whole import.
																			list_lines.Add(line_tag, line);
																			// The model is taken only when the placeholder has
																			// one.
																			if (source._f3406_ != null)
																			{
																				line._f3406_ = source._f3406_;
																			}

																			if (legacy_format)
																			{
																				// Legacy connector lines that pointed to the pending
																				// line are redirected to the real one; only the
																				// first match is moved.
																				foreach (_c26d_ link in connector_lines)
																				{
																					// The match is by reference to the placeholder
																					// object.
																					if (link.line != null && link.line == source)
																					{
																						link.obj = line;
																						break;
																					}
																				}
																			}
																		}

																		if (read_ids)
																		{
																			// With read_ids the file id replaces the id the line
																			// already has.
																			line.ID = ReadLongAttribute(_f45d0_, line.ID);
																		}

																		line.transient = transient;
																		// Parts-list display defaults to false.
																		line.display_in_parts_lists = ReadBoolAttribute(_f4645_, false);
																		// Whether the line shows in tube or wiring lists
																		// defaults to its drawing-only flag.
																		line.display_in_tube_or_wiring_lists = ReadBoolAttribute(_f4659_, line.display_in_parts_lists);
																		// Colour defaults to black, thickness to the
																		// standard line width, style to the standard line,
																		// layer to 1 and both end caps to none.
																		line.GraphProps.color = ReadColorAttribute(_f4548_, Color.Black);
																		line.GraphProps.show_flow_direction = ReadBoolAttribute(XMLATT_FLOW_DIRECTION, false);
																		line.GraphProps.show_crossing = ReadBoolAttribute(XMLATT_CROSSING, false);
																		// Flow direction is turned off for lines that do not
																		// support it, whatever the file says.
																		if (line.GraphProps.show_flow_direction && !line.supports_flow_direction)
																		{
																			line.GraphProps.show_flow_direction = false;
																		}
																		line.GraphProps.thickness = ReadDoubleAttribute(_f4554_, SharedResources.StandardLineWidth);
																		line.GraphProps.style = ReadLineStyle(_f4550_, LineStyle.STY_STDLINE);
																		line.GraphProps.layer = ReadIntegerAttribute(_f462d_, 1);
																		line.GraphProps._f345a_ = ReadLineEndCap(_f4551_, LineEndCap.CAP_NONE);
																		line.GraphProps._f345b_ = ReadLineEndCap(_f4552_, LineEndCap.CAP_NONE);

																		// A line saved as selected keeps that state.
																		if (ReadBoolAttribute(_f4630_, false))
																		{
																			line.GraphProps.state = FTLine.LineGraphics.State.Selected;
																			// −1 means no selected point and is never stored.
																			int selected_point = ReadIntegerAttribute(_f4631_, -1);
																			// The selected point is kept only if it is inside
																			// the line's point list.
																			if (selected_point >= 0 && selected_point < line.GraphProps.point.Count)
																			{
																				line.GraphProps._f196c_ = selected_point;
																			}
																		}
																	}
																}
															}
															else
															{
																// Connectors not found in a non-legacy file are
																// dropped without a record.
																if (legacy_format)
																{
																	try
																	{
																		if (con1 == null)
																		{
																			// Missing connectors are logged by symbol and
																			// connector name, for legacy files only.
																			SharedResources.connectors_missing[comp1.DKI.sym_name + "." + con1_name] = true;
																		}
																		if (con2 == null)
																		{
																			// Each side is recorded separately, so a pair with
																			// both missing adds two entries.
																			SharedResources.connectors_missing[comp2.DKI.sym_name + "." + con2_name] = true;
																		}
																	}
																	catch
																	{
																	}
																}
															}
														}
													}
												}

												// Children of a connection are read only when both
												// connectors exist; otherwise the whole content is
												// skipped.
												if (!input.IsEmptyElement)
												{
													// con1-line and con2-line children only carry
													// meaning in legacy files with both connectors
													// found; anything else is reported as unknown.
													if (legacy_format && con1 != null && con2 != null)
													{
														while (input.Read())
														{
															if (input.NodeType == XmlNodeType.Element)
															{
																if (input.Name == "con1-line")
																{
																	if (!input.IsEmptyElement)
																	{
																		// The child's elements are read up to its end tag,
																		// filling the connector and the connector_lines
																		// field shared with the legacy converter.
																		_f48e1_(con1, connector_lines);
																	}
																}
																else if (input.Name == "con2-line")
																{
																	if (!input.IsEmptyElement)
																	{
																		_f48e1_(con2, connector_lines);
																	}
																}
																else SkipElement();
															}
															else if (input.NodeType == XmlNodeType.EndElement)
															{
																break;
															}
														}
													}
													else
													{
														// The whole content of the connection is skipped in
														// this case.
														SkipElement();
													}
												}
											}
											else SkipElement();
										}
										else if (input.NodeType == XmlNodeType.EndElement)
										{
											break;
										}
									}
								}
							}
							else if (input.Name == _f459a_ && ReadString(_f4576_, "") == _f469b_)
							{
								// Background section: plain component children parsed with the
								// same maps as circuit components.
								if (!input.IsEmptyElement)
								{
									while (input.Read())
									{
										if (input.NodeType == XmlNodeType.Element)
										{
											// Only plain component elements are read here; every
											// other child is skipped.
											if (input.Name == _f4570_)
											{
												if (input.HasAttributes)
												{
													string tag = ReadString(_f45cf_, "");
													if (tag != null && tag.Length > 0)
													{
														FTComponent comp = _f4825_(
															list_sym_graphics,
															list_symbol_definitions,
															list_subcircuit_definitions,
															list_include_data,
															list_components,
															components,
															component_label_after_component_list,
															parenting_after_component_list,
															group_parent_mapping,
															sym_lib_graphics,
															local_graphics_files,
															graphics_cache);

														// Only a component that was created is flagged.
														if (comp != null)
														{
															// Background components come from their own section
															// and are flagged so they can be told apart from
															// circuit content.
															comp.is_background = true;
														}

														if (worker != null && worker.CancellationPending)
														{
															if (filename != null)
															{
																input.Close();
																input = null;
															}
															return null;
														}
													}
												}
											}
											else SkipElement();
										}
										else if (input.NodeType == XmlNodeType.EndElement)
										{
											break;
										}
									}
								}
							}
							else if (input.Name == _f459a_ && ReadString(_f4576_, "") == "evaluation")
							{
								// The evaluation section is kept as raw inner XML.
								evaluation_xml = input.ReadInnerXml();
								// ReadInnerXml leaves the reader past the section, so the next
								// node is processed without another Read.
								at_next_node = true;
							}
							else if (IsFT2Tag())
							{
								// The root tag is read only for files, not for a caller-supplied
								// reader, so program name, version and legacy detection stay as
								// they were in that case.
								if (filename != null)
								{
									program_name = ReadString(_f4596_, "");
									// The last-changed time falls back to the import time.
									last_changed = ReadDateTime(_f4724_, DateTime.UtcNow);

									// Symbol Editor files take their description from the file
									// name with a "~" prefix, which the symbol-job recovery
									// further down looks for.
									if (program_name == "Symbol Editor")
									{
										description = "~" + Path.GetFileNameWithoutExtension(filename);
									}
									else if (FTFileInvalid != null && !program_name.StartsWith("Fluid"))
									{
										try
										{
											FTValidate.SchemaValidator validator = new FTValidate.SchemaValidator(SharedResources.inst_path);
											// The file is read again from disk, independently of
											// the open reader.
											byte[] file_bytes = File.ReadAllBytes(filename);
											using (MemoryStream stream = new MemoryStream(file_bytes))
											{
												// The errors are kept in a field of this instance,
												// not returned.
												validation_errors = validator.Validate(stream);
												if (validation_errors != null && validation_errors.Length != 0)
												{
													// The callback only reports; the import continues
													// either way, and any exception during validation is
													// swallowed.
													FTFileInvalid(this, filename);
												}
											}
										}
										catch
										{
										}
									}

									// The file version is kept in a field and later stored on the
									// circuit and used in version checks.
									file_version = ReadString(_f4597_, "");

									if (sym_lib_graphics != null)
									{
										// The format version is read only when a symbol library is
										// supplied.
										format_version = ReadString(_f473b_, "");
										double format_number;
										// Legacy handling only applies when a symbol library is
										// supplied; a format version below 1.1 (e.g. "1.0") turns
										// it on, and an unparsable value leaves it off.
										if (double.TryParse(format_version, NumberStyles.Float, number_format, out format_number) && format_number < 1.1)
										{
											legacy_format = true;
										}
									}
								}
							}
							else
							{
								// Unknown top-level elements are skipped whole.
								SkipElement();
							}
						}
					    else if (input.NodeType == XmlNodeType.EndElement)
						{
							// The first end tag at this level ends the read.
							break;
						}
					}
				}
				catch
				{
					// A failed parse reads as failed, as a cancelled one does.
					if (filename != null)
					{
						// The reader is closed only if this method opened it, as on cancellation.
						input.Close();
						input = null;
					}
					return null;
				}

				// Normal completion also closes a reader this method opened.
				if (filename != null)
                {
                    input.Close();
                    input = null;
                }
            }
            catch
            {
            }

            // Without a circuit header, components or symbols there is nothing to build, and null
            // is returned.
            if (!is_circuit_file && components.Count < 1 && sym_list.Count < 1)//valid input?
            {
                // Nothing marks the input as a circuit, so the result stays null and no
                // post-processing runs.
                c = null;
            }
            else
            {
                // The circuit is created with this instance's _f12fb_.
                c = new FTCircuit(_f12fb_);

                // The file version and last-changed time are set right away; later checks compare
                // against them.
                c._f1cba_ = file_version;
                c._f2e29_ = last_changed;

                // A file with symbols but no components is loaded as one component carrying the
                // first symbol's graphics.
                bool local_file_update = components.Count < 1 && sym_list.Count > 0;

                // This path covers a file made only of symbol graphics.
                if (local_file_update)
                {
                    FTComponent comp_update = new FTComponent(FTObject.ObjectType.Component);
                    // The component takes the first symbol's graphics object itself; further
                    // symbols are not placed.
                    comp_update.GraphProps = sym_list[0];
                    components.Add(comp_update);

                    // GetAllConnectors fills the shared connectors list; connectors are pointed
                    // back at their new component.
                    foreach (FTConnector cc in comp_update.GetAllConnectors(connectors))
                    {
                        // Connectors are pointed at the new component so owner-based lookups find
                        // it.
                        cc.component = comp_update;
                    }
                }

                //assure connectors are parented
                c.Components = components;
                // Owners must be assigned before labels are resolved, because the reference
                // strings below read owner designations.
                FTCircuit.AssignOwners(components);

                #region unlink_labels
                try
                {
                    // Each entry names its label component by tag and carries the owning component
                    // and, for attribute labels, the attribute.
                    foreach (_s5c_ o in component_label_after_component_list)
                    {
                        // Labels whose tag matches no component are skipped.
                        FTComponent comp_add = FindComponent(list_components, o._f4801_);

                        if (comp_add != null)
                        {
                            // An attribute label references "designation.id", or the attribute
                            // name when the id is empty; a plain component label references the
                            // designation plus LABEL_SUFFIX.
                            comp_add.parent_object = o.comp;

                            // A missing text box is created so the references below can be set.
                            if (comp_add.GraphProps.text_box == null)
                            {
                                comp_add.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox();
                            }

                            if (o.attrib != null)
                            {
                                // The attribute points back to its label, so both directions are
                                // linked.
                                o.attrib.text_component = comp_add;

                                try
                                {
                                    // For example an attribute with id "p" on component "V1" gives
                                    // the reference "V1.p".
                                    comp_add.GraphProps.text_box.references =
                                        new string[]{
                                            o.comp.designation + "." +
                                            ((o.attrib.id != null && o.attrib.id.Length > 0)
                                            ? o.attrib.id : o.attrib.name)};
                                    // The attribute's own ID is stored next to the reference
                                    // string.
                                    comp_add.GraphProps.text_box.attributeIds = new long[] { o.attrib.ID };
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                // A plain label becomes the component's label component.
                                o.comp.label_component = comp_add;
                                try
                                {
                                    // For example component "V1" gives "V1" followed by
                                    // DotObjectID.
                                    comp_add.GraphProps.text_box.references =
                                        new string[] { o.comp.designation + FTConst.DotObjectID };
                                    comp_add.GraphProps.text_box.attributeIds = new long[] { o.comp.ID };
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

                try
                {
                    // Connector labels were queued by the symbol parser and are resolved the same
                    // way.
                    foreach (_s5b_ s in conn_label_after_component_list)
                    {
                        FTComponent comp_add = FindComponent(list_components, s._f4801_);

                        if (comp_add != null)
                        {
                            // The connector owns its label; if the label has no text box, the
                            // catch below skips the references.
                            comp_add.parent_object = s.con;

                            s.con.label_component = comp_add;

                            try
                            {
                                // A connector label's reference combines component, connector and
                                // suffix, so it needs con.component set by AssignOwners above.
                                comp_add.GraphProps.text_box.references =
                                    new string[] { s.con.component.designation + "." + s.con.designation + FTConst.DotObjectID };
                                // The connector's own ID is the stored attribute id.
                                comp_add.GraphProps.text_box.attributeIds = new long[] { s.con.ID };
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch
                {
                }

                try
                {
                    // Line labels were queued by the line attribute parser with the line tag and
                    // the label tag.
                    foreach (_s5e_ o in line_label_after_component_list)
                    {
                        FTComponent comp_add = FindComponent(list_components, o._f4801_);
                        // Line labels resolve only for lines created from a tagged connection;
                        // others are skipped.
                        if (comp_add != null && list_lines.ContainsKey(o._f4802_))
                        {
                            // The created line, not the placeholder, becomes the owner.
                            FTLine line = list_lines[o._f4802_];
                            comp_add.parent_object = line;

                            if (o.attrib != null)
                            {
                                o.attrib.text_component = comp_add;

                                try
                                {
                                    // Same reference form as component attribute labels, built
                                    // from the line's designation.
                                    comp_add.GraphProps.text_box.references =
                                        new string[]{
                                            line.designation + "." +
                                            ((o.attrib.id != null && o.attrib.id.Length > 0)
                                            ? o.attrib.id : o.attrib.name)};
                                    comp_add.GraphProps.text_box.attributeIds = new long[] { o.attrib.ID };
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                // A plain line label becomes the line's label component.
                                line.label_component = comp_add;

                                try
                                {
                                    comp_add.GraphProps.text_box.references =
                                        new string[] { line.designation + FTConst.DotObjectID };
                                    comp_add.GraphProps.text_box.attributeIds = new long[] { line.ID };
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

                #endregion

                #region update_parent
                // Each parent link is wrapped on its own so that one bad link does not stop the
                // rest.
                foreach (_s5d_ o in parenting_after_component_list)
                {
                    try
                    {
                        // Here the entry's tag names the child; o.comp is the parent that gains it
                        // in its labels list.
                        FTComponent comp_parent = FindComponent(list_components, o._f4801_);

                        if (comp_parent != null)
                        {
                            comp_parent.parent_object = o.comp;
                            // The labels list is created on first use.
                            if (o.comp.labels == null)
                            {
                                o.comp.labels = new List<FTComponent>();
                            }
                            o.comp.labels.Add(comp_parent);
                        }
                    }
                    catch
                    {
                    }
                }
                #endregion

				// When ids are remapped, stored reference ids, link targets and ctype parents
				// still hold the file's ids and are translated to the new component ids.
				if (_f4758_)
				{
					// Each of the three translations has its own try, so a failure in one still
					// lets the others run for the same component.
					foreach (FTComponent group_to_clean in components)
					{
						try
						{
							if (group_to_clean.GraphProps.text_box != null &&
								group_to_clean.GraphProps.text_box.attributeIds != null)
							{
								for (int i = 0; i < group_to_clean.GraphProps.text_box.attributeIds.Length; i++)
								{
									// An id that finds no component is left as it is.
									long group_ID = group_to_clean.GraphProps.text_box.attributeIds[i];
									FTComponent group_ID_parent = FindComponent(list_components, group_ID);
									if (group_ID_parent != null)
									{
										group_to_clean.GraphProps.text_box.attributeIds[i] = group_ID_parent.ID;
									}
								}
							}
						}
						catch
						{
						}

						try
						{
							// Only positive link targets are translated; 0 and negative ids are
							// left.
							if (group_to_clean.link_info.target_id > 0)
							{
								long link_ID = group_to_clean.link_info.target_id;
								FTComponent group_ID_parent = FindComponent(list_components, link_ID);
								if (group_ID_parent != null)
								{
									group_to_clean.link_info.target_id = group_ID_parent.ID;
								}
							}
						}
						catch
						{
						}

						try
						{
							// The ctype parent id is translated the same way, positive ids only.
							if (group_to_clean.ctype_parent_id > 0)
							{
								long ctype_parent_ID = group_to_clean.ctype_parent_id;
								FTComponent group_ID_parent = FindComponent(list_components, ctype_parent_ID);
								if (group_ID_parent != null)
								{
									group_to_clean.ctype_parent_id = group_ID_parent.ID;
								}
							}
						}
						catch
						{
						}
					}
				}

				#region de-link_connectors
				// Each connector gets its link fixed and, where it applies, its text rotation.
				foreach (FTComponent comp in components)
                {
                    // Component rotation, compared to zero in the text-angle fix below.
                    double val = comp.GraphProps.rotation;

                    //fix connector designations:
                    foreach (FTConnector cc in comp.GetAllConnectors(connectors))
                    {
                        try
                        {
                            // Connector links are matched by designation on the mapped component;
                            // when the target is gone and ids are neither read nor remapped, the
                            // link is zeroed.
                            if (cc._f39a5_ != null && cc._f39a5_._f3989_ > 0)
                            {
                                // The stored component id is looked up, and the matching connector
                                // is the one with the same non-empty designation, e.g. designation
                                // "1" finds that component's connector "1".
                                FTComponent fix_parent = FindComponent(list_components, cc._f39a5_._f3989_);
                                if (fix_parent != null)
                                {
                                    foreach (FTConnector cc1 in fix_parent.GetAllConnectors())
                                    {
                                        if (!String.IsNullOrEmpty(cc.designation) && !String.IsNullOrEmpty(cc1.designation)
                                            && cc.designation == cc1.designation)
                                        {
                                            // Both ids are rewritten together and the search stops
                                            // at the first match.
                                            cc._f39a5_._f3989_ = fix_parent.ID;
                                            cc._f39a5_.target_id = cc1.ID;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // When ids are read as stored or remapped, an unresolved link
                                    // keeps its ids.
                                    if (!read_ids && !_f4758_)
                                    {
                                        cc._f39a5_._f3989_ = cc._f39a5_.target_id = 0;
                                    }
                                }
                            }

                            //fix group text angles:
                            try
                            {
                                // Only when both the component and the connector are unrotated
                                // does the connector text take the rotation of its text label.
                                if (FTCompare.IsZero(val) && FTCompare.IsZero(cc.GraphProps.text_rotation))
                                {
                                    if (cc.label_component != null)
                                    {
                                        FTComponent parent = cc.label_component;
                                        // Only Text labels pass on their rotation.
                                        if (parent.ObjType == FTObject.ObjectType.Text)
                                        {
                                            cc.GraphProps.text_rotation = parent.GraphProps.rotation;
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                #endregion

                #region relink_bridges
                // Bridge ends are stored as references and get connector ids only now that all
                // components exist.
                foreach (FTComponent bridge in components)
                {
                    if (bridge.ObjType == FTObject.ObjectType.Bridge)
                    {
                        // A bridge without data gets new data before its references are read.
                        if (bridge.Bridge == null)
                        {
                            bridge.Bridge = new FTComponent.BridgeData();
                        }

                        // A bridge end reference is "component.connector"; the id is set only when
                        // both are found, otherwise the stored id stays.
                        string start_reference = bridge.Bridge.start.reference;
                        if (!String.IsNullOrEmpty(start_reference))
                        {
                            string[] parts = start_reference.Split('.');
                            if (parts.Length > 1)
                            {
                                FTComponent target = FindComponent(list_components, parts[0]);
                                if (target != null)
                                {
                                    // Same first-dot split as connections, so connector names may
                                    // hold dots.
                                    string con_name = start_reference.Substring(start_reference.IndexOf('.') + 1);
                                    FTConnector con = target.FindConnectorByIdent(con_name);
                                    if (con != null)
                                    {
                                        // Only the connector id is set; the reference string is
                                        // kept.
                                        bridge.Bridge.start.connector_id = con.ID;
                                    }
                                }
                            }
                        }

                        // The end reference is resolved exactly like the start.
                        string end_reference = bridge.Bridge.end.reference;
                        if (!String.IsNullOrEmpty(end_reference))
                        {
                            string[] parts = end_reference.Split('.');
                            if (parts.Length > 1)
                            {
                                FTComponent target = FindComponent(list_components, parts[0]);
                                if (target != null)
                                {
                                    string con_name = end_reference.Substring(end_reference.IndexOf('.') + 1);
                                    FTConnector con = target.FindConnectorByIdent(con_name);
                                    if (con != null)
                                    {
                                        bridge.Bridge.end.connector_id = con.ID;
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                #region fix_terminal_strip_connector_mapping
                // Terminal strips keep terminal component ids from the file that must be
                // translated.
                foreach (FTComponent t_strip in components)
                {
                    if (t_strip.ObjType == FTObject.ObjectType.TerminalStrip
                        && t_strip.TerminalStrip != null
                        && t_strip.TerminalStrip.terminals != null)
                    {
                        foreach (FTComponent.Symbol.Terminal terminal in t_strip.TerminalStrip.terminals)
                        {
                            FTComponent parent = FindComponent(list_components, terminal.terminal_id);

                            if (parent != null)
                            {
                                // A found terminal takes the component's ID.
                                terminal.terminal_id = parent.ID;
                            }
                            else
                            {
                                // When ids are read as stored or remapped, a missing terminal
                                // keeps its id unchanged.
                                if (!read_ids && !_f4758_)
                                {
                                    // A missing terminal component is made negative rather than
                                    // zero, which keeps the old id recoverable as its absolute
                                    // value.
                                    terminal.terminal_id = -terminal.terminal_id; //can happen only with weird files
                                }
                            }
                        }
                    }
                }
                #endregion fix_terminal_strip_connector_mapping

                #region relink_group_to_cables
                // Cable cores hold component ids from the file.
                foreach (FTComponent cable in components)
                {
                    if (cable.ObjType == FTObject.ObjectType.Cable
                        && cable.GraphProps.Cable != null
                        && cable.GraphProps.Cable.components != null)
                    {
                        foreach (FTCircuit.CableData.Core cd
                            in cable.GraphProps.Cable.components)
                        {
                            // Cable cores refer to components by "O" plus the numeric id.
                            if ((cd.component_id) > 0 &&
                                list_components.ContainsKey("O" + cd.component_id.ToString()))
                            {
                                // For example core component_id 12 is looked up under the tag
                                // "O12" and replaced by that component's ID.
                                FTComponent comp = FindComponent(list_components, "O" + cd.component_id.ToString());
                                if (comp != null)
                                {
                                    cd.component_id = comp.ID;
                                }
                            }
                            else
                            {
                                // Ids that are 0 or negative also land here and become 0 unless
                                // ids are read or remapped.
                                if (!read_ids && !_f4758_)
                                {
                                    cd.component_id = 0;
                                }
                            }
                        }
                    }
                }
                #endregion relink_group_to_cables

                #region relink_group parents
                // Group parents are resolved only now, because a parent may appear after its
                // member in the file.
                foreach (FTComponent comp in components)
                {
                    // Looked up by each component's ID after parsing.
                    if (group_parent_mapping.ContainsKey(comp.ID))
                    {
                        long ID = group_parent_mapping[comp.ID];
                        FTComponent pt = FindComponent(list_components, ID);

                        // Only containers and frames can become a parent; other mapped targets are
                        // ignored.
                        if (pt != null && (pt.IsContainer || pt.IsFrame))
                        {
                            // Container and contained list are set together so both directions
                            // agree.
                            comp.Container = pt;
                            if (pt.contained == null)
                            {
                                pt.contained = new List<FTComponent>();
                            }
                            pt.contained.Add(comp);
                        }
                    }
                }
                #endregion

                #region fix_labels
                foreach (FTComponent loop_comp in components)
                {
                    try
                    {
                        if (loop_comp.symbol_info != null && !String.IsNullOrEmpty(loop_comp.symbol_info.kind))
                        {
                            // The kind suffixes below select the symbols this repair applies to.
                            string tag = loop_comp.symbol_info.kind;

                            // For contacts, coils and sockets with two hidden electric label
                            // connectors, if the earlier one is unlinked and the later one is
                            // linked, the earlier one is removed.
                            if (
                                   tag.EndsWith("-contact")
                                || tag.EndsWith("solenoid-coil")
                                || tag.EndsWith("2d-socket")
                                || tag.EndsWith("solenoid-valve-coil"))
                            {
                                FTConnector con_keep = null;
                                // Scanning in connector order, con_keep is the last hidden
                                // electric-label connector seen.
                                foreach (FTConnector cc in loop_comp.GetAllConnectors(connectors))
                                {
                                    if (cc.domain == FTObject.Domain.ElectricLabel)
                                    {
                                        if (cc.GraphProps.visible == false)
                                        {
                                            // Removal needs an earlier unlinked one followed by a
                                            // linked one, e.g. hidden A unlinked then hidden B
                                            // linked removes A; the loop ends after one removal.
                                            if (con_keep != null && con_keep._f39a5_ == null && cc._f39a5_ != null)
                                            {
                                                //found interchanged connectors which may overlay
                                                loop_comp._f3968_(con_keep);
                                                break;
                                            }
                                            con_keep = cc;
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
                #endregion

                #region fix_skewed_data_mapping
                foreach (FTComponent loop_comp in components)
                {
                    try
                    {
                        // Only layer-0 texts that are references with exactly one non-empty
                        // reference are touched.
                        if (loop_comp.GraphProps.layer == 0
                            && loop_comp.ObjType == FTObject.ObjectType.Text
                            && loop_comp.GraphProps.text_box != null
                            && loop_comp.GraphProps.text_box.is_reference)
                        {
                            if (
                                  loop_comp.GraphProps.text_box.references != null
                               && loop_comp.GraphProps.text_box.references.Length == 1
                               && !String.IsNullOrEmpty(loop_comp.GraphProps.text_box.references[0])
                                )
                            {
                                // Page references on layer-0 reference texts drop the leading
                                // owner; for example "K1.%Page" becomes "%Page".
                                if (loop_comp.GraphProps.text_box.references[0].Contains(".%Page"))
                                {
                                    loop_comp.GraphProps.text_box.references[0] =
                                        loop_comp.GraphProps.text_box.references[0].Substring(
                                            loop_comp.GraphProps.text_box.references[0].IndexOf(".%Page") + 1);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                #endregion

                #region relink_linked_components
                foreach (FTComponent loop_comp in components)
                {
                    try
                    {
                        // _f388d_ holds the id of the component this one is linked to.
                        if (loop_comp._f388d_ > 0)
                        {
                            long linked_ID = loop_comp._f388d_;
                            FTComponent linked_parent = FindComponent(list_components, linked_ID);

                            if (linked_parent != null)
                            {
                                // The found component records this one among its linked
                                // components.
                                linked_parent.AddLinked(loop_comp);
                            }
                            else
                            {
                                // A link to a missing component is cleared so no dangling id
                                // remains.
                                loop_comp._f388d_ = 0;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                #endregion

                #region relink_branches
                foreach (FTComponent loop_comp in components)
                {
                    try
                    {
                        if (loop_comp.ObjType == FTObject.ObjectType.Branch)
                        {
                            // Branch data holds three connector references and gets three
                            // connector ids.
                            FTComponent.ComponentValues branch = loop_comp._e164_;
                            if (branch != null)
                            {
                                // A branch must have three references; any that is unresolved gets
                                // connector id 0.
                                FTConnector con_a = Find_Connector_By_Reference(branch._f393e_[0], list_components);
                                FTConnector con_b = Find_Connector_By_Reference(branch._f393e_[1], list_components);
                                FTConnector con_c = Find_Connector_By_Reference(branch._f393e_[2], list_components);
                                long id_a = con_a != null ? con_a.ID : 0;
                                long id_b = con_b != null ? con_b.ID : 0;
                                long id_c = con_c != null ? con_c.ID : 0;
                                // The result order is a, b, c, matching the reference order.
                                branch._f393d_ = new long[] { id_a, id_b, id_c };
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                #endregion

                #region relink_faults
                // Fault targets may be a component or a line; targets that match neither get id 0
                // and get no parameters.
                if (fault_data != null && fault_data.faults != null)
                {
                    // The scenario key and read-only flag are copied only when the scenario has a
                    // fault list.
                    c.fault_key = fault_data.key;
                    if (fault_data.ReadOnly)
                    {
                        c.read_only = true;
                    }

                    foreach (FaultData.Scenario.Fault fault in fault_data.faults)
                    {
                        foreach (FaultData.Scenario.Fault.Target target in fault.targets)
                        {
                            // The component lookup wins; a line is tried only when no component
                            // matches.
                            FTComponent target_comp = FindComponent(list_components, target.ID);
                            FTLine target_line = null;

                            if (target_comp != null)
                            {
                                target.ID = target_comp.ID;
                            }
                            else
                            {
                                // FindLine searches only the lines created from tagged
                                // connections.
                                target_line = FindLine(list_lines, target.ID);
                                if (target_line != null)
                                {
                                    target.ID = target_line.ID;
                                }
                                else
                                {
                                    // An unresolved target is kept with id 0.
                                    target.ID = 0;
                                }
                            }

                            if (target_comp != null || target_line != null)
                            {
                                try
                                {
                                    // A component needs a model with parameters to supply error
                                    // parameters.
                                    if (target_comp != null && target_comp._f3406_ != null && target_comp._f3406_.Parameter != null)
                                    {
                                        foreach (FTKB.FTClass.FTParameter parameter in target_comp._f3406_.Parameter.Values)
                                        {
                                            // Every "_err" parameter is copied onto the target; a
                                            // second target with the same name throws on Add and
                                            // ends the copy for that target.
                                            if (parameter.name.Contains("_err"))
                                            {
                                                if (target.parameters == null)
                                                {
                                                    target.parameters = new Dictionary<string, FTKB.FTClass.FTParameter>();
                                                }
                                                target.parameters.Add(parameter.name, parameter.Clone());
                                            }
                                        }
                                    }

                                    // A target resolves to a component or a line, never both, so
                                    // only one of these two blocks adds parameters.
                                    if (target_line != null && target_line._f3406_ != null && target_line._f3406_.Parameter != null)
                                    {
                                        foreach (FTKB.FTClass.FTParameter parameter in target_line._f3406_.Parameter.Values)
                                        {
                                            if (parameter.name.Contains("_err"))
                                            {
                                                if (target.parameters == null)
                                                {
                                                    target.parameters = new Dictionary<string, FTKB.FTClass.FTParameter>();
                                                }
                                                target.parameters.Add(parameter.name, parameter.Clone());
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }

                                // Explicit settings then override or add parameters by ident.
                                if (target.settings != null && target.settings.Count > 0)
                                {
                                    foreach (FaultData.Scenario.Fault.Target.Setting setting in target.settings)
                                    {
                                        try
                                        {
                                            // Values are set on the returned clone, which is then
                                            // stored on the target.
                                            FTKB.FTClass.FTParameter found = target_comp != null
                                                ? target_comp._f3406_.FindParameter(setting.ident)
                                                : target_line._f3406_.FindParameter(setting.ident);

                                            if (found != null)
                                            {
                                                FTKB.FTClass.FTParameter copy = found.Clone();

                                                if (copy is FTKB.FTClass.FTParameterReal)
                                                {
                                                    // Settings are stored as strings and parsed by type;
                                                    // each setting has its own catch, so one bad value
                                                    // skips only that setting.
                                                    copy.SetValue(double.Parse(setting.value, number_format), setting.unit);
                                                }

                                                if (copy is FTKB.FTClass.FTParameterInt)
                                                {
                                                    // Integers are parsed without the file's number
                                                    // format and units are passed along.
                                                    copy.SetValue(int.Parse(setting.value), setting.unit);
                                                }

                                                if (copy is FTKB.FTClass.FTParameterBool)
                                                {
                                                    // Bool settings must read true or false, in any
                                                    // letter case.
                                                    copy.SetValue(bool.Parse(setting.value));
                                                }

                                                if (copy is FTKB.FTClass.FTParameterString)
                                                {
                                                    copy.SetValue(setting.value);
                                                }

                                                if (target.parameters == null)
                                                {
                                                    target.parameters = new Dictionary<string, FTKB.FTClass.FTParameter>();
                                                }
                                                // The indexer overwrites an earlier entry of the
                                                // same name, including an error parameter added
                                                // above.
                                                target.parameters[copy.name] = copy;
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                // Each match captures everything up to background-image=" as pre and the quoted
                // value as bin; the mapper receives local_graphics_files to look that value up.
                if (!String.IsNullOrEmpty(parts_list.xml_content))
                {
                    // Background image tags in the parts-list XML are swapped for embedded data
                    // using the graphics read from this file.
                    parts_list.xml_content = Regex.Replace(
                        parts_list.xml_content,
                        "(?<pre>\\<text.*?background-image=\")(?<bin>.*?)\"",
                        new BinaryNameMapper { bin_names = local_graphics_files }.ReplaceBinaryName);
                }

                #region relink_harness_cables
                foreach (FTComponent harness in components)
                {
                    // Only harnesses with cable entries are handled.
                    if (harness.ObjType == FTObject.ObjectType.Harness && harness.Harness != null && harness.Harness.cables != null)
                    {
                        // The cable count attribute is derived from the harness data each load.
                        harness.SetAttribute(FTConst.ATTR_CABLE_COUNT, harness.Harness.cable_count.ToString(), harness.GetAttributeDefinition(FTConst.ATTR_CABLE_COUNT));

                        foreach (FTComponent.HarnessData.CableEntry entry in harness.Harness.cables)
                        {
                            // Each entry holds a cable component id from the file.
                            FTComponent cable = FindComponent(list_components, entry.component_id);
                            if (cable != null)
                            {
                                entry.component_id = cable.ID;
                            }
                            else
                            {
                                if (!read_ids && !_f4758_)
                                {
                                    // An unresolved cable keeps its old id negated, as terminals
                                    // do; e.g. 7 becomes −7.
                                    entry.component_id = -entry.component_id;
                                }
                            }
                        }
                    }
                }
                #endregion

                #region relink_wire_ends
                // Wire ends are reached through each component's connectors.
                foreach (FTComponent comp in components)
                {
                    foreach (FTConnector con in comp.GetAllConnectors(connectors))
                    {
                        // Wire ends are resolved through connectors, so only wires attached to
                        // some component are updated.
                        if (con.line != null && con.line.Wire != null)
                        {
                            FTLine wire_line = con.line;

                            // FirstEnd and SecondEnd references use the component.connector form.
                            string start_reference = wire_line.Wire.FirstEnd.target_reference;
                            if (!String.IsNullOrEmpty(start_reference))
                            {
                                string[] parts = start_reference.Split('.');
                                if (parts.Length > 1)
                                {
                                    FTComponent target = FindComponent(list_components, parts[0]);
                                    if (target != null)
                                    {
                                        string con_name = start_reference.Substring(start_reference.IndexOf('.') + 1);
                                        FTConnector target_con = target.FindConnectorByIdent(con_name);
                                        if (target_con != null)
                                        {
                                            // When the component exists but the connector does
                                            // not, the id is kept.
                                            wire_line.Wire.FirstEnd.target_id = target_con.ID;
                                        }
                                    }
                                    else
                                    {
                                        // A missing component clears the id only when ids are
                                        // neither read nor remapped.
                                        if (!read_ids && !_f4758_)
                                        {
                                            wire_line.Wire.FirstEnd.target_id = 0;
                                        }
                                    }
                                }
                            }

                            // The second end is resolved exactly like the first.
                            string end_reference = wire_line.Wire.SecondEnd.target_reference;
                            if (!String.IsNullOrEmpty(end_reference))
                            {
                                string[] parts = end_reference.Split('.');
                                if (parts.Length > 1)
                                {
                                    FTComponent target = FindComponent(list_components, parts[0]);
                                    if (target != null)
                                    {
                                        string con_name = end_reference.Substring(end_reference.IndexOf('.') + 1);
                                        FTConnector target_con = target.FindConnectorByIdent(con_name);
                                        if (target_con != null)
                                        {
                                            wire_line.Wire.SecondEnd.target_id = target_con.ID;
                                        }
                                    }
                                    else
                                    {
                                        if (!read_ids && !_f4758_)
                                        {
                                            wire_line.Wire.SecondEnd.target_id = 0;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                #region remove_invisible_text
                FTCircuit.ComponentList<FTComponent> purge_list = new FTCircuit.ComponentList<FTComponent>();
                foreach (FTComponent loop_comp in components)
                {
                    // Hidden components without a label owner are dropped, except terminal strips
                    // and harnesses, which may be hidden yet needed.
                    if (!loop_comp.GraphProps.visible
                        && loop_comp.parent_object == null
                        && loop_comp.ObjType != FTObject.ObjectType.TerminalStrip
                        && loop_comp.ObjType != FTObject.ObjectType.Harness)
                    {
                        // Removal happens after the scan so the list is not changed while it is
                        // iterated.
                        purge_list.Add(loop_comp);
                    }
                }

                foreach (FTComponent delete_me in purge_list)
                {
                    // The component is taken out of its group's member list first.
                    if (delete_me.GroupParent != null
                        && delete_me.GroupParent._f388a_ != null)
                    {
                        delete_me.GroupParent._f388a_.Remove(delete_me);
                    }

                    if (delete_me._f388d_ > 0)
                    {
                        // Deleting also takes the component out of its group and out of the linked
                        // list of the component it links to.
                        FTComponent delete_from = c.FindComponent(delete_me._f388d_);

                        if (delete_from != null && delete_from._f388e_ != null)
                        {
                            delete_from._f388e_.Remove(delete_me);
                        }
                    }

                    // Finally it leaves the local list.
                    components.Remove(delete_me);
                }
                #endregion

                #region keep_linked_data_dependencies
                if (FTCircuit.ContainsLinkedData(components))
                {
                    // The flag is set only when linked data is present; it is never cleared here.
                    c.has_linked_data = true;
                }

                foreach (FTComponent comp in components)
                {
                    // Junctions with a positive hidden attribute are marked hidden.
                    if (comp.ObjType == FTObject.ObjectType.Junction && comp.GetLongAttribute(FTConst.ATTR_HIDDEN) > 0)
                    {
                        comp.hidden = true;
                    }
                }
                #endregion

                #region redefine_directional_valve
                foreach (FTComponent loop_comp in components)
                {
                    if (
                            loop_comp._f3406_ != null
                            && loop_comp._f3406_.MoName != null
                            && (
                                  loop_comp._f3406_.MoName.StartsWith("Pneu.DirectionalValve.")
                               || loop_comp._f3406_.MoName.StartsWith("Hyd.DirectionalValve.")
                               )
                        )
                    {
                        // Directional valves from these model families are switched to a
                        // configurable symbol, and their ARROW2 line caps become ARROW1.
                        loop_comp.DKI.sym_name = "CONFDV";

                        if (loop_comp.symbol_info == null)
                        {
                            loop_comp.symbol_info = new FTComponent.SymbolInfo();
                        }

                        loop_comp.symbol_info.kind = "directional-valve";

                        foreach (FTConnector conn in loop_comp.GetAllConnectors(connectors))
                        {
                            // Each connector's orientation is reset before the symbol's caps are
                            // rewritten.
                            conn.ResetOrientation();

                            // This layer rewrite runs once per connector; after the first pass no
                            // ARROW2 caps remain, so later passes change nothing.
                            foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in loop_comp.GraphProps.Layers)
                            {
                                FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[] symbol = layer.Primitives;
                                if (symbol != null && symbol.Length > 0)
                                {
                                    FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[] new_prim =
                                        new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[symbol.Length];

                                    bool changed = false;
                                    // A new array is built and set on the layer only when at least
                                    // one cap changed.
                                    for (int n = 0; n < symbol.Length; n++)
                                    {
                                        new_prim[n] = symbol[n];

                                        if (
                                             new_prim[n].shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line ||
                                             new_prim[n].shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Polyline)
                                        {
                                            if (new_prim[n]._f345a_ == LineEndCap.CAP_ARROW2)
                                            {
                                                new_prim[n]._f345a_ = LineEndCap.CAP_ARROW1;
                                                changed = true;
                                            }

                                            if (new_prim[n]._f345b_ == LineEndCap.CAP_ARROW2)
                                            {
                                                new_prim[n]._f345b_ = LineEndCap.CAP_ARROW1;
                                                changed = true;
                                            }
                                        }
                                    }
                                    if (changed)
                                    {
                                        layer.SetPrimitives(new_prim);
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                #region redefine_cylinder
                foreach (FTComponent comp in components)
                {
                    // Areas come from diameters, A = d² / 4 · π; for example a 40 mm piston with a
                    // 16 mm rod gives about 1256.6 and a ring area of about 1256.6 − 201.1 =
                    // 1055.5 in the same squared unit.
                    if (comp.IsCylinder || comp.IsSwivelCylinder)
                    {
                        // An existing symbol name is kept; only an empty one gets the configurable
                        // cylinder symbol.
                        if (String.IsNullOrEmpty(comp.DKI.sym_name))
                        {
                            comp.DKI.sym_name = "CONFCYL";
                        }

                        if (comp.symbol_info == null)
                        {
                            comp.symbol_info = new FTComponent.SymbolInfo();
                        }
                        // The kind is always set to cylinder, whatever it was.
                        comp.symbol_info.kind = "cylinder";
                        try
                        {
                            double piston_diameter;
                            // Both diameters must be present; otherwise the stored areas are left
                            // as they are.
                            if (comp._f3406_.GetRealValue("d_piston",
                                out piston_diameter)
                                && comp._f3406_.GetRealValue("d_rod",
                                out double d))
                            {
                                double piston_area = piston_diameter * piston_diameter / 4 * Math.PI;
                                double rod_area = d * d / 4 * Math.PI;

                                comp._f3406_.SetParameterValue("A_piston", piston_area);
                                // The ring area is the piston area minus the rod area.
                                comp._f3406_.SetParameterValue("A_ring", piston_area - rod_area);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                #endregion

                #region update_connector_designations
                // Connector instance names are reset only for files from the program named in the
                // check.
                if (program_name == "SwitchConfigurator")
                {
                    foreach (FTComponent comp in components)
                    {
                        foreach (FTConnector con in comp.GetAllConnectors())
                        {
                            // For SwitchConfigurator files the instance name is reset to the
                            // connector name.
                            con.instance_name = con.name;
                        }
                    }
                }
                #endregion

                #region adjust directional valve position
                try
                {
                    foreach (FluidDrawJoint o in fluid_draw_V4_joints)
                    {
                        // Joints are applied in list order, using the centres as they are at this
                        // point.
                        PointD left = o.con1.Center;
                        PointD right = o.con2.Center;

                        // The second docked component is moved so its connector centre lies on the
                        // first one's.
                        if (left.X != right.X || left.Y != right.Y)
                            o.comp2.GraphProps.Offset(left.X - right.X, left.Y - right.Y);
                    }
                }
                catch
                {
                }
                #endregion

                // file_name is null for a caller-supplied reader.
                c.file_name = filename;

                if (filename != null && File.Exists(filename))
                {
                    // The last write time on disk is stored as a file time.
                    DateTime lastChanged = File.GetLastWriteTimeUtc(filename);

                    // The file time comes from the file on disk, not from the last-changed
                    // attribute.
                    c._f1de0_ = lastChanged.ToFileTime();
                }
                // The collected header values are copied onto the circuit from here on.
                c._fea7_ = line_scale;
                c._f2e3d_ = line_unit;
                c._f2e3e_ = auto_line;
                c.symbol_location = symbol_location;
                c.show_tube_labels = show_tube_labels;
                c._f2d2f_ = auto_display;
                c._f2d2e_ = display_settings_list;

                c.standard_name = standard_name;
                c.scheme_name = scheme_name;
                c.font_path = font_path;
                c._f2e2c_ = dv;
                c.show_description = show_description;
                c.show_pin_numbers = show_pin_numbers;
                c.show_device_tags = show_device_tags;
                c.dimension_display = dimension_display;
                c.label_display = label_display;
                c._f2624_ = sheet;
                c.PageMargins = extent;
                c._f2e2d_ = parts_list;
                c._f2d23_ = designation_format;
                c.project_path = project_path;
                c.project_name = project_name;
                c.project_page = project_page;
                c.project_inherit = project_inherit;
                c.project_locked = project_locked;
                c.style_name = style_name;
                c.use_style = use_style;
                c.PageDivision = page_division_data;

                // A page division still at its defaults is derived from the page size and
                // orientation.
                if (FTCompare.PageDivisionEqual(page_division_data, new PageDivisionData()))
                {
                    // AutoDivide uses the sheet's pixel sizes, so the division follows the page
                    // read above.
                    c.PageDivision.AutoDivide(sheet.WidthPx, sheet.HeightPx, sheet.landscape);
                }

                if (!String.IsNullOrEmpty(evaluation_xml))
                {
                    c.evaluation_xml = evaluation_xml;
                }

                if (user_attributes.Count > 0)
                {
                    // Only a non-empty attribute list replaces the circuit's own.
                    c.UserAttributes = user_attributes;
                }

                if (description != null)
                {
                    c.description = description;
                }

                if (!String.IsNullOrEmpty(copyright_message))
                {
                    c.copyright = copyright_message;
                }

                if (user_data != null)
                {
                    c.user_data = user_data;
                }

                if (!String.IsNullOrEmpty(circuit_type))
                {
                    c.circuit_type = circuit_type;
                }

                if (!String.IsNullOrEmpty(circuit_subtype))
                {
                    c.circuit_subtype = circuit_subtype;
                }

                // next_id is always set, 0 when ids were not read.
                c.next_id = next_id;
                c.DrawingLayers = drawing_layers;

                if (symbol_definitions.Count > 0)
                {
                    c.symbol_definitions = symbol_definitions;
                }

                if (parts_list_settings != null)
                {
                    // The settings are set only when a settings section was read.
                    c.PartsListSettings = parts_list_settings;
                }

                // Normalize and MergeJunctions replace the component list, so code after this
                // point must use c.Components, not the local list.
                c.Components = FTCircuit.Normalize(
                    c.Components,
                    worker);

                // Symbol Editor files keep their junctions unmerged.
                if (program_name != "Symbol Editor")
                {
                    // Junction merging runs after Normalize, on its result.
                    c.Components = FTCircuit.MergeJunctions(
                        c.Components,
                        worker);
                }

                //make sure owner is assigned
                FTCircuit.AssertConsistency(
                    c.Components,
                    null);

                //remove empty groups
                FTCircuit.ComponentList<FTComponent> ent_reading_deletion = new FTCircuit.ComponentList<FTComponent>();
                // Empty groups are gathered first and removed in a separate loop.
                foreach (FTComponent comp_remove in c.Components)
                {
                    // A zero-extent group whose members draw no primitives is deleted together
                    // with its members.
                    if (comp_remove.ObjType == FTObject.ObjectType.Group
                        && FTCompare.IsZero(comp_remove.GraphProps.extent))
                    {
                        // The flag stays true only if no member has a layer with primitives; a
                        // group with no members passes.
                        bool level_check_passed = true;
                        foreach (FTComponent comp_level_bounds in comp_remove._f388a_)
                        {
                            if (comp_level_bounds.GraphProps.Layers != null
                                && comp_level_bounds.GraphProps.Layers.Length != 0)
                            {
                                foreach (FTComponent.ComponentGraphics.GraphicsLayer layer
                                    in comp_level_bounds.GraphProps.Layers)
                                {
                                    if (layer.get_prim_count > 0)
                                    {
                                        level_check_passed = false;
                                        break;
                                    }
                                }
                            }
                        }

                        if (level_check_passed)
                        {
                            ent_reading_deletion.Add(comp_remove);
                            // The members are removed along with the group.
                            ent_reading_deletion.AddRange(comp_remove._f388a_);
                        }
                    }
                }

                foreach (FTComponent comp_remove in ent_reading_deletion)
                {
                    if (comp_remove.GroupParent != null
                        && comp_remove.GroupParent._f388a_ != null)
                    {
                        comp_remove.GroupParent._f388a_.Remove(comp_remove);
                    }

                    if (comp_remove._f388d_ > 0)
                    {
                        FTComponent delete_from = c.FindComponent(comp_remove._f388d_);

                        if (delete_from != null && delete_from._f388e_ != null)
                        {
                            delete_from._f388e_.Remove(comp_remove);
                        }
                    }

                    // Removal uses the circuit's list, which Normalize and merging may have
                    // replaced.
                    c.Components.Remove(comp_remove);
                }

                //recover from file with missing device data
                try
                {
                    // For a file or a caller-supplied reader: when the description carries a
                    // symbol-job prefix (a Symbol Editor file's is "~" and its file name) and there
                    // is exactly one top-level unlabelled component or macro without a symbol
                    // name, the description after "~" becomes its symbol name.
                    if (c.description != null
                        && (
                           c.description.StartsWith("~0099")
                           || c.description.StartsWith("~EN_")
                           || c.description.StartsWith("~2")
                           )
                        )
                    {
                        //this is a symbol job file
                        FTComponent host = null;

                        // host ends null when there are no candidates or more than one; a second
                        // candidate clears it and stops the scan.
                        foreach (FTComponent comp_test in c.Components)
                        {
                            if (comp_test.GroupParent == null
                                 && (
                                comp_test.ObjType == FTObject.ObjectType.Component
                                 || comp_test.ObjType == FTObject.ObjectType.Macro)
                                && comp_test.parent_object == null
                                )
                            {
                                if (host != null)
                                {
                                    host = null;
                                    break;
                                }
                                else
                                {
                                    host = comp_test;
                                }
                            }
                        }
                        if (
                                host != null
                            && String.IsNullOrEmpty(host.DKI.sym_name)
                        )
                        {
                            // For example the description "~EN_ABC" gives the symbol name
                            // "EN_ABC".
                            host.DKI.sym_name = c.description.Substring(1);

                            // A macro host becomes a plain component.
                            host.ObjType = FTObject.ObjectType.Component;
                        }
                    }
                }
                catch
                {
                }

                try
                {
                    foreach (FTComponent comp_text in c.Components)
                    {
                        // Only parts-list texts of the default text type that are not cross
                        // references are refreshed.
                        if (
                            comp_text.GraphProps.text_box != null
                            && comp_text.GraphProps.text_box.text_type == default
                            && !comp_text.is_cross_reference_object
                            && comp_text.GraphProps.text_box.is_parts_list_text
                           )
                        {
                            try
                            {
                                // A first line containing the string in the check turns off
                                // parts-list handling for that text; all others are rebuilt.
                                if (comp_text.GraphProps.text_box.lines != null
                                     && comp_text.GraphProps.text_box.lines.Length != 0
                                     && comp_text.GraphProps.text_box.lines[0].Contains("FENRODEX Stiftung"))
                                {
                                    comp_text.GraphProps.text_box.is_parts_list_text = false;
                                }
                                else
                                {
                                    comp_text.GraphProps.UpdatePartsListText();
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch
                {
                }

                //merge wire ends (line end pairs) if possible
                try
                {
                    foreach (FTComponent comp_check in c.Components)
                    {
                        if (comp_check.ObjType == FTObject.ObjectType.LineEnd)
                        {
                            try
                            {
                                foreach (FTConnector conn in comp_check.GetAllConnectors())
                                {
                                    // Only connected connectors whose component has a container
                                    // count.
                                    if (conn.connection != null
                                        && conn.connection.component != null
                                         && conn.connection.component.Container != null)
                                    {
                                        // A line end takes the container of the first connected
                                        // component that has one.
                                        comp_check.Container = conn.connection.component.Container;
                                        break;
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch
                {
                }

                // The display mode is read once for all connector labels.
                FTCircuit.DimensionDisplay dim_show_draw = c.dimension_display;

                foreach (FTComponent comp in c.Components)
                {
                    // Connector labels remember their stored visibility in saved_visible; the
                    // circuit's display mode decides what is shown (All shows all, Individual
                    // keeps the stored value, others hide).
                    if (comp.parent_object != null && comp.parent_object is FTConnector)
                    {
                        comp.GraphProps.saved_visible = comp.GraphProps.visible;
                        // For example with Individual, a label saved hidden stays hidden and one
                        // saved visible stays visible.
                        comp.GraphProps.visible = (dim_show_draw == FTCircuit.DimensionDisplay.All ||
                            (dim_show_draw == FTCircuit.DimensionDisplay.Individual
                            && comp.GraphProps.saved_visible));
                    }
                }

                if (update_symbols)
                {
                    // Runs only when the update_symbols field is set, after labels have their
                    // visibility.
                    Update_Symbols(c);
                }

                foreach (FTComponent comp in c.Components)
                {
                    //fix param format error:
                    if (comp.IsSymbolGroup && comp.Container != null)
                    {
                        try
                        {
                            foreach (FTComponent helper in comp._f388a_)
                            {
                                // Symbol groups inside a container that hold these logic models
                                // lose their symbol-group status, attributes and parameters.
                                if (helper._f3406_ != null
                                    && (
                                    helper._f3406_.MoName == "Digital.Logo.Switch"
                                    || helper._f3406_.MoName == "Digital.Logo.OutputQ"))
                                {
                                    // The first matching member ends the check for that group.
                                    comp.IsSymbolGroup = false;
                                    comp.UserAttributes = null;
                                    comp.DKI._f3914_ = null;

                                    break;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                //fix param tags on comments
                foreach (FTComponent comp in c.Components)
                {
                    // Reference texts owned by comments are cut loose and become plain texts.
                    if (comp.IsReferenceText
                        && comp.parent_object != null
                        && (comp.parent_object is FTComponent)
                        && ((FTComponent)comp.parent_object).IsComment)
                    {
                        try
                        {
                            ((FTComponent)comp.parent_object).label_component = null;
                            comp.GraphProps.text_box.is_reference = false;
                            comp.GraphProps.text_box.references = null;
                            comp.parent_object = null;
                        }
                        catch
                        {
                        }
                    }
                }

                //transform part number and description to new style:
                foreach (FTComponent comp in c.Components)
                {
                    // Part number and description are copied from the device data into attributes.
                    if (!String.IsNullOrEmpty(comp.DKI.part_nr))
                    {
                        // Empty device fields leave the attributes as they are.
                        comp.SetAttribute(
                            FTConst.ATTR_PART_NUMBER,
                            comp.DKI.part_nr,
                            comp.GetAttributeDefinition(FTConst.ATTR_PART_NUMBER));
                    }

                    if (!String.IsNullOrEmpty(comp.DKI.description))
                    {
                        comp.SetAttribute(
                            FTConst.ATTR_DESCRIPTION,
                            comp.DKI.description,
                            comp.GetAttributeDefinition(FTConst.ATTR_DESCRIPTION));
                    }
                }

                bool symbol_definitions_read_from_selected_file = false;

                if (!skip_symbol_update)
                {
                    // Skipped when skip_symbol_update is set.
                    FTCircuit.UpdateSymbolDefinitions(c.Components, c,
                       ref symbol_definitions_read_from_selected_file, null);
                }

                // The circuit starts as changed.
                c.SetChangedFlag();

                // The age check runs only in this save mode.
                if (SharedResources.SaveMode2)
                {
                    DateTime now = DateTime.Now;
                    // The age is measured from the last-changed time read from the root tag.
                    TimeSpan diff_u = now.Subtract(c._f2e29_);
                    // In the trial version a circuit last changed over 120 days ago opens
                    // read-only.
                    if (diff_u.TotalDays > 120.0)
                    {
                        c.read_only = true;
                    }
                }

                if (password != null && filename != null)
                {
                    // The password is kept only for a circuit read from a file.
                    c.password = password;
                }

                // Legacy conversion runs on the local list, which may still hold components
                // dropped from c.Components by merging or group removal.
                if (legacy_format)
                {
                    FTFlow converter = new FTFlow();
                    // The converter gets the local list, the mating pairs, the connector_lines and
                    // line_texts fields, and this instance's _f12fb_.
                    converter.ArrangeFlow(components, mating_connectors, c, connector_lines, line_texts, _f12fb_);
                }

                // Older files of the named program get their layer reference points scaled by the
                // line factor, e.g. a factor of 2.0 doubles both coordinates.
                if (program_name == "Symbol Editor" && FTCompare.CompareVersions(file_version, "1.6.21.0") < 0)
                {
                    foreach (FTComponent comp in c.Components)
                    {
                        foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in comp.GraphProps.Layers)
                        {
                            layer.reference_x *= c._fea7_;
                            layer.reference_y *= c._fea7_;
                        }
                    }
                }

                try
                {
                    // Files from the named program older than the version in the check are
                    // rejected with null when their legacy port count exceeds 6.
                    if (program_name == "FluidSIM" && FTCompare.CompareVersions(file_version, "5.1.0.3") < 0)
                    {
                        int legacy_port_limit = c.GetLegacyPortCount(_f12fb_);

                        if (legacy_port_limit > 6)
                        {
                            return null;
                        }
                    }
                }
                catch
                {
                }

                #region FIX_V4_ROTATION
                foreach (FTComponent comp in components)
                {
                    try
                    {
                        foreach (FTConnector loop_con in comp.GetAllConnectors(connectors))
                        {
                            // needs_transform is cleared before Transform so the scale is applied
                            // once per connector.
                            if (loop_con.needs_transform)
                            {
                                loop_con.needs_transform = false;
                                // Transform scales by the circuit's line factor.
                                loop_con.Transform(c._fea7_, false);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                #endregion

                #region FIX_ROTATED ANNOTATIONS
                foreach (FTComponent comp_loop in components)
                {
                    try
                    {
                        // An unscaled symbol group takes its zoom from its non-text members when
                        // they all share one scale; a mismatch in x or y sets both zooms to 1.0.
                        if (
                            comp_loop.IsSymbolGroup
                            && comp_loop.GraphProps.scale_x == 1 && comp_loop.GraphProps.scale_y == 1)
                        {
                            if (comp_loop._f388a_ != null)
                            {
                                // Zero means no member scale has been seen yet.
                                double scale_det_x = 0;
                                double scale_det_y = 0;

                                foreach (FTComponent comp_inner in comp_loop._f388a_)
                                {
                                    // Text members are ignored when the common scale is found.
                                    if (comp_inner.ObjType == FTObject.ObjectType.Text)
                                    {
                                        continue;
                                    }

                                    if (FTCompare.IsZero(scale_det_x))
                                    {
                                        scale_det_x = comp_inner.GraphProps.scale_x;
                                    }
                                    else if (!FTCompare.IsEqual(scale_det_x, comp_inner.GraphProps.scale_x))
                                    {
                                        // A mismatch ends the scan and sets both scales to 1.0.
                                        scale_det_x = scale_det_y = 1.0;
                                        break;
                                    }

                                    if (FTCompare.IsZero(scale_det_y))
                                    {
                                        scale_det_y = comp_inner.GraphProps.scale_y;
                                    }
                                    else if (!FTCompare.IsEqual(scale_det_y, comp_inner.GraphProps.scale_y))
                                    {
                                        scale_det_x = scale_det_y = 1.0;
                                        break;
                                    }
                                }

                                // For example members all at 0.5 give the group 0.5 by 0.5; one at
                                // 0.5 and one at 0.8 in x give 1.0 by 1.0.
                                comp_loop.GraphProps.scale_x = scale_det_x;
                                comp_loop.GraphProps.scale_y = scale_det_y;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                #endregion

                // Editing is allowed exactly when the circuit is not protected.
                c.allow_edit = !c.is_protected;
            }

            // Null also comes back from the earlier exits: missing file, cancellation, parse
            // failure, no circuit content, or too many legacy ports.
            return c;
        }
	}
}
