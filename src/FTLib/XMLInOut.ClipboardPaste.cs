/*
 * Converts circuit objects to and from an XML form: it reads pasted objects from the clipboard and
 * writes component and connector label data, connector elements and connection routes through the
 * shared `output` writer. The paste reader parses clipboard text through the shared `input` reader
 * and returns one of three kinds of result, depending on which marker text the clipboard holds.
 * The writers expect `output` to be open and positioned inside a parent element; each one opens
 * its own elements and closes them before returning. `_f492a_` gives every connector a key in the
 * form "layer.number", and `XMLWriteCircuit` uses those keys to name both ends of a connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.OleDb;
using System.Xml;
using System.Text;
using FTIdent;
using System.Xml.Xsl;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Drawing.Design;
using System.Drawing;

namespace FTLib {
public partial class XMLInOut
{
	/// <summary>
	/// Returns null when the clipboard has no data in the expected format or holds fewer than five
	/// characters. Any exception during parsing is swallowed, and the list built up to that point
	/// is returned, which may be empty.
	/// </summary>
	public ArrayList _f4922_ () {
		if (!XMLClipboardHasData())
			return null;
		ArrayList arrayList = new ArrayList ();
		try {
			string xmlText = (string) Clipboard.GetData (FTClipBoardDataFormat);
			if (xmlText == null || xmlText.Length < 5)
				return null;
			// A new reader over the clipboard text is created only when the text starts with an
			// XML declaration. Otherwise the loop runs on whatever `input` already holds.
			if (xmlText.StartsWith ("<?xml", StringComparison.OrdinalIgnoreCase)) {
				StringReader stringReader = new StringReader (xmlText);
				input = XmlReader.Create (stringReader);
			}

			try {
				// The outer loop finds the first element accepted by IsFT2Tag and then walks that
				// element's direct children. The first end tag at either level stops the walk.
				while (input.Read ()) {
					if (input.NodeType == XmlNodeType.Element && IsFT2Tag ()){
						while (input.Read ()) {
							if (input.NodeType == XmlNodeType.Element) {
								// Elements that don't match this name and kind are skipped whole
								// by SkipElement, so the loop stays at the same depth.
								if (input.Name == _f459a_ && ReadString (_f4576_, "") == _f45ce_) {
									// The marker strings are looked for in the raw text rather
									// than in the parsed tree. The first marker pastes a whole
									// circuit, the second pastes one set of component graphics,
									// and any other text pastes loose primitives and connectors.
									if (xmlText.Contains (_f458d_)) {
										FTCircuit circuit_from_clip = Import_FT2(null, null);
										if (circuit_from_clip == null)
											return null;
										arrayList.AddRange (circuit_from_clip.Components);
										// The circuit is only a carrier for its components, so its
										// file name is cleared before the components are handed
										// back.
										circuit_from_clip.file_name = "";
										return arrayList;
									} else if (xmlText.Contains (_f458c_)) {
										List<_s5b_> parts = new List<_s5b_> ();
										Dictionary<string, string> mappings = new Dictionary<string, string> ();
										Dictionary<string, string> mappings2 = new Dictionary<string, string> ();
										FTComponent.ComponentGraphics graphics = _f4800_ (parts, mappings, mappings2);
										arrayList.Add (graphics);
										return arrayList;
									} else {
										FTComponent.ComponentGraphics cg = new FTComponent.ComponentGraphics ();
										// The placeholder layer name shows afterwards whether
										// `_f47e8_` renamed the layer while reading. The layer
										// object itself is returned only when it was renamed.
										FTComponent.ComponentGraphics.GraphicsLayer l = cg.AddLayer ("tmp$$$");
										List<_s5b_> partsList = new List<_s5b_> ();

										_f47e8_ (cg, l, partsList, null, null);

										ArrayList cns = new ArrayList ();

										if (l._f36d1_ != null)
											foreach (FTConnector cn1 in l._f36d1_) {
												// Each connector is cloned. The first primitive
												// whose `_f3fc_` holds the old connector ID is
												// pointed at the clone. For example, a primitive
												// holding 17 gets the clone's new ID, so the
												// returned primitives refer to the returned
												// connectors.
												FTConnector cn = cn1.Clone (true);

												if (l.get_prim_count > 0) {
													for (int i = 0; i < l.Primitives.Length; i++) {
														if (l.Primitives[i]._f3fc_ == cn1.ID) {
															l.Primitives[i]._f3fc_ = cn.ID;
															break;
														}
													}
												}
												cns.Add (cn);
											}

										// Items are added in this order: the renamed layer (if
										// any), then its primitives, then the cloned connectors.
										if (l.name != "tmp$$$")
											arrayList.Add (l);
										if (l.Primitives != null)
											arrayList.AddRange (l.Primitives);

										arrayList.AddRange (cns);
									}
								} else
									SkipElement ();
							} else if (input.NodeType == XmlNodeType.EndElement)
								break;
						}
					} else {
						if (input.NodeType == XmlNodeType.EndElement)
							break;
					}
				}
			} finally {
				// The reader is closed and cleared even when a return happens inside the loop, so
				// a later call never reuses a finished reader.
				input.Close ();
				input = null;
			}
		} catch {
		}
		return arrayList;
	}

	/// <summary>
	/// Copies the first `bytes` bytes of the double array. For example, 24 bytes hold the first
	/// three doubles. Buffer.BlockCopy throws if `bytes` is larger than the array's size in bytes.
	/// </summary>
	byte[] _f4924_ (double[] array, int bytes) {
		byte[] stream = new byte[bytes];

		Buffer.BlockCopy (array, 0, stream, 0, bytes);

		return stream;
	}

	/// <summary>
	/// offset and count are counted in doubles. offset 2 and count 3 copy bytes 16 to 39. Each
	/// value is then passed through CorrectForXmlImprecision.
	/// </summary>
	double[] _f4925_ (byte[] buffer, int count, int offset) {
		double[] buff = new double[count];

		// The source buffer must hold at least (offset + count) * 8 bytes, or Buffer.BlockCopy
		// throws an ArgumentException.
		Buffer.BlockCopy (buffer, offset * 8, buff, 0, count * 8);

		for (int i = 0; i < buff.Length; ++i)
			buff[i] = CorrectForXmlImprecision (buff[i]);

		return buff;
	}

	/// <summary>
	/// Returns null as soon as the worker asks for cancellation. On success the writer is closed,
	/// but the returned stream stays open and its position is at the end, so a reader must rewind
	/// it first.
	/// </summary>
	public MemoryStream _f4926_ (FTComponent[] all_label_comps, BackgroundWorker _f30eb_) {
		XmlWriterSettings settings = new XmlWriterSettings ();
		settings.Indent = true;

		MemoryStream ms = new MemoryStream ();
		output = XmlWriter.Create (ms, settings);

		output.WriteStartDocument ();

		WriteStartElem (_f4593_);
		// The same list is passed to GetAllConnectors for every component in the loop.
		List<FTConnector> all_cs = new List<FTConnector> ();
		foreach (FTComponent cmp in all_label_comps) {
			if ((_f30eb_ != null) && (_f30eb_.CancellationPending)) {
				return null;
			}
			try {
				FTComponent.MORelationship info = cmp._f394c_;
				// A missing relationship is replaced by a default one, so every component still
				// gets an element.
				if (info == null)
					info = new FTComponent.MORelationship ();
				if (info != null) {
					WriteStartElem (_f4570_);
					XMLWriteAttribute (_f45d0_, cmp.ID);
					// The type attribute is chosen in a fixed order: "solenoid-coil" for a
					// manually selected relationship, then the relationship's class, then
					// "_unknown".
					if (info.manually_selected)
						WriteStringAttribute (_f4576_, @"solenoid-coil");
					else if (!string.IsNullOrEmpty (info.mo_class))
						WriteStringAttribute (_f4576_, info.mo_class);
					else
						WriteStringAttribute (_f4576_, @"_unknown");
					if (!string.IsNullOrEmpty (cmp.designation))
						WriteStringAttribute (_f45fe_, SharedResources.FormatLabel (cmp.designation));
					else
						WriteStringAttribute (_f45fe_, "");
					if (cmp._f3878_) //14.06.2009: Unterscheidung Schalt- und Druckplan zur Auswertung des Ziel-Dokumentes
						XMLWriteAttribute (_f460c_, cmp._f3878_);

					//08.06.2009: Exportieren der Anschlußknoten-Designations I, AO7-Dok. kompatibel
					foreach (FTConnector cn in cmp.GetAllConnectors (all_cs)) {
						// Connectors without the `_f39a5_` data, or whose `_f3988_` flag is set,
						// are left out entirely.
						if (cn._f39a5_ != null) {
							if (cn._f39a5_._f3988_)
								continue;

							WriteStartElem (_f456f_);
							XMLWriteAttribute (_f45d0_, cn.ID);
							// The type and designation are written only when `_f3986_` is false,
							// or when the connector type is "rotational-drive". Otherwise the
							// element carries only the ID.
							if (!cn._f39a5_._f3986_ || (cn._f39a5_._f154a_ == @"rotational-drive")) {
								if (!string.IsNullOrEmpty (cn._f39a5_._f154a_))
									WriteStringAttribute (_f4576_, cn._f39a5_._f154a_);
								if (!string.IsNullOrEmpty (cn.designation)) {
									string designation = SharedResources.FormatLabel (cn.designation);
									// When the connector's component is a blueprint object with
									// its own designation, that designation is put in front. For
									// example, "K1" plus ":13" gives "K1:13", with both parts
									// formatted by FormatLabel.
									if (cn.component != null && cn.component._f340c_.blueprint_object && !string.IsNullOrEmpty (cn.component.designation)) {
										designation = SharedResources.FormatLabel (cn.component.designation) + designation;
									}
									WriteStringAttribute (_f45fe_, designation);
								} else
									WriteStringAttribute (_f45fe_, "");
							}
							output.WriteEndElement ();
						}
					}

					output.WriteEndElement ();
				}
			} catch {
			}
		}

		output.WriteEndElement ();
		output.WriteEndDocument ();
		output.Flush();
		output.Close ();

		return ms;
	}

	/// <summary>
	/// Writes one connector element. The element carries the type, position, half the extent width,
	/// and optional label, designation and reference attributes.
	/// </summary>
	void write_connector (FTConnector con, int id, bool save_selection_flag) {
		double halfWidth = con.GraphProps.extent.Width / 2.0;

		WriteStartElem (_f456f_);

		WriteCompLibType (_f4576_, con.domain);
		if (con.domain == FTObject.Domain.ElectricSinglePole)
			output.WriteAttributeString (_f4728_, _f4729_);

		// The connector's type name is written only when the program is the Symbol Editor.
		if (program_name == "Symbol Editor") {
			if (con._f39a5_ != null && !string.IsNullOrEmpty (con._f39a5_._f154a_))
				WriteStringAttribute (_f45f5_, con._f39a5_._f154a_);
		}

		// The numeric ID is written only for a positive id. The connector's own ID follows only
		// when selection data is being saved.
		if (id > 0) {
			XMLWriteAttribute (_f45cf_, id);
			if (save_selection_flag)
				XMLWriteAttribute (_f45d0_, con.ID);
		}
		if (con.label != null)
			WriteStringAttribute (_f4584_, con.label);
		if (con.designation != null) {
			WriteStringAttribute (_f45fe_, con.designation);
		}
		XMLWriteAttribute (_f455b_, con.GraphProps._f3997_.X);
		XMLWriteAttribute (_f455c_, con.GraphProps._f3997_.Y);
		// The half width is written, not the full width. For example, an extent width of 6 is
		// stored as 3.
		XMLWriteAttribute (_f455d_, halfWidth);

		// The name and the offset `_f39ac_` are written only when `_f39ab_` is positive and
		// `_f477f_` returns a non-empty name for it.
		if (con._f39ab_ > 0) {
			string name = _f477f_ (con._f39ab_);
			if (!string.IsNullOrEmpty (name)) {
				WriteStringAttribute (_f4735_, name);
				XMLWriteAttribute (_f4736_, con._f39ac_.X);
				XMLWriteAttribute (_f4737_, con._f39ac_.Y);
			}
		}
		if (con.domain == FTObject.Domain.Pneumatic && con._f39aa_) //12.06.2009: Sichtbarmachen von Querverbindungen im Schaltplan 
			XMLWriteAttribute (_f46f2_, false);

		if (!con.GraphProps.visible)
			XMLWriteAttribute (_f462f_, false);
		if (!FTCompare.IsZero(con.GraphProps._f3999_))
			XMLWriteAttribute (_f4564_, con.GraphProps._f3999_);
		// The selected state is written only when selection data is being saved.
		if (save_selection_flag && con.GraphProps.state == FTConnector.ConnectorGraphics.State.Selected) {
			XMLWriteAttribute (_f4630_, true);
		}

		if (con.label_component != null)
			output.WriteAttributeString (_f45d3_, "O" + con.label_component.ID.ToString ());

		output.WriteEndElement ();
	}

	/// <summary>
	/// Writes a connector element keyed by the connector's `_f2d74_` key, and records that key in
	/// `mo_mappings`. Nothing is written when the connector has no component or no layer.
	/// </summary>
	void _f492a_ (FTConnector con, int id, Dictionary<string, FTConnector> mo_mappings, bool save_selection_flag) {
		FTComponent comp = con.component;

		if (comp != null) {
			FTComponent.ComponentGraphics.GraphicsLayer gr = con.layer;
			if (gr != null) {
				WriteStartElem (_f456f_);
				if (string.IsNullOrEmpty (con._f2d74_)) {
					// The first free key is searched for, starting at the given id. For example,
					// with layer "A", id 3, and "A.3" and "A.4" already taken, the key becomes
					// "A.5". The connector keeps this key on later calls.
					int i = id;
					do {
						con._f2d74_ = gr.name + "." + i.ToString ();
						i++;
					} while (mo_mappings.ContainsKey (con._f2d74_));
				}
				// A connector that already has a key is registered only if that key is not yet
				// taken. This way Add never meets a duplicate key.
				if (!mo_mappings.ContainsKey (con._f2d74_)) {
					mo_mappings.Add (con._f2d74_, con);
				}

				WriteStringAttribute (_f45cf_, con._f2d74_);
				// This attribute always uses the id that was passed in, even when the key search
				// moved past it.
				WriteStringAttribute (_f45d4_, gr.name + "." + id.ToString ());

				// The two visibility flags are packed into bits: show_p gives 1 and show_q gives
				// 2. Both together give 3, and 0 leaves the attribute out.
				int viz = 0;
				if (con.show_p)
					viz |= 1;
				if (con.show_q)
					viz |= 2;

				if (viz != 0)
					XMLWriteAttribute (_f45ae_, viz);

				// The block of child elements is written only when the type name, editable or
				// `_f3986_` is set. The children for `_f398b_`, `_f319f_` and `_f3987_` appear
				// only inside this block, each holding its value in a `_f45e0_` attribute.
				if (con._f39a5_ != null && (con._f39a5_._f154a_ != null || con._f39a5_.editable || con._f39a5_._f3986_)) {
					WriteStartElem (_f4610_);
					if (con._f39a5_._f154a_ != null) {
						output.WriteStartElement (_f4576_);
						WriteStringAttribute (_f45e0_, con._f39a5_._f154a_);
						output.WriteEndElement ();
					}
					if (!con._f39a5_._f398b_) {
						output.WriteStartElement (_f4522_);
						WriteStringAttribute (_f45e0_, _f4525_);
						output.WriteEndElement ();
					}
					if (con._f39a5_.description != null) {
						output.WriteStartElement (_f4612_);
						WriteStringAttribute (_f45e0_, con._f39a5_.description);
						output.WriteEndElement ();
					}
					if (con._f39a5_.editable) {
						output.WriteStartElement (_f462e_);
						XMLWriteAttribute (_f45e0_, con._f39a5_.editable);
						output.WriteEndElement ();
					}
					if (con._f39a5_._f3986_) {
						output.WriteStartElement (_f4611_);
						XMLWriteAttribute (_f45e0_, con._f39a5_._f3986_);
						output.WriteEndElement ();
					}
					if (!con._f39a5_._f319f_) {
						output.WriteStartElement (_f4602_);
						XMLWriteAttribute (_f45e0_, con._f39a5_._f319f_);
						output.WriteEndElement ();
					}
					if (con._f39a5_._f3987_) {
						output.WriteStartElement (_f4727_);
						XMLWriteAttribute (_f45e0_, con._f39a5_._f3987_);
						output.WriteEndElement ();
					}
					if (con._f39a5_.target_reference != null) {
						output.WriteStartElement (_f46cb_);
						if (con._f39a5_.target_reference != null)
							output.WriteAttributeString (_f45e0_, con._f39a5_.target_reference);
						// The target id and the `_f3989_` reference are written only when they are
						// positive. The reference is written as "O" followed by the number.
						if (con._f39a5_.target_id > 0)
							XMLWriteAttribute (_f46c9_, con._f39a5_.target_id);
						if (con._f39a5_._f3989_ > 0)
							WriteStringAttribute (_f46cc_, "O" + con._f39a5_._f3989_.ToString ());

						output.WriteEndElement ();
					}
					output.WriteEndElement ();
				}

				output.WriteEndElement ();
			}
		}
	}

	/// <summary>
	/// Writes a connection only when the connector, its partner and both components exist. If the
	/// connector has a line, the line's own element comes first, and then the element linking the
	/// two connector keys.
	/// </summary>
	void XMLWriteCircuit (FTConnector con, bool save_selection_flag) {
		FTComponent comp = con.component;
		FTConnector other = con.connection;
		FTComponent ocomp = other != null ? other.component : null;

		if (comp != null && other != null && ocomp != null) {
			FTComponent.ComponentGraphics.GraphicsLayer gr = con.layer;

			if (gr != null) {
				if (con.line != null) {
					FTLine line = con.line;
					WriteStartElem (_f4541_);
					WriteStringAttribute (_f45cf_, "O" + line.ID.ToString ());

					if (line._f3406_ != null && !string.IsNullOrEmpty (line._f3406_.MoName))
						WriteStringAttribute (_f45d2_, line._f3406_.MoName);

					if (line._f3406_ != null) {
						// The flags element is written only when at least one flag differs from
						// its default. Inside it, only the differing flags appear.
						if (line._f3406_._f1582_ || !line._f3406_._f3844_ || !line._f3406_._f1584_) { //12.06.2009: Sichtbarmachen von Querverbindungen im Schaltplan 
							WriteStartElem (_f4667_);
							if (line._f3406_._f1582_)
								XMLWriteAttribute (_f45ee_, line._f3406_._f1582_);
							if (!line._f3406_._f3844_)
								XMLWriteAttribute (_f4686_, line._f3406_._f3844_);
							if (!line._f3406_._f1584_)
								XMLWriteAttribute (_f4685_, line._f3406_._f1584_);

							output.WriteEndElement ();
						}
					}

					if (line.DKI != null) {
						WriteStartElem (_f45fa_);

						if (!string.IsNullOrEmpty (line.DKI.part_nr)) {
							output.WriteStartElement (_f45fc_);
							output.WriteAttributeString (_f45e0_, line.DKI.part_nr);
							output.WriteEndElement ();
						}

						if (line.DKI._f1c1c_ != null) {
							output.WriteStartElement (_f45ab_);
							output.WriteAttributeString (_f45e0_, line.DKI._f1c1c_);
							output.WriteEndElement ();
						}

						// The designation element is written when there is a designation or when
						// `_f2f1d_` is set. In the second case it may carry only the flag.
						if (line.designation != null || line._f2f1d_) {
							output.WriteStartElement (_f45fe_);
							if (line.designation != null) {
								output.WriteAttributeString (_f45e0_, line.designation);
							}
							if (line.label_component != null)
								output.WriteAttributeString (_f45d3_, "O" + line.label_component.ID.ToString ());
							if (SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV7) ) { //Nur für Fluidraw 7 oder höher
								// The designation-system attributes are written only when the
								// FluidDrawV7 feature is enabled and the line has a `cm_id`.
								if (line._f340c_.cm_id != null) { //12.05.2019; Objektbezogene Kennzeichnungssysteme
									if (line._f340c_.blueprint_object)
										XMLWriteAttribute (_f4603_, true);

									if (!line._f340c_._f319f_)
										XMLWriteAttribute (_f4602_, false);

									// When a value is not inherited, an explicit empty attribute
									// is written instead of leaving the attribute out.
									if (!line._f340c_.inherited_in) {
										if (!string.IsNullOrEmpty (line._f340c_.in_id)) //13.05.2019; Suche und Ersetzen von Annotationen-Texten korrigiert
											output.WriteAttributeString (_f4604_, line._f340c_.in_id);
										else
											output.WriteAttributeString (_f4604_, "");
									}
									if (!line._f340c_.inherited_circ) {
										if (!string.IsNullOrEmpty (line._f340c_.circ_id)) //13.05.2019; Suche und Ersetzen von Annotationen-Texten korrigiert
											output.WriteAttributeString (_f4605_, line._f340c_.circ_id);
										else
											output.WriteAttributeString (_f4605_, "");
									}
									if (line._f340c_.cm_id != null)
										output.WriteAttributeString (_f4606_, line._f340c_.cm_id);
									// A prefix or suffix equal to a single NUL character is left
									// out.
									if (line._f340c_.cm_pre != "\0")
										output.WriteAttributeString (_f4609_, line._f340c_.cm_pre);
									if (line._f340c_.cm_post != "\0")
										output.WriteAttributeString (_f460a_, line._f340c_.cm_post);
									if (!line._f340c_.inherited_loc) {
										if (!string.IsNullOrEmpty (line._f340c_.loc_id)) //13.05.2019; Suche und Ersetzen von Annotationen-Texten korrigiert
											output.WriteAttributeString (_f4607_, line._f340c_.loc_id);
										else
											output.WriteAttributeString (_f4607_, "");
									}
									if (line._f340c_.designating_system != FTComponent.DesignatingSystem.Standard)
										WriteCompDesignatingSystem (_f4608_, line._f340c_.designating_system);
								}
							}
							if (line._f2f1d_)
								XMLWriteAttribute (_f46e9_, line._f2f1d_);

							output.WriteEndElement ();
						}

						if (!string.IsNullOrEmpty (line.DKI.description)) {
							output.WriteStartElement (_f4612_);
							output.WriteAttributeString (_f45e0_, line.DKI.description);
							output.WriteEndElement ();
						}

						foreach (FTComponent.ComponentAttribute attr in line.DKI) {
							XMLWriteUserAttribute (attr, save_selection_flag);
						}

						output.WriteEndElement ();
					}

					if (line.UserAttributes != null && line.UserAttributes.Count > 0) {
						WriteStartElem (_f45fb_);
						foreach (FTComponent.ComponentAttribute attr in line.UserAttributes) {
							XMLWriteUserAttribute (attr, save_selection_flag);
						}
						output.WriteEndElement ();
					}

					if (line._f346d_ != null) {
						WriteStartElem (_f45a9_);
						// A wire gets the wire type attribute. For anything else, the level is
						// written only when it is not 1.
						if (line._f346d_.type == FTLine._c19e_._f346b_.Wire)
							WriteStringAttribute (_f4576_, _f45aa_);
						else if (line._f346d_.level != 1)
							XMLWriteAttribute (_f4581_, line._f346d_.level);
						output.WriteEndElement ();
					}

					// The wire element is written only when `_f2858_` is set or either end has a
					// positive target id. Each end's reference is written only for that end.
					if (line.Wire != null && (line.Wire._f2858_ || line.Wire.FirstEnd.target_id > 0 || line.Wire.SecondEnd.target_id > 0)) {
						WriteStartElem (_f465e_);
						if (line.Wire._f2858_) {
							output.WriteStartElement (_f46cd_);
							XMLWriteAttribute (_f45e0_, line.Wire._f2858_);
							output.WriteEndElement ();
						}

						if (line.Wire.FirstEnd.target_id > 0) {
							output.WriteStartElement (_f46c9_);
							output.WriteAttributeString (_f45d4_, line.Wire.FirstEnd.target_reference);
							output.WriteEndElement ();
						}

						if (line.Wire.SecondEnd.target_id > 0) {
							output.WriteStartElement (_f46ca_);
							output.WriteAttributeString (_f45d4_, line.Wire.SecondEnd.target_reference);
							output.WriteEndElement ();
						}

						output.WriteEndElement ();
					}

					//14.04.2016; Einzelne Componentparameter
					if (line._f3406_ != null && line._f3406_.Parameter != null)
					foreach (FTKB.FTClass.FTParameter parameter in line._f3406_.Parameter.Values) {
						_f492e_ (parameter);
					}

					output.WriteEndElement ();
				}

				WriteStartElem (_f45d5_);
				string s1, s2;
				// Each end is named "O", then the component ID, a dot, and the connector key. For
				// example, component 12 with key "A.1" and component 7 with key "B.2" give
				// "O12.A.1", "O7.B.2" and the id "O12.A.1_O7.B.2". These names match the keys
				// written by `_f492a_`.
				WriteStringAttribute (_f45d6_, s1 = "O" + comp.ID.ToString () + "." + con._f2d74_);
				WriteStringAttribute (_f45d7_, s2 = "O" + ocomp.ID.ToString () + "." + other._f2d74_);

				WriteStringAttribute (_f45cf_, s1 + "_" + s2);

				// The route and line-style attributes are written only for a line with at least
				// one point. Without them, the element holds only the two ends and the id.
				if (con.line != null && con.line.GraphProps.point.Count > 0) {
					FTLine line = con.line;
					WriteStringAttribute (_f458f_, "O" + line.ID.ToString ());

					if (save_selection_flag)
						XMLWriteAttribute (_f45d0_, line.ID);

					StringBuilder sb = new StringBuilder (line.GraphProps.point.Count * 20);
					for (int i = 0; i < line.GraphProps.point.Count; ++i) {
						PointD pt = line.GraphProps.point[i];
						if (i > 0)
							sb.Append (" ");
						// Points are stored as "x,y" pairs separated by spaces, in number_format
						// formatting, so the separators don't depend on the user's culture.
						sb.AppendFormat(number_format, "{0:G},{1:G}", pt.X, pt.Y);
					}
					WriteStringAttribute (_f4567_, sb.ToString ());

					if (line.GraphProps._f3458_)
						XMLWriteAttribute (_f46ce_, line.GraphProps._f3458_);
					if (line.display_in_parts_lists)
						XMLWriteAttribute (_f4645_, line.display_in_parts_lists);
					// Most of the style attributes below are written only when they differ from
					// the defaults: black, standard style, standard width, layer 1 and no end
					// caps. The list flag is the only one always written.
					XMLWriteAttribute (_f4659_, line.display_in_tube_or_wiring_lists);
					if (line.GraphProps.color.ToArgb () != Color.Black.ToArgb ())
						XMLWriteAttribute (_f4548_, line.GraphProps.color);
					if (line.GraphProps.style != LineStyle.STY_STDLINE)
						XMLWriteAttribute (_f4550_, line.GraphProps.style);
					if (!FTCompare.IsEqual(line.GraphProps.thickness, SharedResources.StandardLineWidth))
						XMLWriteAttribute (_f4554_, line.GraphProps.thickness);
					if (line.GraphProps.layer != 1)
						XMLWriteAttribute (_f462d_, line.GraphProps.layer);
					if (line.GraphProps._f3452_)
						XMLWriteAttribute (_f46cd_, line.GraphProps._f3452_);
					if (line.GraphProps._f345a_ != LineEndCap.CAP_NONE)
						WriteLineEndCap (_f4551_, line.GraphProps._f345a_);
					if (line.GraphProps._f345b_ != LineEndCap.CAP_NONE)
						WriteLineEndCap (_f4552_, line.GraphProps._f345b_);
					if (save_selection_flag && line.GraphProps.state == FTLine.LineGraphics.State.Selected) {
						XMLWriteAttribute (_f4630_, true);
						// The selected point index is written only when it is a valid index into
						// the point list.
						if (line.GraphProps._f196c_ >= 0 && line.GraphProps._f196c_ < line.GraphProps.point.Count)
							XMLWriteAttribute (_f4631_, line.GraphProps._f196c_);
					}
				}

				output.WriteEndElement ();
			}
		}
	}
}

}
