/*
 * Persists two fluid-tool option types, drawing-layer tables and auto-attribute display lists, to
 * the registry (layers only) and to XML. The factory overrides each creation method so that every
 * reader or writer it returns is one of the four classes below. Each of those classes implements
 * visitor interfaces whose Visit methods handle those option types. Readers call Reset on the
 * option and then overlay only what the source holds. Writers skip null entries and layers equal
 * to a fresh default, and write each field only when it differs from the default or
 * SaveDefaultValues is set. Every Visit catches all exceptions and only traces them, so a failed
 * read or write leaves the option or output in whatever state it reached.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Drawing;
using Microsoft.Win32;
using ValdeVan.Common.Extensions;
using ValdeVan.FluidTools.Config.Base;
using ValdeVan.FluidTools.Config.Base.IO;
using SettingsWriterReaderFactory = ValdeVan.FluidTools.Config.Base.IO.SettingsAccessor;
using ISettingsReader = ValdeVan.FluidTools.Config.Base.IO.IOptionsReader;
using ISettingsWriter = ValdeVan.FluidTools.Config.Base.IO.IOptionsWriter;

namespace FTLib.Options
{
    /// <summary>
    /// Implementation for settingswriter and settingsreader fluidTool-specific settingsreader and settingswriter classes
    /// </summary>
    public class FTSettingsWriterReaderFactory : SettingsWriterReaderFactory
    {
        /// <summary>
        /// Only the file name is given; the stream argument is null.
        /// </summary>
        public override IOptionsReader ReadFromXmlFile(string fileName)
        {
            ISettingsReader reader = new FTXmlSettingsReader(fileName, null);

            return reader;
        }

        /// <summary>
        /// Only the stream is given; the file name argument is null.
        /// </summary>
        public override IOptionsReader ReadFromXmlStream(Stream stream)
        {
            ISettingsReader reader = new FTXmlSettingsReader(null, stream);

            return reader;
        }

        /// <summary>
        /// The writer takes file name, stream, XmlWriter, settings and an append flag; here only
        /// the stream and the caller's settings are set, and append is false.
        /// </summary>
        public override IOptionsWriter WriteToXmlStream(Stream stream, XmlWriterSettings settings)
        {
            ISettingsWriter writer = new FTXmlSettingsWriter(null, stream, null, settings, false);

            return writer;
        }

        /// <summary>
        /// Same as the overload above, but it supplies its own settings with Indent = true.
        /// </summary>
        public override IOptionsWriter WriteToXmlStream(Stream stream)
        {
            XmlWriterSettings settings = new XmlWriterSettings() { Indent = true };
            ISettingsWriter writer = new FTXmlSettingsWriter(null, stream, null, settings, false);

            return writer;
        }

        /// <summary>
        /// Wraps a writer the caller already has; the settings argument is null here, as are the
        /// file name and stream.
        /// </summary>
        public override IOptionsWriter WriteToXmlWriter(XmlWriter writer)
        {
            ISettingsWriter fileWriter = new FTXmlSettingsWriter(null, null, writer, null, false);

            return fileWriter;
        }

        /// <summary>
        /// This is the only factory method that passes a caller-chosen doAppend; every other XML
        /// writer passes false.
        /// </summary>
        public override IOptionsWriter WriteToXmlFile(string fileName, bool doAppend)
        {
            ISettingsWriter writer = new FTXmlSettingsWriter(fileName, null, null, null, doAppend);

            return writer;
        }

        public override IOptionsReader ReadFromRegistry(string registryPath)
        {
            ISettingsReader reader = new FTRegistrySettingsReader(registryPath);

            return reader;
        }

        /// <summary>
        /// The path is relative to the current user's hive, as the parameter name says.
        /// </summary>
        public override IOptionsWriter WriteToRegistry(string registryPathWithinHKCU)
        {
            ISettingsWriter writer = new FTRegistrySettingsWriter(registryPathWithinHKCU);

            return writer;
        }
    }

    /// <summary>
    /// SettingsReader reading from registry
    /// </summary>
    internal class FTRegistrySettingsReader : RegistrySettingsReader, ISettingsReader, IDrawingLayersOptionVisitor
    {
        /// <summary>
        /// Extracts the first run of digits from a value name, so a name like "X12Y" yields "12".
        /// It is compiled because it runs once for every value name under the option's key.
        /// </summary>
        private readonly Regex _valueNameNumberExtractor = new Regex(@"\d+", RegexOptions.Compiled);

        protected internal FTRegistrySettingsReader(string registryPathWithinHKCU) :
            base(registryPathWithinHKCU)
        {
        }

        /// <summary>
        /// Works in two passes over the option's subkey. The first pass collects layer indices from
        /// the value names. The second reads each layer's fields by looking up its prefix plus
        /// index plus a field suffix.
        /// </summary>
        public void Visit(DrawingLayersOption option)
        {
            try
            {
                // Reset runs before the key lookup, so when the subkey is missing the option stays
                // exactly as Reset left it.
                option.Reset();

                using (RegistryKey rootNode = OpenSubKeyForReading(m_RegistryPath, option.Ident))
                {
                    if (rootNode == null)
                    {
                        return;
                    }

                    // Maps layer index to layer; one entry per index, since several values
                    // (description, color, width, and so on) share the same index.
                    var existingLayers = new Dictionary<int, FTCircuit.DrawingLayer>();

                    foreach (var valueName in rootNode.GetValueNames())
                    {
                        if (string.IsNullOrEmpty(valueName))
                        {
                            continue;
                        }

                        // A name without digits gives an empty match Value; TryParse rejects it
                        // and the name is ignored.
                        var valueNumber = _valueNameNumberExtractor.Match(valueName).Value;
                        int layerIndex;

                        if (int.TryParse(valueNumber, out layerIndex))
                        {
                            if (!existingLayers.ContainsKey(layerIndex))
                            {
                                existingLayers.Add(layerIndex, new FTCircuit.DrawingLayer());
                            }
                        }
                    }

                    foreach (var layerInfo in existingLayers)
                    {
                        var layer = layerInfo.Value;

                        // Value names are the prefix followed by the decimal index, e.g. index 7
                        // gives prefix + "7"; each field name adds its own suffix to this.
                        var valuePrefix = FTSettingsReaderWriterConsts.RegistryEntries.NamerPrefix + layerInfo.Key;

                        var tmpValue = rootNode.GetValue(valuePrefix);

                        if (tmpValue != null)
                        {
                            layer.description = tmpValue.ToString();
                        }

                        tmpValue = rootNode.GetValue(valuePrefix + FTSettingsReaderWriterConsts.RegistryEntries.NamerLineStyle);

                        if (tmpValue != null)
                        {
                            // The layer's current stroke_style is passed as the second argument to
                            // LineStyleParse.
                            layer.stroke_style = FT.LineStyleParse(tmpValue.ToString(), layer.stroke_style);
                        }

                        tmpValue = rootNode.GetValue(valuePrefix + FTSettingsReaderWriterConsts.RegistryEntries.NamerPenWidth);

                        if (tmpValue != null)
                        {
                            double tmpStrokeWidth;

                            // Width is stored as invariant-culture text, as the writer does, so
                            // "1.5" parses the same under any locale; a failed parse keeps the
                            // default width.
                            if (double.TryParse(tmpValue.ToString(), NumberStyles.Number, CultureInfo.InvariantCulture, out tmpStrokeWidth))
                            {
                                layer.stroke_width = tmpStrokeWidth;
                            }
                        }

                        tmpValue = rootNode.GetValue(valuePrefix + FTSettingsReaderWriterConsts.RegistryEntries.NamerColor);

                        if (tmpValue != null)
                        {
                            int tmpColor;

                            // Stored as "#AARRGGBB". After the "#" is removed, a hex parse of 8
                            // digits fills all 32 bits, so "FF0000FF" becomes a negative int that
                            // FromArgb reads as alpha FF, red 00, green 00, blue FF.
                            if (int.TryParse(tmpValue.ToString().Replace("#", ""), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out tmpColor))
                            {
                                layer.color = Color.FromArgb(tmpColor);
                            }
                        }

                        tmpValue = rootNode.GetValue(valuePrefix + FTSettingsReaderWriterConsts.RegistryEntries.NamerVisible);

                        if (tmpValue != null)
                        {
                            bool tmpVisible;

                            // The writer passes a bool to SetValue, which stores its text "True"
                            // or "False"; bool.TryParse accepts either, ignoring case.
                            if (bool.TryParse(tmpValue.ToString(), out tmpVisible))
                            {
                                layer.visible = tmpVisible;
                            }
                        }

                        tmpValue = rootNode.GetValue(valuePrefix + FTSettingsReaderWriterConsts.RegistryEntries.NamerEditable);

                        if (tmpValue != null)
                        {
                            bool tmpEditable;

                            if (bool.TryParse(tmpValue.ToString(), out tmpEditable))
                            {
                                layer.editable = tmpEditable;
                            }
                        }
                    }

                    // The result array has at least 256 slots. A stored index above 255 grows it
                    // to index + 1, so index 300 gives 301 slots. A new array starts all null,
                    // which drops what Reset put in the old one. Otherwise the existing array is
                    // kept.
                    int maxLayerIndex = 255;

                    foreach (var existingLayer in existingLayers)
                    {
                        if (existingLayer.Key > maxLayerIndex)
                        {
                            maxLayerIndex = existingLayer.Key;
                        }
                    }

                    if (maxLayerIndex >= option.Value.Length)
                    {
                        option.Value = new FTCircuit.DrawingLayer[maxLayerIndex + 1];
                    }

                    // Only indices found in the registry are overwritten; every other slot keeps
                    // its current content.
                    foreach (var existingLayer in existingLayers)
                    {
                        option.Value[existingLayer.Key] = existingLayer.Value;
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is traced and swallowed. Layers are only assigned at the end, so a
                // failure earlier leaves the reset state.
                Trace.WriteLine("Exception in FTRegistrySettingsReader.Visit(DrawingLayersOption): " + e.Message);
            }
        }
    }

    /// <summary>
    /// SettingsWriter writing to registry
    /// </summary>
    internal class FTRegistrySettingsWriter : RegistrySettingsWriter, ISettingsWriter, IDrawingLayersOptionVisitor
    {
        protected internal FTRegistrySettingsWriter(string registryPathWithinHKCU) :
            base(registryPathWithinHKCU)
        {
        }

        /// <summary>
        /// Rewrites the option's subkey from scratch, writing one group of values per non-default
        /// layer.
        /// </summary>
        public void Visit(DrawingLayersOption option)
        {
            // Without an output key nothing is written.
            if (m_OutputRootNode == null)
            {
                return;
            }

            try
            {
                // The whole subtree is deleted first, so values for layers that are now default or
                // removed do not linger and get read back later.
                if (m_OutputRootNode.OpenSubKey(option.Ident) != null)
                {
                    m_OutputRootNode.DeleteSubKeyTree(option.Ident);
                }

                // The key is recreated even when Value is null, leaving an empty key that the
                // reader turns into a reset option.
                RegistryKey layerNode = m_OutputRootNode.CreateSubKey(option.Ident);

                if (option.Value == null)
                {
                    return;
                }

                var defaultLayer = new FTCircuit.DrawingLayer();

                for (int i = 0; i < option.Value.Length; ++i)
                {
                    var layer = option.Value[i];

                    if (layer == null)
                    {
                        continue;
                    }

                    // A layer equal to a fresh default writes no values at all, so its index never
                    // appears among the value names the reader scans.
                    if (FTCompare.LayerEqual(layer, defaultLayer))
                    {
                        continue;
                    }

                    // Index i becomes the digits that the reader's regex extracts from every value
                    // name of this layer.
                    var valuePrefix = FTSettingsReaderWriterConsts.RegistryEntries.NamerPrefix + i;

                    // Each field is written only when it differs from the default, unless
                    // SaveDefaultValues forces all fields out; the reader falls back to defaults
                    // for absent values.
                    if (SaveDefaultValues || !string.IsNullOrEmpty(layer.description))
                    {
                        layerNode.SetValue(valuePrefix, layer.description);
                    }

                    if (SaveDefaultValues || layer.color.ToArgb() != defaultLayer.color.ToArgb())
                    {
                        // For example, A=255, R=0, G=128, B=0 gives "#FF008000", the form the
                        // reader parses back as hex.
                        layerNode.SetValue(valuePrefix + FTSettingsReaderWriterConsts.RegistryEntries.NamerColor, string.Format(@"#{0:X2}{1:X2}{2:X2}{3:X2}", layer.color.A, layer.color.R, layer.color.G, layer.color.B));
                    }

                    if (SaveDefaultValues || layer.stroke_style != defaultLayer.stroke_style)
                    {
                        layerNode.SetValue(valuePrefix + FTSettingsReaderWriterConsts.RegistryEntries.NamerLineStyle, FT.GetLineStyleText(layer.stroke_style));
                    }

                    if (SaveDefaultValues || layer.stroke_width != defaultLayer.stroke_width)
                    {
                        // Invariant culture keeps the decimal point fixed, matching the reader's
                        // invariant parse.
                        layerNode.SetValue(valuePrefix + FTSettingsReaderWriterConsts.RegistryEntries.NamerPenWidth, layer.stroke_width.ToString(CultureInfo.InvariantCulture));
                    }

                    if (SaveDefaultValues || layer.visible != defaultLayer.visible)
                    {
                        layerNode.SetValue(valuePrefix + FTSettingsReaderWriterConsts.RegistryEntries.NamerVisible, layer.visible);
                    }

                    if (SaveDefaultValues || layer.editable != defaultLayer.editable)
                    {
                        layerNode.SetValue(valuePrefix + FTSettingsReaderWriterConsts.RegistryEntries.NamerEditable, layer.editable);
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in FTRegistrySettingsWriter.Visit(DrawingLayersOption): " + e.Message);
            }
        }
    }

    /// <summary>
    /// SettingsReader reading from xml file or xml stream
    /// </summary>
    internal class FTXmlSettingsReader : XmlSettingsReader, ISettingsReader, IDrawingLayersOptionVisitor, IAutoAttribDisplayOptionVisitor
    {
        protected internal FTXmlSettingsReader(string fileName, Stream stream) :
            base(fileName, stream)
        {
        }

        /// <summary>
        /// Finds the option's node and takes its Visible attribute, which defaults to true. Each
        /// child element is then read as one layer that carries its index in an attribute.
        /// </summary>
        public void Visit(DrawingLayersOption option)
        {
            try
            {
                if (m_InputDocument == null)
                {
                    return;
                }

                XmlNode rootNode = FindValueNode(option);

                if (rootNode == null)
                {
                    return;
                }

                bool tmpVisible = rootNode.GetAttributeAsBool(XmlTags.Visible, true);

                option.Visible = tmpVisible;

                option.Reset();

                var existingLayers = new Dictionary<int, FTCircuit.DrawingLayer>();

                foreach (XmlNode node in rootNode.ChildNodes)
                {
                    var layer = new FTCircuit.DrawingLayer();

                    // A child without a layer index gets -1; it is parsed but then dropped.
                    int itemIndex = node.GetAttributeAsInt(FTSettingsReaderWriterConsts.XmlTags.Layer, -1);

                    // Each attribute falls back to the fresh layer's own value, so attributes the
                    // writer left out because they were default come back as defaults.
                    layer.description = node.GetAttributeAsString(FTSettingsReaderWriterConsts.XmlTags.Description, layer.description);
                    layer.stroke_style = FT.LineStyleParse(node.GetAttributeAsString(FTSettingsReaderWriterConsts.XmlTags.LineStyle, ""), layer.stroke_style);
                    layer.stroke_width = node.GetAttributeAsDouble(FTSettingsReaderWriterConsts.XmlTags.PenWidth, layer.stroke_width);
                    layer.color = node.GetAttributeAsColor(FTSettingsReaderWriterConsts.XmlTags.Color, layer.color);
                    layer.visible = node.GetAttributeAsBool(FTSettingsReaderWriterConsts.XmlTags.Visible, layer.visible);
                    layer.editable = node.GetAttributeAsBool(FTSettingsReaderWriterConsts.XmlTags.Editable, layer.editable);

                    if (itemIndex > -1)
                    {
                        // A duplicate index makes Dictionary.Add throw; the catch below then ends
                        // the read before any layer is placed in the option.
                        existingLayers.Add(itemIndex, layer);
                    }
                }

                // Same sizing as in the registry reader: at least 256 slots, or the highest stored
                // index + 1, and a new array starts all null.
                int maxLayerIndex = 255;

                foreach (var existingLayer in existingLayers)
                {
                    if (existingLayer.Key > maxLayerIndex)
                    {
                        maxLayerIndex = existingLayer.Key;
                    }
                }

                if (maxLayerIndex >= option.Value.Length)
                {
                    option.Value = new FTCircuit.DrawingLayer[maxLayerIndex + 1];
                }

                foreach (var existingLayer in existingLayers)
                {
                    option.Value[existingLayer.Key] = existingLayer.Value;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in FTXmlSettingsReader.Visit(DrawingLayersOption): " + e.Message);
            }
        }

        /// <summary>
        /// Merges entries stored in XML over the values that Reset leaves in the option. Entries
        /// are keyed by designation plus tagIsText, and the option array is rebuilt from the merged
        /// set.
        /// </summary>
        public void Visit(AutoAttribDisplayOption option)
        {
            try
            {
                if (m_InputDocument == null)
                {
                    return;
                }

                XmlNode rootNode = FindValueNode(option);

                if (rootNode == null)
                {
                    return;
                }

                bool tmpVisible = rootNode.GetAttributeAsBool(XmlTags.Visible, true);

                option.Visible = tmpVisible;

                option.Reset();

                // The key joins designation with the bool's text, e.g. "P1" and false gives
                // "P1False", so the same text used as an ident and as a name stays two separate
                // entries.
                var valueDict = new Dictionary<string, FTCircuit.ftCircuit_designationText>(option.Value.Length);

                // Seeded from the reset values so entries absent from the XML survive; a stored
                // entry with the same key replaces its seed.
                foreach (var fcd in option.Value)
                {
                    if (fcd != null)
                    {
                        valueDict[fcd.designation + fcd.tagIsText.ToString()] = fcd;
                    }
                }

                foreach (XmlNode node in rootNode.ChildNodes)
                {
                    var adc = new FTCircuit.ftCircuit_designationText();

                    // The Ident attribute is tried first. If it is missing or empty, the Name
                    // attribute supplies the designation and tagIsText becomes true, mirroring how
                    // the writer picks between the two.
                    adc.designation = node.GetAttribute(FTSettingsReaderWriterConsts.XmlTags.Ident, adc.designation);
                    if (string.IsNullOrEmpty(adc.designation))
                    {
                        adc.designation = node.GetAttribute(FTSettingsReaderWriterConsts.XmlTags.Name, adc.designation);
                        adc.tagIsText = true;
                    }
                    // Tag, position and show each fall back to the new object's value when absent
                    // or unparsable.
                    adc.tag = XMLInOut.ParseStringElement_AppTag(node.GetAttribute(FTSettingsReaderWriterConsts.XmlTags.Tag, ""), adc.tag);
                    adc.pos = XMLInOut.StringToPoint(node.GetAttribute(FTSettingsReaderWriterConsts.XmlTags.DesignationPos, ""), adc.pos);
                    adc.show = node.GetAttributeAsBool(FTSettingsReaderWriterConsts.XmlTags.Show, adc.show);
                    valueDict[adc.designation + adc.tagIsText.ToString()] = adc;
                }

                // The array is rebuilt at the merged count, in the dictionary's enumeration order,
                // not necessarily the order of the original array.
                option.Value = new FTCircuit.ftCircuit_designationText[valueDict.Count];

                int i = 0;

                foreach (FTCircuit.ftCircuit_designationText fcd in valueDict.Values)
                {
                    option.Value[i++] = fcd;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in FTXmlSettingsReader.Visit(AutoAttribDisplayOption): " + e.Message);
            }
        }
    }

    /// <summary>
    /// SettingsWriter writing to xml file or xml stream
    /// </summary>
    internal class FTXmlSettingsWriter : ValdeVan.FluidTools.Config.Base.IO.XmlSettingsWriter, ISettingsWriter, IDrawingLayersOptionVisitor, IAutoAttribDisplayOptionVisitor
    {
        protected internal FTXmlSettingsWriter(string fileName, Stream stream, XmlWriter xmlWriter, XmlWriterSettings xmlWriterSettings, bool doAppend) :
            base(fileName, stream, xmlWriter, xmlWriterSettings, doAppend)
        {
        }

        /// <summary>
        /// Writes a comment carrying the option's ident and type, then the option element, then one
        /// Item child per non-default layer.
        /// </summary>
        public void Visit(DrawingLayersOption option)
        {
            // Elements are created through OwnerDocument, so both it and the root node are
            // required.
            if (m_OutputRootNode == null || m_OutputRootNode.OwnerDocument == null)
            {
                return;
            }

            try
            {
                var idComment = CreateOptionIdentAndTypeInfo(option);

                m_OutputRootNode.AppendChild(m_OutputRootNode.OwnerDocument.CreateComment(idComment));

                // The option element is appended before the null check, so a null Value still
                // yields an empty element that the reader resets to.
                var optionNode = AppendOption(m_OutputRootNode, option.Ident, null, option.Visible);

                if (option.Value == null)
                {
                    return;
                }

                var defaultLayer = new FTCircuit.DrawingLayer();

                for (int i = 0; i < option.Value.Length; ++i)
                {
                    var layer = option.Value[i];

                    if (layer == null)
                    {
                        continue;
                    }

                    if (FTCompare.LayerEqual(layer, defaultLayer))
                    {
                        continue;
                    }

                    var layerNode = m_OutputRootNode.OwnerDocument.CreateElement(XmlTags.Item);

                    // The index is always written, since the reader drops any item without it.
                    layerNode.AddAttribute(FTSettingsReaderWriterConsts.XmlTags.Layer, i);

                    if (SaveDefaultValues || !string.IsNullOrEmpty(layer.description))
                    {
                        layerNode.AddAttribute(FTSettingsReaderWriterConsts.XmlTags.Description, layer.description);
                    }

                    if (SaveDefaultValues || layer.color.ToArgb() != defaultLayer.color.ToArgb())
                    {
                        // Color is written by the AddAttribute extension in its own format and
                        // read back with GetAttributeAsColor.
                        layerNode.AddAttribute(FTSettingsReaderWriterConsts.XmlTags.Color, layer.color);
                    }

                    if (SaveDefaultValues || layer.stroke_style != defaultLayer.stroke_style)
                    {
                        layerNode.AddAttribute(FTSettingsReaderWriterConsts.XmlTags.LineStyle, FT.GetLineStyleText(layer.stroke_style));
                    }

                    if (SaveDefaultValues || layer.stroke_width != defaultLayer.stroke_width)
                    {
                        layerNode.AddAttribute(FTSettingsReaderWriterConsts.XmlTags.PenWidth, layer.stroke_width);
                    }

                    if (SaveDefaultValues || layer.visible != defaultLayer.visible)
                    {
                        layerNode.AddAttribute(FTSettingsReaderWriterConsts.XmlTags.Visible, layer.visible);
                    }

                    if (SaveDefaultValues || layer.editable != defaultLayer.editable)
                    {
                        layerNode.AddAttribute(FTSettingsReaderWriterConsts.XmlTags.Editable, layer.editable);
                    }

                    // Only layers that survived the skips above get an element, so gaps in the
                    // index sequence are expected.
                    optionNode.AppendChild(layerNode);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in FTXmlSettingsWriter.Visit(DrawingLayersOption): " + e.Message);
            }
        }

        /// <summary>
        /// Writes a comment and the option element, then one Item per entry with a designation that
        /// is not marked invisible.
        /// </summary>
        public void Visit(AutoAttribDisplayOption option)
        {
            if (m_OutputRootNode == null || m_OutputRootNode.OwnerDocument == null)
            {
                return;
            }

            try
            {
                var idComment = CreateOptionIdentAndTypeInfo(option);

                m_OutputRootNode.AppendChild(m_OutputRootNode.OwnerDocument.CreateComment(idComment));

                var optionNode = AppendOption(m_OutputRootNode, option.Ident, null, option.Visible);

                if (option.Value == null)
                {
                    return;
                }

                var defaultAdc = new FTCircuit.ftCircuit_designationText();

                foreach (var fcd in option.Value)
                {
                    // Entries with no designation are skipped, since the reader would have no
                    // Ident or Name to key them by.
                    if (fcd == null || string.IsNullOrEmpty(fcd.designation))
                    {
                        continue;
                    }

                    // Invisible entries are not written; after a read they exist only if Reset
                    // supplies them.
                    if (fcd.invisible)
                    {
                        continue;
                    }

                    var autoNode = m_OutputRootNode.OwnerDocument.CreateElement(XmlTags.Item);

                    // Tag is compared against a fresh default entry, as are position and show
                    // below.
                    if (SaveDefaultValues || fcd.tag != defaultAdc.tag)
                    {
                        autoNode.AddAttribute(FTSettingsReaderWriterConsts.XmlTags.Tag, XMLInOut.CreateStringElementFromAppTag(fcd.tag));
                    }
                    // tagIsText picks the Name attribute instead of Ident, which is how the reader
                    // recovers the flag, since the flag itself is never written.
                    if (fcd.tagIsText)
                    {
                        autoNode.AddAttribute(FTSettingsReaderWriterConsts.XmlTags.Name, fcd.designation);
                    }
                    else
                    {
                        autoNode.AddAttribute(FTSettingsReaderWriterConsts.XmlTags.Ident, fcd.designation);
                    }

                    if (SaveDefaultValues || fcd.pos != defaultAdc.pos)
                    {
                        // Position is written as text by PointToString and parsed back by
                        // StringToPoint in the reader.
                        autoNode.AddAttribute(FTSettingsReaderWriterConsts.XmlTags.DesignationPos, XMLInOut.PointToString(fcd.pos));
                    }

                    if (SaveDefaultValues || fcd.show != defaultAdc.show)
                    {
                        autoNode.AddAttribute(FTSettingsReaderWriterConsts.XmlTags.Show, fcd.show);
                    }

                    optionNode.AppendChild(autoNode);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception in FTXmlSettingsWriter.Visit(AutoAttribDisplayOption): " + e.Message);
            }
        }
    }
}
