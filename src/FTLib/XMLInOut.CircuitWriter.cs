/*
 * Serializes an FTCircuit to XML and returns whether the save succeeded. The target can be a plain
 * file, a gzip stream, or gzip inside the stream from CreateCryptoStream behind a header. The
 * method first refreshes connections and variants and picks a format version from circuit flags.
 * It then writes its sections in a fixed order: preview, template content, document settings,
 * embedded images, symbols, lists, static tables, modules, callouts, evaluation data, components
 * and wires. Image paths are numbered in a BinaryRefMapper before any section is written, so
 * template text and picture layers can refer to them. The instance's output writer and
 * is_compressed flag are shared with the helper writers, and the streams are closed innermost
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.IO.Compression;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.IO;

namespace FTLib
{
    public partial class XMLInOut
    {
        /// <summary>
        /// Returns false when the existing target file is read-only, the streams cannot be opened,
        /// the worker asks for cancellation, any exception escapes, or the read-back check fails;
        /// otherwise it returns true. With a null filename nothing is opened here: sections go into
        /// whatever output already holds, and the header, root element and document end are not
        /// written or closed. check_if_file_exists gates the read-only test, the last-write-time
        /// bookkeeping and verification. A false check_if_file_exists also turns compact memory
        /// mode off.
        /// </summary>
        public bool writefile(string filename,FTCircuit circuit,string relative_path,
            bool only_symbol_graphics,
            bool compress_file,
            bool save_selection_flag,
            BackgroundWorker worker,
            bool check_if_file_exists=true
            )
        {
            // compact_memory_mode gates three things below: heap compaction, the preview section,
            // and the read-back verification. Forcing it off in the cases listed next therefore
            // skips all three.
            bool compact_memory_mode = SharedResources.CompactMemoryMode;

            //Do not use CompactMemoryMode if saving is being done from a thread or if not saving whole file
            if ((filename == null || save_selection_flag || worker != null) 
                || only_symbol_graphics || circuit.is_clipboard_copy ||
                !check_if_file_exists)
                compact_memory_mode = false;
            // Frame editor mode overwrites the instance's program_name and file_version for this
            // and later calls. It also forces symbol-only output and no compact mode. The version
            // chain, document settings and symbol sections are then skipped, and the root element
            // keeps version 2.
            if (frame_editor_mode)
            {
                this.program_name = "FluidTools Drawing Frame Editor";
                this.file_version = "1.3";
                compact_memory_mode = false;
                only_symbol_graphics = true;
            }
            // Connections and variants are recomputed before anything is written, so the saved
            // connector and variant data match the current drawing. Cancellation is checked after
            // each step, because update_connections takes the worker and may run long.
            FTCircuit.update_connections(circuit.Components, worker);
            if (worker != null && worker.CancellationPending)
                return false;
            FTCircuit.update_variants(circuit.Components);
            if (worker != null && worker.CancellationPending)
                return false;

            //Cleanup memory
            if (compact_memory_mode)
            {
                // CompactOnce makes the next full blocking collection also compact the large
                // object heap, and GC.Collect triggers it. The setting then resets to its default
                // after that collection.
                System.Runtime.GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
                GC.Collect();
            }

            // These apply only to whole-file saves with a file name. SaveMode2 is tested after
            // SaveMode1, so when both are on, DerivedKey2 is the password used. The value is
            // stored on the circuit itself and stays there after the call.
            if (SharedResources.SaveMode1 && filename!=null && !save_selection_flag)
                circuit.password = SharedResources.DerivedKey1;
            if (SharedResources.SaveMode2 && filename != null && !save_selection_flag)
                circuit.password = SharedResources.DerivedKey2;
            // Any non-empty password combined with a file name forces both the encrypted path and
            // compression. For example, compress_file false with a password set still produces
            // gzip data inside the crypto stream.
            bool store_non_security_binaries = false;
            if (filename != null && circuit.password!=null && circuit.password.Length >0 )
                store_non_security_binaries=compress_file=true;

  
            // Stored on the instance because the binary writers below, and possibly the helper
            // methods, choose Base64 or BinHex output by this flag.
            this.is_compressed  = compress_file;
            XmlWriterSettings oDoc = new XmlWriterSettings();
            oDoc.Indent = true;
            // fo is assigned only on the compressed path. On the uncompressed path,
            // XmlWriter.Create opens and owns the file itself, so fo stays null.
            FileStream fo = null;
            // These streams are kept outside the open block so they can be closed in order
            // after the XML is finished, or in the catch below when a step fails.
            XMLInOut.AesCryptoHashStream aesCrypto = null;
            GZipStream zout = null;
            // One try covers the whole write, so any exception not swallowed by an inner catch
            // ends in the cleanup handler and a false result.
            try
            {
                // Maps each embedded image path to the number it is stored under. The same mapper
                // is handed to the template regex rewrite and, through bin_ref, to
                // WritePictureLayer.
                BinaryRefMapper bin_collect = new BinaryRefMapper();

                //Check to see if the file is read only.
                if (filename != null)
                {
                    // An existing read-only file aborts the save before anything is opened. For
                    // other existing files, the attributes are reset to Normal, which also clears
                    // flags such as hidden or archive. A failure to reset them is ignored and the
                    // save continues.
                    if (check_if_file_exists && System.IO.File.Exists(filename))
                    {
                        bool readOnly = (File.GetAttributes(filename) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly;
                        if (readOnly)
                            return false;

                        //Remove readonly flag if it becomes an issue
                        try
                        {
                            File.SetAttributes(filename, FileAttributes.Normal);
                        }
                        catch
                        {
                        }
                    }

                    try
                    {
                    if (this.is_compressed)
                    {
                        // FileMode.Create truncates an existing file, so from here on a failed
                        // save leaves a shorter or empty file behind.
                        fo = new FileStream(filename, FileMode.Create);
                        if (store_non_security_binaries)
                        {
                            // The header bytes go straight to the file stream ahead of the crypto
                            // stream, so they sit unencrypted at the start of the file and
                            // everything after them is encrypted.
                            fo.Write(SharedResources.EncryptedFileHeader, 0, SharedResources.EncryptedFileHeader.Length);
                            aesCrypto = CreateCryptoStream(fo, circuit.password);
                            // Both GZipStream constructors pass leaveOpen true, so closing zout
                            // leaves the stream under it open. That is why the crypto stream and
                            // fo are closed explicitly, in order, at the end and in the catch
                            // handler.
                            zout = new GZipStream(aesCrypto.cs, CompressionMode.Compress, true);
                        }
                        else
                        {
                            zout = new GZipStream(fo, CompressionMode.Compress, true);
                        }
                        // output is the instance writer that every helper call such as
                        // WriteStartElem and XMLWriteAttribute writes through. It must be set
                        // before the first of them runs.
                        output = XmlWriter.Create(zout, oDoc);
                    }
                    else
                        output = XmlWriter.Create(filename, oDoc);
                    }
                    catch
                    {
                        // A failure while creating the streams or the writer returns false at
                        // once, before any XML is produced.
                        return false;
                    }
                    // The XML declaration and root element are written only on the named-file
                    // path. With a null filename the sections that follow are nested inside
                    // whatever element output currently has open.
                    output.WriteStartDocument();
                    // Version starts at 2. The flag chain runs from the highest version down, so
                    // the first true flag decides. For example, with _f2e8d_ and has_jump_points
                    // both set, the result is 13, not 8. _f2e89_ can only raise the value: a
                    // result of 16 gives 16, while 7 leaves 13.
                    int version = 2;
                    if (!frame_editor_mode)
                    {
                        if (circuit._f3252_)
                            version = 15;
                        else if (circuit._f2e8e_)
                            version = 14;
                        else if (circuit._f2e8d_)
                            version = 13;
                        else if (circuit._f2e8c_)
                            version = 11;
                        else if (circuit.needs_version10a || circuit._f2e8b_)
                            version = 10;
                        else if (circuit.has_connection_points || circuit._f2e91_)
                            version = 9;
                        else if (circuit._f2e88_ || circuit._f2e87_ || circuit.has_jump_points)
                            version = 8;
                        else if (circuit._f2e85_)
                            version = 6;
                        else if (circuit._f2e81_)
                            version = 5;
                        else if (circuit._f2e7c_)
                            version = 4;
                        else if (circuit._f2e7b_)
                            version = 3;

                        int circuitVersion =circuit._f2e89_(_f12fb_);
                        if (circuitVersion > version)
                            version = circuitVersion;
                    }
                    // The root element name is _f4593_ with the version number appended, so
                    // version 9 yields a name ending in 9. The attributes that follow must come
                    // before any child element, as XmlWriter requires.
                    WriteStartElem(_f4593_ + version.ToString());
                    if (!string.IsNullOrEmpty(program_name))
                        WriteStringAttribute(_f4596_, program_name);
                    if (!string.IsNullOrEmpty(file_version))
                        WriteStringAttribute(_f4597_, file_version);
                    if (!string.IsNullOrEmpty(SharedResources.StatusText))
                        WriteStringAttribute(_f4598_, SharedResources.StatusText);
                    // The date attribute is written only in SaveMode2, taken from circuit._f2e29_.
                    if (SharedResources.SaveMode2)
                        WriteDateTime(_f4724_, circuit._f2e29_);

                    WriteDatabaseID(filename);
                }
                try
                {
                    // The preview section exists only in compact memory mode, that is, an
                    // interactive whole-file save. The bitmap is requested at 160 by 160 with 16
                    // bits per pixel. The bits-per-pixel attribute is written only when the
                    // returned format differs from 16, and the length attribute records the raw
                    // byte count before encoding.
                    if (compact_memory_mode)
                    {
                        WriteStartElem(_f459a_);
                        WriteStringAttribute(_f4576_, _f4583_);
                        // Any failure while rendering or encoding the preview is swallowed here.
                        // The WriteEndElement after this block still closes the section, so an
                        // empty preview section is written instead of failing the save.
                        try
                        {
                            Bitmap preview_bmp = circuit.GetBitmap(160, 160, 16);
                            if (preview_bmp != null && preview_bmp.Width > 0 && preview_bmp.Height > 0)
                            {
                                byte[] preview_image_data = BitmapUtilities.GetBytes(preview_bmp);
                                if (preview_image_data != null && preview_image_data.Length > 0)
                                {
                                    WriteStartElem(_f467e_);
                                    XMLWriteAttribute(_f4554_, preview_bmp.Width);
                                    XMLWriteAttribute(_f4555_, preview_bmp.Height);
                                    // Attributes all go out before WriteBase64 or WriteBinHex,
                                    // because XmlWriter accepts no attributes once element content
                                    // has started. BinHex is used only when the output is
                                    // compressed and output_binary_as_hex is set, and the extra
                                    // type attribute marks that case.
                                    if (SharedResources.GetBitsPerPixel(preview_bmp.PixelFormat) != 16)
                                        XMLWriteAttribute(_f4557_, SharedResources.GetBitsPerPixel(preview_bmp.PixelFormat));

                                    XMLWriteAttribute(_f4681_, preview_image_data.Length);

                                    if (!is_compressed || !output_binary_as_hex)
                                        output.WriteBase64(preview_image_data, 0, preview_image_data.Length);
                                    else
                                    {
                                        WriteStringAttribute(_f4576_, _f4683_);
                                        output.WriteBinHex(preview_image_data, 0, preview_image_data.Length);
                                    }

                                    output.WriteEndElement();
                                }

                                // When write_png_preview is set, a second element holds the same
                                // bitmap re-encoded as PNG. It is always written as Base64,
                                // whatever the hex setting.
                                if (write_png_preview)
                                {
                                    using (var buffPng = new MemoryStream())
                                    {
                                        preview_bmp.Save(buffPng, ImageFormat.Png);
                                        var prevPng = buffPng.ToArray();
                                        WriteStartElem(_f467f_);
                                        XMLWriteAttribute(_f4554_, preview_bmp.Width);
                                        XMLWriteAttribute(_f4555_, preview_bmp.Height);
                                        XMLWriteAttribute(_f4681_, prevPng.Length);
                                        output.WriteBase64(prevPng, 0, prevPng.Length);
                                        output.WriteEndElement();
                                    }
                                }

                                // The bitmap is disposed only when the steps above finish; an
                                // exception inside jumps to the empty catch instead.
                                preview_bmp.Dispose();
                            }
                        }
                        catch
                        {
                        }

                        output.WriteEndElement();
                    }
                }
                catch
                {
                }

                // A fresh dictionary on every call, so image numbering starts again at 1 for each
                // save.
                bin_collect.bin_ref = new System.Collections.Generic.Dictionary<string, int>();

                //Preload the BIN images when saving the drawing
                int bin_count = 0;
                // The preload loop skips text-box components. It takes the image_link of every
                // FilledRectangle primitive whose _f103e_ is false. Only the first occurrence of a
                // path is considered, and only paths to files that exist get a number.
                foreach (FTComponent el in circuit.Components)
                    if (el.GraphProps.text_box == null)
                        foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in el.GraphProps.Layers)
                            if (layer.Primitives != null && layer.Primitives.Length > 0)
                                foreach(FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive tinfo in layer.Primitives)
                                    if (tinfo.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.FilledRectangle &&
                                        !tinfo._f103e_)
                                    {
                                        string full_path = tinfo.image_link;
                                        // Numbers are assigned in component, layer and primitive
                                        // order. A path that FTCompare.IsEqual matches to a
                                        // collected key is added as an alias with that key's
                                        // number and does not raise bin_count. For example, an
                                        // existing a.png gets 1, a matching A.png also gets 1, a
                                        // missing x.png gets nothing, and the next existing b.png
                                        // gets 2.
                                        if (!bin_collect.bin_ref.ContainsKey(full_path)) //only gather the first instance of the file
                                        {
                                            //check to see if there is a file with a lower case or upper case name already
                                            foreach(string s in bin_collect.bin_ref.Keys)
                                                if (FTCompare.IsEqual(s, full_path))
                                                {
                                                    bin_collect.bin_ref.Add(full_path, bin_collect.bin_ref[s]);
                                                    break;
                                                }
                                            if (!bin_collect.bin_ref.ContainsKey(full_path))
                                                if (full_path != null && System.IO.File.Exists(full_path))
                                                {
                                                    bin_count++;
                                                    bin_collect.bin_ref.Add(full_path, bin_count);
                                                }
                                        }
                                    }

                // Template XML is copied into the output after its image references are rewritten.
                // The regex matches from a <text tag start to its first background-image
                // attribute, and hands the quoted value in the bin group to ReplaceBinaryRef.
                // Because . does not cross line breaks, the tag start and the attribute must share
                // one line. Any failure in the rewrite or copy is swallowed.
                if (circuit._f2e2d_ != null && !string.IsNullOrEmpty(circuit._f2e2d_.xml_content))
                {
                    try
                    {
                        string xml = circuit._f2e2d_.xml_content;
                        if (!string.IsNullOrEmpty(xml))
                        {
                            xml = Regex.Replace(xml, "(?<pre>\\<text.*?background-image=\")(?<bin>.*?)\"", new MatchEvaluator(bin_collect.ReplaceBinaryRef));
                        }
                        XmlReader xreader = XmlReader.Create(new StringReader(xml));
                        // WriteNode with defattr true copies the reader's nodes, including default
                        // attributes, through the shared writer at the current nesting level.
                        output.WriteNode(xreader, true);
                    }
                    catch
                    {
                    }
                }

                // The document settings section is skipped in frame editor mode. It is closed by
                // the WriteEndElement after the user attributes, and that block is followed by the
                // parts list settings.
                if (!frame_editor_mode)
                {
                    WriteStartElem(_f459a_);
                    WriteStringAttribute(_f4576_, _f461f_);
                    if (!string.IsNullOrEmpty(circuit.author))
                        XMLWriteAttribute(attr_author, circuit.author);
                    if (!string.IsNullOrEmpty(circuit.company))
                        XMLWriteAttribute(attr_company, circuit.company);
                    if (circuit.created > 0)
                        XMLWriteAttribute(attr_created, circuit.created);
                    // The description is left out when it equals the file name without extension,
                    // ignoring case. For example, file Pump1.xml with description "pump1" writes
                    // nothing. With a null filename a non-null description is always written, and
                    // unlike the other fields an empty one is written as well.
                    if (circuit.description != null && (filename == null || circuit.description.ToLowerInvariant() != Path.GetFileNameWithoutExtension(filename).ToLowerInvariant()))
                        WriteStringAttribute(_f4612_, circuit.description);
                    if (!string.IsNullOrEmpty(circuit.title))
                        XMLWriteAttribute(attr_title, circuit.title);
                    if (!skip_drawing_settings)
                    {
                        if (!String.IsNullOrEmpty(circuit.drawing_number))
                            XMLWriteAttribute(attr_drawing_number, circuit.drawing_number);
                        if (circuit.project_id != null && circuit.project_id.Length > 0)
                        {
                            WriteStartElem(tag_project);
                            XMLWriteAttribute(_f45cf_, circuit.project_id);
                            output.WriteEndElement();
                        }
                        if (circuit.sheet_id != null && circuit.sheet_id.Length > 0)
                        {
                            WriteStartElem(tag_sheet);
                            XMLWriteAttribute(_f45cf_, circuit.sheet_id);
                            output.WriteEndElement();
                        }
                        if (!String.IsNullOrEmpty(circuit.linked_file))
                        {
                            WriteStartElem(tag_linked_file);
                            // The linked file path passes through _f4911_ with a base directory.
                            // That base is relative_path when given, otherwise the directory of
                            // the circuit's current file_name.
                            XMLWriteAttribute(_f45ee_, _f4911_(circuit.linked_file, relative_path != null ? relative_path : Path.GetDirectoryName(circuit.file_name)));
                            output.WriteEndElement();
                        }
                        // Paper size is written only when both dimensions are positive. landscape
                        // is written only when true and use_frame only when false, so default
                        // values produce no attribute.
                        if (circuit._f2624_.width > 0 && circuit._f2624_.height > 0)
                        {
                            WriteStartElem(_f4684_);
                            XMLWriteAttribute(_f4554_, circuit._f2624_.width);
                            XMLWriteAttribute(_f4555_, circuit._f2624_.height);
                            XMLWriteAttribute(_f4685_, circuit._f2624_.unit);
                            if (circuit._f2624_.landscape)
                                XMLWriteAttribute(_f4688_, circuit._f2624_.landscape);
                            if (!circuit._f2624_.use_frame)
                                XMLWriteAttribute(_f4689_, circuit._f2624_.use_frame);
                            output.WriteEndElement();
                        }
                        // If any one margin is nonzero, all four are written together with their
                        // unit. All-zero margins produce no element.
                        if (!FTCompare.IsZero(circuit.PageMargins.left) || !FTCompare.IsZero(circuit.PageMargins.top) ||
                            !FTCompare.IsZero(circuit.PageMargins.right) || !FTCompare.IsZero(circuit.PageMargins.bottom))
                        {
                            WriteStartElem(_f46eb_);
                            XMLWriteAttribute(_f4523_, circuit.PageMargins.left);
                            XMLWriteAttribute(_f4526_, circuit.PageMargins.top);
                            XMLWriteAttribute(_f4525_, circuit.PageMargins.right);
                            XMLWriteAttribute(_f4528_, circuit.PageMargins.bottom);
                            XMLWriteAttribute(_f4685_, circuit.PageMargins.unit);
                            output.WriteEndElement();
                        }
                        //Drawing unit scale
                        WriteStartElem(_f46ac_);
                        // The stored scale is 1.5 times _fea7_, converted by mm2Length into the
                        // unit _f2e3d_, and the unit is written alongside it.
                        XMLWriteAttribute(_f46ae_, FTConvert.mm2Length(1.5 * circuit._fea7_, circuit._f2e3d_));
                        XMLWriteAttribute(_f4685_, circuit._f2e3d_);
                        if (circuit._f2e3e_)
                            XMLWriteAttribute(_f4626_, true);
                        output.WriteEndElement();
                        // The comment only records the conversion numbers. The first is 0.25
                        // divided by 1.5 times _fea7_; for _fea7_ 0.5 that is 0.25 / 0.75, about
                        // 0.333. The inch value is 0.25 mm divided by 25.4.
                        output.WriteComment(string.Format(number_format, "Unit conversion: 1 = {0} M = {1} mm = {2} in", 0.25 / (1.5 * circuit._fea7_), 0.25, 0.0098425197));

                        // The view element is written when any listed setting differs from its
                        // default. Inside it, only the settings that differ get an attribute, and
                        // for _f2e2c_ only the PartsList value is written.
                        if (circuit._f2e2c_ != 0 || circuit.show_grid || circuit.snap_to_grid ||
                            circuit.numbering_mode != FTCircuit.NumberingMode.Individual ||
                            circuit.label_mode != 0 || circuit.wire_style != 0 ||
                            !circuit.show_junctions || !circuit.show_border)
                        {
                            WriteStartElem(_f4667_);
                            if (circuit._f2e2c_ == FTCircuit.DefaultView.PartsList)
                                WriteStringAttribute(_f4668_, _f4645_);

                            if (circuit.show_grid)
                                XMLWriteAttribute(attr_show_grid, circuit.show_grid);
                            if (circuit.snap_to_grid)
                                XMLWriteAttribute(attr_snap_to_grid, circuit.snap_to_grid);
                            if (!circuit.show_border)
                                XMLWriteAttribute(attr_show_border, circuit.show_border);
                            if (circuit.numbering_mode != FTCircuit.NumberingMode.Individual)
                                XMLWriteAttribute(attr_numbering, circuit.numbering_mode);
                            if (circuit.wire_style != 0)
                                XMLWriteAttribute(attr_wire_style, circuit.wire_style);
                            if (!circuit.show_junctions)
                                XMLWriteAttribute(attr_show_junctions, circuit.show_junctions);

                            output.WriteEndElement();
                        }

                        // The element is written when properties are not inherited or when any
                        // exist, but the properties are written only when not inherited. So
                        // inherit true with three properties gives an empty element.
                        if (!circuit.inherit_properties || (circuit.custom_properties != null && circuit.custom_properties.Count > 0))
                        {
                            WriteStartElem(tag_custom_properties);
                            if (!circuit.inherit_properties)
                                XMLWriteAttribute(_f4626_, circuit.inherit_properties);
                            if (!circuit.inherit_properties)
                                XMLWriteProperties(circuit.custom_properties);
                            output.WriteEndElement();
                        }

                        // The template reference is written when the template has a file name or
                        // is inherited. Its path is resolved against the same base directory as
                        // the linked file.
                        if (circuit._f2e2d_ != null &&
                            (!String.IsNullOrEmpty(circuit._f2e2d_.file_name) || circuit._f2e2d_.is_inherited))
                        {
                            WriteStartElem(_f4619_);
                            if (!String.IsNullOrEmpty(circuit._f2e2d_.file_name))
                                WriteStringAttribute(_f459d_, _f4911_(circuit._f2e2d_.file_name, relative_path != null ? relative_path : Path.GetDirectoryName(circuit.file_name)));
                            if (circuit._f2e2d_.is_inherited)
                                XMLWriteAttribute(_f4626_, true);
                            output.WriteEndElement();
                        }
                        try
                        {
                            // Page division is skipped for selection saves, when
                            // skip_page_division is set, or when it equals a new default
                            // PageDivisionData. The source is recorded by one of two flags,
                            // Inherit or CurrentPaths, and errors while writing it are swallowed.
                            if (!save_selection_flag && !skip_page_division &&
                                circuit.PageDivision != null &&
                                !FTCompare.PageDivisionEqual(circuit.PageDivision, new PageDivisionData()))

                            {
                                WriteStartElem(_f461a_);

                                if (circuit.PageDivision.ColumnPositions != null)
                                    XMLWriteAttribute(_f461b_, circuit.PageDivision.ColumnPositions);
                                if (circuit.PageDivision.ColumnLabels != null)
                                    XMLWriteAttribute(_f461c_, circuit.PageDivision.ColumnLabels);
                                if (circuit.PageDivision.RowPositions != null)
                                    XMLWriteAttribute(_f461d_, circuit.PageDivision.RowPositions);
                                if (circuit.PageDivision.RowLabels != null)
                                    XMLWriteAttribute(_f461e_, circuit.PageDivision.RowLabels);

                                if (circuit.PageDivision.source == PageDivisionData.DivisionSource.Inherit)
                                    XMLWriteAttribute(_f4626_, true);
                                else if (circuit.PageDivision.source == PageDivisionData.DivisionSource.CurrentPaths)
                                    XMLWriteAttribute(string_inherit_from_current_paths, true);
                                output.WriteEndElement();
                            }
                        }
                        catch
                        {
                        }

                        // The string table is written by its helper as part of the document
                        // settings section.
                        WriteStringTable(circuit.string_table);

                        // The database element is written when any of connection, table or key is
                        // set. auto_update appears only when false and read-only only when true,
                        // so default values are omitted.
                        if (circuit.database_connection != null || circuit.database_table != null || circuit.database_key != null)
                        {
                            WriteStartElem(tag_database);
                            if (circuit.database_connection != null)
                                XMLWriteAttribute(attr_connection, circuit.database_connection);
                            if (circuit.database_table != null)
                                XMLWriteAttribute(_f4646_, circuit.database_table);
                            if (circuit.database_key != null)
                                XMLWriteAttribute(attr_key, circuit.database_key);
                            if (!circuit.database_auto_update)
                                XMLWriteAttribute(attr_auto_update, circuit.database_auto_update);
                            if (circuit.database_read_only)
                                XMLWriteAttribute(_f4625_, circuit.database_read_only);
                            output.WriteEndElement();
                        }
                        // This element is written only when _f2275_ is non-null, with translate
                        // added only when true.
                        if (circuit._f2275_ != null)
                        {
                            WriteStartElem(_f4690_);
                            WriteStringAttribute(_f45cf_, circuit._f2275_);
                            if (circuit.translate)
                                XMLWriteAttribute(attr_translate, circuit.translate);
                            output.WriteEndElement();
                        }
                        if (circuit.UserAttributes != null)
                        {
                            WriteStartElem(_f45fb_);
                            foreach (FTComponent.ComponentAttribute attribute in circuit.UserAttributes)
                            {
                                // Inherited attributes are left out only when the template is
                                // inherited; without a template they are written.
                                if (!attribute.inherited || circuit._f2e2d_ == null || !circuit._f2e2d_.is_inherited)
                                    XMLWriteUserAttribute(attribute, save_selection_flag);
                            }
                            output.WriteEndElement();
                        }
                    }

                    // Closes the document settings section opened at the start of this block;
                    // Ser_EnvelopeExport then writes its own data after it.
                    output.WriteEndElement();

                    Ser_EnvelopeExport(circuit.PartsListSettings, _f4645_); //pass default table title
                }

                //Write binaries if there is at least one
                if (bin_count > 0)
                {
                    // bin_count counts only numbered files, not aliases. The loop visits every
                    // key, aliases included, so each spelling gets its own element carrying the
                    // shared number. Files that vanished or became empty since the preload are
                    // skipped, and a read error on one file is swallowed so the save continues.
                    WriteStartElem(_f459a_);
                    WriteStringAttribute(_f4576_, _f467c_);

                    foreach (string bin_file in bin_collect.bin_ref.Keys)
                    {
                        try
                        {
                            if (System.IO.File.Exists(bin_file))
                            {
                                byte[] bin_data = System.IO.File.ReadAllBytes(bin_file);
                                if (bin_data.Length > 0)
                                {
                                    WriteStartElem(_f467e_);
                                    // The ident is _f4680_ followed by the number from the
                                    // preload, which is how references in picture layers and
                                    // template text find the data.
                                    WriteStringAttribute(_f45cf_, _f4680_ + bin_collect.bin_ref[bin_file].ToString());
                                    XMLWriteAttribute(_f4681_, bin_data.Length);

                                    if (!is_compressed || !output_binary_as_hex)
                                        output.WriteBase64(bin_data, 0, bin_data.Length);
                                    else
                                    {
                                        WriteStringAttribute(_f4576_, _f4683_);
                                        output.WriteBinHex(bin_data, 0, bin_data.Length);
                                    }
                                    output.WriteEndElement();
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    output.WriteEndElement();
                }

                    //Write symbol graphics
                    if (!frame_editor_mode)
                    {
                        // Every component except wires with no connectors gets a symbol. It is
                        // named "sym" plus a running count from 1 in component order.
                        // symbol_idents keeps that name so XMLWriteComponent can refer to it
                        // later, and connector-less wires have no entry.
                        WriteStartElem(_f459a_);
                    WriteStringAttribute(_f4576_, _f458d_);
                    int i = 0;
                    System.Collections.Generic.Dictionary<FTComponent, string> symbol_idents = new System.Collections.Generic.Dictionary<FTComponent, string>();
                    System.Collections.Generic.Dictionary<long, int> layer_refs = new System.Collections.Generic.Dictionary<long, int>();
                    foreach (FTComponent el in circuit.Components)
                        if (el.ObjType != FTObject.ObjectType.Wire || el.connector_count > 0)
                        {
                            i++;
                            WriteStartElem(_f459b_);
                            string ident = "sym" + i.ToString();
                            symbol_idents[el] = ident;
                            WriteStringAttribute(_f45cf_, ident);
                            XMLWriteAttribute(_f4554_, el.GraphProps.extent.Width);
                            XMLWriteAttribute(_f4555_, el.GraphProps.extent.Height);
                            // A text box is saved as a single text primitive at the origin. It
                            // uses the evaluated lines instead of the raw ones when show_evaluated
                            // is set.
                            if (el.GraphProps.text_box != null)
                            {
                                FTComponent.ComponentGraphics.FTTextBox text_box = el.GraphProps.text_box;

                                WriteStartElem(_f4568_);
                                FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive text_item = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive();

                                string[] lines = text_box.lines;
                                if (text_box.show_evaluated)
                                    lines = text_box.evaluated_lines;

                                text_item.AddText(new PointD(0, 0), text_box.font_name, text_box.font_style, text_box.height, text_box.halign, text_box.valign, 0, 1, 1, text_box.color, text_box.backColor, lines, 0);
                                XMLWriteLayerItem(text_item, null, null);
                                output.WriteEndElement();
                            }
                            else
                            {
                                FTComponent.ComponentGraphics previous_graphics=null;
                                // For a mirrored component, GraphProps is swapped for a clone
                                // while its layers are written, and the original is put back after
                                // the variants. In the clone, each relative connector is attached
                                // to the component, repositioned with UpdatePosition and detached
                                // again. is_relative is then set back to true.
                                if (el.is_mirrored)
                                {
                                    previous_graphics = el.GraphProps;
                                    el.GraphProps = previous_graphics.Clone(true, false);
                                    foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in el.GraphProps.Layers)
                                    {
                                        if (layer._f36d1_ != null)
                                            foreach (FTConnector conn in layer._f36d1_)
                                            {
                                                if (conn.is_relative)
                                                {
                                                    conn.component = el;
                                                    conn.UpdatePosition();
                                                    conn.component = null;
                                                    conn.is_relative = true;
                                                }
                                            }
                                    }
                                }

                                foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in el.GraphProps.Layers)
                                {
                                    // Every layer goes through WritePictureLayer with the image
                                    // numbers and a layer_refs dictionary shared by all
                                    // components. layer_refs is later passed to XMLWriteComponent.
                                    WritePictureLayer(only_symbol_graphics, save_selection_flag, bin_collect.bin_ref, layer_refs, layer);
                                }
                                try
                                {
                                    // Variants and their options are written with only their
                                    // non-empty fields. hide-others is written only when true, and
                                    // any error in this part is swallowed.
                                    if (el.GraphProps.variants != null)
                                    {
                                        foreach (FTComponent.ComponentGraphics.ComponentVariants variant in el.GraphProps.variants)
                                        {
                                            WriteStartElem("variant");
                                            if (!string.IsNullOrEmpty(variant.id))
                                                XMLWriteAttribute(_f45cf_, variant.id);
                                            if (!string.IsNullOrEmpty(variant.descr))
                                                XMLWriteAttribute(_f4612_, variant.descr);
                                            if (!string.IsNullOrEmpty(variant.default_option))
                                                XMLWriteAttribute(attr_data, variant.default_option);
                                            if (variant.options != null)
                                            {
                                                foreach (FTComponent.ComponentGraphics.ComponentVariants.ComponentVariantOptions option in variant.options)
                                                {
                                                    WriteStartElem("option");
                                                    if (!string.IsNullOrEmpty(option.id))
                                                        XMLWriteAttribute(_f45cf_, option.id);
                                                    if (!string.IsNullOrEmpty(option.descr))
                                                        XMLWriteAttribute(_f4612_, option.descr);
                                                    if (!string.IsNullOrEmpty(option.show_layers))
                                                        XMLWriteAttribute("show-layers", option.show_layers);
                                                    if (!string.IsNullOrEmpty(option.hide_layers))
                                                        XMLWriteAttribute("hide-layers", option.hide_layers);
                                                    if (option.hide_others)
                                                        XMLWriteAttribute("hide-others", option.hide_others);
                                                    output.WriteEndElement();
                                                }
                                            }
                                            output.WriteEndElement();
                                        }
                                    }
                                }
                                catch
                                {
                                }

                                if (previous_graphics != null)
                                {
                                    //Restore component graphics
                                    el.GraphProps = previous_graphics;
                                }
                            }
                            output.WriteEndElement();
                        }

                    output.WriteEndElement();

                    // A flex list gets the ident "list" plus its count in component order. The
                    // ident is assigned to the definition before WriteTo, so the written element
                    // and the component reference match. The assignment stays on the definition
                    // after the save.
                    System.Collections.Generic.Dictionary<FTComponent, string> list_idents = new System.Collections.Generic.Dictionary<FTComponent, string>();
                    if (circuit.has_lists)
                    {
                        WriteStartElem(_f459a_);
                        WriteStringAttribute(_f4576_, _f46fe_);
                        int list_count = 0;
                        foreach (FTComponent el in circuit.Components)
                        {
                            if (el.GraphProps.text_box != null && el.GraphProps.text_box.IsFlexList && el.GraphProps.text_box._f35ae_ != null &&
                                el.GraphProps.text_box._f35ae_.definition != null)
                            {
                                list_count++;
                                list_idents[el] = "list" + list_count.ToString();
                                el.GraphProps.text_box._f35ae_.definition.Ident = list_idents[el];
                                el.GraphProps.text_box._f35ae_.definition.WriteTo(output);
                            }
                        }
                        output.WriteEndElement();
                    }

                    System.Collections.Generic.Dictionary<FTComponent, string> table_idents = new System.Collections.Generic.Dictionary<FTComponent, string>();
                    // Static tables follow the same pattern as lists, with idents "static-table"
                    // plus a count. The selection flag is passed on to WriteTo.
                    if (circuit.has_static_tables)
                    {
                        WriteStartElem(_f459a_);
                        WriteStringAttribute(_f4576_, _f4707_);
                        int table_count = 0;
                        foreach (FTComponent el in circuit.Components)
                        {
                            if (el.GraphProps.text_box != null && el.GraphProps.text_box._f35ba_ && el.GraphProps.text_box._f35ad_ != null &&
                                el.GraphProps.text_box._f35ad_.table != null)
                            {
                                table_count++;
                                table_idents[el] = "static-table" + table_count.ToString();
                                el.GraphProps.text_box._f35ad_.table.Ident = table_idents[el];
                                el.GraphProps.text_box._f35ad_.table.WriteTo(output, save_selection_flag);
                            }
                        }
                        output.WriteEndElement();
                    }

                    System.Collections.Generic.Dictionary<FTComponent, string> module_idents = new System.Collections.Generic.Dictionary<FTComponent, string>();
                    if (circuit.has_modules)
                    {
                        WriteStartElem(_f459a_);
                        WriteStringAttribute(_f4576_, _f46f3_);
                        int module_count = 0;

                        // Module binaries are deduplicated by content. module_binaries[k] is
                        // always written as "mod" plus k+1, so a match at index k reuses that
                        // name. For example, binaries A, B, A give mod1, mod2, mod1, and only two
                        // module elements are written.
                        List<byte[]> module_binaries = new List<byte[]>();

                        foreach (FTComponent el in circuit.Components)
                        {
                            if (el._f3406_._f3849_ != null)
                            {
                                int match=0;
                                for (int k=0; k<module_binaries.Count; k++)
                                    if (FTCompare.BytesEqual(el._f3406_._f3849_.binary,module_binaries[k]))
                                    {
                                        match = k+1;
                                        module_idents[el] = "mod"+ (match).ToString();
                                        break;
                                    }

                                if (match < 1)
                                {
                                module_count++;
                                    module_binaries.Add(el._f3406_._f3849_.binary);
                                WriteStartElem(_f46f4_);
                                string ident = "mod" + module_count.ToString();
                                module_idents[el] = ident;
                                WriteStringAttribute(_f45cf_, ident);
                                XMLWriteAttribute(_f4597_, el._f3406_._f3849_.version);
                                XMLWriteAttribute(_f4681_, el._f3406_._f3849_.binary.Length);
                                    if (!is_compressed || !output_binary_as_hex)
                                        output.WriteBase64(el._f3406_._f3849_.binary, 0, el._f3406_._f3849_.binary.Length);
                                    else
                                    {
                                        WriteStringAttribute(_f4576_, _f4683_);
                                        output.WriteBinHex(el._f3406_._f3849_.binary, 0, el._f3406_._f3849_.binary.Length);
                                    }
                                output.WriteEndElement();
                                }
                            }
                        }
                        output.WriteEndElement();
                    }

                    // Callouts without items are skipped. When use_defaults is false, all layout
                    // attributes are written. Items get scale only when it differs from 1 and
                    // rotation or offset only when nonzero, and each text mapping pair becomes its
                    // own child element.
                    if (circuit.callouts != null)
                    {
                        WriteStartElem(_f459a_);
                        XMLWriteAttribute(_f4576_, section_callouts);
                        foreach (FTCircuit.PartsListCallout callout in circuit.callouts)
                        {
                            if (callout.items != null)
                            {
                                WriteStartElem(tag_callout);
                                XMLWriteAttribute(_f45cf_, callout.description);
                                if (!String.IsNullOrEmpty(callout.comment))
                                    XMLWriteAttribute(_f4624_, callout.comment);
                                if (!string.IsNullOrEmpty(callout.style))
                                    XMLWriteAttribute(_f4550_, callout.style);
                                if (!callout.use_defaults)
                                {
                                    XMLWriteAttribute(attr_use_defaults, callout.use_defaults);
                                    XMLWriteAttribute(attr_balloon_size, callout.balloon_size);
                                    XMLWriteAttribute(attr_text_height, callout.text_height);
                                    XMLWriteAttribute(attr_leader_length, callout.leader_length);
                                    XMLWriteAttribute(attr_column_width, callout.column_width);
                                    XMLWriteAttribute(attr_row_height, callout.row_height);
                                    XMLWriteAttribute(attr_spacing, callout.spacing);
                                    XMLWriteAttribute(attr_angle, callout.angle);
                                }
                                foreach (FTCircuit.PartsListCallout.CalloutItem item in callout.items)
                                {
                                    WriteStartElem(tag_callout_item);
                                    XMLWriteAttribute(_f4612_, item.name);
                                    if (!FTCompare.IsEqual(item.scale_x, 1f))
                                        XMLWriteAttribute(_f4588_, item.scale_x);
                                    if (!FTCompare.IsEqual(item.scale_y, 1f))
                                        XMLWriteAttribute(_f4589_, item.scale_y);
                                    if (!FTCompare.IsEqual(item.rotation, 0f))
                                        XMLWriteAttribute(_f4564_, item.rotation);
                                    if (!FTCompare.IsEqual(item.offset_x, 0f))
                                        XMLWriteAttribute(_f458a_, item.offset_x);
                                    if (!FTCompare.IsEqual(item.offset_y, 0f))
                                        XMLWriteAttribute(_f458b_, item.offset_y);
                                    
                                    if (item.TextMapping != null && item.TextMapping.Count > 0)
                                    {
                                        foreach (string key in item.TextMapping.Keys)
                                        {
                                            WriteStartElem(_f4644_);
                                            WriteStringAttribute(_f45ee_, key);
                                            XMLWriteAttribute(_f45e0_, item.TextMapping[key]);
                                            output.WriteEndElement();
                                        }
                                    }

                                    output.WriteEndElement();
                                }

                                output.WriteEndElement();
                            }
                        }
                        output.WriteEndElement();
                    }

                    // The evaluation XML goes in only for symbol-only output. WriteRaw inserts it
                    // unchecked, so it must already be well-formed for the document to stay valid.
                    if (circuit.evaluation_xml != null && only_symbol_graphics)
                    {
                        WriteStartElem(_f459a_);
                        WriteStringAttribute(_f4576_, "evaluation");
                        output.WriteRaw(circuit.evaluation_xml);
                        output.WriteEndElement();
                    }

                    // Components and wires are written only when not symbol-only. Drawing layers
                    // come first unless skip_drawing_settings is set. Non-virtual components with
                    // no group parent are written directly.
                    if (!only_symbol_graphics)
                        {
                            bool has_terminal_strip = false;
                            if (!skip_drawing_settings)
                                WriteDrawingLayers(circuit.DrawingLayers);

                            WriteStartElem(_f459a_);
                            WriteStringAttribute(_f4576_, _f4591_);
                            i = 0;
                            foreach (FTComponent el in circuit.Components)
                                if (!el.is_virtual) //only save components, skip virtual components
                                {
                                    i++;
                                    if (el.ObjType == FTObject.ObjectType.TerminalStrip)
                                        has_terminal_strip = true;
                                    if (el.GroupParent == null)
                                        XMLWriteComponent(el, symbol_idents, module_idents, list_idents, table_idents, layer_refs, save_selection_flag);
                                }

                            // Wires are written per connector: every connector with a connection
                            // and a line that has at least one point goes to XMLWriteCircuit,
                            // inside the same section as the components.
                            foreach (FTComponent el in circuit.Components)
                                if (el.GraphProps.Layers.Length > 0)
                                    foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in el.GraphProps.Layers)
                                        if (layer._f36d1_ != null)
                                            foreach (FTConnector conn in layer._f36d1_)
                                                if (conn.connection != null && conn.line!=null &&
                                                    conn.line.GraphProps.point != null && conn.line.GraphProps.point.Count > 0)
                                                    XMLWriteCircuit(conn, save_selection_flag);

                            output.WriteEndElement();

                            // Virtual components go into their own section, written without ident
                            // maps or layer references and with the selection flag off. The
                            // section appears only if at least one exists.
                            FTCircuit.ComponentList<FTComponent> virtual_components = new FTCircuit.ComponentList<FTComponent>();
                            foreach (FTComponent el in circuit.Components)
                                if (el.is_virtual)
                                    virtual_components.Add(el);

                            if (virtual_components != null && virtual_components.Count > 0)
                            {
                                WriteStartElem(_f459a_);
                                XMLWriteAttribute(_f4576_, section_virtual_components);
                                foreach (FTComponent el in virtual_components)
                                    XMLWriteComponent(el, null, null, null, null, null, false);
                                output.WriteEndElement();
                            }

                        }
				}

                // Only a named-file save closes the root element and the document and then the
                // streams. The writer is flushed and closed first, then gzip so its trailer passes
                // through the crypto stream, then the crypto stream, and the file last.
                if (filename != null)
                {
                    output.WriteEndElement();

                    output.WriteEndDocument();

                    output.Flush();
                    output.Close();

                    if (is_compressed)
                    {
                        if (zout != null)
                        {
                            zout.Close();
                            zout.Dispose();
                        }

                        if (aesCrypto != null)
                        {
                            aesCrypto.Close();
                            aesCrypto.Dispose();
                            aesCrypto = null;
                        }

                        fo.Close();
                    }


                    // The file's last write time, in UTC, is stored on the circuit in file-time
                    // form. In compact memory mode with VerifyFileWrite set, the file is read back
                    // with the password. The save fails if the result is null, shorter than 100
                    // bytes, or does not end with '>'. On that failure the file stays on disk, but
                    // file_name and the changed flag are left as they were.
                    if (check_if_file_exists && filename != null && System.IO.File.Exists(filename))
                    {
                        DateTime fileupdate = File.GetLastWriteTimeUtc(filename);
                        bool match = true;
                        circuit._f1de0_ = fileupdate.ToFileTime();

                        //Read the file back to verify that it was written completely
                        if (compact_memory_mode && SharedResources.VerifyFileWrite) {
                            try
                            {
                                byte[] streamBuff = _f4779_(filename, circuit.password);
                                if (streamBuff == null || streamBuff.Length < 100 || streamBuff[streamBuff.Length-1] != '>')
                                    return false;
                            } catch {
                                //Bad file format
                                return false;
                            }
                        }
                    }
                    // Any named-file write reaching this point, a selection save with a file name
                    // included, sets the circuit's file_name and clears its changed flag.
                    circuit.file_name = filename;
                    circuit.ResetChangedFlag();
                }
            }
            catch
            {
                // A failed save closes what it opened, from the inside out, so the file is not
                // left open and locked.
                if (filename != null)
                {
                    try { output?.Close(); } catch { }
                    try { zout?.Close(); } catch { }
                    aesCrypto?.Close();
                    try { fo?.Close(); } catch { }
                }
                // Any exception not caught by an inner handler gives false. With a null filename
                // nothing is closed here.
                return false;
            }

            // Reached after a completed write, and also after a null-filename call that wrote its
            // sections into the existing output.
            return true;
        }
    }
}
