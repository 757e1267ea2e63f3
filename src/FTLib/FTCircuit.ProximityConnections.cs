using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using System.Linq;

namespace FTLib
{
	/// <summary>
	/// Procedures which derive the hydraulics and pneumatics between the components automatically
	/// by proximity of the connectors.
	/// </summary>
	public partial class FTCircuit
	{
		/// <summary>
		/// Determines the stopper type of every connector from the component it is connected to.
		/// </summary>
		/// <param name="component_list">associated list of components in the group</param>
		/// <param name="delta">The amount of error (in mm) to be tolerated when making the connection.</param>
		/// <param name="worker">background worker checked for cancellation</param>
		public static FTCircuit.ComponentList<FTComponent> _f321a_(FTCircuit.ComponentList<FTComponent> component_list, double delta, BackgroundWorker worker)
		{
			// Each stopper template is created once and cached in a static field; a failed
			// creation is swallowed, leaves the field null and is tried again on the next call.
			try
			{
				if (FTCircuit._f3213_ == null)
					FTCircuit._f3213_ = FTCircuit.CreateTerminator(1, FTConnector.TerminatorType.BlindPlug, FTObject.Domain.NA, delta, false);

				if (FTCircuit._f3214_ == null)
					FTCircuit._f3214_ = FTCircuit.CreateTerminator(1, FTConnector.TerminatorType._e1c4_, FTObject.Domain.NA, delta, false);

				if (FTCircuit._f3215_ == null)
					FTCircuit._f3215_ = FTCircuit.CreateTerminator(1, FTConnector.TerminatorType.Silencer, FTObject.Domain.NA, delta, false);

				if (FTCircuit._f3216_ == null)
					FTCircuit._f3216_ = FTCircuit.CreateTerminator(1, FTConnector.TerminatorType._e1c5_, FTObject.Domain.NA, delta, false);

				if (FTCircuit._f3217_ == null)
					FTCircuit._f3217_ = FTCircuit.CreateTerminator(1, FTConnector.TerminatorType._e1c6_, FTObject.Domain.NA, delta, false);

				if (FTCircuit._f3218_ == null)
					FTCircuit._f3218_ = FTCircuit.CreateTerminator(1, FTConnector.TerminatorType.Fitting, FTObject.Domain.NA, delta, false);

				if (FTCircuit._f3219_ == null)
					FTCircuit._f3219_ = FTCircuit.CreateTerminator(1, FTConnector.TerminatorType._f32f5_, FTObject.Domain.NA, delta, false);
			}
			catch(Exception ex)
			{ }

			try
			{
				List<FTConnector> cons = new List<FTConnector>();
				Dictionary<int, List<FTConnector>> ori_cons_on_prim_layer = new Dictionary<int, List<FTConnector>>();
				Dictionary<FTConnector, PointD> conLocalPos = new Dictionary<FTConnector, PointD>();

				// Fills the per-layer connector map and the local connector positions that the
				// proximity lookup below needs.
				FTCircuit._f2e45_(component_list, ref ori_cons_on_prim_layer, ref conLocalPos);

                foreach (FTComponent comp in component_list)
				{
					//if a cancel is pending, leave the loop
					if (worker != null)
						if (worker.CancellationPending)
							return null;

					//not interested in circuits
					if (comp.ObjType == FTObject.ObjectType.Component || comp.ObjType == FTObject.ObjectType.LineEnd)
					{
						FTConnector[] l_cons = comp.GetAllConnectors(cons);
						foreach (FTConnector conn in l_cons)
						{
							FTComponent con_comp = conn._f39bd_(component_list, ori_cons_on_prim_layer, conLocalPos);

							if (con_comp != null)
							{
								// A type already set is never overwritten, so a repeated run only
								// fills connectors that are still None.
								if (conn.terminator == FTConnector.TerminatorType.None)
								{
									// The templates are tested in a fixed order and the first
									// match wins; a component with no name is taken as a blind
									// plug.
									if (_f3214_ != null && FTCompare.ComponentGraphicsEqual(con_comp, _f3214_))
										conn.terminator = FTConnector.TerminatorType._e1c4_;
									else if (_f3215_ != null && FTCompare.ComponentGraphicsEqual(con_comp, _f3215_))
										conn.terminator = FTConnector.TerminatorType.Silencer;
									else if (_f3216_ != null && FTCompare.ComponentGraphicsEqual(con_comp, _f3216_))
										conn.terminator = FTConnector.TerminatorType._e1c5_;
									else if (_f3217_ != null && FTCompare.ComponentGraphicsEqual(con_comp, _f3217_))
										conn.terminator = FTConnector.TerminatorType._e1c6_;
									else if (_f3218_ != null && FTCompare.ComponentGraphicsEqual(con_comp, _f3218_))
										conn.terminator = FTConnector.TerminatorType.Fitting;
									else if (con_comp._f3406_.MoName != null && con_comp._f3406_.MoName.Contains("Silencer"))
										conn.terminator = FTConnector.TerminatorType.Silencer;
									else if (string.IsNullOrEmpty(con_comp._f3406_.MoName))
										conn.terminator = FTConnector.TerminatorType.BlindPlug;
								}
							}
							else
								conn.terminator = FTConnector.TerminatorType.None;
						}
					}
				}
			}
			catch (Exception ex)
			{ }

            // Returns null only when cancelled; other errors are swallowed and the list is
            // returned as far as it was processed.
            return component_list;
        }

        /// <summary>
        /// Finds all unconnected connectors and connects them to a suitable stopper component if one is found in the group.
        /// </summary>
        /// <param name="component_list">associated list of components in the group</param>
        public static void _f321b_(FTCircuit.ComponentList<FTComponent> component_list)
		{
			try
			{
				FTCircuit.ComponentList<FTComponent> endups = new FTCircuit.ComponentList<FTComponent>();
				List<FTConnector> cons = new List<FTConnector>();

				foreach (FTComponent comp in component_list)
				{
					if (comp.ObjType == FTObject.ObjectType.Component)
					{
						FTConnector[] l_cons = comp.GetAllConnectors(cons);
						foreach (FTConnector conn in l_cons)
						{
							// Only free connectors get a stopper: those with no direct link and
							// none found through another component such as a pipe.
							if (conn.connection != null)
								continue;

							//if already connected by conn_comp (e.g. pipe) skip
							List<FTConnector> connectors = conn._f39b8_(component_list);
							if(connectors != null && connectors.Count > 0)
								continue; 

							try
							{
								if (conn.terminator != FTConnector.TerminatorType.None)
								{
									//create the associated stopper if possible
									FTComponent end = FTCircuit.CreateTerminator(comp.GraphProps.layer, conn.terminator, conn.domain, component_list._fea7_, false);
									if (end != null)
									{
										conn._f39b4_(end, component_list, false, null, null);
										// Created stoppers collect in endups and are added only
										// after the loop, so component_list is not changed while
										// it is being enumerated.
										conn._f39bf_(endups, end, conn._f39d0_(true)); //find suitable connector and connect
									}
								}
							}
							catch (Exception ex)
							{ }
						}

						// Run once per component after all its stoppers are attached.
						if (comp.GroupParent != null)
							comp.GroupParent._f38bf_();
					}
				}

				//add any created stoppers to the group
				if (endups.Count > 0)
					component_list.AddRange(endups);
			}
			catch (Exception ex)
			{ }
		}

		/// <summary>
		/// This method fixes the arrowhead graphics for pump components by adding connector
		/// lines.
		/// </summary>
		/// <param name="component_list">associated list of components in the group</param>
		public static void _f321d_(FTCircuit.ComponentList<FTComponent> component_list)
		{
			try
			{
				List<FTConnector> cons = new List<FTConnector>();
				foreach (FTComponent comp in component_list)
				{
					// Matches names starting with "WV_" or exactly "PVWPV_DXF"; with a null name
					// the first test is false and the second is false too.
					if (comp.Name != null && comp.Name.StartsWith("WV_") || comp.Name == "PVWPV_DXF")
					{
						List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive> temp_mos = new List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive>();
						FTConnector[] l_cons = comp.GetAllConnectors(cons);
						foreach (FTConnector conn in l_cons)
						{
							// By operator grouping, pneumatic connectors need to be visible but
							// hydraulic ones get a line even when hidden.
							if ((conn.GraphProps.visible && conn.domain == FTObject.Domain.Pneumatic) || conn.domain == FTObject.Domain.Hydraulic)
							{
								FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive mo = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive();
								double x_extend = 0;
								double y_extend = 0;
								FTConnector.Pos connectionpos = conn._f39d0_(false);
								// The pin runs 6 units inward from the connector: down from a top
								// port, right from a left port, left from a right port, up
								// otherwise.
								if (connectionpos == FTConnector.Pos.Top)
									y_extend = 6;
								else if (connectionpos == FTConnector.Pos.Left)
									x_extend = 6;
								else if (connectionpos == FTConnector.Pos.Right)
									x_extend = -6;
								else
									y_extend = -6;
								// A transparent symbol colour would make the pins invisible, so
								// black is used instead.
								Color color = comp.GraphProps.color;
								if (FTCompare.ColorEqual(color, Color.Transparent))
									color = Color.Black;
								mo.AddLine(conn.GraphProps._f3997_.X, conn.GraphProps._f3997_.Y, conn.GraphProps._f3997_.X + x_extend, conn.GraphProps._f3997_.Y + y_extend, SharedResources.StandardLineWidth, color, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
								temp_mos.Add(mo);
							}
						}

						// The "pins" layer is filled with the new lines, and it is set even when
						// no connector qualified.
						FTComponent.ComponentGraphics.GraphicsLayer pins_layer = comp.GraphProps.AddLayer("pins");
                        pins_layer._f36f8_(temp_mos.ToArray());
                    }
                }
			}
			catch (Exception ex)
			{ }
		}

		/// <summary>
		/// Returns the tag index within foundLayer, or -1 if no text tag lies within the 25 mm
		/// start radius; minDist shrinks to each better hit, so the first tag at the smallest
		/// distance wins across all layers.
		/// </summary>
		private static int FindClosestTag(FTComponent comp, int layerCount, bool[][] done, FTConnector con, out int 
            foundLayer, out double minDist, out double relX, out double relY, Dictionary<string, FTConnector[]> 
            ori_cons_on_prim_layer,  bool explicit_link)
		{
			int res = -1;
			foundLayer = -1;
			minDist = 25; // set max allowed search radius in mm
			relX = 0;
			relY = 0;

			try
			{
				int tag_index = 0;
				for (int layer = 0; layer < layerCount; layer++) //find closest graphical key of the designation
				{
					int ind = 0;

					FTComponent.ComponentGraphics.GraphicsLayer layer_props = comp.GraphProps.Layers[layer];
					FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[] graphical_props = layer_props.Primitives;
					if (graphical_props != null && graphical_props.Length > 0)
					{
						foreach (FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive gp in graphical_props)
						{
							if (gp.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Text)
							{
								bool continue_flag = false;

								//if all attached components originally created this target graphical tag, restrict (to avoid multiple connection targets at same tag)
								if (ori_cons_on_prim_layer != null)
								{
									bool originalCon = false;
									// The key joins component ID, layer name and a tag counter
									// that runs across all layers, so it must be built the same
									// way as the keys in the dictionary passed in.
									var ori_cons_key = comp.ID.ToString() + layer_props.name + tag_index.ToString();
									if (ori_cons_on_prim_layer.ContainsKey(ori_cons_key))
									{
										var ori_con = ori_cons_on_prim_layer[ori_cons_key];
										if (ori_con != null)
										{
											foreach (FTConnector c in ori_con)
											{
												if (c == con)
												{
													originalCon = true;
													break;
												}
											}
										}
									}

									// With a restriction map given, a tag not listed for this
									// connector is skipped entirely, including tags with no map
									// entry at all.
									if (!originalCon)
									{
										continue_flag = true;
									}
								}

								if (!continue_flag)
								{
									//find concrete connection point in NEW WIS symbols
									if (!done[layer][ind] && gp.text != null && gp.text.Length > 0 && (gp.text.Length < 10 || explicit_link))
									{
										double gp_x = gp.x1;
										double gp_y = gp.y1;
										FTComponent.ComponentGraphics._f354f_ x_align = gp._f35b3_;
										FTComponent.ComponentGraphics._f3550_ y_align = gp._f35b4_;

										if (x_align == FTComponent.ComponentGraphics._f354f_.Right)
											gp_x = gp.x2;
										if (x_align == FTComponent.ComponentGraphics._f354f_.Center)
											gp_x = (gp_x + gp.x2) / 2;
										if (y_align == FTComponent.ComponentGraphics._f3550_.Bottom)
											gp_y = gp.y2;
										if (y_align == FTComponent.ComponentGraphics._f3550_.Center)
											gp_y = (gp_y + gp.y2) / 2;

										// Without an ID match in explicit mode this stays 10000,
										// far over the 25 mm radius, so such a tag can never be
										// chosen.
										double dist = 10000;

										//explicit link based on connection IDs
										if (explicit_link)
										{
											// An ID match gives distance 0, so it beats any tag
											// found later; the alignment then sets the connector
											// direction as a keypad digit, e.g. left and top gives
											// 7, right and bottom gives 3, centre on both gives 0.
											if (gp._f3fc_ == con.ID)
											{
												dist = 0;

												try
												{
													//adjust connection direction
													if (gp._f35b3_ == FTComponent.ComponentGraphics._f354f_.Left)
													{
														if (gp._f35b4_ == FTComponent.ComponentGraphics._f3550_.Top)
															con._f39ab_ = 7;
														else if (gp._f35b4_ == FTComponent.ComponentGraphics._f3550_.Bottom)
															con._f39ab_ = 1;
														else
															con._f39ab_ = 4;
													}
													else if (gp._f35b3_ == FTComponent.ComponentGraphics._f354f_.Right)
													{
														if (gp._f35b4_ == FTComponent.ComponentGraphics._f3550_.Top)
															con._f39ab_ = 9;
														else if (gp._f35b4_ == FTComponent.ComponentGraphics._f3550_.Bottom)
															con._f39ab_ = 3;
														else
															con._f39ab_ = 6;
													}
													else
													{
														if (gp._f35b4_ == FTComponent.ComponentGraphics._f3550_.Top)
															con._f39ab_ = 8;
														else if (gp._f35b4_ == FTComponent.ComponentGraphics._f3550_.Bottom)
															con._f39ab_ = 2;
														else
															con._f39ab_ = 0;
													}

													// Stores the tag anchor relative to the connector
													// position; a failure here leaves the distance at 0,
													// so the tag is still chosen.
													con._f39ac_ = new PointD(gp._f1167_ - con.GraphProps._f3997_.X, gp._f1175_ - con.GraphProps._f3997_.Y);
												}
												catch (Exception ex) { }
											}
										}
										else
										{
											//find physically closest connection
											dist = FTCompare.Distance(con.GraphProps._f3997_, new PointD(layer_props.reference_x + gp_x, layer_props.reference_y + gp_y));
										}

										if (dist < minDist)
										{
											res = ind;
											foundLayer = layer;
											minDist = dist;
											relX = gp_x;
											relY = gp_y;
										}
									}
								}
							}
							// ind restarts per layer and indexes done[layer] and the layer
							// primitives; tag_index keeps counting across layers for the key
							// above.
							ind++;
							tag_index++;
						}
					}
				}
			}
			catch (Exception ex)
			{ }

			return res;
		}

		/// <summary>
		/// Right-aligns the left-aligned "1" tags on schematic symbols to have the tags aligned on grid after the automatic connection resizes the symbol.
		/// </summary>
		/// <param name="comps">the list of concerned circuit components</param>
		public static void _f3222_(FTCircuit.ComponentList<FTComponent> comps)
		{
			//special treatment of "1" tags for right alignment on new symbol
			foreach (FTComponent comp_to_aling in comps)
			{
				// Clones every primitive and replaces the layer's list, so only "1" tags that are
				// left aligned change and all other primitives keep their values.
				for (int i = 0; i < comp_to_aling.GraphProps.Layers.Length; i++)
				{
					FTComponent.ComponentGraphics.GraphicsLayer mat = comp_to_aling.GraphProps.Layers[i];
					FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[] prims = mat.Primitives;
					if (prims != null && prims.Length > 0)
					{
						List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive> new_prims = new List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive>();
						foreach (FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive prim in prims)
						{
							FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive new_prim = prim.Clone();
							if (new_prim.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Text)
							{
								if (new_prim.text == "1" && new_prim._f35b3_ == FTComponent.ComponentGraphics._f354f_.Left)
									new_prim._f35b3_ = FTComponent.ComponentGraphics._f354f_.Right;
							}
							new_prims.Add(new_prim);
						}

						mat.SetPrimitives(new_prims);
					}
				}
			}
		}

		//DEBUG marks the text tags of all layers
		private static void HighlightTextTags(FTComponent comp)
		{
			// Recolours all text tags light green on every layer; it changes the symbol itself.
			for (int layer = 0; layer < comp.GraphProps.Layers.Length; layer++)
			{
				FTComponent.ComponentGraphics.GraphicsLayer layer_props = comp.GraphProps.Layers[layer];
				FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[] graphical_props = layer_props.Primitives;
				if (graphical_props != null && graphical_props.Length > 0)
				{
					List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive> new_prims = new List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive>();
					foreach (FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive gp in graphical_props)
					{
						FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive toAdd = gp.Clone();

						if (toAdd.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Text)
						{
							toAdd.color = Color.LightGreen;
						}

						new_prims.Add(toAdd);
					}
					layer_props.SetPrimitives(new_prims);
				}
			}
		}

		/// <summary>
		/// Reduces the symbol layers of a component to the tags which match its connectors.
		/// </summary>
		/// <param name="comp">Circuit component whose tags are reduced</param>
		/// <param name="export_types">List which defines what connector types are left out.</param>
		/// <param name="explicit_link">link by IDs</param>
		public static void _f3225_(FTComponent comp, List<FTObject.Domain> export_types, bool explicit_link)
		{
			List<FTConnector> cons = new List<FTConnector>();

			if (comp.ObjType == FTObject.ObjectType.Component)
			{
				// Connectors of types in export_types are kept out of matching, so their tags are
				// dropped when the layers are rebuilt.
				if (comp.GraphProps.Layers != null && comp.GraphProps.Layers.Length > 0) //check if the component has graphical keys
				{
					int layers = comp.GraphProps.Layers.Length;
					bool[][] prims_done = new bool[layers][];
					List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive>[] new_layers = new List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive>[layers];
					for (int layer = 0; layer < layers; layer++)
					{
						int prims = comp.GraphProps.Layers[layer].get_prim_count;
						prims_done[layer] = new bool[prims];
						new_layers[layer] = new List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive>(prims);
					}

					FTConnector[] l_cons = comp.GetAllConnectors(cons);
					foreach (FTConnector conn in l_cons)
					{
						//skip the excluded connection types
						if (!export_types.Contains(conn.domain))
						{
							int layer;
							double dist, rel_x, rel_y;
							// No restriction map is passed, so any unclaimed tag near the
							// connector may match.
							int match = FTCircuit.FindClosestTag(comp, layers, prims_done, conn, out layer, out dist, out rel_x, out rel_y, null, explicit_link);
							if (match >= 0)
							{
								// Marking the tag claimed stops a later connector from taking the
								// same tag.
								prims_done[layer][match] = true;
								FTComponent.ComponentGraphics.GraphicsLayer layer_props = comp.GraphProps.Layers[layer];
								FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[] graphical_props = layer_props.Primitives;
								new_layers[layer].Add(graphical_props[match]);
							}
						}
					}

					//optimize export list, create new symbol layers with reduced connection tags
					for (int layer = 0; layer < layers; layer++)
					{
						// Every layer is rebuilt from its kept tags, so a layer with no match ends
						// up with an empty list.
						comp.GraphProps.Layers[layer]._f3723_(new_layers[layer]);
					}
				}
			}
		}

		/// <summary>
		/// comparator class for list sorting
		/// </summary>
		/// <param name="a">connection object</param>
		/// <param name="b">connection object</param>
		/// <returns>comparaison result</returns>
		public static int _f322c_(FTCircuit.ConnectorDistance a, FTCircuit.ConnectorDistance b)
		{
			// Distances are scaled by 1000 before the cast, so gaps under 0.001 compare as equal;
			// e.g. 2.5 against 1.2 gives 1300.
			return (int)(((a.dist * 1000) - (b.dist * 1000)));
		}

		/// <summary>
		/// Derives networking between the components and connections in the given component group.
		/// </summary>
		/// <param name="component_list">Find and derive relevant components in this group and create links between the components.</param>
		/// <param name="ori_cons_on_prim_layer">Connectors which originally created each graphical tag. If null, every tag may be used.</param>
		public static void _f1348_(FTCircuit.ComponentList<FTComponent> component_list, Dictionary<string, FTConnector[]> ori_cons_on_prim_layer, bool explicit_link = false)
		{
			// New texts collect here and are appended after the loop, so component_list is not
			// changed while being enumerated.
			FTCircuit.ComponentList<FTComponent> ltexts = new FTCircuit.ComponentList<FTComponent>(); //temp list with new designation texts
			List<FTConnector> cons = new List<FTConnector>();

			foreach (FTComponent comp in component_list) //find every component in the list
			{
				{
					if (comp.ObjType == FTObject.ObjectType.Component)
					{
						//drop DDE network mock up components
						if (!string.IsNullOrEmpty(comp.Name) && comp.Name.StartsWith("DDE"))
							continue;

						if (comp.GraphProps.Layers != null && comp.GraphProps.Layers.Length > 0) //check if it has graphical keys
						{
							int layers = comp.GraphProps.Layers.Length;
							bool[][] prims_done = new bool[layers][];
							List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive>[] new_layers = new List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive>[layers];
							for (int layer = 0; layer < layers; layer++)
							{
								int prims = comp.GraphProps.Layers[layer].get_prim_count;
								prims_done[layer] = new bool[prims];
								new_layers[layer] = new List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive>(prims);
							}

							List<FTCircuit.ConnectorDistance> cons_sorted = new List<ConnectorDistance>();

							FTConnector[] l_cons = comp.GetAllConnectors(cons);
							foreach (FTConnector conn in l_cons)
							{
								//if connector is already connected continue
								if (conn.label_component != null)
									continue;

								int layer;
								double dist, rel_x, rel_y;
								// The first pass only measures distances; no tag is claimed yet.
								int match = FTCircuit.FindClosestTag(comp, layers, prims_done, conn, out layer, out dist, out rel_x, out rel_y, ori_cons_on_prim_layer, explicit_link);
								if (match >= 0)
								{
									cons_sorted.Add(new ConnectorDistance(conn, dist));
								}
							}

							//sort connections by distance
							cons_sorted.Sort(FTCircuit._f322c_);

							//create and join the new designation tags
							foreach (ConnectorDistance entry in cons_sorted)
							{
								FTConnector connector = entry.con;

								//if connector is already connected continue
								if (connector.label_component != null)
									continue;

								int layer;
								double dist, rel_x, rel_y;
								// Searched again because earlier connectors in the sorted order
								// may have claimed this connector's best tag; the next nearest
								// within range is taken instead.
								int match = FTCircuit.FindClosestTag(comp, layers, prims_done, connector, out layer, out dist, out rel_x, out rel_y, ori_cons_on_prim_layer, explicit_link);
								if (match >= 0)
								{
									prims_done[layer][match] = true;
									FTComponent.ComponentGraphics.GraphicsLayer layer_props = comp.GraphProps.Layers[layer];
									FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[] graphical_props = layer_props.Primitives;
									new_layers[layer].Add(graphical_props[match]);
									connector.designation = graphical_props[match].text;

									//create the new designation text

									FTComponent ltext = new FTComponent(FTObject.ObjectType.Text, comp._f3891_, true);

									FTComponent.ComponentGraphics._f354f_ x_align = graphical_props[match]._f35b3_;
									FTComponent.ComponentGraphics._f3550_ y_align = graphical_props[match]._f35b4_;

									// The tag position is relative to the layer reference, then
									// turned by the symbol rotation about the origin and moved to
									// the component centre.
									PointD abs_pos = new PointD(layer_props.reference_x + rel_x, layer_props.reference_y + rel_y);

									abs_pos.RotateAt(new PointD(), comp.GraphProps.rotation);

									ltext.GraphProps.origin = comp.GraphProps.center;
									ltext.GraphProps.origin.Offset(abs_pos);
									ltext.GraphProps.extent.Width = 0;
									ltext.GraphProps.extent.Height = 0;

									ltext.GraphProps.layer = comp.GraphProps.layer;
									ltext.GraphProps.rotation = graphical_props[match]._f35fb_;
									// Label text reads component designation, port designation and
									// a fixed suffix.
									string dev_desc = comp.designation + "." + connector.designation + "." + FTConst.ObjectID;

									string f_name = SharedResources.FontName;
									FontStyle f_style = FontStyle.Regular;
									Color f_color = Color.Black;

									f_name = graphical_props[match].font_name;
									f_style = graphical_props[match]._f242_;
									f_color = graphical_props[match].color;

									ltext.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(new string[] { dev_desc },
										f_name, graphical_props[match]._f10d9_, f_style, 0, f_color, x_align, y_align, FTComponent.ComponentGraphics.FTTextBox.TextType._e186_);
									// Keeps the raw tag text and the connector ID with the label,
									// linking text and connector both ways below.
									ltext.GraphProps.text_box.lines = new string[] { graphical_props[match].text };
									ltext.GraphProps.text_box.attributeIds = new long[] { connector.ID };

									//add new designation
									ltexts.Add(ltext);
									connector.label_component = ltext;
									ltext.parent_object = connector;
								}
							}

							//optimize export list, create new symbol layers with reduced connection tags
							for (int layer = 0; layer < layers; layer++)
							{
								// Layers keep only the tags that were claimed; all other tags on
								// the symbol are dropped.
								comp.GraphProps.Layers[layer]._f3723_(new_layers[layer]);
							}
						}
					}
				}
			}

			//add new designation texts to component list
			if (ltexts.Count > 0)
				component_list.AddRange(ltexts);
		}

		/// <summary>
		/// Moves all additional graphical tags on schematic symbols to the US schematic properties.
		/// </summary>
		/// <param name="component_list">the list of concerned circuit components</param>
		public static void _f322f_(FTCircuit.ComponentList<FTComponent> component_list)
		{
			FTCircuit.ComponentList<FTComponent> ltexts = new FTCircuit.ComponentList<FTComponent>(); //temp list with new designation texts

			foreach (FTComponent comp in component_list) //find every component in the list
			{
				{
					if (comp.ObjType == FTObject.ObjectType.Component)
					{
						//drop DDE network mock up components
						if (!string.IsNullOrEmpty(comp.Name) && comp.Name.StartsWith("DDE"))
							continue;

						if (comp.GraphProps.Layers != null && comp.GraphProps.Layers.Length > 0) //check if it has graphical keys
						{
							FTComponent.ComponentGraphics.GraphicsLayer prim_layer = null;
							int ind = -1;
							// The break leaves only the inner loop, so the last layer holding a
							// flagged text wins, and within that layer its first such text.
							foreach (FTComponent.ComponentGraphics.GraphicsLayer l in comp.GraphProps.Layers) //find out if additional text is available
							{
								if (l.Primitives == null)
									continue;
								int match_i = 0;
								foreach (FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive gp in l.Primitives)
								{
									if (gp.shape_type == FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Text && gp._f35fe_)
									{
										prim_layer = l;
										ind = match_i;
										break;
									}
									match_i++;
								}
							}

							if(ind >= 0) //optimize export list, create new symbol layers with reduced connection tags
							{
								//additional description found  mark it for USBOM						
								FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive[] graphical_props = prim_layer.Primitives;
								double x = graphical_props[ind]._f1167_;
								double y = graphical_props[ind]._f1175_;

								//create the new designation text
								FTComponent ltext = new FTComponent(FTObject.ObjectType.Text, comp._f3891_, true);

								FTComponent.ComponentGraphics._f354f_ x_align = graphical_props[ind]._f35b3_;
								FTComponent.ComponentGraphics._f3550_ y_align = graphical_props[ind]._f35b4_;

								PointD abs_pos = new PointD(prim_layer.reference_x + x, prim_layer.reference_y + y);

								abs_pos.RotateAt(new PointD(), comp.GraphProps.rotation);

								ltext.GraphProps.origin = comp.GraphProps.center;
								ltext.GraphProps.origin.Offset(abs_pos);
								ltext.GraphProps.extent.Width = 0;
								ltext.GraphProps.extent.Height = 0;

								ltext.GraphProps.layer = comp.GraphProps.layer;

								// The tag text goes either to the alternate designation or to the
								// component designation, depending on the flag.
								if (comp._f340c_.blueprint_object)
									comp._f340c_.cm_id = graphical_props[ind].text;
								else
									comp.designation = graphical_props[ind].text;

								string dev_desc = comp.designation + "." + FTConst.ObjectID;

								string f_name = SharedResources.FontName;
								FontStyle f_style = FontStyle.Regular;
								Color f_color = Color.Black;

								f_name = graphical_props[ind].font_name;
								f_style = graphical_props[ind]._f242_;
								f_color = graphical_props[ind].color;

								ltext.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(new string[] { dev_desc },
									f_name, graphical_props[ind]._f10d9_, f_style, 0, f_color, x_align, y_align, FTComponent.ComponentGraphics.FTTextBox.TextType._e186_);
								ltext.GraphProps.text_box.lines = new string[] { graphical_props[ind].text };
								ltext.GraphProps.text_box.attributeIds = new long[] { comp.ID };

								//add new designation
								ltexts.Add(ltext);
								comp.label_component = ltext;
								ltext.parent_object = comp;

								//remove element from component list
								prim_layer._f3721_(prim_layer.Primitives[ind]);
							}
						}
					}
				}
			}

			//add new designation texts to component list
			if (ltexts.Count > 0)
				component_list.AddRange(ltexts);
		}
	}
}
