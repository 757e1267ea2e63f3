/*
 * Writes and reads XML settings files through the partial class's shared output writer and input
 * reader fields, and provides GZip file helpers. One writer stores a list of export
 * configurations, writing each attribute only when it differs from a configuration built with an
 * empty description. Another writes a table of active symbols and five name sets into separate
 * section elements, and _f496e_ reads these back into six hashtables in the same order. Static
 * helpers GZip a file, or a byte-XORed ASCII string, and decompress a file after checking its
 * two-byte header. A further writer emits fixed enumerations and then a tree of groups built from
 * each component's dotted MoName, merging parameters inherited through _f3c23_.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;

namespace FTLib
{
    using FTCircuitComponent = FTComponentLibrary.FTCircuitComponent;
    using FTCircuitComponentParameter = FTComponentLibrary.FTCircuitComponent.FTCircuitComponentParameter;
    public partial class XMLInOut
    {
        /// <summary>
        /// Writes filename as a root holding one section, with one child element per export
        /// configuration, and returns true on success. A null filename, or any exception from the
        /// writer or from a configuration, gives false.
        /// </summary>
        public bool _f496a_(string filename, List<ExportConfiguration> export_conf_list)
        {
            XmlWriterSettings outputSettings = new XmlWriterSettings();
            outputSettings.Indent = true;
            try
            {
                if (filename != null)
                {
                    // Elements opened through WriteStartElem are closed below with
                    // output.WriteEndElement, so the writer has to sit in the shared output field
                    // before any helper runs.
                    output = XmlWriter.Create(filename, outputSettings);
                    output.WriteStartDocument();
                    WriteStartElem(_f4593_);
                    WriteStartElem(_f459a_);
                    WriteStringAttribute(_f4576_, _f4636_);

                    // Reference configuration built with an empty description. Each attribute
                    // below is written only when its value differs from this reference, so values
                    // equal to the defaults are left out of the file. The description is always
                    // written.
                    ExportConfiguration default_conf = new ExportConfiguration("");
                    foreach (ExportConfiguration conf in export_conf_list)
                    {
                        WriteStartElem(_f4635_);
                        WriteStringAttribute(_f45cf_, conf.description);
                        if (conf.aspect != default_conf.aspect) XMLWriteAttribute(_f46af_, conf.aspect);
                        if (conf.height != default_conf.height) XMLWriteAttribute(_f46b0_, conf.height);
                        if (conf.scale_percent != default_conf.scale_percent) XMLWriteAttribute(_f46b2_, conf.scale_percent);
                        if (conf.scale_pixel != default_conf.scale_pixel) XMLWriteAttribute(_f46b3_, conf.scale_pixel);
                        if (conf.scale_mm != default_conf.scale_mm) XMLWriteAttribute(_f46b4_, conf.scale_mm);
                        if (conf.strain_line_caps != default_conf.strain_line_caps) XMLWriteAttribute(_f46b5_, conf.strain_line_caps);
                        if (conf.strain_text != default_conf.strain_text) XMLWriteAttribute(_f46b6_, conf.strain_text);
                        if (conf.abs_font_size != default_conf.abs_font_size) XMLWriteAttribute(_f4715_, conf.abs_font_size);
                        if (conf.round_line_ends != default_conf.round_line_ends) XMLWriteAttribute(_f46b7_, conf.round_line_ends);
                        if (conf.override_text_settings != default_conf.override_text_settings) XMLWriteAttribute(_f46b8_, conf.override_text_settings);
                        if (conf.override_line_settings != default_conf.override_line_settings) XMLWriteAttribute(_f46b9_, conf.override_line_settings);
                        if (conf.short_connector_pins != default_conf.short_connector_pins) XMLWriteAttribute(_f46ba_, conf.short_connector_pins);
                        if (conf.transparent != default_conf.transparent) XMLWriteAttribute(_f46bb_, conf.transparent);
                        // Joint and color are compared through FTCompare helpers, where the other
                        // fields use the != operator.
                        if (!FTCompare.IsEqual(conf.joint, default_conf.joint)) XMLWriteAttribute(_f4547_, conf.joint);
                        if (conf.width != default_conf.width) XMLWriteAttribute(_f46b1_, conf.width);
                        if (conf.scale_x != default_conf.scale_x) XMLWriteAttribute(_f4588_, conf.scale_x);
                        if (conf.scale_y != default_conf.scale_y) XMLWriteAttribute(_f4589_, conf.scale_y);
                        if (conf.pixel_width != default_conf.pixel_width) XMLWriteAttribute(_f46bc_, conf.pixel_width);
                        if (conf.pixel_height != default_conf.pixel_height) XMLWriteAttribute(_f46bd_, conf.pixel_height);
                        if (conf.mm_width != default_conf.mm_width) XMLWriteAttribute(_f46be_, conf.mm_width);
                        if (conf.mm_height != default_conf.mm_height) XMLWriteAttribute(_f46bf_, conf.mm_height);
                        if (conf.res != default_conf.res) XMLWriteAttribute(_f46c0_, conf.res);
                        if (conf.color_depth != default_conf.color_depth) XMLWriteAttribute(_f4557_, conf.color_depth);
                        if (conf.export_con_d != default_conf.export_con_d) XMLWriteAttribute(_f46c2_, conf.export_con_d);
                        if (conf.export_con_e != default_conf.export_con_e) XMLWriteAttribute(_f46c3_, conf.export_con_e);
                        if (conf.export_con_esp != default_conf.export_con_esp) XMLWriteAttribute(_f472a_, conf.export_con_esp);
                        if (conf.export_con_p != default_conf.export_con_p) XMLWriteAttribute(_f46c4_, conf.export_con_p);
                        if (conf.export_con_h != default_conf.export_con_h) XMLWriteAttribute(_f46c5_, conf.export_con_h);
                        if (conf.export_con_m != default_conf.export_con_m) XMLWriteAttribute(_f46c6_, conf.export_con_m);
                        if (conf.export_con_el != default_conf.export_con_el) XMLWriteAttribute(_f46c7_, conf.export_con_el);
                        if (conf.smart_text_placement != default_conf.smart_text_placement) XMLWriteAttribute(_f46c8_, conf.smart_text_placement);
                        if (!FTCompare.ColorEqual(conf.color, default_conf.color)) XMLWriteAttribute(_f4548_, conf.color);
                        // Font name, style and size are written only when a font is set, and they
                        // are not compared with the reference.
                        if (conf.font != null)
                        {
                            WriteStringAttribute(_f456a_, conf.font.Name);
                            XMLWriteAttribute(_f4550_, conf.font.Style);
                            XMLWriteAttribute(_f4555_, conf.font.Size);
                        }
                        // The formats are joined with semicolons, so formats png and svg become
                        // "png;svg", and an empty list gives an empty attribute. A null list
                        // throws, and the method then returns false.
                        WriteStringAttribute(_f46c1_, String.Join(";", conf.formats.ToArray()));

                        output.WriteEndElement();
                    }


                    // Closes the section element and then the root, in the reverse of their
                    // opening order.
                    output.WriteEndElement();
                    output.WriteEndElement();
                    output.WriteEndDocument();

                    output.Flush();
                    output.Close();
                    return true;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Writes the active symbol table and five name sets, each in its own section element under
        /// one root, and returns true on success. A null filename or any exception gives false.
        /// Only the keys of the five name tables are stored and their values are dropped. _f496e_
        /// parses this layout back.
        /// </summary>
        public bool _f496b_(string filename, Hashtable activeSymbols, Hashtable heightFieldNames, Hashtable imageNames, Hashtable viewerNames, Hashtable genericNames, Hashtable sceneNames)
        {
            XmlWriterSettings outputSettings = new XmlWriterSettings();
            outputSettings.Indent = true;
            try
            {
                if (filename != null)
                {
                    output = XmlWriter.Create(filename, outputSettings);
                    output.WriteStartDocument();
                    WriteStartElem(_f4593_);
                    WriteStartElem(_f459a_);
                    WriteStringAttribute(_f4576_, _f459f_);
                    // Each symbol becomes a child element carrying its key and its value cast to
                    // string. A value that is not a string throws, and the method then returns
                    // false.
                    foreach (string cdname in activeSymbols.Keys)
                    {
                        WriteStartElem(_f459b_);
                        WriteStringAttribute(_f4614_, cdname);
                        WriteStringAttribute(_f45a8_, (string)activeSymbols[cdname]);
                        output.WriteEndElement();
                    }
                    output.WriteEndElement();
                    WriteStartElem(_f459a_);
                    WriteStringAttribute(_f4576_, _f45a0_);
                    // Keys are copied in the hashtable's enumeration order, which is unspecified,
                    // and written as one string-array entry inside the section.
                    string[] mos = new string[heightFieldNames.Keys.Count];
                    heightFieldNames.Keys.CopyTo(mos, 0);
                    WriteString(_f45a5_, mos);
                    output.WriteEndElement();
                    WriteStartElem(_f459a_);
                    WriteStringAttribute(_f4576_, _f45a1_);
                    string[] heightfields = new string[imageNames.Keys.Count];
                    imageNames.Keys.CopyTo(heightfields, 0);
                    WriteString(_f45a6_, heightfields);
                    output.WriteEndElement();
                    WriteStartElem(_f459a_);
                    WriteStringAttribute(_f4576_, _f45a2_);
                    string[] viewers = new string[viewerNames.Keys.Count];
                    viewerNames.Keys.CopyTo(viewers, 0);
                    WriteString(_f45a7_, viewers);
                    output.WriteEndElement();
                    WriteStartElem(_f459a_);
                    WriteStringAttribute(_f4576_, _f45a3_);
                    string[] generics = new string[genericNames.Keys.Count];
                    genericNames.Keys.CopyTo(generics, 0);
                    WriteString(_f4637_, generics);
                    output.WriteEndElement();
                    WriteStartElem(_f459a_);
                    WriteStringAttribute(_f4576_, _f45a4_);
                    string[] scenes = new string[sceneNames.Keys.Count];
                    sceneNames.Keys.CopyTo(scenes, 0);
                    WriteString(_f4636_, scenes);
                    output.WriteEndElement();
                    // Closes only the root, because each section was closed right after its
                    // content.
                    output.WriteEndElement();

                    output.WriteEndDocument();

                    output.Flush();
                    output.Close();
                    return true;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Reads a file in the layout written by _f496b_ and returns six hashtables in a fixed
        /// order. The first maps symbol names to descriptors, and the other five map names to true.
        /// A missing file or a parse error still returns all six tables, holding whatever was read
        /// up to that point.
        /// </summary>
        public Hashtable[] _f496e_(string filename)
        {
            Hashtable activeSymbols = new Hashtable();
            Hashtable heightFieldNames = new Hashtable();
            Hashtable imageNames = new Hashtable();
            Hashtable viewerNames = new Hashtable();
            Hashtable genericNames = new Hashtable();
            Hashtable sceneNames = new Hashtable();

            if (File.Exists(filename))
            {
                try
                {
                    // The reader goes into the shared input field, which the ReadString and
                    // ReadStringArray helpers are used with, and the finally block clears it.
                    input = XmlReader.Create(filename);
                    while (input.Read())
                    {
                        // Skips nodes until the root element appears, then reads sections until
                        // the root's end element.
                        if (input.NodeType == XmlNodeType.Element && input.Name == _f4593_)
                        {
                            while (input.Read())
                            {
                                if (input.NodeType == XmlNodeType.Element)
                                {
                                    if (input.Name == _f459a_)
                                    {
                                        // The section's name attribute is read again for each
                                        // branch and selects which table is filled.
                                        if (ReadString(_f4576_, "") == _f459f_)
                                            while (input.Read())
                                            {
                                                if (input.NodeType == XmlNodeType.Element && input.Name == _f459b_)
                                                {
                                                    string cdname;
                                                    // Entries with an empty name or an empty descriptor
                                                    // are skipped. A duplicate name makes Hashtable.Add
                                                    // throw, which ends all parsing and leaves the
                                                    // tables filled so far.
                                                    if ((cdname = ReadString(_f4614_, "")).Length > 0)
                                                    {
                                                        string descriptor;
                                                        if ((descriptor = ReadString(_f45a8_, "")).Length > 0)
                                                        {
                                                            activeSymbols.Add(cdname, descriptor);
                                                        }
                                                    }

                                                }
                                                else if (input.NodeType == XmlNodeType.EndElement)
                                                {
                                                    // An end element at this depth, normally the
                                                    // section's own, ends the symbol list.
                                                    break;
                                                }
                                            }
                                        else if (ReadString(_f4576_, "") == _f45a0_)
                                            while (input.Read())
                                            {
                                                string[] names;
                                                // The loop body runs once. It reads the string array
                                                // at the first node after the section start and then
                                                // breaks.
                                                if ((names = ReadStringArray(_f45a5_, null)) != null)
                                                {
                                                    // Each name is stored with the value true so the
                                                    // table works as a set. A repeated name throws and
                                                    // stops parsing.
                                                    foreach (string name in names)
                                                        heightFieldNames.Add(name, true);
                                                }
                                                break;
                                            }
                                        else if (ReadString(_f4576_, "") == _f45a1_)
                                            while (input.Read())
                                            {
                                                string[] names;
                                                if ((names = ReadStringArray(_f45a6_, null)) != null)
                                                {
                                                    foreach (string name in names)
                                                        imageNames.Add(name, true);
                                                }
                                                break;
                                            }
                                        else if (ReadString(_f4576_, "") == _f45a2_)
                                            while (input.Read())
                                            {
                                                string[] names;
                                                if ((names = ReadStringArray(_f45a7_, null)) != null)
                                                {
                                                    foreach (string name in names)
                                                        viewerNames.Add(name, true);
                                                }
                                                break;
                                            }
                                        else if (ReadString(_f4576_, "") == _f45a3_)
                                            while (input.Read())
                                            {
                                                string[] names;
                                                if ((names = ReadStringArray(_f4637_, null)) != null)
                                                {
                                                    foreach (string name in names)
                                                        genericNames.Add(name, true);
                                                }
                                                break;
                                            }
                                        else if (ReadString(_f4576_, "") == _f45a4_)
                                            while (input.Read())
                                            {
                                                string[] names;
                                                if ((names = ReadStringArray(_f4636_, null)) != null)
                                                {
                                                    foreach (string name in names)
                                                        sceneNames.Add(name, true);
                                                }
                                                break;
                                            }

                                    }
                                }
                                else if (input.NodeType == XmlNodeType.EndElement)
                                {
                                    // An end element reached at this level, normally the root's,
                                    // ends the section scan.
                                    break;
                                }
                            }
                        }

                    };
                }
                catch { }
                finally
                {
                    // Closing and clearing the shared input field runs after both success and
                    // failure, so no later read uses this file's reader.
                    if (input != null)
                        input.Close();
                    input = null;
                }
            }

            // The order matches the parameters of _f496b_: index 0 holds symbols, then height
            // fields, images, viewers, generics and scenes at indexes 1 to 5.
            Hashtable[] fs_mo_colors_export_conf = { activeSymbols, heightFieldNames, imageNames, viewerNames, genericNames, sceneNames };
            return fs_mo_colors_export_conf;
        }
        /// <summary>
        /// GZips the whole src file into dest, creating or overwriting dest, and returns false if
        /// reading, creating or writing throws. The source is read into memory at once, so its size
        /// is bounded by available memory.
        /// </summary>
        public static bool _f4975_(string src, string dest)
        {
            try
            {
                byte[] buffer = File.ReadAllBytes(src);
                using (FileStream destStream = File.Create(dest))
                {
                    // Disposing the GZip stream at the end of this block writes the remaining
                    // compressed data and the trailer, and also closes destStream.
                    using (System.IO.Compression.GZipStream compress = new System.IO.Compression.GZipStream(destStream, System.IO.Compression.CompressionMode.Compress))
                    {
                        compress.Write(buffer, 0, buffer.Length);
                    }
                }
                return true;
            }
            catch { };

            return false;
        }
        /// <summary>
        /// Encodes str as ASCII, XORs every byte with a constant, GZips the result in memory and
        /// writes it to dest with write-through. Returns true on success and false if any step
        /// throws. Characters outside ASCII become '?' before the XOR is applied.
        /// </summary>
        public static bool _f4977_(string str, string dest)
        {
            try
            {
                byte[] buffer = System.Text.Encoding.ASCII.GetBytes(str);

                for (int i = 0; i < buffer.Length; ++i)
                {
                    unchecked
                    {
                        // XOR is its own inverse, so applying the same constant again after
                        // decompression restores the ASCII bytes. For example, 'A' (65) becomes 65
                        // ^ 193 = 128.
                        buffer[i] ^= (byte)193;
                    };
                }
                using (MemoryStream mstream = new MemoryStream())
                {
                    // The true argument leaves mstream open after the GZip stream closes, so its
                    // length and buffer can still be read.
                    using (System.IO.Compression.GZipStream compress = new System.IO.Compression.GZipStream(mstream, System.IO.Compression.CompressionMode.Compress, true))
                    {
                        compress.Write(buffer, 0, buffer.Length);
                        // Closing the GZip stream flushes the final block and trailer into
                        // mstream. Reading mstream before this would give incomplete data.
                        compress.Close();

                        // GetBuffer can return an array longer than the data it holds, so only the
                        // first Length bytes are written.
                        FileStream f = System.IO.File.Create(dest, (int)mstream.Length, FileOptions.WriteThrough);
                        f.Write(mstream.GetBuffer(), 0, (int)mstream.Length);
                        f.Flush();
                        f.Close();
                        return true;
                    }
                }

            }
            catch { };

            return false;
        }
        /// <summary>
        /// Inflates a whole GZip byte array into a new array. Returns null if the data is not valid
        /// GZip or if decompression throws.
        /// </summary>
        private static byte[] DecompressGZip(byte[] compressed_data)
        {
            try
            {
                using (MemoryStream tmp_mstream = new MemoryStream())
                {
                    using (MemoryStream mstream = new MemoryStream(compressed_data))
                    {
                        using (System.IO.Compression.GZipStream decompress = new System.IO.Compression.GZipStream(mstream, System.IO.Compression.CompressionMode.Decompress))
                        {

                            // CopyTo reads to the end of the compressed stream, so the whole
                            // output is held in memory.
                            decompress.CopyTo(tmp_mstream);

                            tmp_mstream.Position = 0;
                            return tmp_mstream.ToArray();
                        }
                    }
                }
            }
            catch { };

            return null;
        }

        /// <summary>
        /// Decompresses the GZip file src into dest. Returns false without touching dest when src
        /// lacks the GZip header, and false when decompression or any file access fails.
        /// </summary>
        public static bool _f497a_(string src, string dest)
        {
            try
            {
                // The file is opened only for the header check, with read sharing, and it is
                // closed again before being read in full below.
                using (FileStream stream = new FileStream(src, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    if (!IsCompressedGZip(stream))
                    {
                        stream.Close();
                        return false;
                    }
                }

                // The file is read a second time, as one array, for DecompressGZip.
                byte[] buffer = File.ReadAllBytes(src);
                byte[] data = DecompressGZip(buffer);

                // A null result marks failed decompression, so dest is written only when
                // decompressed data exists.
                if (data != null)
                {
                    File.WriteAllBytes(dest, data);
                    return true;
                }

            }
            catch { }
            finally
            {
            }

            return false;
        }
        /// <summary>
        /// Reports whether the stream starts with the GZip magic bytes 0x1F 0x8B, then rewinds it
        /// to position 0 for the caller. A stream that cannot seek, or a read error, gives false.
        /// </summary>
        static private bool IsCompressedGZip(Stream stream)
        {
            try
            {
                byte[] buffer = new byte[2];
                stream.Read(buffer, 0, 2);
                stream.Position = 0;
                // On a little-endian machine, BitConverter combines the bytes 0x1F and 0x8B into
                // 0x8b1f.
                if (BitConverter.ToUInt16(buffer, 0) == 0x8b1f)
                {
                    return true;
                }
            }
            catch { }
            return false;

        }
        /// <summary>
        /// Writes a root with two sections and returns true on success or false on any exception.
        /// The first section holds fixed enumerations: MousePos with Any=0 through W=5, and Mode
        /// with Inactive=0 and Active=1. The second holds a tree of groups built from each
        /// component's MoName. There is no null check on filename, so a null name makes
        /// XmlWriter.Create throw and the method returns false.
        /// </summary>
        public bool _f497d_(string filename, FTComponentLibrary.FTCircuitComponentLibrary old_fs_root)
        {
            XmlWriterSettings outputSettings = new XmlWriterSettings();
            outputSettings.Indent = true;
            try
            {
                XMLGroupInOut new_fs_root = new XMLGroupInOut();
                new_fs_root.name = "root";

                output = XmlWriter.Create(filename, outputSettings);
                output.WriteStartDocument();
                WriteStartElem(_f4593_);
                WriteStartElem(_f459a_);
                WriteStringAttribute(_f4576_, "enumerations");

                // Each enumeration holds symbol child elements, and each of those has a name and a
                // numeric value written as a string.
                WriteStartElem("enumeration");
                WriteStringAttribute(_f45ee_, "MousePos");

                WriteStartElem("symbol");
                WriteStringAttribute(_f45ee_, "Any");
                WriteStringAttribute(_f45e0_, "0");
                output.WriteEndElement();

                WriteStartElem("symbol");
                WriteStringAttribute(_f45ee_, "Center");
                WriteStringAttribute(_f45e0_, "1");
                output.WriteEndElement();

                WriteStartElem("symbol");
                WriteStringAttribute(_f45ee_, "N");
                WriteStringAttribute(_f45e0_, "2");
                output.WriteEndElement();

                WriteStartElem("symbol");
                WriteStringAttribute(_f45ee_, "E");
                WriteStringAttribute(_f45e0_, "3");
                output.WriteEndElement();

                WriteStartElem("symbol");
                WriteStringAttribute(_f45ee_, "S");
                WriteStringAttribute(_f45e0_, "4");
                output.WriteEndElement();

                WriteStartElem("symbol");
                WriteStringAttribute(_f45ee_, "W");
                WriteStringAttribute(_f45e0_, "5");
                output.WriteEndElement();

                output.WriteEndElement();

                WriteStartElem("enumeration");
                WriteStringAttribute(_f45ee_, "Mode");

                WriteStartElem("symbol");
                WriteStringAttribute(_f45ee_, "Inactive");
                WriteStringAttribute(_f45e0_, "0");
                output.WriteEndElement();

                WriteStartElem("symbol");
                WriteStringAttribute(_f45ee_, "Active");
                WriteStringAttribute(_f45e0_, "1");
                output.WriteEndElement();

                output.WriteEndElement();

                // Closes the enumerations section. The groups section follows it as a sibling
                // under the root.
                output.WriteEndElement();

                WriteStartElem(_f459a_);
                WriteStringAttribute(_f4576_, _f45d8_);

                // Components whose MoName is missing or empty are left out of the tree.
                foreach (FTCircuitComponent obj in old_fs_root._f40b6_)
                {
                    string name = obj.GetSlotString("MoName");
                    if (name != null && name.Length > 0)
                    {
                        // A dotted name becomes a path. For example, "a.b.c" walks or creates
                        // group a, then b inside a, then c inside b. Groups found by _f4983_ are
                        // reused, so components sharing a prefix share those groups.
                        string[] names = name.Split('.');
                        XMLGroupInOut cur_fs_slot = new_fs_root;
                        foreach (string n in names)
                        {
                            XMLGroupInOut tmp = cur_fs_slot._f4983_(n);
                            if (tmp == null)
                            {
                                XMLGroupInOut new_objname = new XMLGroupInOut();
                                new_objname.name = n;
                                cur_fs_slot._f497f_.Add(new_objname);
                                // Each new group stores its containing group in _f3c23_ before it
                                // becomes the current group.
                                new_objname._f3c23_ = cur_fs_slot;
                                cur_fs_slot = new_objname;
                            }
                            else cur_fs_slot = tmp;
                        }
                        // The last group records the full dotted name in _f1f29_ and appends the
                        // component name to _f1cae_ with a space. Two components p and q with the
                        // same MoName therefore leave "p q".
                        cur_fs_slot._f1f29_ = (string)name;
                        cur_fs_slot._f1cae_ = (cur_fs_slot._f1cae_ == null) ? obj.name : cur_fs_slot._f1cae_ + " " + obj.name;

                        // A leaf added under the group carries this component's name and its
                        // parameters merged with those reached through _f3c23_.
                        XMLGroupInOut obj_cur_fs = new XMLGroupInOut();
                        obj_cur_fs._f1cae_ = obj.name;
                        obj_cur_fs._f1f29_ = name;
                        MergeObjectSlots(obj, obj_cur_fs);
                        cur_fs_slot._f497f_.Add(obj_cur_fs);
                        obj_cur_fs._f3c23_ = cur_fs_slot;
                    }

                }

                // The tree is pruned by these two passes, in this order, before writeXML
                // serializes it into the open section.
                new_fs_root.removeParametersThatCanBeCalculated();
                new_fs_root.removeCommonParametersFromSubgroups();
                new_fs_root.writeXML(output);

                // Closes the groups section and then the root.
                output.WriteEndElement();
                output.WriteEndElement();
                output.WriteEndDocument();

                output.Flush();
                output.Close();
                return true;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Collects the parameters of obj, and of every component reachable through _f3c23_, into
        /// cur_obj._f49d8_. It works depth first, so entries in _f3c23_ are merged before obj's own
        /// slots. A later parameter with the same name replaces the stored one but keeps its facets
        /// and values, so obj's own definitions win. The parameter objects from obj are modified in
        /// place and stored, not copied.
        /// </summary>
        static private void MergeObjectSlots(FTCircuitComponent obj, XMLInOut.XMLGroupInOut cur_obj)
        {
            if (obj._f3c23_ != null)
                foreach (FTCircuitComponent obj_super in obj._f3c23_)
                {
                    MergeObjectSlots(obj_super, cur_obj);
                }

            foreach (FTCircuitComponentParameter prop in obj.Slot)
            {
                bool accept = true;
                foreach (FTCircuitComponentParameter old_prop in cur_obj._f49d8_)
                {
                    if (prop.name == old_prop.name)
                    {
                        // Two typed parameters of different types conflict, so the new one is
                        // dropped and the stored one kept. A NONE type on either side counts as
                        // compatible.
                        if (prop.type != old_prop.type && prop.type != FTCircuitComponentParameter.ValueType.NONE && old_prop.type != FTCircuitComponentParameter.ValueType.NONE)
                        {
                            accept = false;
                        }
                        else
                        {
                            // The stored entry is removed here and the new one added after the
                            // loop. The break that follows keeps the foreach from continuing over
                            // the changed list, which would throw.
                            cur_obj._f49d8_.Remove(old_prop);

                            // An untyped new parameter takes over the stored type and the stored
                            // value list itself, so the value merge below finds every value
                            // already present.
                            if (prop.type == FTCircuitComponentParameter.ValueType.NONE)
                            {
                                prop.type = old_prop.type;
                                prop.values = old_prop.values;
                            }

                            // A stored facet is added only when no facet of the new parameter has
                            // the same name. For example, new {min} and stored {min, max} give
                            // {min, max}, with min taken from the new parameter.
                            foreach (FTCircuitComponentParameter.Facet sym in old_prop.facets)
                            {
                                bool a2 = true;
                                foreach (FTCircuitComponentParameter.Facet sym2 in prop.facets)
                                {
                                    if (sym2.name == sym.name)
                                    {
                                        a2 = false;
                                        break;
                                    }
                                }
                                if (a2)
                                {
                                    prop.facets.Add(sym);
                                }
                            }

                            // Stored values missing from the new list are appended after the new
                            // values, using the list's Contains equality.
                            foreach (object i in old_prop.values)
                            {
                                if (!prop.values.Contains(i))
                                {
                                    prop.values.Add(i);
                                }
                            }
                        }
                        break;
                    }
                }
                if (accept)
                {
                    cur_obj._f49d8_.Add(prop);
                }
            }

        }

        /// <summary>
        /// Reads one enumeration element at the reader's position. Its name goes to
        /// enumerationName, and each child element named _f459b_ adds a symbol name and an integer
        /// value, defaulting to an empty name and 0. Other child elements are passed to
        /// SkipElement. Returns null for an empty element or on any error, such as a duplicate
        /// symbol name, and enumerationName may already be set in that case.
        /// </summary>
        System.Collections.Generic.Dictionary<string, int> LoadEnumeration(XmlReader input, out string enumerationName)
        {
            enumerationName = null;
            try
            {
                enumerationName = ReadString(_f45ee_, "");

                if (!input.IsEmptyElement)
                {
                    Dictionary<string, int> enumeration = new Dictionary<string, int>();

                    while (input.Read())
                    {
                        if (input.NodeType == XmlNodeType.Element)
                        {
                            if (input.Name == _f459b_)
                            {
                                string symbol_name = ReadString(_f45ee_, "");
                                int symbol_value = ReadIntegerAttribute(_f45e0_, 0);
                                enumeration.Add(symbol_name, symbol_value);
                            }
                            else
                            {
                                SkipElement();
                            }
                        }
                        else if (input.NodeType == XmlNodeType.EndElement)
                        {
                            // The first end element met at this level, normally the enumeration's
                            // own, ends the symbol list.
                            break;
                        }
                    }

                    return enumeration;
                }

            }
            catch { }

            return null;
        }

    }
}
