/*
 * Saves a project to XML, optionally gzip-compressed and encrypted. _f495c_ opens the output,
 * picks a format number for the root element name, and writes project-level attributes. It then
 * calls WriteTreeNode on the root node, which recurses through child nodes. Each node writes its
 * settings, then either embeds each circuit through writefile or writes a reference to the
 * circuit's file. WriteDrawingLayers and WriteDesignationFormat mostly write values that differ
 * from a freshly constructed default, and WritePictureLayer writes one graphics layer with its
 * primitives and connectors. All of them write through the shared output writer, and is_compressed
 * is set before the nested writers run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Runtime;
using System.Text.RegularExpressions;
using System.Xml;

namespace FTLib
{
	public partial class XMLInOut
	{
		/// <summary>
		/// Writes the layer-settings element with a fixed type attribute, then one child for each
		/// layer that differs from a default DrawingLayer. Any exception while writing attributes
		/// or children is swallowed, so the outer element is still closed at the end.
		/// </summary>
		private void WriteDrawingLayers(FTCircuit.LayerSettings layers)
		{
			WriteStartElem(_f459a_);
			WriteStringAttribute(_f4576_, _f462b_);
			try
			{
				// Layer 1 is the default for new objects, so it is left out and a reader must
				// assume it when the attribute is missing.
				if (layers.new_object_layer != 1)
				{
					XMLWriteAttribute(_f4585_, layers.new_object_layer);
				}
				if (!layers._f2da1_)
				{
					XMLWriteAttribute(_f4632_, false);
				}
				if (layers._f1ae6_)
				{
					XMLWriteAttribute(_f4648_, true);
				}
				if (!layers._f2da2_)
				{
					XMLWriteAttribute(_f4626_, false);
				}
				// Baseline for skipping layers: a layer equal to a new DrawingLayer gets no child
				// element at all, so a missing index means a default layer.
				FTCircuit.DrawingLayer defaultLayer = new FTCircuit.DrawingLayer();
				for (int i = 0; i < layers.Layers.Length; i++)
				{
					FTCircuit.DrawingLayer layerInfo = ((layers.Layers != null) ? layers.Layers[i] : null);
					if (layerInfo != null && !FTCompare.LayerEqual(layerInfo, defaultLayer))
					{
						WriteStartElem(_f462c_);
						// The array index identifies the layer; if only the fourth layer was
						// changed, the output holds one child whose value is "3".
						WriteStringAttribute(_f45cf_, i.ToString());
						if (!string.IsNullOrEmpty(layerInfo.description))
						{
							WriteStringAttribute(_f45ee_, layerInfo.description);
						}
						if (!layerInfo.editable)
						{
							XMLWriteAttribute(_f462e_, layerInfo.editable);
						}
						if (!layerInfo.visible)
						{
							XMLWriteAttribute(_f462f_, layerInfo.visible);
						}
						// A stroke width of -1, STY_NO_VALUE and a transparent colour act as "not
						// set" markers, and each of them omits its attribute.
						if (!FTCompare.IsEqual(layerInfo.stroke_width, -1f))
						{
							XMLWriteAttribute(_f4547_, layerInfo.stroke_width);
						}
						if (layerInfo.stroke_style != LineStyle.STY_NO_VALUE)
						{
							XMLWriteAttribute(_f4550_, layerInfo.stroke_style);
						}
						if (!FTCompare.ColorEqual(layerInfo.color, Color.Transparent))
						{
							XMLWriteAttribute(_f4548_, layerInfo.color);
						}
						output.WriteEndElement();
					}
				}
			}
			catch
			{
			}
			output.WriteEndElement();
		}

		/// <summary>
		/// Writes one graphics layer: its name and optional flags, hatching, animation and clipping
		/// attributes, then its primitives and connectors. As a side effect it records each
		/// connector's 1-based index in the caller's connectorIndices dictionary.
		/// </summary>
		private void WritePictureLayer(bool only_symbol_graphics, bool save_selection_flag, Dictionary<string, int> bin_ref, Dictionary<long, int> connectorIndices, FTComponent.ComponentGraphics.GraphicsLayer layer)
		{
			WriteStartElem(_f458c_);
			WriteStringAttribute(_f45cf_, layer.name);
			if (!string.IsNullOrEmpty(layer.description))
			{
				WriteStringAttribute(_f4612_, layer.description);
			}
			if (layer._f36da_)
			{
				XMLWriteAttribute(_f4663_, value: true);
			}
			// A non-null Hatching is marked with a true flag, and each hatching field is written
			// only when it differs from a new HatchingOptions.
			if (layer.Hatching != null)
			{
				XMLWriteAttribute(_f46dd_, value: true);
				FTComponent.ComponentGraphics.GraphicsLayer.HatchingOptions defaults = new FTComponent.ComponentGraphics.GraphicsLayer.HatchingOptions();
				if (!FTCompare.IsEqual(defaults.angle, layer.Hatching.angle))
				{
					XMLWriteAttribute(_f46de_, layer.Hatching.angle);
				}
				if (!FTCompare.ColorEqual(defaults.col, layer.Hatching.col))
				{
					XMLWriteAttribute(_f46df_, layer.Hatching.col);
				}
				if (!FTCompare.IsEqual(defaults.spacing, layer.Hatching.spacing))
				{
					XMLWriteAttribute(_f46e0_, layer.Hatching.spacing);
				}
				if (defaults.style != layer.Hatching.style)
				{
					XMLWriteAttribute(_f46e1_, layer.Hatching.style);
				}
				if (!FTCompare.IsEqual(defaults.thickness, layer.Hatching.thickness))
				{
					XMLWriteAttribute(_f46e2_, layer.Hatching.thickness);
				}
				if (defaults._f1213_ != layer.Hatching._f1213_)
				{
					XMLWriteAttribute(_f471e_, layer.Hatching._f1213_);
				}
				if (defaults._f1214_ != layer.Hatching._f1214_)
				{
					XMLWriteAttribute(_f471f_, layer.Hatching._f1214_);
				}
				// The five values below are written only when this flag is set; otherwise they are
				// dropped even if they are not defaults.
				if (layer.Hatching._f35f0_)
				{
					XMLWriteAttribute(_f4718_, value: true);
					if (!FTCompare.IsEqual(defaults._f35ec_, layer.Hatching._f35ec_))
					{
						XMLWriteAttribute(_f4719_, layer.Hatching._f35ec_);
					}
					if (!FTCompare.ColorEqual(defaults._f35ed_, layer.Hatching._f35ed_))
					{
						XMLWriteAttribute(_f471a_, layer.Hatching._f35ed_);
					}
					if (!FTCompare.IsEqual(defaults._f35eb_, layer.Hatching._f35eb_))
					{
						XMLWriteAttribute(_f471b_, layer.Hatching._f35eb_);
					}
					if (defaults._f35ee_ != layer.Hatching._f35ee_)
					{
						XMLWriteAttribute(_f471c_, layer.Hatching._f35ee_);
					}
					if (!FTCompare.IsEqual(defaults._f35ef_, layer.Hatching._f35ef_))
					{
						XMLWriteAttribute(_f471d_, layer.Hatching._f35ef_);
					}
				}
			}
			if (layer.Animations != null)
			{
				// Each animation channel is written as a variable/multiplier pair only when the
				// variable is non-empty and the multiplier is non-zero. ScaleX with a multiplier
				// of 0 is left out entirely, even if it names a variable.
				if (!string.IsNullOrEmpty(layer.Animations.ScaleX._f35e8_) && !FTCompare.IsZero(layer.Animations.ScaleX.Multiplier))
				{
					WriteStringAttribute("pic-var-sx", layer.Animations.ScaleX._f35e8_);
					XMLWriteAttribute("multiplier-sx", layer.Animations.ScaleX.Multiplier);
				}
				if (!string.IsNullOrEmpty(layer.Animations.ScaleY._f35e8_) && !FTCompare.IsZero(layer.Animations.ScaleY.Multiplier))
				{
					WriteStringAttribute("pic-var-sy", layer.Animations.ScaleY._f35e8_);
					XMLWriteAttribute("multiplier-sy", layer.Animations.ScaleY.Multiplier);
				}
				if (!string.IsNullOrEmpty(layer.Animations.Rotation._f35e8_) && !FTCompare.IsZero(layer.Animations.Rotation.Multiplier))
				{
					WriteStringAttribute("pic-var-rot", layer.Animations.Rotation._f35e8_);
					XMLWriteAttribute("multiplier-rot", layer.Animations.Rotation.Multiplier);
				}
				if (!string.IsNullOrEmpty(layer.Animations._f35e9_._f35e8_) && !FTCompare.IsZero(layer.Animations._f35e9_.Multiplier))
				{
					WriteStringAttribute("pic-var-ox", layer.Animations._f35e9_._f35e8_);
					XMLWriteAttribute("multiplier-ox", layer.Animations._f35e9_.Multiplier);
				}
				if (!string.IsNullOrEmpty(layer.Animations._f35ea_._f35e8_) && !FTCompare.IsZero(layer.Animations._f35ea_.Multiplier))
				{
					WriteStringAttribute("pic-var-oy", layer.Animations._f35ea_._f35e8_);
					XMLWriteAttribute("multiplier-oy", layer.Animations._f35ea_.Multiplier);
				}
			}
			if (!FTCompare.IsZero(layer.reference_x))
			{
				XMLWriteAttribute(_f4586_, layer.reference_x);
			}
			if (!FTCompare.IsZero(layer.reference_y))
			{
				XMLWriteAttribute(_f4587_, layer.reference_y);
			}
			if (!layer.visible)
			{
				XMLWriteAttribute(_f462f_, layer.visible);
			}
			// The clipping rectangle is written only when both width and height are positive, so a
			// zero-size rectangle stands for no clipping.
			if (layer._fea8_.Width > 0.0 && layer._fea8_.Height > 0.0)
			{
				XMLWriteAttribute("clipping-x", layer._fea8_.X);
				XMLWriteAttribute("clipping-y", layer._fea8_.Y);
				XMLWriteAttribute("clipping-w", layer._fea8_.Width);
				XMLWriteAttribute("clipping-h", layer._fea8_.Height);
			}
			// Outside symbol-only mode, two values whose default is 1 are written. In symbol-only
			// mode those are skipped and connectors are renumbered instead.
			if (!only_symbol_graphics)
			{
				if (!FTCompare.IsEqual(layer._f247_, 1f))
				{
					XMLWriteAttribute(_f4588_, layer._f247_);
				}
				if (!FTCompare.IsEqual(layer._f248_, 1f))
				{
					XMLWriteAttribute(_f4589_, layer._f248_);
				}
			}
			else if (layer._f36d1_ != null)
			{
				int number = 1;
				foreach (FTConnector connector in layer._f36d1_)
				{
					// This changes the live connector objects: names become "1", "2", … in array
					// order, and those names are what the variable table below maps IDs to.
					connector.name = number.ToString();
					number++;
				}
			}
			if (layer.Primitives != null && layer.Primitives.Length != 0)
			{
				Hashtable variableTable = null;
				// The ID-to-name table is built only in symbol-only mode; otherwise
				// XMLWriteLayerItem receives null.
				if (only_symbol_graphics && layer._f36d1_ != null)
				{
					variableTable = new Hashtable(layer._f36d1_.Length);
					foreach (FTConnector connector in layer._f36d1_)
					{
						// Hashtable.Add throws on a repeated connector ID, which would abort this
						// layer's write.
						variableTable.Add(connector.ID, connector.name);
					}
				}
				foreach (FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive elements in layer.Primitives)
				{
					XMLWriteLayerItem(elements, bin_ref, variableTable);
				}
			}
			if (layer._f36d1_ != null)
			{
				// Numbering restarts at 1 in the same array order as the renaming above, so in
				// symbol-only mode each connector's name matches its written index.
				int connectorNumber = 1;
				foreach (FTConnector connector in layer._f36d1_)
				{
					// The indexer overwrites rather than throws, so a repeated ID keeps the last
					// index given to it.
					connectorIndices[connector.ID] = connectorNumber;
					write_connector(connector, connectorNumber++, save_selection_flag);
				}
			}
			output.WriteEndElement();
		}

		/// <summary>
		/// Writes nothing when the format equals a new DesignationFormat. Otherwise the inherit and
		/// fluidic flags are always written, and the other flags only when they differ from a
		/// default instance.
		/// </summary>
		private void WriteDesignationFormat(DesignationFormat format)
		{
			if (!format.Equals(new DesignationFormat()))
			{
				WriteStartElem(_f4534_);
				XMLWriteAttribute(_f4626_, format.inherit);
				if (!string.IsNullOrEmpty(format.fluidic))
				{
					WriteStringAttribute(_f452b_, format.fluidic);
				}
				if (!string.IsNullOrEmpty(format.electric))
				{
					WriteStringAttribute(_f452c_, format.electric);
				}
				if (!string.IsNullOrEmpty(format.utility))
				{
					WriteStringAttribute(_f4533_, format.utility);
				}
				DesignationFormat designationFormat = new DesignationFormat();
				XMLWriteAttribute(_f4627_, format.flag_fluidic);
				if (format.flag_electric != designationFormat.flag_electric)
				{
					XMLWriteAttribute(_f4628_, format.flag_electric);
				}
				if (format.flag_utility != designationFormat.flag_utility)
				{
					XMLWriteAttribute(_f4629_, format.flag_utility);
				}
				if (format.flag_free != designationFormat.flag_free)
				{
					XMLWriteAttribute(_f462a_, format.flag_free);
				}
				if (format.no_brackets != designationFormat.no_brackets)
				{
					XMLWriteAttribute(_f474b_, format.no_brackets);
				}
				output.WriteEndElement();
			}
		}

		/// <summary>
		/// Uses false, null and true for the three trailing options of the fuller overload.
		/// </summary>
		public bool writefile(string filename, FTCircuit circuit, string basePath, bool only_symbol_graphics, bool compress_file)
		{
			return writefile(filename, circuit, basePath, only_symbol_graphics, compress_file, false, null, true);
		}

		/// <summary>
		/// Writes one tree node and recurses into its children. count is shared by reference across
		/// the whole recursion for progress reporting. The result is false if any embedded circuit,
		/// any child node, or this node's writing fails.
		/// </summary>
		private bool WriteTreeNode(FTTreeNode tree, string basePath, bool embedCircuits, bool compress_file, CProgressDialog.SetProgressBarValueDelegate set_progress_val, int totalCircuits, ref int count)
		{
			bool result = true;
			try
			{
				// In this mode, a node that fails the _f4204_ check is skipped with its circuits
				// and children, and still counts as success.
				if (SharedResources.OptionFlag3 && !FTTreeNode._f4204_(tree))
				{
					return true;
				}
				is_compressed = compress_file;
				WriteStartElem(_f459a_);
				WriteStringAttribute(_f4576_, _f4613_);
				if (tree.Circuits != null)
				{
					output.WriteAttributeString(_f4617_, tree.Circuits.Count.ToString());
				}
				if (tree.AllCircuits != null)
				{
					output.WriteAttributeString(_f4618_, tree.AllCircuits.Count.ToString());
				}
				if (SharedResources.OptionFlag3)
				{
					// The translation overwrites tree.text in the model itself, not just the
					// written value.
					tree.text = SharedResources.TransLang(tree.text, SharedResources.language_program);
				}
				output.WriteAttributeString(_f45ee_, tree.text);
				// When _f475d_ is set, every node setting below is skipped and only circuits and
				// child nodes are written.
				if (!_f475d_)
				{
					if (tree._f2e39_ != FTCircuit.CircuitConnectionStyle.None || !tree._f2e3a_)
					{
						WriteStartElem(_f4667_);
						if (tree._f2e39_ != FTCircuit.CircuitConnectionStyle.None)
						{
							XMLWriteAttribute(_f4722_, tree._f2e39_);
						}
						if (!tree._f2e3a_)
						{
							XMLWriteAttribute(_f4723_, tree._f2e3a_);
						}
						output.WriteEndElement();
					}
					WriteStartElem(_f46ac_);
					// The written value is 1.5 × _fea7_ converted by mm2Length using the unit
					// written next.
					XMLWriteAttribute(_f46ae_, FTConvert.mm2Length(1.5 * tree._fea7_, tree._f2e3d_));
					XMLWriteAttribute(_f4685_, tree._f2e3d_);
					if (tree._f2e3e_)
					{
						XMLWriteAttribute(_f4626_, value: true);
					}
					output.WriteEndElement();
					// The comment records a conversion: with _fea7_ = 1 the first figure is 0.25 /
					// 1.5 ≈ 0.1667. 0.0098425197 is 0.25 mm divided by 25.4 mm per inch.
					output.WriteComment(string.Format(number_format, "Unit conversion: 1 = {0} M = {1} mm = {2} in", 0.25 / (1.5 * tree._fea7_), 0.25, 0.0098425197));
					// The element is written when the flag is false or the collection has items,
					// but the items are written only when the flag is false. So a true flag with
					// items yields an empty element.
					if (!tree._f2d2f_ || (tree._f2d2e_ != null && tree._f2d2e_.Count > 0))
					{
						WriteStartElem(_f472c_);
						if (!tree._f2d2f_)
						{
							XMLWriteAttribute(_f4626_, tree._f2d2f_);
						}
						if (!tree._f2d2f_)
						{
							_f4939_(tree._f2d2e_);
						}
						output.WriteEndElement();
					}
					if (tree._f2e2d_ != null && (!string.IsNullOrEmpty(tree._f2e2d_.file_name) || tree._f2e2d_.is_inherited))
					{
						WriteStartElem(_f4619_);
						if (!string.IsNullOrEmpty(tree._f2e2d_.file_name))
						{
							// File names on this node and its circuits pass through _f4911_ with
							// basePath before being written.
							WriteStringAttribute(_f459d_, _f4911_(tree._f2e2d_.file_name, basePath));
						}
						if (tree._f2e2d_.is_inherited)
						{
							XMLWriteAttribute(_f4626_, value: true);
						}
						output.WriteEndElement();
					}
					WriteDesignationFormat(tree._f2d23_);
					// The checks are for null only, so an empty string still makes the element
					// appear and is written as an empty attribute.
					if (tree._f125e_ != null || tree._f1260_ != null || tree._f125f_ != null)
					{
						WriteStartElem(_f4603_);
						if (tree._f125e_ != null)
						{
							WriteStringAttribute(_f4604_, tree._f125e_);
						}
						if (tree._f1260_ != null)
						{
							WriteStringAttribute(_f4605_, tree._f1260_);
						}
						if (tree._f125f_ != null)
						{
							WriteStringAttribute(_f4607_, tree._f125f_);
						}
						if (!tree._f2d25_)
						{
							XMLWriteAttribute(_f4746_, tree._f2d25_);
						}
						if (tree._f2d26_)
						{
							XMLWriteAttribute(_f4747_, tree._f2d26_);
						}
						output.WriteEndElement();
					}
					if (tree._f2273_ != null)
					{
						WriteStartElem(_f4535_);
						WriteStringAttribute(_f4536_, tree._f2273_);
						if (tree._f24fb_)
						{
							XMLWriteAttribute(_f4602_, tree._f24fb_);
						}
						output.WriteEndElement();
					}
					WriteDrawingLayers(tree.DrawingLayers);
					if (!string.IsNullOrEmpty(tree._f2275_))
					{
						WriteStartElem(_f4690_);
						WriteStringAttribute(_f45cf_, tree._f2275_);
						output.WriteEndElement();
					}
					if (!string.IsNullOrEmpty(tree._f2276_))
					{
						WriteStartElem(_f4691_);
						WriteStringAttribute(_f45cf_, tree._f2276_);
						output.WriteEndElement();
					}
					if (!string.IsNullOrEmpty(tree._f2277_))
					{
						WriteStartElem(_f4692_);
						WriteStringAttribute(_f459d_, _f4911_(tree._f2277_, basePath));
						output.WriteEndElement();
					}
					// Only non-inherited attributes are written, so the container element can be
					// empty when every attribute is inherited.
					if (tree.UserAttributes != null)
					{
						WriteStartElem(_f45fb_);
						foreach (FTComponent.ComponentAttribute attribute in tree.UserAttributes)
						{
							if (!attribute.inherited)
							{
								XMLWriteUserAttribute(attribute, false);
							}
						}
						output.WriteEndElement();
					}
				}
				if (tree.Circuits != null)
				{
					foreach (FTCircuit circuit in tree.Circuits)
					{
						// count goes up only when a progress callback exists, and a report is sent
						// every tenth circuit. With 50 circuits, reports come at circuits 1, 11,
						// 21… as 2%, 22%, 42%.
						if (set_progress_val != null)
						{
							if (count++ % 10 == 0)
							{
								set_progress_val((totalCircuits >= 1) ? (count * 100 / totalCircuits) : 0);
							}
						}
						if (embedCircuits)
						{
							// Hidden circuits are dropped only when embedding; the reference
							// branch below still writes them, with the visibility flag set to
							// false.
							if (SharedResources.OptionFlag3 && circuit._f2da6_._f2da4_)
							{
								continue;
							}
							if (SharedResources.OptionFlag3)
							{
								circuit.description = SharedResources.TransLang(circuit.description, SharedResources.language_program);
							}
							WriteStartElem(_f4614_);
							if (circuit.file_name != null && circuit.file_name.Length > 0)
							{
								// In this mode only the bare file name is written, with every
								// underscore-plus-one-digit removed: "Pump_2.ext" becomes
								// "Pump.ext" and "Valve_12.ext" becomes "Valve2.ext".
								if (_f475e_)
								{
									string fileName = Path.GetFileName(circuit.file_name);
									if (fileName.Contains("_"))
									{
										fileName = Regex.Replace(fileName, "_\\d", "");
									}
									output.WriteAttributeString(_f45ee_, fileName);
								}
								else
								{
									output.WriteAttributeString(_f45ee_, _f4911_(circuit.file_name, basePath));
								}
							}
							XMLWriteAttribute(_f45d0_, circuit.ID);
							if (circuit._f2da6_._f2da4_)
							{
								XMLWriteAttribute(_f462f_, value: false);
							}
							// The circuit is written through the public writefile overload with a
							// null file name. A failure marks the result false but the loop goes
							// on with the remaining circuits.
							if (!writefile(null, circuit, basePath, only_symbol_graphics: false, compress_file))
							{
								result = false;
							}
							output.WriteEndElement();
						}
						else if (circuit.file_name != null)
						{
							// Without embedding, only circuits that have a file name get a
							// reference element; the others are silently omitted.
							WriteStartElem(_f4616_);
							output.WriteAttributeString(_f459d_, _f4911_(circuit.file_name, basePath));
							if (circuit._f2da6_._f2da4_)
							{
								XMLWriteAttribute(_f462f_, value: false);
							}
							output.WriteEndElement();
						}
					}
				}
				if (tree.TreeNodes != null)
				{
					foreach (FTTreeNode childNode in tree.TreeNodes)
					{
						// The same ref counter is passed down, so progress percentages cover the
						// whole tree rather than restarting at each node.
						if (!WriteTreeNode(childNode, basePath, embedCircuits, compress_file, set_progress_val, totalCircuits, ref count))
						{
							result = false;
						}
					}
				}
				output.WriteEndElement();
			}
			catch
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Saves the project file and returns true only if every step and the optional read-back
		/// check succeed. It returns false for a null project, a null file name, a read-only
		/// existing file, or any exception. On success it stores the file's write time on the
		/// project.
		/// </summary>
		public bool _f495c_(string filename, FTProject prj, bool compress_file, CProgressDialog.SetProgressBarValueDelegate set_progress_val)
		{
			if (prj == null)
			{
				return false;
			}
			bool embedCircuits = prj._f1de1_;
			bool encrypt = false;
			// Asks the runtime to compact the large object heap during the next collection, then
			// forces that collection before writing starts.
			GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
			GC.Collect();
			if (SharedResources.SaveMode1 && filename != null)
			{
				// SaveMode2 is checked after SaveMode1, so when both are set the password from
				// DerivedKey2 is the one kept.
				prj._f4252_.password = SharedResources.DerivedKey1;
			}
			if (SharedResources.SaveMode2 && filename != null)
			{
				prj._f4252_.password = SharedResources.DerivedKey2;
			}
			if (filename != null && prj._f4252_.password != null && prj._f4252_.password.Length > 0)
			{
				// A non-empty password forces both compression and encryption.
				encrypt = (compress_file = true);
			}
			is_compressed = compress_file;
			XmlWriterSettings settings = new XmlWriterSettings
			{
				Indent = true
			};
			bool result = true;
			try
			{
				FileStream fileStream = null;
				AesCryptoHashStream cryptoStream = null;
				GZipStream gZipStream = null;
				if (filename != null)
				{
					// An existing read-only file is refused without writing. For other files the
					// attributes are reset to Normal, and a failure to reset them is ignored.
					if (File.Exists(filename))
					{
						if ((File.GetAttributes(filename) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
						{
							return false;
						}
						try
						{
							File.SetAttributes(filename, FileAttributes.Normal);
						}
						catch
						{
						}
					}
					if (compress_file)
					{
						// FileMode.Create truncates an existing file. With a password, the data
						// goes XML, then gzip, then encryption, then the file, after the header
						// bytes written in plain form.
						fileStream = new FileStream(filename, FileMode.Create);
						if (encrypt)
						{
							fileStream.Write(SharedResources.EncryptedFileHeader, 0, SharedResources.EncryptedFileHeader.Length);
							cryptoStream = CreateCryptoStream(fileStream, prj._f4252_.password);
							gZipStream = new GZipStream(cryptoStream.cs, CompressionMode.Compress, leaveOpen: true);
						}
						else
						{
							gZipStream = new GZipStream(fileStream, CompressionMode.Compress, leaveOpen: true);
						}
					}
					// Uncompressed output is written straight to the path, and no stream variables
					// are created.
					output = (compress_file ? XmlWriter.Create(gZipStream, settings) : XmlWriter.Create(filename, settings));
					output.WriteStartDocument();
					// The first matching flag in this chain sets the number, so a project with
					// both _f2e7b_ and _f2e85_ gets 6. The number is then raised if _f2e89_
					// requires more: flags giving 8 with a requirement of 11 produce 11.
					int formatVersion = 2;
					if (prj._f3252_)
					{
						formatVersion = 15;
					}
					else if (prj._f2e8e_)
					{
						formatVersion = 14;
					}
					else if (prj._f2e8d_)
					{
						formatVersion = 13;
					}
					else if (prj._f2e8f_)
					{
						formatVersion = 12;
					}
					else if (prj._f2e8c_)
					{
						formatVersion = 11;
					}
					else if (prj._f427b_ || prj._f2e8b_)
					{
						formatVersion = 10;
					}
					else if (prj._f2e90_ || prj._f2e91_)
					{
						formatVersion = 9;
					}
					else if (prj._f2e88_ || prj._f2e87_ || prj._f2e86_)
					{
						formatVersion = 8;
					}
					else if (prj._f2e85_)
					{
						formatVersion = 6;
					}
					else if (prj._f2e81_)
					{
						formatVersion = 5;
					}
					else if (prj._f2e7c_)
					{
						formatVersion = 4;
					}
					else if (prj._f2e7b_)
					{
						formatVersion = 3;
					}
					int requiredVersion = prj._f2e89_(_f12fb_);
					if (requiredVersion > formatVersion)
					{
						formatVersion = requiredVersion;
					}
					// The root element's name is the prefix followed by the chosen number, for
					// example the prefix plus "11".
					WriteStartElem(_f4593_ + formatVersion);
					if (!string.IsNullOrEmpty(program_name))
					{
						WriteStringAttribute(_f4596_, program_name);
					}
					if (!string.IsNullOrEmpty(file_version))
					{
						WriteStringAttribute(_f4597_, file_version);
					}
					if (!string.IsNullOrEmpty(SharedResources.StatusText))
					{
						WriteStringAttribute(_f4598_, SharedResources.StatusText);
					}
					if (prj._f4257_)
					{
						XMLWriteAttribute(_f473a_, value: true);
					}
					// Each of these three attributes is written only for one enum member, as a
					// fixed number; every other member leaves the attribute out.
					if (prj._feab_ == FTTreeNode._f129c_.LEFT)
					{
						XMLWriteAttribute(_f4748_, 0);
					}
					if (prj._feac_ == FTTreeNode._f129c_.RIGHT)
					{
						XMLWriteAttribute(_f4749_, 1);
					}
					if (prj._fead_ == FTTreeNode._f129c_.LEFT)
					{
						XMLWriteAttribute(_f474a_, 0);
					}
					if (prj._f4251_)
					{
						XMLWriteAttribute(_f473f_, value: true);
					}
					if (SharedResources.SaveMode2)
					{
						WriteDateTime(_f4724_, prj._f2e29_);
					}
					if (prj.use_prefix)
					{
						WriteStringAttribute(_f4739_, prj.prefix_char.ToString());
					}
					WriteDatabaseID(filename);
					if (prj.PosNoProvider != null && !prj.PosNoProvider.HasDefaultSettings())
					{
						try
						{
							ValdeVan.FluidTools.FlexList.Base.PositionNumbers.StaticPosNoSerializer staticPosNoSerializer = new ValdeVan.FluidTools.FlexList.Base.PositionNumbers.StaticPosNoSerializer();
							staticPosNoSerializer.WriteTo(prj.PosNoProvider, output);
						}
						catch
						{
						}
					}
					if (prj._f4252_ != null)
					{
						// The total from AllCircuits is the progress denominator; 0 makes
						// WriteTreeNode report 0% instead of dividing by zero.
						int count = ((prj._f4252_.AllCircuits != null) ? prj._f4252_.AllCircuits.Count : 0);
						int progressCount = 0;
						// Circuit paths are passed to _f4911_ with the directory of the output
						// file.
						if (!WriteTreeNode(prj._f4252_, Path.GetDirectoryName(filename), embedCircuits, compress_file, set_progress_val, count, ref progressCount))
						{
							result = false;
						}
					}
					output.WriteEndElement();
					output.WriteEndDocument();
					output.Flush();
					output.Close();
					// The XML writer is closed first, then gzip so its trailer reaches the stream
					// below, then encryption, then the file. The gzip stream was opened with
					// leaveOpen, so the file stream must be closed here explicitly.
					if (compress_file)
					{
						gZipStream?.Close();
						gZipStream?.Dispose();
						cryptoStream?.Close();
						cryptoStream?.Dispose();
						fileStream.Close();
					}
					if (filename != null && File.Exists(filename))
					{
						DateTime lastWriteTimeUtc = File.GetLastWriteTimeUtc(filename);
						// The last write time is stored on the project as a Windows file time.
						prj._f1de0_ = lastWriteTimeUtc.ToFileTime();
						if (SharedResources.VerifyFileWrite)
						{
							try
							{
								// The check reads the file back with the same password; content
								// under 100 bytes is a failure.
								byte[] content = _f4779_(filename, prj._f4252_.password);
								if (content == null || content.Length < 100)
								{
									return false;
								}
								// 62 is ASCII '>', so the check requires the decoded content to
								// end with the closing tag.
								if (content[content.Length - 1] != 62)
								{
									result = false;
								}
							}
							catch
							{
								result = false;
							}
						}
					}
					return result;
				}
			}
			catch
			{
				// An exception closes the writer if one exists and falls through to return false.
				output?.Close();
			}
			return false;
		}
	}
}
