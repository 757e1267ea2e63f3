/*
 * Turns in-memory drawing objects into XML text and files, and reads two kinds of settings lists
 * back. The clipboard path builds an XML document from a mixed selection list and places it on a
 * Windows Forms DataObject. file_output writes an HTML page: each data row of a string table
 * becomes a form row whose marked columns are text inputs named by row number. Two reader and
 * writer pairs handle end-point line styles and export configurations, both stored as a named list
 * under the same root element. All methods share the class's output writer or input reader fields,
 * so one call must finish before another starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using static FTLib.FTComponent;
using FTLib;

namespace FTLib
{
    public partial class XMLInOut
    {
        /// <summary>
        /// Builds the whole clipboard document in a StringBuilder and returns it as a string, or
        /// null if any step throws. The document holds a root element with optional program and
        /// version attributes, then a worksheet element typed with _f45ce_. When the selection is
        /// non-empty, the worksheet gets four passes over ArrList: layer arrays, then one component
        /// header, then connector renaming, then the items themselves.
        /// </summary>
        public string mk_output_buffer(ArrayList ArrList, bool write_plain_mode)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;

            try
            {
                StringBuilder sb = new StringBuilder();
                // The writer goes into the shared output field, because WriteStartElem,
                // WriteStringAttribute and the other helpers write through that field. It must be
                // assigned before any of them is called.
                output = XmlWriter.Create(sb, settings);

                output.WriteStartDocument();

                WriteStartElem(_f4593_);

                // Write FluidTools copyright
                if (this.program_name != null)
                {
                    WriteStringAttribute(_f4596_, this.program_name);
                }

                // Write FluidTools version
                if (this.file_version != null)
                {
                    WriteStringAttribute(_f4597_, this.file_version);
                }

                // Write component library indicator
                write_single_line_of_text("Clipboard");

                WriteStartElem(_f459a_);

                // Tags the worksheet with the clipboard type value. The list readers below look
                // for other type values under the same element name, so this value keeps clipboard
                // data apart from those lists.
                WriteStringAttribute(_f4576_, _f45ce_);

                // Write paper type of FluidTools
                XMLWriteAttribute(_f4582_, SharedResources.Statistic3);

                if (ArrList != null && ArrList.Count > 0)
                {
                    // Create Hashtable for connector ids - Set up a dictionary of key-value pairs   
                    Hashtable ConnectorTable = null;
                    // The capacity is only a starting size taken from the selection length. The
                    // table maps each connector's ID to the new name assigned below.
                    ConnectorTable = new Hashtable(ArrList.Count);

                    foreach (object obj in ArrList)
                    {
                        // First pass: every GraphicsLayer array in the selection is written as
                        // picture layers before any other content.
                        if (obj is FTComponent.ComponentGraphics.GraphicsLayer[])
                        {
                            // The name and id dictionaries are created fresh for each array. Names
                            // and ids are therefore tracked only within one array, not across
                            // several arrays in the same selection.
                            Dictionary<string, int> name_ids = new Dictionary<string, int>();
                            Dictionary<long, int> id_map = new Dictionary<long, int>();
                            foreach (FTComponent.ComponentGraphics.GraphicsLayer Shape in (FTComponent.ComponentGraphics.GraphicsLayer[])obj)
                            {
                                WritePictureLayer(true, false, name_ids, id_map, Shape);
                            }
                        }
                    }

                    // Only the first component of the clipboard selection is written as component header
                    foreach (object obj in ArrList)
                    {
                        // A single GraphicsLayer, as opposed to an array of them, supplies the
                        // component header. The break means only the first such entry in list
                        // order is written; any later ones are skipped here and in the other
                        // passes.
                        if (obj is FTComponent.ComponentGraphics.GraphicsLayer)
                        {
                            FTComponent.ComponentGraphics.GraphicsLayer Header = (FTComponent.ComponentGraphics.GraphicsLayer)obj;
                            WriteStartElem(_f45ef_);
                            WriteStringAttribute(_f45ee_, Header.name);
                            WriteStringAttribute(_f4612_, Header.description);
                            XMLWriteAttribute(_f4586_, Header.reference_x);
                            XMLWriteAttribute(_f4587_, Header.reference_y);
                            output.WriteEndElement(); //component
                            break;
                        }
                    }

                    // The connector identity is assigned new incremental natural number values 
                    int counter = 100000;

                    // Renames the connectors in list order to "100000", "100001" and so on. It
                    // also records ID to new name, so the items written in the next pass can be
                    // given the table.
                    foreach (object obj in ArrList)
                    {
                        if (obj is FTConnector)
                        {
                            FTConnector Connector = (FTConnector)obj;
                            Connector.name = counter.ToString();
                            counter++;

                            // Hashtable.Add throws on a key that is already present. Two
                            // connectors with the same ID therefore end the build through the
                            // catch below, which returns null.
                            ConnectorTable.Add(Connector.ID, Connector.name);
                        }
                    }

                    // Assign a new string value to the connection id
                    counter = 100000;

                    //A loop is created over the clipboard selection to save all components, connectors, circuits and attributes in the XML file
                    foreach (object obj in ArrList)
                    {
                        // Last pass: writes every item in list order. Because the counter was
                        // reset to 100000 and connectors are met in the same order as in the
                        // renaming pass, each connector receives the same number here as its new
                        // name. For example, three connectors are named "100000", "100001" and
                        // "100002", and write_connector is called with 100000, 100001 and 100002.
                        if (obj is FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive)
                        {
                            FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive Component = (FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive)obj;
                            // The ID-to-name table built above is passed along with each graphic
                            // primitive.
                            XMLWriteLayerItem(Component, null, ConnectorTable);
                        }
                        else if (obj is FTConnector)
                        {
                            FTConnector Connector = (FTConnector)obj;
                            // The post-increment hands the current counter value to
                            // write_connector, then advances it for the next connector.
                            write_connector(Connector, counter++, false);
                        }
                        else if (obj is FTCircuit)
                        {
                            FTCircuit Circuit = (FTCircuit)obj;

                            // A circuit becomes its own element. The name attribute is written
                            // only when the circuit has a non-empty file name. writefile is called
                            // with the circuit and null name arguments while this element is open,
                            // and the element is then closed.
                            WriteStartElem(_f4614_);
                            if (!string.IsNullOrEmpty(Circuit.file_name))
                            {
                                WriteStringAttribute(_f45ee_, Circuit.file_name);
                            }
                            writefile((String)null, Circuit, (String)null, false, false);
                            output.WriteEndElement(); //circuit
                        }
                        else if (obj is FTComponent.ComponentAttribute)
                        {
                            FTComponent.ComponentAttribute ECS = (FTComponent.ComponentAttribute)obj;
                            // Component attributes in the selection are written as user
                            // attributes.
                            XMLWriteUserAttribute(ECS, false);
                        }
                    }
                }

                // Close the XmlWriter.
                output.WriteEndElement(); // worksheet
                // The two end-element calls close the worksheet and then the root element, in
                // reverse order of opening. The writer must be flushed and closed before the
                // builder is read, or buffered output would be missing from the returned string.
                output.WriteEndElement(); // component database
                output.WriteEndDocument();
                output.Flush();
                output.Close();

                return sb.ToString();
            }
            catch
            {
                // Any exception discards whatever was built so far and reports failure as null.
                return null;
            }
        }

        /// <summary>
        /// Puts the clipboard XML on the given DataObject and returns true, or false if anything
        /// throws. The buffer is stored as is, even when the builder above returned null.
        /// </summary>
        public bool mk_output_buffer(System.Windows.Forms.DataObject DataObj, ArrayList ArrList, bool write_plain_mode)
        {
            try
            {
                string buffer = mk_output_buffer(ArrList, write_plain_mode);

                if (write_plain_mode)
                {
                    // Plain mode stores the XML under the standard text format, so any text
                    // consumer can paste it. Otherwise it goes under the program's own
                    // FTClipBoardDataFormat.
                    DataObj.SetData(DataFormats.Text, buffer);
                }
                else
                {
                    DataObj.SetData(FTClipBoardDataFormat, buffer);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes an HTML page to filename from lines, where the first line is the header row and
        /// each later line is one product row. The four index arguments name the columns that
        /// become form inputs; an index of -1 matches no column, since cell indexes start at 0.
        /// Returns true after the file is closed, and false for a null filename or any exception.
        /// </summary>
        public bool file_output(string filename, List<string[]> lines, int attr_key_index, int ident_code_1_index, int ident_code_2_index, int piece_index)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;

            try
            {
                if (filename != null)
                {
                    // XmlWriter.Create with a path creates the file or overwrites an existing one.
                    output = XmlWriter.Create(filename, settings);

                    output.WriteStartDocument();
                    // Raw output is not checked or escaped by the writer, so the doctype lands as
                    // given, right after the XML declaration.
                    output.WriteRaw("\n<!DOCTYPE html>\n");

                    WriteStartElem("html");
                    // The page language is "de" only when the program language is exactly "DE";
                    // every other setting yields "en".
                    WriteStringAttribute("lang", (SharedResources.language_program == "DE" ? "de" : "en"));

                    WriteStartElem("head");
                    output.WriteRaw("<meta charset=\"utf-8\"/>\r\n" +
                        "<meta name=\"viewport\" content=\"width=device-width,initial-scale=1\"/>\n");

                    WriteStartElem("title");
                    // The title text is written raw, so any markup characters in it are not
                    // escaped.
                    output.WriteRaw(FTConst.Zallevia);
                    output.WriteEndElement();//title

                    WriteStartElem("style");
                    output.WriteRaw("body {margin-top: 0px; font: 1.2em/1.25 \"Trebuchet MS\";background-color: rgb(243, 244, 246);min-width: 640px;}\n" +
                        "h2 {font-size: 24px;line-height: 20px;font-weight: normal;}\n" +
                        "table {min-width: 460px;font-size: 14px;border-collapse: collapse;border-spacing: 0;max-width: 1440px;background-color: white;}\n" +
                        "tr {height: 32px;color: #333333;border-top: 2px solid #F2F3F5;border-bottom: 1px solid rgba(0, 0, 0, 0.12);}\n" +
                        "tr:first-child {font-weight: bold;}\n" +
                        "td {height: 32px; font-size: 14px; padding: 8px 6px; white-space: nowrap; max-width: 200px; overflow: hidden; text-overflow: ellipsis;}\n" +
                        "td:first-child {padding-left: 25px;}\n" +
                        "button {font: 1.2em/1.25 \"Trebuchet MS\";position: relative;min-width: 64px;min-height: 32px;height: 48px;padding: 4px 16px;border: none;border-radius: 4px;background-color: #0091DC;font-size: 16px;line-height: 24px;color: #FFFFFF;cursor: pointer;}\n" +
                        "button:hover {background-color: #0587CB;color: #EAEAEA; fill:#EAEAEA;}\n" +
                        "button:active {background-color: #0A7EBA;color: #D6D6D6; fill:#D6D6D6;}\n" +
                        "button:disabled {background-color: #F3F5F6;color: #B9BABB; fill:#B9BABB;cursor: unset;}\n" +
                        "button.typo-icon {padding-left:20px;color:#FFFFFF; fill:#FFFFFF}\n" +
                        "button > img {position: absolute;left: 24px;top: 12px;height: 24px;width: 24px;}\n" +
                        "button.tertiary {color: #333333;border: 1px solid #E5E8EB;background-color: #FFFFFF;outline: none;}\n" +
                        "button.tertiary:hover {color: #0091DC;background-color: #FFFFFF;outline: none;}\n" +
                        "button.tertiary:active {color: #0091DC;background-color: #FFFFFF;outline: none;}\n" +
                        "button.tertiary:disabled {color: #B9BABB;}\n" +
                        "img.header-image {height: 20px;}\n" +
                        "\n" +
                        ".st0{clip-path:url(#SVGID_2_);fill:#0091dc;}\n" +
                        "");

                    output.WriteRaw(".center {margin-left: auto; margin-right: auto;}\n");

                    output.WriteEndElement();//style
                    output.WriteEndElement();//head

                    WriteStartElem("body");

                    // This banner div is opened with raw text, so the writer's element stack does
                    // not know about it. The raw closing tag written after the form ends it. The
                    // two must stay paired by hand, because the form and its table are nested
                    // inside this div in the output.
                    output.WriteRaw("<div style=\"background: white; width: 100%; height: 60px; position: absolute; top: 0; left: 0\">");
                    output.WriteRaw("<div class=\"zallevia-logo\" style=\"display: flex; justify-content: flex-end; max-width: 1440px; margin-bottom: 52px; margin-top: 20px; margin-left: auto; margin-right: auto; padding: 0px 16px\">" +
                        " <a href=\"https://www.shop.example/\" style=\"z-index: 1\">" +
                        " <svg version=\"1.1\" id=\"Ebene_1\" xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" x=\"0px\" y=\"0px\" viewBox=\"0 0 795.2 142.4\" style=\"enable-background:new 0 0 795 142;" +
                        "height: 20px;\" xml:space=\"preserve\">" +
                        " <g>" +
                        " <defs>" +
                        " <rect id=\"SVGID_1_\" width=\"795\" height=\"142\"/>" +
                        " </defs>" +
                        " <clipPath id=\"SVGID_2_\">" +
                        " \t<use xlink:href=\"#SVGID_1_\" style=\"overflow:visible;\"/>" +
                        " </clipPath>" +
                        "<path class=\"st0\" d=\"M143.7,23.8v-19c0-2.6-2.1-4.8-4.8-4.8H4.8C2.2,0,0,2.1,0,4.8v132.8c0,2.6,2.2,4.8,4.8,4.8h28.7" +
                        " c2.7,0,4.8-2.1,4.8-4.8V90.2c0-2.6,2.2-4.8,4.8-4.8h86.2c2.6,0,4.8-2.1,4.8-4.7l0-19c0-2.6-2.2-4.7-4.8-4.7H43.1" +
                        " c-2.6,0-4.8-2.1-4.8-4.7v-19c0-2.6,2.2-4.7,4.8-4.7h95.8C141.6,28.5,143.7,26.4,143.7,23.8 M306.6,137.6v-19c0-2.6-2.2-4.7-4.8-4.7" +
                        " H196.4c-2.7,0-4.8-2.1-4.8-4.8v-19c0-2.6,2.1-4.8,4.8-4.8h95.8c2.6,0,4.8-2.1,4.8-4.7v-19c0-2.6-2.2-4.7-4.8-4.7h-95.8" +
                        " c-2.7,0-4.8-2.1-4.8-4.7v-19c0-2.6,2.1-4.7,4.8-4.7h105.4c2.6,0,4.8-2.1,4.8-4.7v-19c0-2.6-2.2-4.8-4.8-4.8H158.1" +
                        " c-2.7,0-4.8,2.1-4.8,4.8v132.8c0,2.6,2.1,4.8,4.8,4.8h143.7C304.5,142.4,306.6,140.2,306.6,137.6 M469.5,113.9V85.4" +
                        " c0-15.7-12.9-28.4-28.7-28.4h-76.7c-5.3,0-9.6-4.2-9.6-9.5V38c0-5.3,4.3-9.5,9.6-9.5h62.3c2.7,0,4.8,2.1,4.8,4.7" +
                        " c0,2.6,2.1,4.7,4.8,4.7h28.8c2.6,0,4.8-2.1,4.8-4.7v-4.7c0-15.7-12.9-28.5-28.7-28.5h-95.8c-15.9,0-28.7,12.8-28.7,28.5V57" +
                        " c0,15.7,12.8,28.4,28.7,28.4h76.7c5.3,0,9.6,4.3,9.6,9.5v9.5c0,5.3-4.3,9.5-9.6,9.5h-62.3c-2.6,0-4.8-2.1-4.8-4.8" +
                        " c0-2.6-2.1-4.7-4.8-4.7H321c-2.6,0-4.8,2.1-4.8,4.7v4.8c0,15.7,12.8,28.5,28.7,28.5h95.8C456.6,142.4,469.5,129.6,469.5,113.9" +
                        " M632.4,23.8v-19c0-2.6-2.1-4.8-4.8-4.8H483.9c-2.7,0-4.8,2.1-4.8,4.8v19c0,2.6,2.1,4.7,4.8,4.7h47.9c2.6,0,4.8,2.1,4.8,4.7v104.4" +
                        " c0,2.6,2.1,4.8,4.8,4.8h28.7c2.7,0,4.8-2.1,4.8-4.8V33.2c0-2.6,2.1-4.7,4.8-4.7h47.9C630.2,28.5,632.4,26.4,632.4,23.8" +
                        " M756.9,104.4c0,5.3-4.3,9.5-9.6,9.5h-57.5c-5.3,0-9.6-4.2-9.6-9.5V38c0-5.3,4.3-9.5,9.6-9.5h57.5c5.3,0,9.6,4.2,9.6,9.5V104.4z" +
                        " M795.2,113.9V28.5c0-15.7-12.8-28.5-28.7-28.5h-95.8C654.9,0,642,12.8,642,28.5v85.4c0,15.7,12.9,28.5,28.7,28.5h95.8" +
                        " C782.4,142.4,795.2,129.6,795.2,113.9\"/>" +
                        " </g>" +
                        " </svg>" +
                        " </a>" +
                        " </div>");

                    // The form wraps the table, so every input written into the cells below is
                    // posted together when the button is pressed.
                    WriteStartElem("form");
                    WriteStringAttribute("name", "Export");
                    WriteStringAttribute("method", "post");
                    WriteStringAttribute("action", "https://www.shop.example/ols/addtobasket/wrap");

                    // The heading shows lines.Count - 1, which counts the rows after the header
                    // row. For example, five lines give "4" followed by the translated label.
                    output.WriteRaw("<div style=\"display: flex; max-width: 1440px; margin: 0 auto; padding: 0px 16px\"><h2 style=\"width: 100%; margin-top:0px\">" + (lines.Count - 1).ToString() + " " + SharedResources.TransProg("~LabelProductsSelected") + "</h2>" +
                        "<div style=\"display: flex; flex-direction:row; justify-content: flex-end; margin-bottom: 32px; width: 100%\"><button id=\"addToBasket\" type=\"submit\" class=\"typo-icon\">\n" +
                        "<svg viewBox=\"0 0 24 24\" width=\"24px\" height=\"20px\">\n" +
                        "<path fill=\"none\" d=\"M0 0h24v24H0z\"/>\n" +
                        "<g>\n" +
                        "<circle cx=\"9\" cy=\"20\" r=\"2\"/>\n" +
                        "<circle cx=\"19\" cy=\"20\" r=\"2\"/>\n" +
                        "<path d=\"M24 6h-2V4h-1v2h-2v1h2v2h1V7h2V6zM20.694 10.919A4.48 4.48 0 0 1 17.05 7H6L5 4H0v2h3.704l3.703 11H20v-2H8.8l-.45-2H20Z\"/>\n" +
                        "</g>\n" +
                        "</svg>\n" +
                        "<span>" + SharedResources.TransProg("~LabelAddToOnlineShoppingBasket") + "</span>\n" +
                        "</button></div></div>\n");

                    output.WriteRaw("<div>\n");

                    WriteStartElem("table");
                    WriteStringAttribute("border", "0");
                    WriteStringAttribute("class", "center");

                    // table_row_counter and lines_counter both start at 0 and are incremented
                    // together after each row. They always hold the same value, so the first data
                    // row gets input names ending in "_1".
                    int table_row_counter = 0;
                    int lines_counter = 0;

                    // The ordering-number column is unknown until the header row is scanned and
                    // stays -1 if no header cell matches.
                    int index_ord_numb = -1;

                    foreach (string[] line_elements in lines)
                    {
                        int index = 0;

                        WriteStartElem("tr");
                        if (lines_counter == 0)
                        {
                            WriteStringAttribute("class", "table-header");
                        }
                        foreach (string element in line_elements)
                        {
                            // Empty or null cells are shown as a non-breaking space entity.
                            // Because that text starts with "&", it also keeps empty cells from
                            // becoming inputs in the branches below.
                            string the_text = element == null || element.Length < 1 ? "&nbsp;" : element;

                            WriteStartElem("td");

                            // Socket catalog ordering number column
                            if (lines_counter == 0 && (element.Contains("x-") || element.Contains("X-")))
                            {
                                // Only header cells are checked. If several header cells contain
                                // the marker, the last one wins.
                                index_ord_numb = index;
                            }

                            // The branches are tried in a fixed order: ident code 1, ident code 2,
                            // ordering number, key, then quantity. If two indexes point at the
                            // same column, only the first matching branch writes an input for it.
                            // Any data cell whose text starts with "&" falls through to plain
                            // output.
                            if (lines_counter > 0 && index == ident_code_1_index && !the_text.StartsWith("&"))
                            {
                                WriteStartElem("input");
                                WriteStringAttribute("type", "text");
                                WriteStringAttribute("size", "16");
                                // Each input name carries the row number, so the posted form can
                                // match fields of the same row. For example, the ident code 1 cell
                                // of the second line is posted as "ic1_1".
                                WriteStringAttribute("name", "ic1_" + table_row_counter.ToString());
                                WriteStringAttribute("value", the_text);
                                output.WriteEndElement();
                            }
                            else if (lines_counter > 0 && index == ident_code_2_index && !the_text.StartsWith("&"))
                            {
                                WriteStartElem("input");
                                WriteStringAttribute("type", "text");
                                WriteStringAttribute("size", "16");
                                WriteStringAttribute("name", "ic2_" + table_row_counter.ToString());
                                WriteStringAttribute("value", the_text);
                                output.WriteEndElement();
                            }
                            else if (lines_counter > 0 && index == index_ord_numb && !the_text.StartsWith("&"))
                            {
                                // The ordering-number input is the only one written without a size
                                // attribute.
                                WriteStartElem("input");
                                WriteStringAttribute("type", "text");
                                WriteStringAttribute("name", "xm_" + table_row_counter.ToString());
                                WriteStringAttribute("value", the_text);
                                output.WriteEndElement();
                            }
                            else if (lines_counter > 0 && index == attr_key_index && !the_text.StartsWith("&"))
                            {
                                WriteStartElem("input");
                                WriteStringAttribute("type", "text");
                                WriteStringAttribute("size", "8");
                                WriteStringAttribute("name", "m_" + table_row_counter.ToString());
                                WriteStringAttribute("value", the_text);
                                output.WriteEndElement();

                                // Without a quantity column each row gets a hidden quantity of one
                                if (piece_index < 0)
                                {
                                    // The hidden quantity uses the same "q_" name and row number
                                    // that a visible quantity column would use, so either way each
                                    // row posts one quantity.
                                    WriteStartElem("input");
                                    WriteStringAttribute("type", "hidden");
                                    WriteStringAttribute("name", "q_" + table_row_counter.ToString());
                                    WriteStringAttribute("value", "1");
                                    output.WriteEndElement();
                                }
                            }
                            else if (lines_counter > 0 && index == piece_index && !the_text.StartsWith("&"))
                            {
                                // A quantity column exists only when piece_index is 0 or greater.
                                // In that case no hidden quantity is added in the key branch.
                                WriteStartElem("input");
                                WriteStringAttribute("type", "text");
                                WriteStringAttribute("size", "5");
                                WriteStringAttribute("name", "q_" + table_row_counter.ToString());
                                WriteStringAttribute("value", the_text);
                                output.WriteEndElement();

                            }
                            else if (element == null || element.Length < 1)
                            {
                                // Written raw so the entity is emitted as is. Written as a string
                                // it would be escaped to "&amp;nbsp;" and shown literally.
                                output.WriteRaw(the_text);
                            }
                            else
                            {
                                // WriteString escapes the cell text, so characters such as "<" or
                                // "&" show as text and do not become markup.
                                output.WriteString(the_text);
                            }

                            // Closes the cell opened for this element. The first call closes any
                            // input inside it, and this one closes the td.
                            output.WriteEndElement();

                            index++;
                        }
                        // Closes the row after all its cells are written.
                        output.WriteEndElement();


                        lines_counter++;
                        table_row_counter++;
                    }

                    output.WriteEndElement(); //table
                    output.WriteRaw("</div>\n");

                    // A fixed hidden field is posted with every submission of the form.
                    WriteStartElem("input");
                    WriteStringAttribute("type", "hidden");
                    WriteStringAttribute("name", "callerid");
                    WriteStringAttribute("value", "fluiddraw");
                    output.WriteEndElement();

                    output.WriteEndElement(); //form
                    // Closes the raw banner div that encloses the form.
                    output.WriteRaw("</div>");
                    output.WriteEndElement(); //body
                    output.WriteEndElement();//html
                    output.WriteEndDocument();
                    output.Flush();
                    output.Close();

                    return true;

                }
            }
            catch { }
            // Reached for a null filename or after any exception, so the caller cannot tell these
            // two cases apart.
            return false;
        }

        /// <summary>
        /// Reads end-point line styles from filename and returns them in file order. A missing file
        /// gives an empty list; a read error returns whatever was collected before it.
        /// </summary>
        public List<end_point_val> file_input(string filename)
        {
            List<end_point_val> end_ports = new List<end_point_val>();
            if (System.IO.File.Exists(filename))
            {
                try
                {
                    // The reader is held in the shared input field so the Read helpers below can
                    // take attributes from the current element. The finally block closes it and
                    // clears the field on every path.
                    input = XmlReader.Create(filename);
                    while (input.Read())
                    {
                        if (input.NodeType == XmlNodeType.Element && input.Name == _f4593_)
                        {
                            while (input.Read())
                            {
                                // Only a worksheet element whose type attribute equals _f4634_ is
                                // searched. This is the type that line_list_output writes.
                                if (input.NodeType == XmlNodeType.Element && input.Name == _f459a_ && ReadString(_f4576_, "") == _f4634_)
                                {
                                    // This loop reads on to the end of the document and collects
                                    // every _f4633_ element it meets after the matching worksheet.
                                    while (input.Read())
                                    {
                                        if (input.NodeType == XmlNodeType.Element && input.Name == _f4633_)
                                        {
                                            string s_marker = ReadString(_f45cf_, "");
                                            // Entries without a non-empty description are skipped.
                                            if (s_marker.Length > 0)
                                            {
                                                end_point_val epv = new end_point_val(s_marker);
                                                // Each missing attribute falls back to a default:
                                                // solid line, standard width, no caps, black line
                                                // and transparent fill.
                                                epv.style = ReadLineStyle(_f4550_, LineStyle.STY_STDLINE);
                                                epv.thickness = ReadDoubleAttribute(_f4554_, SharedResources.StandardLineWidth);
                                                epv.start_cap = ReadLineEndCap(_f4551_, LineEndCap.CAP_NONE);
                                                epv.end_cap = ReadLineEndCap(_f4552_, LineEndCap.CAP_NONE);
                                                epv.color = ReadColorAttribute(_f4548_, Color.Black);
                                                epv.filling_color = ReadColorAttribute(_f4556_, Color.Transparent);
                                                end_ports.Add(epv);
                                            }
                                        }
                                    }
                                }
                            }
                            // Once the first root element has been scanned, the outer loop stops
                            // reading.
                            break;
                        }
                    }
                }
                catch
                {
                }

                finally
                {
                    if (input != null)
                    {
                        input.Close();
                    }
                    input = null;
                }
            }
            return end_ports;
        }

        /// <summary>
        /// Writes end points as a typed list under the same root and worksheet elements that
        /// file_input reads. Returns false for a null filename or any exception.
        /// </summary>
        public bool line_list_output(string filename, List<end_point_val> end_ports)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;

            try
            {
                if (filename != null)
                {
                    output = XmlWriter.Create(filename, settings);
                    output.WriteStartDocument();

                    WriteStartElem(_f4593_);
                    WriteStartElem(_f459a_);
                    WriteStringAttribute(_f4576_, _f4634_);

                    foreach (end_point_val end_port in end_ports)
                    {
                        WriteStartElem(_f4633_);
                        WriteStringAttribute(_f45cf_, end_port.description);

                        // Style, caps and colors are omitted when they equal the defaults
                        // file_input falls back to, so a round trip restores them. Thickness is
                        // omitted only when it is zero, and file_input then reads the standard
                        // width instead.
                        if (end_port.style != LineStyle.STY_STDLINE)
                        {
                            XMLWriteAttribute(_f4550_, end_port.style);
                        }

                        if (end_port.thickness != 0)
                        {
                            XMLWriteAttribute(_f4554_, end_port.thickness);
                        }

                        if (end_port.start_cap != LineEndCap.CAP_NONE)
                        {
                            WriteLineEndCap(_f4551_, end_port.start_cap);
                        }

                        if (end_port.end_cap != LineEndCap.CAP_NONE)
                        {
                            WriteLineEndCap(_f4552_, end_port.end_cap);
                        }

                        // Colors are compared by ARGB value because Color equality also compares
                        // whether a color is named. An unnamed opaque black therefore counts as
                        // the black default and is not written.
                        if (end_port.color.ToArgb() != Color.Black.ToArgb())
                        {
                            XMLWriteAttribute(_f4548_, end_port.color);
                        }

                        if (end_port.filling_color.ToArgb() != Color.Transparent.ToArgb())
                        {
                            XMLWriteAttribute(_f4556_, end_port.filling_color);
                        }

                        output.WriteEndElement(); //end point
                    }

                    output.WriteEndElement(); //list
                    output.WriteEndElement(); //component database
                    output.WriteEndDocument();
                    output.Flush();
                    output.Close();
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Reads export configurations from filename using the same nested scan as file_input, but
        /// under worksheet type _f4636_ and element _f4635_. A missing file gives an empty list; a
        /// read error returns the entries collected so far.
        /// </summary>
        public List<ExportConfiguration> get_export_configurations(string filename)
        {
            List<ExportConfiguration> ecs = new List<ExportConfiguration>();

            if (System.IO.File.Exists(filename))
            {
                try
                {
                    input = XmlReader.Create(filename);
                    while (input.Read())
                    {
                        if (input.NodeType == XmlNodeType.Element && input.Name == _f4593_)
                        {
                            while (input.Read())
                            {
                                if (input.NodeType == XmlNodeType.Element && input.Name == _f459a_ && ReadString(_f4576_, "") == _f4636_)
                                {
                                    while (input.Read())
                                    {
                                        if (input.NodeType == XmlNodeType.Element && input.Name == _f4635_)
                                        {
                                            // Entries without a non-empty description are skipped,
                                            // as in file_input.
                                            string s_marker = ReadString(_f45cf_, "");
                                            if (s_marker.Length > 0)
                                            {
                                                ExportConfiguration ec = new ExportConfiguration(s_marker);
                                                // Each attribute is read with the field's current
                                                // value as fallback. Attributes missing from the
                                                // file keep whatever the ExportConfiguration
                                                // constructor set.
                                                ec.aspect = ReadBoolAttribute(_f46af_, ec.aspect);
                                                ec.height = ReadIntegerAttribute(_f46b0_, ec.height);
                                                ec.scale_percent = ReadBoolAttribute(_f46b2_, ec.scale_percent);
                                                ec.scale_pixel = ReadBoolAttribute(_f46b3_, ec.scale_pixel);
                                                ec.scale_mm = ReadBoolAttribute(_f46b4_, ec.scale_mm);
                                                ec.strain_line_caps = ReadBoolAttribute(_f46b5_, ec.strain_line_caps);
                                                ec.strain_text = ReadBoolAttribute(_f46b6_, ec.strain_text);
                                                ec.abs_font_size = ReadBoolAttribute(_f4715_, ec.abs_font_size);
                                                ec.round_line_ends = ReadBoolAttribute(_f46b7_, ec.round_line_ends);
                                                ec.override_text_settings = ReadBoolAttribute(_f46b8_, ec.override_text_settings);
                                                ec.override_line_settings = ReadBoolAttribute(_f46b9_, ec.override_line_settings);
                                                ec.short_connector_pins = ReadBoolAttribute(_f46ba_, ec.short_connector_pins);
                                                ec.transparent = ReadBoolAttribute(_f46bb_, ec.transparent);
                                                ec.joint = ReadDoubleAttribute(_f4547_, ec.joint);
                                                ec.width = ReadIntegerAttribute(_f46b1_, ec.width);
                                                ec.scale_x = ReadIntegerAttribute(_f4588_, ec.scale_x);
                                                ec.scale_y = ReadIntegerAttribute(_f4589_, ec.scale_y);
                                                ec.pixel_width = ReadIntegerAttribute(_f46bc_, ec.pixel_width);
                                                ec.pixel_height = ReadIntegerAttribute(_f46bd_, ec.pixel_height);
                                                ec.mm_width = ReadIntegerAttribute(_f46be_, ec.mm_width);
                                                ec.mm_height = ReadIntegerAttribute(_f46bf_, ec.mm_height);
                                                ec.res = ReadIntegerAttribute(_f46c0_, ec.res);
                                                ec.color_depth = ReadIntegerAttribute(_f4557_, ec.color_depth);
                                                ec.color = ReadColorAttribute(_f4548_, ec.color);
                                                ec.export_con_d = ReadBoolAttribute(_f46c2_, ec.export_con_d);
                                                ec.export_con_e = ReadBoolAttribute(_f46c3_, ec.export_con_e);
                                                ec.export_con_esp = ReadBoolAttribute(_f472a_, ec.export_con_esp);
                                                ec.export_con_p = ReadBoolAttribute(_f46c4_, ec.export_con_p);
                                                ec.export_con_h = ReadBoolAttribute(_f46c5_, ec.export_con_h);
                                                ec.export_con_m = ReadBoolAttribute(_f46c6_, ec.export_con_m);
                                                ec.export_con_el = ReadBoolAttribute(_f46c7_, ec.export_con_el);
                                                ec.smart_text_placement = ReadBoolAttribute(_f46c8_, ec.smart_text_placement);
                                                // A font is built only when a family attribute is
                                                // present; otherwise ec.font keeps its constructor
                                                // value. The style is read from _f4550_, and the
                                                // size defaults to 10.
                                                string s_fontfamily = ReadString(_f456a_, null);
                                                if (s_fontfamily != null)
                                                {
                                                    FontStyle fs = ReadFontStyleAttribute(_f4550_, FontStyle.Regular);
                                                    double font_size = ReadDoubleAttribute(_f4555_, 10);
                                                    Font f = new Font(s_fontfamily, (float)font_size, fs);
                                                    if (f != null)
                                                    {
                                                        // The configuration stores a clone of the new font,
                                                        // not the instance created here.
                                                        ec.font = (Font)f.Clone();
                                                    }
                                                }
                                                // Formats are stored as one semicolon-separated
                                                // attribute. For example, "PNG;SVG" becomes ["PNG",
                                                // "SVG"], a missing attribute gives ["PNG"], and an
                                                // empty one gives a single empty string.
                                                string s_formats = ReadString(_f46c1_, "PNG");
                                                ec.formats = new List<string>(s_formats.Split(';'));

                                                ecs.Add(ec);
                                            }
                                        }
                                    }
                                }
                            }
                            // Stops after the first root element, as in file_input.
                            break;
                        }
                    }
                }
                catch
                {
                }

                finally
                {
                    if (input != null)
                    {
                        input.Close();
                    }
                    input = null;
                }
            }
            return ecs;
        }
    }
}
