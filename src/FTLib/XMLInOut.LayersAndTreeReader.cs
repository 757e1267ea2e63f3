/*
 * Turns XML project data into in-memory objects by walking the shared reader `input` forward only.
 * _f490d_ builds a tree of FTTreeNode objects and calls itself for nested netlist elements. It
 * sends recognised child elements to helpers for layer settings, designation format, attribute
 * lists and auto-attribute display. All reader loops here share one contract: start on the
 * element's start tag, handle known children, pass unknown ones to SkipElement, and stop at the
 * first EndElement, which must be the element's own. Further helpers fill FTLine attribute
 * sections, re-type imported components from their graphics, and convert between stored and
 * absolute file paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Xml;

using static FTLib.FTComponent;
using System.ComponentModel;
using System.Linq;

namespace FTLib
{
	/// <summary>
	/// Summary description for XMLInOut.
	/// </summary>
	public partial class XMLInOut
	{
		/// <summary>
		/// Reads a layer-settings element into a fresh LayerSettings, with the reader on its start
		/// tag. Any exception ends parsing and returns whatever was read so far.
		/// </summary>
		private FTCircuit.LayerSettings Parse_Drawing_Layers()
		{
            FTCircuit.LayerSettings
                lyrscheme = new FTCircuit.LayerSettings();

            bool fix_layer_select = !string.IsNullOrWhiteSpace(file_version) && FTCompare.CompareVersions( file_version, "6.0.0.0" ) < 1;
            if ( fix_layer_select )
                lyrscheme._f2da2_ = false;

			try
			{
				if(input.HasAttributes)
				{
					lyrscheme.new_object_layer = ReadIntegerAttribute(_f4585_, 1);
					lyrscheme._f2da1_ = ReadBoolAttribute(_f4632_, true);

                    lyrscheme._f1ae6_ = ReadBoolAttribute( _f4648_, false );
                    lyrscheme._f2da2_ = ReadBoolAttribute( _f4626_, lyrscheme._f2da2_ );
				}

				if(!input.IsEmptyElement)
				{
					while (input.Read())
					{
						if (input.NodeType == XmlNodeType.Element)
						{
							if(input.Name == _f462c_)
							{
								if(input.HasAttributes)
								{
									try
									{
										// A non-numeric index makes int.Parse throw, and the empty
										// catch below drops just this layer. An index outside
										// Layers is ignored silently.
										string num_str = ReadString(_f45cf_, "0");
										int num = int.Parse(num_str);
										if(num >= 0 && num < lyrscheme.Layers.Length)
										{
											FTCircuit.DrawingLayer 
												layer_entry = new FTCircuit.DrawingLayer();
											// Each layer element replaces the slot with a new
											// DrawingLayer, so if an index appears twice, the last
											// one is kept.
											lyrscheme.Layers[num] = layer_entry;

											layer_entry.description = ReadString(_f45ee_, null);
											// These defaults apply only when the attribute is
											// missing: width -1.0, STY_NO_VALUE and Transparent.
											layer_entry.stroke_width = ReadDoubleAttribute(_f4547_, -1.0);
											layer_entry.stroke_style = ReadLineStyle(_f4550_, LineStyle.STY_NO_VALUE);
											layer_entry.color = ReadColorAttribute(_f4548_, Color.Transparent);

											layer_entry.visible = ReadBoolAttribute(_f462f_, true);
											layer_entry.editable = ReadBoolAttribute(_f462e_, true);
											if(num == 0)
											{
												// layer 0 always non-editable
												layer_entry.editable = false;
											}
										}
									}
									catch
									{
									}
								}
							}
							else
							{
								// Unknown children are consumed whole, so their end tags cannot
								// end this loop early.
								SkipElement();
							}
						}
						else
						{
							if(input.NodeType == XmlNodeType.EndElement)
								break;
						}
					}
				}
			}
			catch
			{
			}

			return lyrscheme;
		}
		
		/// <summary>
		/// Returns the line stored under line_key, creating and registering an FTLine(false, false)
		/// on first use. Later calls with the same key return that same instance. A Hashtable
		/// indexer returns null for a missing key, which is what triggers the creation.
		/// </summary>
		private FTLine Get_Or_Create_Line(Hashtable lines, string line_key, string mo_name)
		{
			FTLine line = (FTLine) lines[line_key];
			if(line == null)
			{
				lines.Add(line_key, line = new FTLine(false, false));
			}
			// The parameter list is filled only when it is missing or empty, so parameters already
			// present on a line are never overwritten.
			if(line._f3406_ == null || line._f3406_.Parameter == null || line._f3406_.Parameter.Count < 1)
			{
                if (line._f3406_ == null)
                {
                    // mo_name is used only when the line has no ModelParameters yet. An existing
                    // one keeps its own MoName, even if it differs from mo_name.
                    line._f3406_ = new FTComponent.ModelParameters();
                    line._f3406_.MoName = mo_name;
                }

                // intialize parameter list
                FTKB.FTClass 
                    pf_bib = null;
				// If the knowledge base has no class for MoName, the parameter list is left as it
				// was, possibly null or empty.
				pf_bib = _f12fb_.GetClass(line._f3406_.MoName);
				if(pf_bib != null)
				{
					line._f3406_.Parameter = pf_bib.CopyParamList();
				}
			}
			return line;
		}
		
		/// <summary>
		/// Reads designation-format attributes of the current element without advancing the reader.
		/// Each default is the value the new DesignationFormat already holds, so a missing
		/// attribute keeps the constructor default.
		/// </summary>
		private DesignationFormat Get_Designation_Format()
		{
			DesignationFormat des_fmt = new DesignationFormat();

			des_fmt.inherit = ReadBoolAttribute(_f4626_, des_fmt.inherit);
			des_fmt.fluidic = ReadString(_f452b_, des_fmt.fluidic);
			des_fmt.electric = ReadString(_f452c_, des_fmt.electric);
			des_fmt.utility = ReadString(_f4533_, des_fmt.utility);
			des_fmt.flag_fluidic = ReadBoolAttribute(_f4627_, des_fmt.flag_fluidic);
			des_fmt.flag_electric = ReadBoolAttribute(_f4628_, des_fmt.flag_electric);
			des_fmt.flag_utility = ReadBoolAttribute(_f4629_, des_fmt.flag_utility);
			des_fmt.flag_free = ReadBoolAttribute(_f462a_, des_fmt.flag_free);
			des_fmt.no_brackets = ReadBoolAttribute(_f474b_, des_fmt.no_brackets);

			return des_fmt;
		}
		
		/// <summary>
		/// Reads the child elements of a line's attribute section into line. Designation and
		/// attribute positions are collected into pos_items as _s5e_ entries rather than applied
		/// directly.
		/// </summary>
		private void Parse_Attributes(FTLine line, string line_key, List<_s5e_> pos_items)
		{
			while(input.Read())
			{
				if(input.NodeType == XmlNodeType.Element)
				{
					if(input.Name == _f45fc_)
					{
						line.DKI.part_nr = ReadString(_f45e0_, _f12f9_);
					}
					else if(input.Name == _f45fe_)
					{
						line.designation = ReadString(_f45e0_, _f12f9_);
                        line._f2f1d_ = ReadBoolAttribute( _f46e9_, false );
						
						// designation-position
						string
							des_pos = ReadString(_f45d3_, _f12f9_);
						if(des_pos != null && des_pos.Length > 0)
						{
							// A designation position is recorded with a null attribute. Attribute
							// positions further down pass the attribute instead.
							_s5e_
								pos_item = new _s5e_(line, line_key, null, des_pos);
							pos_items.Add(pos_item);
						}

						if(SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV7))
						{
							line._f340c_.blueprint_object = ReadBoolAttribute( _f4603_, false );
							line._f340c_._f319f_ = ReadBoolAttribute( _f4602_, true );
                            
							// prefix
							string
								des_prefix = ReadString(_f4604_, null);
							// A missing prefix (null) marks the prefix as inherited. An empty
							// string clears the inherited flag but leaves in_id unchanged, because
							// only non-empty text is stored. Postfix and next-level below follow
							// the same rule.
							line._f340c_.inherited_in = des_prefix == null;
							if(des_prefix != null && des_prefix.Length > 0)
								line._f340c_.in_id = des_prefix;

							// postfix
							string
								des_postfix = ReadString(_f4605_, null);
							line._f340c_.inherited_circ = des_postfix == null;
							if(des_postfix != null && des_postfix.Length > 0)
								line._f340c_.circ_id = des_postfix;

							// separator
							string
								des_sep = ReadString(_f4606_, _f12f9_);
							if(des_sep != null && des_sep.Length > 0)
								line._f340c_.cm_id = des_sep;

							// padding left/right
							string
								pad_str = ReadString(_f4609_, null);
							// Padding is checked for null only, so an empty string is stored as
							// given.
							if(pad_str != null)
								line._f340c_.cm_pre = pad_str;

							pad_str = ReadString(_f460a_, null);
							if(pad_str != null)
								line._f340c_.cm_post = pad_str;

							// padding top/bottom
							string
								pad_next_str = ReadString(_f4607_, null);
							line._f340c_.inherited_loc = pad_next_str == null;
							if(pad_next_str != null && pad_next_str.Length > 0)
								line._f340c_.loc_id = pad_next_str;

							// designating-system
							FTComponent.DesignatingSystem
								dessys = ReadCompDesignatingSystem(_f4608_, FTComponent.DesignatingSystem.Standard);
							line._f340c_.designating_system = dessys;
						}
					}
					else if(input.Name == _f4612_)
					{
						line.DKI.description = ReadString(_f45e0_, _f12f9_);
					}
					else if(input.Name == _f45ab_)
					{
						// movable / not movable can be selected at design-time, it gets a symbol !
						line.DKI._f1c1c_ = ReadString(_f45e0_, null);
					}
					else if(input.Name == _f46c9_)
					{
						// The wire-related elements are read only when the line has a Wire;
						// otherwise their values are dropped.
						if(line.Wire != null)
							line.Wire.FirstEnd.target_reference = ReadString(_f45d4_, _f12f9_);
					}
					else if(input.Name == _f46ca_)
					{
						if(line.Wire != null)
							line.Wire.SecondEnd.target_reference = ReadString(_f45d4_, _f12f9_);
					}
					else if(input.Name == _f46cd_)
					{
						if(line.Wire != null)
							line.Wire._f342a_(ReadBoolAttribute(_f45e0_, false));
					}
					else if(input.Name == _f45de_ && input.HasAttributes)
					{
						// plc-mapping is used since ONLINE5.0
						// so name may be empty

						// plc-mapping
						string
							plc_map = ReadString(_f45cf_, _f12f9_);
						// attrib-name
						string
							attr_name = ReadString(_f45ee_, _f12f9_);
						// attrib-value
						string
							attr_value = ReadString(_f45e0_, _f12f9_);
						// attrib-unit
						string
							attr_unit = ReadString(_f4624_, _f12f9_);

						// An entry needs a non-empty name and a non-null value. Anything else is
						// ignored, including its position.
						if(attr_name != null && attr_name.Length > 0 && attr_value != null)
						{
							FTComponent.ComponentAttribute
								ca = null;
							if(!string.IsNullOrEmpty(plc_map))
							{
								// Entries with a mapping go through DKI.SetAttribute. Entries
								// without one become user attributes on the line, and the list is
								// created on demand.
								ca = line.DKI.SetAttribute(plc_map, attr_name, attr_value, attr_unit);
							}
							else
							{
								// backwards compatibilty part 3/3
								if(line.UserAttributes == null)
									line.UserAttributes = new List<ComponentAttribute>();

								// backwards compatibilty part 1/3
								// load '~name' as name attribute
								string
									oldname = ReadString(_f45d1_, _f12f9_);
								// When the legacy name attribute starts with the
								// LegacyAttributeName marker, it replaces the plain name. In this
								// overload that happens only for unmapped attributes.
								if(oldname.StartsWith(FTKB.LegacyAttributeName._f3d7a_))
									attr_name = oldname;

								// user defined attribute
								ca = new ComponentAttribute(attr_name, attr_value, attr_unit);
								ca._f3884_ = ReadBoolAttribute(_f4625_, false);
								// Duplicate names are not merged; each entry adds another
								// ComponentAttribute.
								line.UserAttributes.Add(ca);
							}
							
							if(line != null && pos_items != null)
							{
								// attrib-position
								string
									attr_pos = ReadString(_f45d3_, _f12f9_);
								if(attr_pos != null && attr_pos.Length > 0)
								{
									// creata a stub for this attr
									_s5e_
										pos_item = new _s5e_(line, line_key, ca, attr_pos);
									pos_items.Add(pos_item);
								}
							}
						}
					}
					else
					{
						SkipElement();
					}
				}
				else
				{
					if(input.NodeType == XmlNodeType.EndElement)
						break;
				}
			}
		}
		
		/// <summary>
		/// Collects a standalone attribute list, such as a tree node's user attributes, and returns
		/// it. The list is empty if there were no valid entries.
		/// </summary>
		private List<ComponentAttribute> Parse_Attributes()
		{
			List<ComponentAttribute> user_attrs = new List<ComponentAttribute>();

			while(input.Read())
			{
				if(input.NodeType == XmlNodeType.Element)
				{
					if(input.Name == _f45de_ && input.HasAttributes)
					{
						// mapping
						string
							plc_mapping = ReadString(_f45cf_, _f12f9_);
						// attribute name
						string
							attr_name = ReadString(_f45ee_, _f12f9_);
						// attribute value
						string
							attr_value = ReadString(_f45e0_, _f12f9_);
						// attribute unit
						string
							attr_unit = ReadString(_f4624_, _f12f9_);
						// inherited ?
						bool
							inherited = ReadBoolAttribute( _f4626_, false );

						if(attr_name != null && attr_name.Length > 0 && attr_value != null)
						{
							ComponentAttribute
								ca = null;
							if(!string.IsNullOrEmpty(plc_mapping))
							{
								// backwards compatibilty part 2/3
								// load '~name' as name attribute
								string
									oldname = ReadString(_f45d1_, _f12f9_);
								// Unlike the line overload, the legacy name is applied only to
								// attributes that have a mapping.
								if(oldname.StartsWith(FTKB.LegacyAttributeName._f3d7a_))
									attr_name = oldname;

								ca = new ComponentAttribute(plc_mapping, attr_name, attr_value, attr_unit);
							}
							else
							{
								ca = new ComponentAttribute(attr_name, attr_value, attr_unit);
							}
							// The inherited flag defaults to false when the attribute is absent.
							ca.inherited = inherited;
							user_attrs.Add(ca);
						}
					}
					else
					{
						SkipElement();
					}
				}
				else
				{
					if(input.NodeType == XmlNodeType.EndElement)
						break;
				}
			}
			return user_attrs;
		}

		// -----------------------------------------------------------

		private List<FTCircuit.AttributeDisplay> XMLReadAutoAttribDisplay()
		{
			// Reads the entries for automatic attribute display. Any exception returns the entries
			// collected so far.
			List<FTCircuit.AttributeDisplay> attrs = new List<FTCircuit.AttributeDisplay>();

			try
			{
				// backward-compat 3.1.1 :: 
				string name;
			
				while(input.Read())
				{
					if(input.NodeType == XmlNodeType.Element)
					{
						if(input.Name == _f45de_ && input.HasAttributes)
						{
							// plc-mapping is used since ONLINE5.0
							// so name may be empty
							// if so: backward-compat 3.2.0 ::

							// plc-mapping
							string
								plc_map = ReadString(_f45cf_, _f12f9_);
							// attrib-name
							name = ReadString(_f45ee_, _f12f9_);
							// A non-empty mapping replaces the attribute name as the display key.
							// For example, mapping "M1" and name "Pressure" give the key "M1".
							name = string.IsNullOrEmpty(plc_map) ? name : plc_map;
							// prepend
							bool
								prep = ReadBoolAttribute( _f472d_, false );
							// show frame
							bool
								frame = ReadBoolAttribute( _f4623_, false );
							// The frame-type attribute is read only when the frame flag is set;
							// otherwise the style is None.
							FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle
								frame_style = frame ? (ReadTextFrameStyle("frame-type", FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Rect)) : FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.None;
							// designation positions
							DesignationPos
								des_pos = _f47dd_( _f460e_, DesignationPos.S );

							// create and save attribute info
							if(!string.IsNullOrEmpty(name))
							{
								FTCircuit.AttributeDisplay
									attr = new FTCircuit.AttributeDisplay(prep, name, string.IsNullOrEmpty(plc_map), frame_style, des_pos);
								attrs.Add(attr);
							}
						}
						else
						{
							SkipElement();
						}
					}
					else
					{
						if(input.NodeType == XmlNodeType.EndElement)
							break;
					}
				}
			}
			catch
			{
			}

			return attrs;
		}

		/// <summary>
		/// Re-types a freshly imported component based on its graphics. Components of type _e15b_
		/// are never changed.
		/// </summary>
		private static void _f490c_( FTComponent new_component )
		{
			// In general, create correct type of binary in case of not 'pelletix' type files.
			// 'pelletix' type files are classified as generic binaries in all cases, since
			// we can't know the real type...
			//
			// except compound kb-graphics are still compound objects
			if (new_component.ObjType != FTObject.ObjectType._e15b_)
			{
				// convert component to LineEnd (no border,no fill,one point)
				// these always
				if( new_component.GraphProps.Layers != null && new_component.GraphProps.Layers.Length == 1 &&
					new_component.GraphProps.Layers[0].get_prim_count < 1 && new_component.ConnectorCount == 2 )
				{
					// One graphics layer with no primitives and exactly two connectors is treated
					// as a LineEnd, even if the type was not Component.
					new_component.ObjType = FTObject.ObjectType.LineEnd;
				}
				else
				if( new_component.ObjType == FTObject.ObjectType.Component )
				{
					// For example, an extent of 0.5 × 10 becomes 4 × 10. Each dimension below 1.0
					// is raised to 4.0 on its own.
					double
						eps = 1.0;

					// one dimension not allowed to be zero size in general drawings
					if(new_component.GraphProps.extent.Width < eps ||
						new_component.GraphProps.extent.Height < eps)
					{
						if(new_component.GraphProps.extent.Width < eps)
							new_component.GraphProps.extent.Width =
								4.0;

						if(new_component.GraphProps.extent.Height < eps)
							new_component.GraphProps.extent.Height =
								4.0;
					}

					// convert 'generic component' to specific binary types !!!
					if(	!new_component._f38d5_ && new_component.GraphProps.Layers != null &&
						new_component.GraphProps.Layers.Length == 1 &&
						new_component.GraphProps.Layers[0]._f36f2_ == 1 )
					{
						// The first primitive decides the type. Circles, arcs and ellipses all
						// become Ellipse; shape types not listed here stay Component.
						FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[]
							prims = new_component.GraphProps.Layers[0].Primitives;

						if(	prims[0].shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Circle)
							new_component.ObjType = FTObject.ObjectType.Ellipse;

						if(	prims[0].shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Arc)
							new_component.ObjType = FTObject.ObjectType.Ellipse;

						if(	prims[0].shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Ellipse)
							new_component.ObjType = FTObject.ObjectType.Ellipse;

						if(	prims[0].shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.EllipticArc)
							new_component.ObjType = FTObject.ObjectType.Ellipse;

						if(	prims[0].shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Rectangle)
							new_component.ObjType = FTObject.ObjectType.Rectangle;

						if(	prims[0].shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line)
							new_component.ObjType = FTObject.ObjectType._e15f_;

						if(	prims[0].shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Polyline)
							new_component.ObjType = FTObject.ObjectType.Polygon;

						if(	prims[0].shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.FilledRectangle)
							new_component.ObjType = FTObject.ObjectType.Bitmap;
					}
					// This test needs two layers and the one above needs one, so at most one of
					// the two conversions can apply.
					if(	!new_component._f38d5_ && new_component.GraphProps.Layers != null &&
						new_component.GraphProps.Layers.Length == 2 &&
						!new_component.GraphProps.Layers[1].visible && 
						new_component.GraphProps.Layers[1].name == FTConst.SvgAnimation)
					{
						new_component.ObjType = FTObject.ObjectType._e165_;
						new_component.GraphProps._f3547_ = true;
					}
				}
			}
		}

		/// <summary>
		/// Consumes the current element and all its descendants, leaving the reader on that
		/// element's own end tag. An empty element is left untouched, and the caller's next Read
		/// moves past it.
		/// </summary>
		private void SkipElement()
		{
			// skip the current element including all of its children
			if(input.IsEmptyElement)
				return;

			// Depth counts open non-empty elements. For <a><b/><c></c></a>, b does not count, c
			// raises the depth to 2, </c> lowers it to 1, and </a> reaches 0 and stops.
			int
				depth = 1;
			while(input.Read())
			{
				if(input.NodeType == XmlNodeType.Element)
				{
					if(!input.IsEmptyElement)
						depth++;
				}
				else
				{
					if(input.NodeType == XmlNodeType.EndElement)
					{
						if(--depth <= 0)
							break;
					}
				}
			}
		}

		private void Parse_Attributes(LayoutData frame)
		{
		}

        #region 2.
        /// <summary>
        /// Builds one tree node from the current element and recurses into nested netlist elements.
        /// count and own_data are passed by ref, so the whole recursion shares them. It returns
        /// null when cancellation is requested, and the caller then leaves that child out.
        /// </summary>
        private FTTreeNode _f490d_(FTTreeNode parent, 
            string base_dir,  FTCircuit[] currently_opened_cts, 
            Dictionary<string, FTCircuit> sym_lib_graphics,
            CProgressDialog.SetProgressBarValueDelegate set_progress_val, int total_count, 
            ref int count, 
            ref bool own_data, bool stub_mode,
            int netlist_modulo = 2, int netlist_remainder = 0,
            ProgressCounter progress = null)
        {
            _ = cancellation_token;
            if (cancellation_token.IsCancellationRequested)
                return null;

            FTTreeNode
				tn = new FTTreeNode(parent);

			#region 1. read attribute (return if none)
			if(input.HasAttributes)
			{
				tn.text = ReadString(_f45ee_, _f12f9_);
			}
			#endregion

			#region 2. read content (return if none)
			if(!input.IsEmptyElement)
			{
				// The circuit list exists for every non-empty element, even if no circuit is
				// added.
				tn.Circuits = new List<FTCircuit>();
				while(input.Read())
				{
					if(input.NodeType == XmlNodeType.Element)
					{
						// check progress
						if(set_progress_val != null)
						{
							if(input.Name == _f4614_)
							{
								if (progress != null)
								{
									// count = 100% files
                                    count++;
                                    // With a ProgressCounter, every tenth circuit element adds 10
                                    // to it, and the value is reported only when Add says so
                                    // through its out flag.
                                    if ((count % 10) == 0)
                                    {
                                        int perc = progress.Add(10, out bool b);
                                        if (b)
                                            set_progress_val(perc);
                                    }
								}
								else
								{
									// Here count is post-incremented, so the first circuit element
									// (count 0) reports. After the increment, with count 1 and
									// total_count 50, the value is 1*100/50 = 2. A total below 1
									// reports 0.
									if((count++ % 10) == 0)
									{
										int
											perc = total_count < 1 ? 0 : (count * 100) / total_count;
										// In stub mode the root node never reports progress;
										// nested nodes still do.
										if(!stub_mode || (parent != null))
											set_progress_val(perc);
									}
								}
							}
						}

						if(input.Name == _f472c_)
						{
							if(input.HasAttributes)
							{
								tn._f2d2f_ = ReadBoolAttribute(_f4626_, tn._f2d2f_);
							}

							if(!input.IsEmptyElement)
							{
								tn._f2d2e_ = XMLReadAutoAttribDisplay();
							}
						}
						else
						if(input.Name == _f4667_)
						{
							// nuber and velocity
							tn._f2e39_ = ReadCircuitConnectionStyle(_f4722_, tn._f2e39_);
							tn._f2e3a_ = ReadBoolAttribute(_f4723_, tn._f2e3a_);
						}
						else
						if(input.Name == _f46ac_)
						{
							double
								artwork_zoom = ReadDoubleAttribute(_f46ae_, 1.5);
							// unit
							tn._f2e3d_ = ReadFTUnitLength(_f4685_, FTUnitLength.Unit_mm);
							// The zoom is converted to millimetres and divided by 1.5, the same
							// value used as its default.
							tn._fea7_ = FTConvert.LengthValue2mm(artwork_zoom, tn._f2e3d_) / 1.5;
							tn._f2e3e_ = ReadBoolAttribute(_f4626_, tn._f2e3e_);
						}
						else
						if(input.Name == _f4619_)
						{
							// 3.2.0 only !
							tn._f2e2d_.file_name = GetAbsPath(ReadString(_f459d_, _f12f9_), base_dir);
							tn._f2e2d_.is_inherited = ReadBoolAttribute(_f4626_, false);
							if(!input.IsEmptyElement)
								Parse_Attributes(tn._f2e2d_);
						}
						else
						if(input.Name == _f459a_ &&
							ReadString(_f4576_, _f12f9_) == _f462b_)
						{
								// The type attribute tells the two uses of this element name
								// apart: one value means layer settings, another (further down)
								// means a netlist.
								tn.DrawingLayers = Parse_Drawing_Layers();
						}
						else
						if(input.Name == _f4534_)
						{
							// circuit designation format
							tn._f2d23_ = Get_Designation_Format();
						}
						else
						if(input.Name == _f4603_)
						{
							// 5.2.6 internal: adapt branch-lines
							if(input.HasAttributes)
							{
								// prefix
								tn._f125e_ = ReadString(_f4604_, null);
								// postfix
								tn._f1260_ = ReadString(_f4605_, null);
								// next-level
								tn._f125f_ = ReadString(_f4607_, null);

								// internal
								tn._f2d25_ = ReadBoolAttribute(_f4746_, tn._f2d25_);
								tn._f2d26_ = ReadBoolAttribute(_f4747_, tn._f2d26_);
							}
						}
						else
						if(input.Name == _f4535_)
						{
							tn._f2273_ = ReadString(_f4536_, null);
							// this is only possible, if it is NOT left by default
							tn._f24fb_ = ReadBoolAttribute(_f4602_, FTConst.UseCrossReference);
						}
						else
						if(input.Name == _f4690_)
						{
							tn._f2275_ = ReadString(_f45cf_, null);
						}
						else
						if(input.Name == _f4691_)
						{
							tn._f2276_ = ReadString(_f45cf_, null);
						}
						else
						if(input.Name == _f4692_)
						{
							tn._f2277_ = GetAbsPath(ReadString(_f459d_, _f12f9_), base_dir);
						}
						else
						if(input.Name == _f45fb_)
						{
							if(!input.IsEmptyElement)
								tn.UserAttributes = Parse_Attributes();
						}
						else
						if(input.Name == _f4616_)
						{
							// this indicates that an included circuit may be loaded
							own_data = false;
							
							// reference of circuit (relative to this one!)
							string
								fname = ReadString(_f459d_, _f12f9_);
							if(fname != null && fname.Length > 0)
							{
								fname = GetAbsPath(fname, base_dir);

								bool
									loaded = false;

								if(currently_opened_cts != null)
								{
									// search in array of currently opened circuits
									// if not found
									foreach(FTCircuit ex_ct in currently_opened_cts)
									{
										// Matching compares full paths with ToUpperInvariant, so
										// case differences do not matter. The first matching open
										// circuit is reused.
										if(fname.ToUpperInvariant() == ex_ct.file_name.ToUpperInvariant())
										{
											tn.Circuits.Add(ex_ct);
											loaded = true;
											break;
										}
									}
								}
							
								if(!loaded)
								{
									// The path is passed on only when no currently open circuit
									// matches.
									tn._f4247_(fname, _f12fb_, FTFileEncrypted, FTFileInvalid);
								}
							}
						}
						else
						if(input.Name == _f4614_)
						{
							// this is circuit instance element, either
							// referencing to an external circuit, or
							// containing the circuit itself !
							if(!input.IsEmptyElement)
							{
								// we have to load the circuit data ourselfs !
								own_data = true;

								// instance file_name (relative to including circuit !)
								string
									instance_fname = ReadString(_f45ee_, _f12f9_);
								// just in case of error, remove path !
								try
								{
									// Only the file-name part is kept. If GetFileName throws on
									// invalid characters, or the result is empty, the raw
									// attribute value is used instead.
									instance_fname = System.IO.Path.GetFileName(instance_fname);
								}
								catch
								{
									instance_fname = null;
								}

								// use extension * also *
								if(string.IsNullOrEmpty(instance_fname))
									instance_fname = ReadString(_f45ee_, _f12f9_);

								// template
								string
									templ = ReadString(_f4615_, _f12f9_);

								// Instance ID: attrib '_f45d0_' is only exists in instance files (since 5.3.7), not in symbol libs !
								long
									circinst_id = ReadLongAttribute(_f45d0_, 0);

								// attrib '_f462f_' is only exists in instance files (since 5.3.7), not in symbol libs !
								bool
									disp_bor_tit = !ReadBoolAttribute(_f462f_, true);
							
								// find (perfect btw fallback)! circuit here !
								FTCircuit
									ct = Import_FT2(null, base_dir, sym_lib_graphics);
								if (ct != null)
								{
									// must assing the new file name
									ct.file_name = instance_fname;
									ct.template = templ;
                                    ct._f2da6_._f2da4_ = 
                                        disp_bor_tit;
                                    // Files without an instance id all use key 0, so each later
                                    // circuit overwrites the entry for that key.
                                    circuit_mapping[circinst_id] = ct.ID;

                                    // compability until 7.0.1: file-name could be empty
                                    try
                                    {
	                                    if (string.IsNullOrEmpty(ct.file_name))
	                                    {
		                                    string
			                                    fnm = ct.circuit_number + "_" + ct.description;
		                                    if (!string.IsNullOrEmpty(fnm))
			                                    ct.file_name = FTCircuit.MakeFileName(fnm);
	                                    }
									}
                                    catch { }
                                    tn._f4247_(ct);
								}
							}
						}
						else
						if(input.Name == _f459a_ &&
							ReadString(_f4576_, _f12f9_) == _f4613_)
						{
							// new netlists *may* already been included in older files,
							// so this netlist mitgh be *ignored* at all !
							bool
								skip_netlist = false;
							// allow this feature only for circuits on top of hierarchy (PR#8434-042030) 
							bool skip_check_stub_level = stub_mode && parent == null;
							// Netlists can be skipped only when loading stubs at the top of the
							// tree. At every other level they are always read.
							if (skip_check_stub_level)
							{
								int
									nl_hash = 0;
								string 
									nl_data = ReadString(_f45ee_, _f12f9_);
								if(SharedResources.IsFeatureEnabled(SharedResources.Features.FluidDrawV7))
								{
									// Under this feature the hash XORs the table entries indexed
									// by each character code.
									foreach(char ch in nl_data)
										nl_hash ^= _f4752_[(int)ch];
								}
								else
								{
									// Otherwise, the first two characters are used if they parse
									// as an integer. A failed TryParse leaves nl_hash at 0, and
									// the character codes are then XORed starting from zero.
									if (nl_data.Length < 2 || !int.TryParse(nl_data.Substring(0, 2), out nl_hash))
									{
										// old netlist hash-calc version
										foreach (char ch in nl_data)
											nl_hash ^= ch;
									}
								}
								// incremental level of how may netlists shall be loaded !
								skip_netlist = !((nl_hash % netlist_modulo) == netlist_remainder);
							}

							if (stub_mode && parent == null && skip_netlist)
							{
								// we are loading the data for a stub, skip it !
								SkipElement();
							}
							else
							{
								// load circuits child-nodes (attribute '_f924_')
								FTTreeNode
									ctfig_tn = _f490d_(tn, base_dir, 
										currently_opened_cts, sym_lib_graphics,
										set_progress_val, total_count, 
										ref count, ref own_data, stub_mode, netlist_modulo, netlist_remainder, progress);
								if(ctfig_tn != null)
								{
									// The child list is created only when the first child arrives.
									if(tn.TreeNodes == null)
										tn.TreeNodes = new List<FTTreeNode>(1);
									tn.TreeNodes.Add(ctfig_tn);
								}
							}
						}
						else
						{
							SkipElement();
						}
					}
					else
					{
						// The first EndElement ends the node. Every handled child is either
						// attribute-only, empty, or consumed by a helper, so this is the node's
						// own end tag.
						if(input.NodeType == XmlNodeType.EndElement)
							break;
					}
				}
			}
			#endregion
			return tn;
		}
        #endregion // 2.

        #region "Private Methods"
        /// <summary>
        /// Turns a stored file reference into an absolute path, keeping an optional "|circuit"
        /// suffix. On any exception it returns the path as built so far; a null file_name therefore
        /// comes back as null.
        /// </summary>
        private static string GetAbsPath(string file_name, string base_dir)
		{
			string
				fname = file_name;

			try
			{
				#region 2. Get absolute file name
				string
					ct_name = null;

				// circuit name
				if(file_name.Contains("|"))
				{
					string[]
						arr = file_name.Split(new char[]{'|'});
					// Only a reference with exactly one '|' is split. Otherwise the whole string
					// is treated as the path.
					if(arr.Length == 2)
					{
						fname = file_name = arr[0];
						ct_name = arr[1];
					}
				}

				// *must* create absolute path
				// it is relative for moksi-symbols, not for circuits !!!
				if((fname.StartsWith(_f12f9_ + @"\")) && (!fname.StartsWith(_f12f9_ + @"\" + @"\")))
				{
					// 1st 
					if(base_dir != null)
						fname = System.IO.Path.Combine(base_dir, file_name.Substring(1));
					if(!System.IO.File.Exists(fname))
					{
						// 2nd
						if(SharedResources.inst_path != null &&
							System.IO.Directory.Exists(SharedResources.inst_path))
						{
							fname = System.IO.Path.Combine(SharedResources.inst_path, file_name.Substring(1));
						}
						if(!System.IO.File.Exists(fname))
						{
							// 3rd
							fname = System.IO.Path.Combine(
								System.IO.Directory.GetCurrentDirectory(), file_name.Substring(1));
							if(!System.IO.File.Exists(fname))
							{
								fname = file_name.Substring(1);
							}
						}
					}
				}

				// An existing file is normalised to its full path; a missing one keeps the last
				// candidate.
				if(System.IO.File.Exists(fname))
				{
					fname = System.IO.Path.GetFullPath(fname);
				}
				#endregion

				if(ct_name != null)
					fname += "|" + ct_name;
			}
			catch
			{
			}
			
			return fname;
		}
		
		/// <summary>
		/// Inverse of GetAbsPath: strips a leading base_dir, or otherwise the install path, with a
		/// case-insensitive match, and keeps the leading backslash. For example, base "C:\proj" and
		/// file "C:\proj\sub\a.ct" give "\sub\a.ct".
		/// </summary>
		private static string _f4911_(string file_name, string base_dir)
		{
			string
				relname = file_name;
			
			try
			{
				// The prefix must be followed by a backslash, so "C:\project\x" does not match
				// base "C:\proj".
				if(base_dir != null && relname.StartsWith(base_dir + @"\", //"7.0.3 (PR#8437)"
					StringComparison.InvariantCultureIgnoreCase))
				{
					relname = file_name.Substring(base_dir.Length);
				}
				else
				if(relname.StartsWith(SharedResources.inst_path + @"\", //"7.0.3 (PR#8437)"
					StringComparison.InvariantCultureIgnoreCase))
				{
					relname = file_name.Substring(SharedResources.inst_path.Length);
				}
			}
			catch
			{
			}

			return relname;
		}

        #endregion
	}
}
