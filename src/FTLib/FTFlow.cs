/*
 * Lays out a circuit drawing in place. Components parked far left (origin X below -10000) are
 * placed in a row and slid sideways so their top and bottom pins line up, and pin-aligned
 * neighbours are snapped together. Lines are rebuilt and detoured around component boxes by
 * RouteAlgorithm1, multi-connected nets get tee junctions, empty horizontal and vertical bands are
 * squeezed out, and attribute texts are created and nudged off lines. ArrangeFlow runs these
 * phases in a fixed order on the shared circuit, component list and connector connection and line
 * fields, so each phase works from the positions the previous one left.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Concurrent;

namespace FTLib
{
    /// <summary>
    /// Has no fields; all state lives in the circuit, components and lists passed to ArrangeFlow,
    /// plus locals that exist only for one call.
    /// </summary>
    public class FTFlow
    {
        /// <summary>
        /// Mutates circuit, components, connector_texts (emptied) and the connectors listed in
        /// multi_connect. The phases depend on each other's output, so reordering them changes the
        /// result: lines are dropped and rebuilt before being rerouted, tees are spliced into those
        /// rerouted lines, and the compaction passes assume lines already exist.
        /// </summary>
        public void ArrangeFlow(FTCircuit.ComponentList<FTComponent> components, Dictionary<FTConnector, List<FTConnector>> multi_connect, FTCircuit circuit, List<XMLInOut._c26d_> flow_info_texts, List<XMLInOut.ConnectorText> connector_texts, FTKB kb)
		{
			// The whole body sits in one try with an empty catch. An exception in any phase
			// silently skips every later phase and leaves the circuit as far as it got.
			try
			{
				// Taken once, before anything moves, so every placed component is lined up against
				// the top of the original drawing rather than against components placed earlier in
				// this loop.
				RectangleD real_extent = circuit.GetRealExtent();
				// Running x position for the next placed component. Each one advances it by its
				// own width plus 200. For example, widths 80 and 50 give x arguments that put the
				// origins at 100 and 380, and the next would go to 630.
				double left_margin = 100.0;
				List<FTComponent> components_moved = new List<FTComponent>(components.Count);
				foreach (FTComponent component in components)
				{
					// Only top-level components are placed. Grouped members and owned texts are
					// left for their root or owner to carry.
					if (component.GroupParent == null && component.parent_object == null)
					{
						// An origin X below -10000 is how an unplaced component is recognised
						// here. Anything already on the sheet is never added to components_moved
						// and takes no part in the reflow loop.
						if (component.GraphProps.origin.X < -10000.0)
						{
							// The x argument, -origin.X + left_margin, is the amount that takes
							// the origin to left_margin. The y argument, -real_extent.Top + 10, is
							// the same for every placed component.
							component._f38c7_(-component.GraphProps.origin.X + left_margin, -real_extent.Top + 10.0);
							left_margin += component.GraphProps.extent.Width + 200.0;
							components_moved.Add(component);
							// When _f388a_ is set, every entry of _f38b4_ is also recorded as
							// moved, so the later reflow and relabel steps see those members
							// alongside their root.
							if (component._f388a_ != null)
							{
								foreach (FTComponent grp_component in component._f38b4_)
								{
									components_moved.Add(grp_component);
								}
							}
						}
					}
				}
				// With nothing placed, the method returns here. Rerouting, tees, compaction, text
				// creation and connector_texts are all skipped, and the circuit stays as given.
				if (components_moved.Count == 0)
				{
					return;
				}

				// Maps each connector of an already processed moved component to its centre X at
				// that moment. Components later in the sweep, and in the next sweep, align to
				// these recorded values rather than to live positions.
				Dictionary<FTConnector, double> connector_pos = new Dictionary<FTConnector, double>();
				// The do-while runs its body with reflow_loop from 0 to 10, so 11 sweeps. The
				// alignment block is guarded by reflow_loop < 10, so the final sweep only does the
				// overlap push and the position recording.
				int max_reflow_loop = 10;
				int reflow_loop = 0;
				do
				{
					foreach (FTComponent moved_component in components_moved)
					{
						if (reflow_loop < max_reflow_loop)
						{
							// Connectors are taken in the order GetConnectorsInOrder gives. The
							// first one whose partner already has a recorded position decides this
							// component's move, because of the break below, even when that
							// connector is not top or bottom.
							foreach (FTConnector top_connector in moved_component.GetConnectorsInOrder(false, false, false))
							{
								if (top_connector.connection != null && connector_pos.ContainsKey(top_connector.connection))
								{
									// Only a top or bottom pin drives a horizontal slide, since
									// sliding along x is what brings two vertically stacked pins
									// into line.
									if (top_connector._f39c9_() == FTConnector.Pos.Top || top_connector._f39c9_() == FTConnector.Pos.Bottom)
									{
										bool do_horiz_flow = true;
										// When both ends sit on the same side, the slide is turned
										// off.
										if (top_connector.connection != null && top_connector._f39c9_() == top_connector.connection._f39c9_())
										{
											do_horiz_flow = false;
										}
										RectangleD component_extent = moved_component.GraphProps.GetRealExtent();
										// Strips at x 0 with width 10 compare vertical ranges
										// only. test_ext_vert.IntersectsWith(component_ext_vert)
										// therefore means the two components share a horizontal
										// band, whatever their x.
										RectangleD component_ext_vert = new RectangleD(0.0, component_extent.Top, 10.0, component_extent.Height);
										// flow_dist is the origin X that would put this pin
										// directly above or below its partner's recorded X.
										// Example: origin 200, pin centre 230, partner recorded at
										// 400, giving 200 - 230 + 400 = 370, so the pin lands on
										// 400.
										double flow_dist = moved_component.GraphProps.origin.X - top_connector.Center.X + connector_pos[top_connector.connection];
										// The move is cancelled if any moved component in the same
										// band lies strictly between the current and the target
										// origin, so a slide never jumps over a neighbour. The
										// component compared with itself matches neither
										// condition.
										foreach (FTComponent test_component in components_moved)
										{
											RectangleD test_extent = test_component.GraphProps.GetRealExtent();
											RectangleD test_ext_vert = new RectangleD(0.0, test_extent.Top, 10.0, test_extent.Height);
											if (test_ext_vert.IntersectsWith(component_ext_vert))
											{
												if (moved_component.GraphProps.origin.X < test_component.GraphProps.origin.X && flow_dist > test_component.GraphProps.origin.X)
												{
													do_horiz_flow = false;
													break;
												}
												if (moved_component.GraphProps.origin.X > test_component.GraphProps.origin.X && flow_dist < test_component.GraphProps.origin.X)
												{
													do_horiz_flow = false;
													break;
												}
											}
										}
										if (do_horiz_flow)
										{
											// Shifts the group root by the remaining distance, so
											// a grouped component moves together with its
											// siblings.
											moved_component.GetGroupRoot()._f38c7_(flow_dist - moved_component.GraphProps.origin.X, 0.0);
										}
									}
									break;
								}
							}
						}
						foreach (XMLInOut.ConnectorText connector_text in connector_texts)
						{
							connector_text.con.designation = connector_text.designation;
							connector_text.con._f39a5_._f3989_ = -1L;
							FTComponent._f380c_(circuit, connector_text.con, connector_text.con.designation, FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.None, true, false, false, connector_text.height);
						}
						connector_texts.Clear();
						// Only root components push neighbours. The first other root to the right
						// whose _f372e_ extent, widened by 4 each side, touches this one is
						// shifted so its widened left edge sits 8 past base_extent.Right. Example:
						// base right 300, widened left 296, shift 12. The break limits this to one
						// neighbour per component per sweep.
						if (moved_component.GroupParent == null)
						{
							RectangleD base_extent = moved_component._f372e_();
							foreach (FTComponent other_component in components_moved)
							{
								if (!ReferenceEquals(moved_component, other_component) && other_component.GroupParent == null && other_component.GraphProps.origin.X > moved_component.GraphProps.origin.X)
								{
									RectangleD extent_plus_cons = other_component._f372e_();
									extent_plus_cons.Inflate(4.0, 0.0);
									if (base_extent.IntersectsWith(extent_plus_cons))
									{
										other_component._f38c7_(base_extent.Right - extent_plus_cons.Left + 8.0, 0.0);
										break;
									}
								}
							}
						}
						// Recorded after the slide and push, so later components align to where
						// this one finally ended up in this sweep.
						foreach (FTConnector connector in moved_component.GetAllConnectors())
						{
							connector_pos[connector] = connector.Center.X;
						}
					}
				}
				while (reflow_loop++ < max_reflow_loop);

				// Collects every connector in any multi_connect value list, but not the dictionary
				// keys. These connectors block pin snapping below because their component is tied
				// to more than one partner.
				Dictionary<FTConnector, bool> multi_connected = new Dictionary<FTConnector, bool>();
				foreach (List<FTConnector> connected_list in multi_connect.Values)
				{
					foreach (FTConnector connected in connected_list)
					{
						multi_connected[connected] = true;
					}
				}

				// At most 100 passes. Each pass collects a pending offset per component from the
				// pin and row checks and then applies them all. The loop stops early on the first
				// pass where every offset is zero.
				for (int pass = 0; pass < 100; pass++)
				{
					Dictionary<FTComponent, PointD> overlaps = new Dictionary<FTComponent, PointD>();
					foreach (FTComponent component in circuit.Components)
					{
						// A component counts as a pin overlap when every Left connector facing a
						// Right partner to its left goes to the same other component with the same
						// centre offset within 1 unit. A second partner component, a differing
						// offset, or a multi-connected end rules it out.
						FTComponent other_component = null;
						Dictionary<FTConnector, FTConnector> pins = new Dictionary<FTConnector, FTConnector>();
						bool is_pin_overlap = true;
						SizeD pin_offset = default(SizeD);
						foreach (FTConnector connector in component.GetAllConnectors())
						{
							if (connector.connection != null && connector.component != null)
							{
								FTConnector con_ent = connector.connection;
								if (component.GraphProps.origin.X > con_ent.component.GraphProps.origin.X && connector._f39c9_() == FTConnector.Pos.Left && con_ent._f39c9_() == FTConnector.Pos.Right)
								{
									if (multi_connected.ContainsKey(connector) || multi_connected.ContainsKey(con_ent))
									{
										is_pin_overlap = false;
										break;
									}
									if (other_component != null && (!ReferenceEquals(other_component, con_ent.component) || Math.Abs(pin_offset.Width - connector.Center.X + con_ent.Center.X) > 1.0 || Math.Abs(pin_offset.Height - connector.Center.Y + con_ent.Center.Y) > 1.0))
									{
										is_pin_overlap = false;
										break;
									}
									pin_offset = new SizeD(connector.Center.X - con_ent.Center.X, connector.Center.Y - con_ent.Center.Y);
									other_component = con_ent.component;
									pins[connector] = con_ent;
								}
							}
						}
						// At least two matching pin pairs are required, so a single wire between
						// two components is never treated as a side-by-side pin match.
						if (is_pin_overlap && other_component != null && pins.Count > 1)
						{
							// The X part of the offset is multiplied by dock_factor, which is 1
							// only for ADJ_LEFT. Example: partner pin at (100, 50), own pin at
							// (140, 55), so the offset is (-40, -5). An ADJ_LEFT component moves
							// (-40, -5) and butts up to its partner; any other component moves (0,
							// -5) and only lines up its row.
							double dock_factor = 0.0;
							if (component.GraphProps.dock == ADJUSTMENTTYPE.ADJ_LEFT)
							{
								dock_factor = 1.0;
							}
							// Only the first pair is used, because the break leaves the loop after
							// one entry and every pair already agreed on the offset to within 1.
							foreach (FTConnector pin in pins.Keys)
							{
								FTConnector con_ent = pins[pin];
								if (!overlaps.ContainsKey(component))
								{
									overlaps[component] = new PointD(0.0, 0.0);
								}
								overlaps[component] = new PointD((overlaps[component].X + con_ent.Center.X - pin.Center.X) * dock_factor, overlaps[component].Y + con_ent.Center.Y - pin.Center.Y);
								// Adds the partner's pending offset, if the partner was handled
								// earlier in this pass, so a chain of snapped components moves as
								// one. The result depends on the order of circuit.Components.
								if (overlaps.ContainsKey(con_ent.component))
								{
									overlaps[component] = new PointD((overlaps[component].X + overlaps[con_ent.component].X) * dock_factor, overlaps[component].Y + overlaps[con_ent.component].Y);
								}
								break;
							}
						}
					}
					// Same check for Top connectors sitting below a Bottom partner. It needs more
					// than two matching pairs, has no multi-connect exclusion and no dock factor,
					// so both axes are always applied.
					foreach (FTComponent component in circuit.Components)
					{
						FTComponent other_component = null;
						Dictionary<FTConnector, FTConnector> rows = new Dictionary<FTConnector, FTConnector>();
						bool is_row_overlap = true;
						SizeD row_offset = default(SizeD);
						foreach (FTConnector connector in component.GetAllConnectors())
						{
							if (connector.connection != null && connector.component != null)
							{
								FTConnector con_ent = connector.connection;
								if (component.GraphProps.origin.Y > con_ent.component.GraphProps.origin.Y && connector._f39c9_() == FTConnector.Pos.Top && con_ent._f39c9_() == FTConnector.Pos.Bottom)
								{
									if (other_component != null && (!ReferenceEquals(other_component, con_ent.component) || Math.Abs(row_offset.Width - connector.Center.X + con_ent.Center.X) > 1.0 || Math.Abs(row_offset.Height - connector.Center.Y + con_ent.Center.Y) > 1.0))
									{
										is_row_overlap = false;
										break;
									}
									row_offset = new SizeD(connector.Center.X - con_ent.Center.X, connector.Center.Y - con_ent.Center.Y);
									other_component = con_ent.component;
									rows[connector] = con_ent;
								}
							}
						}
						if (is_row_overlap && other_component != null && rows.Count > 2)
						{
							foreach (FTConnector row_connector in rows.Keys)
							{
								FTConnector con_ent = rows[row_connector];
								if (!overlaps.ContainsKey(component))
								{
									overlaps[component] = new PointD(0.0, 0.0);
								}
								overlaps[component] = new PointD(overlaps[component].X + con_ent.Center.X - row_connector.Center.X, overlaps[component].Y + con_ent.Center.Y - row_connector.Center.Y);
								if (overlaps.ContainsKey(con_ent.component))
								{
									overlaps[component] = new PointD(overlaps[component].X + overlaps[con_ent.component].X, overlaps[component].Y + overlaps[con_ent.component].Y);
								}
								break;
							}
						}
					}
					bool moved_any = false;
					foreach (FTComponent component in overlaps.Keys)
					{
						// FTCompare.IsZero decides whether an offset counts as a move. When
						// nothing counts for the whole pass, the loop ends.
						if (!FTCompare.IsZero(overlaps[component].X) || !FTCompare.IsZero(overlaps[component].Y))
						{
							moved_any = true;
							component.GetGroupRoot()._f38c7_(overlaps[component].X, overlaps[component].Y);
						}
					}
					if (!moved_any)
					{
						break;
					}
				}

				// Every connector for which _f39b8_ returns a non-empty list is cut loose: its
				// line and connection are cleared, along with those of each connector in that
				// list.
				foreach (FTComponent component in circuit.Components)
				{
					foreach (FTConnector connector in component.GetAllConnectors())
					{
						List<FTConnector> connected_comps = connector._f39b8_(circuit.Components);
						if (connected_comps != null && connected_comps.Count > 0)
						{
							connector.line = null;
							connector.connection = null;
							foreach (FTConnector connected_conn in connected_comps)
							{
								connected_conn.line = null;
								connected_conn.connection = null;
							}
						}
					}
				}

				// Text components owned by a placed component are re-pointed at their owner. The
				// part of variableLines[0] before the attribute name is replaced by the owner's
				// designation, and the id array and back-reference are set. Example: owner K5 with
				// user attribute rating turns "A1.rating" into "K5.rating".
				foreach (FTComponent text_comp in components)
				{
					FTComponent owner = text_comp.parent_object as FTComponent;
					if (owner != null && text_comp.ObjType == FTObject.ObjectType.Text && components_moved.Contains(owner))
					{
						if (text_comp.GraphProps.text_box.variableLines != null)
						{
							// Only the first variable line is examined. A text whose line ends in
							// neither the object id nor any user attribute name is left unchanged.
							if (text_comp.GraphProps.text_box.variableLines[0].EndsWith("." + FTConst.ObjectID))
							{
								text_comp.GraphProps.text_box.variableLines[0] = owner.designation + "." + FTConst.ObjectID;
								text_comp.GraphProps.text_box.attributeIds = new long[]
								{
									owner.ID
								};
								owner.label_component = text_comp;
							}
							else if (owner.UserAttributes != null)
							{
								foreach (FTComponent.ComponentAttribute attribute in owner.UserAttributes)
								{
									if (text_comp.GraphProps.text_box.variableLines[0].EndsWith("." + attribute.name))
									{
										text_comp.GraphProps.text_box.variableLines[0] = owner.designation + "." + attribute.name;
										text_comp.GraphProps.text_box.attributeIds = new long[]
										{
											attribute.ID
										};
										attribute.text_component = text_comp;
										break;
									}
								}
							}
						}
					}
				}

				// Horizontal bands already claimed by hop routes. The list is shared across all
				// connectors in this loop, so each new hop route is moved 18 units at a time until
				// it clears every earlier one.
				List<RectangleD> perp_occupied = new List<RectangleD>();
				List<PointD> points_in_line = new List<PointD>();
				List<PointD> abs_points_in_line = new List<PointD>();
				foreach (FTComponent d in components)
				{
					foreach (FTConnector connector in d.GetAllConnectors())
					{
						// Lines with _f3472_ set are kept as they are. Every other line is dropped
						// on both ends and rebuilt by one of the cases below. The original line is
						// held so its attributes can be copied onto the replacement.
						if (connector.line != null && !connector.line._f3472_)
						{
							long inst_id = (connector.component._f3891_ == null) ? 0L : connector.component._f3891_.ID;
							// Obstacle boxes come from circuit._f3236_, using the parent's ID from
							// _f3891_, or 0 when there is none.
							List<RectangleD> bounding_boxes = circuit._f3236_(connector, true, false, inst_id);
							FTLine orig_line = connector.line;
							FTConnector other_conn = connector.connection;
							other_conn.connection = null;
							connector.connection = null;
							connector.line = null;
							FTConnector.Pos from_side = connector._f39c9_();
							FTConnector.Pos to_side = other_conn._f39c9_();
							int hop_count = 0;
							bool connected = false;
							// Top pin below a Bottom pin: the horizontal leg is tried at heights
							// starting 24 past the lower pin and stepping 12 towards the upper
							// one, while still more than 12 away from it. Example: pins at y 200
							// and 100 give tries at 176, 164 and so on down to 116. The first
							// route with no blocked segment is used.
							if (connector.Center.Y > other_conn.Center.Y && from_side == FTConnector.Pos.Top && to_side == FTConnector.Pos.Bottom)
							{
								points_in_line.Clear();
								abs_points_in_line.Clear();
								for (double y = connector.Center.Y - 24.0; y > other_conn.Center.Y + 12.0; y -= 12.0)
								{
									points_in_line.Clear();
									abs_points_in_line.Clear();
									double to_x = other_conn.Center.X;
									// Route points are offsets from connector.Center.
									// abs_points_in_line holds the same corners in drawing
									// coordinates for the hit test.
									points_in_line.Add(new PointD(0.0, 0.0));
									points_in_line.Add(new PointD(0.0, y - connector.Center.Y));
									points_in_line.Add(new PointD(to_x - connector.Center.X, y - connector.Center.Y));
									points_in_line.Add(new PointD(other_conn.Center.X - connector.Center.X, other_conn.Center.Y - connector.Center.Y));
									foreach (PointD p in points_in_line)
									{
										abs_points_in_line.Add(new PointD(connector.Center.X + p.X, connector.Center.Y + p.Y));
									}
									if (_segments_intersect(abs_points_in_line, bounding_boxes) < 1)
									{
										connected = true;
										connector.Connect(other_conn, points_in_line.ToArray(), true, false);
										for (int m = 1; m < abs_points_in_line.Count; m++)
										{
											RectangleD bounds = new RectangleD(abs_points_in_line[m - 1], abs_points_in_line[m]);
											bounds.Inflate(3.0, 3.0);
											bounding_boxes.Add(bounds);
										}
										break;
									}
								}
							}
							if (!connected)
							{
								// Used when the direct attempt failed or did not apply, and the
								// lower pin is on a Top side going to the Right, Bottom or Left
								// side of a higher pin.
								bool hop_route = connector.Center.Y > other_conn.Center.Y && ((from_side == FTConnector.Pos.Top && to_side == FTConnector.Pos.Right) || (from_side == FTConnector.Pos.Top && to_side == FTConnector.Pos.Bottom) || (from_side == FTConnector.Pos.Top && to_side == FTConnector.Pos.Left));
								if (hop_route)
								{
									List<PointD> points = new List<PointD>();
									// The horizontal leg starts at the midpoint between the two
									// pins' y values. The loop first moves it 18 units at a time
									// while it crosses a claimed band. It then moves the final
									// vertical leg sideways out of any box taller than 8 that it
									// would cross. hop_count caps the total retries at 100.
									double hop_height = (other_conn.Center.Y + connector.Center.Y) / 2.0;
									double from_x = connector.Center.X;
									double to_x = other_conn.Center.X;
									bool rescan = true;
									while (rescan)
									{
										rescan = false;
										foreach (RectangleD box in perp_occupied)
										{
											if (box.IntersectsWith(new LineSegmentD(connector.Center.X, hop_height, other_conn.Center.X, hop_height)) > 0.0)
											{
												hop_height += 18.0;
												if (hop_count++ < 100)
												{
													rescan = true;
													break;
												}
											}
										}
										if (rescan)
										{
											continue;
										}
										foreach (RectangleD box in bounding_boxes)
										{
											if (box.Height > 8.0 && box.IntersectsWith(new LineSegmentD(to_x, other_conn.Center.Y + 6.0, to_x, hop_height)) > 0.0)
											{
												// The leg moves to whichever box edge is nearer,
												// plus 6. Example: box from 100 to 160 with to_x
												// 120: 20 is not more than 40, so to_x becomes 94.
												if (to_x - box.Left > box.Right - to_x)
												{
													to_x = box.Right + 6.0;
												}
												else
												{
													to_x = box.Left - 6.0;
												}
												if (hop_count++ < 100)
												{
													rescan = true;
													break;
												}
											}
										}
									}
									points.Add(new PointD(0.0, 0.0));
									points.Add(new PointD(from_x - connector.Center.X, hop_height - connector.Center.Y));
									points.Add(new PointD(to_x - connector.Center.X, hop_height - connector.Center.Y));
									// When the last leg was moved sideways and the target is a
									// Bottom pin, the route comes in 6 units past the pin and then
									// steps to it, so it arrives vertically.
									double end_offset = 0.0;
									if (to_x != other_conn.Center.X)
									{
										if (to_side == FTConnector.Pos.Bottom)
										{
											end_offset = 6.0;
										}
										points.Add(new PointD(to_x - connector.Center.X, other_conn.Center.Y - connector.Center.Y + end_offset));
									}
									points.Add(new PointD(other_conn.Center.X - connector.Center.X, other_conn.Center.Y - connector.Center.Y + end_offset));
									if (end_offset != 0.0)
									{
										points.Add(new PointD(other_conn.Center.X - connector.Center.X, other_conn.Center.Y - connector.Center.Y));
									}
									connector.Connect(other_conn, points.ToArray(), true, false);
									// Claims a 12-unit band centred on the hop height across the
									// span between the two pins, whichever pin is further left.
									if (connector.Center.X < other_conn.Center.X)
									{
										perp_occupied.Add(new RectangleD(connector.Center.X, hop_height - 6.0, other_conn.Center.X - connector.Center.X, 12.0));
									}
									else
									{
										perp_occupied.Add(new RectangleD(other_conn.Center.X, hop_height - 6.0, connector.Center.X - other_conn.Center.X, 12.0));
									}
								}
								else if (connector._f39c9_() == FTConnector.Pos.Right && other_conn._f39c9_() == FTConnector.Pos.Top && Math.Abs(connector.Center.X - other_conn.Center.X) < 1.0)
								{
									List<PointD> points = new List<PointD>();
									points.Add(new PointD(0.0, 0.0));
									points.Add(new PointD(6.0, 0.0));
									points.Add(new PointD(6.0, other_conn.Center.Y - connector.Center.Y));
									points.Add(new PointD(other_conn.Center.X - connector.Center.X, other_conn.Center.Y - connector.Center.Y));
									connector.Connect(other_conn, points.ToArray(), true, false);
								}
								else if (connector._f39c9_() == FTConnector.Pos.Bottom && other_conn._f39c9_() == FTConnector.Pos.Left && connector.Center.X < other_conn.Center.X && connector.Center.Y >= other_conn.Center.Y)
								{
									double hop_height = other_conn.Center.Y + 12.0;
									int hop_tries = 0;
									bool rescan = true;
									while (rescan)
									{
										rescan = false;
										foreach (RectangleD box in perp_occupied)
										{
											if (box.IntersectsWith(new LineSegmentD(connector.Center.X, hop_height, other_conn.Center.X, hop_height)) > 0.0)
											{
												hop_height += 18.0;
												if (hop_tries++ < 100)
												{
													rescan = true;
													break;
												}
											}
										}
									}
									List<PointD> points = new List<PointD>();
									points.Add(new PointD(0.0, 0.0));
									points.Add(new PointD(0.0, hop_height - other_conn.Center.Y));
									points.Add(new PointD(other_conn.Center.X - connector.Center.X, hop_height - other_conn.Center.Y));
									points.Add(new PointD(other_conn.Center.X - connector.Center.X, other_conn.Center.Y - connector.Center.Y));
									connector.Connect(other_conn, points.ToArray(), true, false);
									perp_occupied.Add(new RectangleD(connector.Center.X, hop_height - 3.0, other_conn.Center.X - connector.Center.X, 6.0));
								}
								else
								{
									// Any other pairing is reconnected through the long Connect
									// overload with the standard line width and style and no end
									// caps.
									connector.Connect(null, circuit, other_conn, false, null, -1, null, -1, Color.Black, SharedResources.StandardLineWidth, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE, 1, 12.0, null);
								}
							}
							// The replacement line takes over the original's user attributes, a
							// clone of its DKI and its _f3407_ value.
							if (connector.line != null)
							{
								connector.line.UserAttributes = orig_line.UserAttributes;
								connector.line.DKI = orig_line.DKI.Clone(false);
								connector.line._f3407_ = orig_line._f3407_;
							}
						}
					}
				}

				// Every remaining line is run through RouteAlgorithm1. Its current corners are
				// read with _f347d_ in the same coordinates as connector.Center, refined, and
				// stored back as offsets from connector.Center. Any connector with a line is
				// expected to have a connection.
				foreach (FTComponent component in circuit.Components)
				{
					foreach (FTConnector connector in component.GetAllConnectors())
					{
						if (connector.line != null)
						{
							long inst_id = (connector.component._f3891_ == null) ? 0L : connector.component._f3891_.ID;
							List<RectangleD> bounding_boxes = circuit._f3236_(connector, true, false, inst_id);
							PointD[] points = new PointD[connector.line.GraphProps.point.Count];
							for (int k = 0; k < connector.line.GraphProps.point.Count; k++)
							{
								points[k] = connector.line._f347d_(k);
							}
							List<PointD> routing = RouteAlgorithm1(connector.Center, connector.connection.Center, bounding_boxes, new List<PointD>(points), 0);
							points = new PointD[routing.Count];
							for (int k = 0; k < routing.Count; k++)
							{
								points[k] = new PointD(routing[k].X - connector.Center.X, routing[k].Y - connector.Center.Y);
							}
							connector.line.GraphProps.point = new List<PointD>(points);
							connector.line._f34a1_();
						}
					}
				}

				// track_overlaps lists, for each target connector, the tee-side connectors already
				// built for it, so later branches of the same net can tap those branches.
				// segment_overlaps counts taps per rounded x, so taps at the same x are spread 12
				// apart.
				Dictionary<FTConnector, List<FTConnector>> track_overlaps = new Dictionary<FTConnector, List<FTConnector>>();
				Dictionary<long, double> segment_overlaps = new Dictionary<long, double>();
				foreach (FTConnector what in multi_connect.Keys)
				{
					foreach (FTConnector that in multi_connect[what])
					{
						// The end without a connection becomes from_connector, the new branch. If
						// from_connector is already connected, the pair is skipped.
						FTConnector from_connector = that;
						FTConnector to_connector = what;
						if (what.connection == null)
						{
							from_connector = what;
							to_connector = that;
						}
						if (from_connector.connection != null)
						{
							continue;
						}
						// The existing branch is preferred when its span, shrunk by 12 at each
						// end, contains the new pin's x or y. When several match, the last one
						// wins.
						FTConnector best_connection = to_connector;
						if (track_overlaps.ContainsKey(to_connector))
						{
							foreach (FTConnector test_connection in track_overlaps[to_connector])
							{
								if (from_connector.Center.X > Math.Min(test_connection.Center.X, test_connection.connection.Center.X) + 12.0 && from_connector.Center.X < Math.Max(test_connection.Center.X, test_connection.connection.Center.X) - 12.0)
								{
									best_connection = test_connection;
								}
								if (from_connector.Center.Y > Math.Min(test_connection.Center.Y, test_connection.connection.Center.Y) + 12.0 && from_connector.Center.Y < Math.Max(test_connection.Center.Y, test_connection.connection.Center.Y) - 12.0)
								{
									best_connection = test_connection;
								}
							}
							// With no spanning branch, the nearest earlier branch by
							// FTCompare.SegmentDistance is chosen. It must be more than 32 away
							// from both its ends in x or in y, and one of its line segments must
							// strictly straddle the pin's x or y with more than 12 clearance from
							// both ends.
							if (ReferenceEquals(best_connection, to_connector))
							{
								double best_dist = double.MaxValue;
								foreach (FTConnector test_connection in track_overlaps[to_connector])
								{
									LineSegmentD test_seg = new LineSegmentD(test_connection.Center, test_connection.connection.Center);
									bool is_far = (Math.Abs(from_connector.Center.Y - test_seg.p1.Y) > 32.0 && Math.Abs(from_connector.Center.Y - test_seg.p2.Y) > 32.0) || (Math.Abs(from_connector.Center.X - test_seg.p1.X) > 32.0 && Math.Abs(from_connector.Center.X - test_seg.p2.X) > 32.0);
									if (is_far && FTCompare.SegmentDistance(from_connector.Center, test_seg) < best_dist)
									{
										bool inside_segment = false;
										FTLine test_line = test_connection.line;
										if (test_line == null)
										{
											test_line = test_connection.connection.line;
										}
										for (int n = 1; n < test_line.GraphProps.point.Count; n++)
										{
											LineSegmentD line_seg = test_line._f347e_(n);
											double seg_x1 = Math.Min(line_seg.p1.X, line_seg.p2.X);
											double seg_x2 = Math.Max(line_seg.p1.X, line_seg.p2.X);
											if (from_connector.Center.X > seg_x1 && from_connector.Center.X < seg_x2 && Math.Abs(test_connection.Center.X - from_connector.Center.X) > 12.0 && Math.Abs(test_connection.connection.Center.X - from_connector.Center.X) > 12.0)
											{
												inside_segment = true;
												break;
											}
											double seg_y1 = Math.Min(line_seg.p1.Y, line_seg.p2.Y);
											double seg_y2 = Math.Max(line_seg.p1.Y, line_seg.p2.Y);
											if (from_connector.Center.Y > seg_y1 && from_connector.Center.Y < seg_y2 && Math.Abs(test_connection.Center.Y - from_connector.Center.Y) > 12.0 && Math.Abs(test_connection.connection.Center.Y - from_connector.Center.Y) > 12.0)
											{
												inside_segment = true;
												break;
											}
										}
										if (inside_segment)
										{
											best_dist = FTCompare.SegmentDistance(from_connector.Center, test_seg);
											best_connection = test_connection;
										}
									}
								}
							}
						}
						// A connector pair owns one line, stored on either end, so the partner's
						// line is tried when this end has none. With neither, no tee can be
						// spliced and the branch is skipped.
						FTLine inserted_point_line = best_connection.line;
						if (inserted_point_line == null && best_connection.connection != null)
						{
							inserted_point_line = best_connection.connection.line;
						}
						if (inserted_point_line == null)
						{
							continue;
						}
						FTLine splice_line = inserted_point_line;
						// The default splice is the midpoint of the first segment.
						int point_pair = 1;
						double point_pair_x = (inserted_point_line._f347d_(0).X + inserted_point_line._f347d_(1).X) / 2.0;
						double point_pair_y = (inserted_point_line._f347d_(0).Y + inserted_point_line._f347d_(1).Y) / 2.0;
						// When the target branch is vertical, the splice moves to the quarter
						// point, (3×min + max) / 4, of the first segment whose quarter point is
						// more than 12 from the branch's own centre y. Example: a segment from y
						// 100 to 200 gives 125.
						if (Math.Abs(best_connection.Center.X - best_connection.connection.Center.X) < 1.0)
						{
							for (int m = 1; m < inserted_point_line.GraphProps.point.Count; m++)
							{
								LineSegmentD line_seg = inserted_point_line._f347e_(m);
								double seg_y1 = Math.Min(line_seg.p1.Y, line_seg.p2.Y);
								double seg_y2 = Math.Max(line_seg.p1.Y, line_seg.p2.Y);
								double new_y = (seg_y1 * 3.0 + seg_y2) / 4.0;
								if (Math.Abs(best_connection.Center.Y - new_y) > 12.0)
								{
									point_pair = m;
									point_pair_y = new_y;
									break;
								}
							}
						}
						else if (Math.Abs(inserted_point_line._f347d_(0).X - inserted_point_line._f347d_(1).X) < 1.0)
						{
							point_pair_y = (inserted_point_line._f347d_(0).Y + inserted_point_line._f347d_(1).Y) / 2.0;
						}
						// A segment that straddles the new pin's x takes precedence, and the tap
						// goes right at that x. Repeat taps at the same rounded x are pushed
						// further right: the first stays at 300, the second goes to 324, the third
						// to 336.
						for (int n = 1; n < inserted_point_line.GraphProps.point.Count; n++)
						{
							LineSegmentD line_seg = inserted_point_line._f347e_(n);
							double seg_x1 = Math.Min(line_seg.p1.X, line_seg.p2.X);
							double seg_x2 = Math.Max(line_seg.p1.X, line_seg.p2.X);
							if (from_connector.Center.X > seg_x1 && from_connector.Center.X < seg_x2 && Math.Abs(best_connection.Center.X - from_connector.Center.X) > 12.0 && Math.Abs(best_connection.connection.Center.X - from_connector.Center.X) > 12.0)
							{
								point_pair = n;
								point_pair_x = from_connector.Center.X;
								long key = (long)Math.Round(point_pair_x);
								if (segment_overlaps.ContainsKey(key))
								{
									segment_overlaps[key] += 12.0;
									point_pair_x += segment_overlaps[key];
								}
								else
								{
									segment_overlaps[key] = 12.0;
								}
								break;
							}
							double seg_y1 = Math.Min(line_seg.p1.Y, line_seg.p2.Y);
							double seg_y2 = Math.Max(line_seg.p1.Y, line_seg.p2.Y);
							if (from_connector.Center.Y > seg_y1 && from_connector.Center.Y < seg_y2 && Math.Abs(best_connection.Center.Y - from_connector.Center.Y) > 12.0 && Math.Abs(best_connection.connection.Center.Y - from_connector.Center.Y) > 12.0)
							{
								point_pair = n;
								point_pair_y = from_connector.Center.Y;
								break;
							}
						}
						// On a vertical splice segment the code looks for a better tap. It
						// searches horizontal runs longer than 6 that turn into a vertical riser
						// and end left of the new pin. The nearest such run wins, and the tap
						// moves to its corner on the riser.
						bool splice_vertical = (splice_line != null) ? splice_line._f347e_(point_pair).IsVertical : true;
						if (splice_vertical)
						{
							List<FTConnector> conns_to_use = new List<FTConnector>();
							conns_to_use.Add(to_connector);
							if (track_overlaps.ContainsKey(to_connector))
							{
								conns_to_use.AddRange(track_overlaps[to_connector]);
							}
							double best_gap = 1e10;
							foreach (FTConnector conn in conns_to_use)
							{
								FTLine test_line = conn.line;
								if (test_line == null)
								{
									test_line = conn.connection.line;
								}
								for (int m = 1; m < test_line.GraphProps.point.Count; m++)
								{
									if (!test_line._f347e_(m).IsHorizontal || Math.Abs(test_line._f347e_(m).p1.X - test_line._f347e_(m).p2.X) <= 6.0)
									{
										continue;
									}
									double run_x1 = test_line._f347e_(m).p1.X;
									double run_x2 = test_line._f347e_(m).p2.X;
									bool bubble_to_side = (run_x1 < run_x2 && m + 1 < test_line.GraphProps.point.Count && test_line._f347e_(m + 1).IsVertical) || (run_x1 > run_x2 && m > 1 && test_line._f347e_(m - 1).IsVertical);
									if (!bubble_to_side)
									{
										continue;
									}
									double seg_end = Math.Max(run_x1, run_x2);
									if (seg_end < from_connector.Center.X && from_connector.Center.X - seg_end < best_gap)
									{
										best_gap = from_connector.Center.X - seg_end;
										best_connection = conn;
										splice_line = test_line;
										point_pair = (run_x1 < run_x2) ? (m + 1) : (m - 1);
										point_pair_y = test_line._f347e_(m).p1.Y;
										point_pair_x = seg_end;
										double riser_y1 = (run_x1 < run_x2) ? test_line._f347e_(m + 1).p1.Y : test_line._f347e_(m - 1).p1.Y;
										double riser_y2 = (run_x1 < run_x2) ? test_line._f347e_(m + 1).p2.Y : test_line._f347e_(m - 1).p2.Y;
										// The tap steps 12 away from the riser's near end while a
										// horizontal segment of another line crosses the 12-unit
										// strip between the tap and the pin. The scan restarts
										// only while the tap stays within the riser's span.
										double y_step = -12.0;
										if (point_pair_y < Math.Min(riser_y1, riser_y2) + 12.0)
										{
											y_step = -y_step;
										}
										bool restart;
										do
										{
											restart = false;
											foreach (FTComponent _component in circuit.Components)
											{
												foreach (FTConnector _connector in _component.GetAllConnectors())
												{
													if (_connector.line != null && !ReferenceEquals(_connector, best_connection) && !ReferenceEquals(_connector, best_connection.connection))
													{
														for (int j3 = 1; j3 < _connector.line.GraphProps.point.Count; j3++)
														{
															PointD pp1 = _connector.line._f347d_(j3 - 1);
															PointD pp2 = _connector.line._f347d_(j3);
															if (Math.Abs(pp1.Y - pp2.Y) < 1.0)
															{
																LineSegmentD seg = new LineSegmentD(pp1, pp2);
																if (seg.IntersectsWith(new RectangleD(point_pair_x - 6.0, point_pair_y - 6.0, Math.Abs(point_pair_x - from_connector.Center.X), 12.0)))
																{
																	point_pair_y += y_step;
																	if (point_pair_y >= Math.Min(riser_y1, riser_y2) && point_pair_y <= Math.Max(riser_y1, riser_y2))
																	{
																		restart = true;
																	}
																	break;
																}
															}
														}
													}
													if (restart)
													{
														break;
													}
												}
												if (restart)
												{
													break;
												}
											}
										}
										while (restart);
									}
								}
							}
						}
						bool best_is_horiz = Math.Abs(best_connection.Center.Y - best_connection.connection.Center.Y) < 1.0;
						bool best_is_vert = Math.Abs(best_connection.Center.X - best_connection.connection.Center.X) < 1.0;
						// A purely vertical target branch steps the tap 12 at a time past any line
						// touching a 6×6 box around it. If that would pass the partner's y, the
						// tap returns to where this round started and stops.
						if (!best_is_horiz && best_is_vert)
						{
							bool placed;
							do
							{
								placed = true;
								double start_y = point_pair_y;
								foreach (FTComponent _component in circuit.Components)
								{
									foreach (FTConnector _connector in _component.GetAllConnectors())
									{
										if (_connector.line != null && !ReferenceEquals(_connector, best_connection) && !ReferenceEquals(_connector, best_connection.connection))
										{
											for (int j4 = 1; j4 < _connector.line.GraphProps.point.Count; j4++)
											{
												LineSegmentD seg = new LineSegmentD(_connector.line._f347d_(j4 - 1), _connector.line._f347d_(j4));
												if (seg.IntersectsWith(new RectangleD(point_pair_x - 3.0, point_pair_y - 3.0, 6.0, 6.0)))
												{
													point_pair_y += 12.0;
													if (point_pair_y > best_connection.connection.Center.Y)
													{
														point_pair_y = start_y;
														placed = true;
													}
													else
													{
														placed = false;
													}
													break;
												}
											}
										}
									}
								}
							}
							while (!placed);
						}
						// A Top pin above a horizontal branch is tapped 12 past the right edge of
						// its own component, so the branch does not run through it.
						if (what._f39c9_() == FTConnector.Pos.Top && best_is_horiz && what.Center.Y < point_pair_y)
						{
							RectangleD r_comp = what.component.GraphProps.GetRealExtent();
							point_pair_x = r_comp.Right + 12.0;
						}
						// Final nudge of 6 units at a time along the splice segment while a
						// crossing-orientation segment of another line touches the tap point, so
						// the tee never sits on another wire's crossing.
						bool shifted = true;
						while (shifted)
						{
							shifted = false;
							foreach (FTComponent _component in circuit.Components)
							{
								foreach (FTConnector _connector in _component.GetAllConnectors())
								{
									if (_connector.line != null && !ReferenceEquals(_connector.line, splice_line))
									{
										for (int j5 = 1; j5 < _connector.line.GraphProps.point.Count; j5++)
										{
											LineSegmentD test_seg = _connector.line._f347e_(j5);
											if (test_seg.IntersectsWith(new RectangleD(point_pair_x - 3.0, point_pair_y - 3.0, 6.0, 6.0)))
											{
												if (test_seg.IsHorizontal && splice_line._f347e_(point_pair).IsVertical)
												{
													point_pair_y += 6.0;
													shifted = true;
													break;
												}
												if (test_seg.IsVertical && splice_line._f347e_(point_pair).IsHorizontal)
												{
													point_pair_x += 6.0;
													shifted = true;
													break;
												}
											}
										}
									}
									if (shifted)
									{
										break;
									}
								}
								if (shifted)
								{
									break;
								}
							}
						}
						// Orientation is read before _f34a8_ is given the splice index and point,
						// so the side checks below use the segment as chosen.
						bool splice_is_vertical = splice_line._f347e_(point_pair).IsVertical;
						// A null result means no tee was made, and this branch is skipped without
						// connecting from_connector.
						FTComponent tee_comp = splice_line._f34a8_(circuit, point_pair, point_pair_x, point_pair_y, Color.Black, SharedResources.StandardLineWidth, LineStyle.STY_STDLINE, FTComponent.ComponentGraphics.TriConStyle.Normal, true);
						if (tee_comp == null)
						{
							continue;
						}
						// The new branch attaches to the first connector in _f36d1_ of the tee's
						// first layer.
						FTConnector tee_cn = tee_comp.GraphProps.Layers[0]._f36d1_[0];
						from_connector.Connect(null, circuit, tee_cn, false, null, -1, null, -1, Color.Black, SharedResources.StandardLineWidth, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE, 1, 12.0, null);
						// For a Right pin facing a vertical splice on the listed diagonal, the
						// route goes out to the right, then vertical to the tee's level, then
						// across. The first leg is 12 plus 12 for each other pin of the same
						// component within 6 in x and below it. Example: two such pins give 36, so
						// stacked pins use separate columns.
						if (from_connector._f39c9_() == FTConnector.Pos.Right && splice_is_vertical)
						{
							if ((from_connector.Center.X > tee_cn.Center.X) == (from_connector.Center.Y < tee_cn.Center.Y))
							{
								double extra_margin = 12.0;
								foreach (FTConnector friend_cn in from_connector.component.GetAllConnectors())
								{
									if (!ReferenceEquals(friend_cn, from_connector) && Math.Abs(friend_cn.Center.X - from_connector.Center.X) < 6.0 && friend_cn.Center.Y > from_connector.Center.Y)
									{
										extra_margin += 12.0;
									}
								}
								from_connector.line.GraphProps.point.Clear();
								from_connector.line.GraphProps.point.Add(new PointD(0.0, 0.0));
								from_connector.line.GraphProps.point.Add(new PointD(extra_margin, 0.0));
								from_connector.line.GraphProps.point.Add(new PointD(extra_margin, tee_cn.Center.Y - from_connector.Center.Y));
								from_connector.line.GraphProps.point.Add(new PointD(tee_cn.Center.X - from_connector.Center.X, tee_cn.Center.Y - from_connector.Center.Y));
							}
						}
						// Mirror case for Left pins, with the first leg going out to the left.
						// This block and the next cover the two diagonals, so a Left pin at a
						// different x from the tee is handled whichever side the tee is on.
						if (from_connector._f39c9_() == FTConnector.Pos.Left && splice_is_vertical)
						{
							if ((from_connector.Center.X < tee_cn.Center.X) == (from_connector.Center.Y < tee_cn.Center.Y))
							{
								double extra_margin = -12.0;
								foreach (FTConnector friend_cn in from_connector.component.GetAllConnectors())
								{
									if (!ReferenceEquals(friend_cn, from_connector) && Math.Abs(friend_cn.Center.X - from_connector.Center.X) < 6.0 && friend_cn.Center.Y > from_connector.Center.Y)
									{
										extra_margin -= 12.0;
									}
								}
								from_connector.line.GraphProps.point.Clear();
								from_connector.line.GraphProps.point.Add(new PointD(0.0, 0.0));
								from_connector.line.GraphProps.point.Add(new PointD(extra_margin, 0.0));
								from_connector.line.GraphProps.point.Add(new PointD(extra_margin, tee_cn.Center.Y - from_connector.Center.Y));
								from_connector.line.GraphProps.point.Add(new PointD(tee_cn.Center.X - from_connector.Center.X, tee_cn.Center.Y - from_connector.Center.Y));
							}
						}
						if (from_connector._f39c9_() == FTConnector.Pos.Left && splice_is_vertical)
						{
							if ((from_connector.Center.X > tee_cn.Center.X) == (from_connector.Center.Y < tee_cn.Center.Y))
							{
								double extra_margin = -12.0;
								foreach (FTConnector friend_cn in from_connector.component.GetAllConnectors())
								{
									if (!ReferenceEquals(friend_cn, from_connector) && Math.Abs(friend_cn.Center.X - from_connector.Center.X) < 6.0 && friend_cn.Center.Y > from_connector.Center.Y)
									{
										extra_margin -= 12.0;
									}
								}
								from_connector.line.GraphProps.point.Clear();
								from_connector.line.GraphProps.point.Add(new PointD(0.0, 0.0));
								from_connector.line.GraphProps.point.Add(new PointD(extra_margin, 0.0));
								from_connector.line.GraphProps.point.Add(new PointD(extra_margin, tee_cn.Center.Y - from_connector.Center.Y));
								from_connector.line.GraphProps.point.Add(new PointD(tee_cn.Center.X - from_connector.Center.X, tee_cn.Center.Y - from_connector.Center.Y));
							}
						}
						// A Bottom pin gets two legs: vertical to the tee's level, then across.
						if (from_connector._f39c9_() == FTConnector.Pos.Bottom && splice_is_vertical)
						{
							if ((from_connector.Center.X > tee_cn.Center.X) == (from_connector.Center.Y < tee_cn.Center.Y))
							{
								from_connector.line.GraphProps.point.Clear();
								from_connector.line.GraphProps.point.Add(new PointD(0.0, 0.0));
								from_connector.line.GraphProps.point.Add(new PointD(0.0, tee_cn.Center.Y - from_connector.Center.Y));
								from_connector.line.GraphProps.point.Add(new PointD(tee_cn.Center.X - from_connector.Center.X, tee_cn.Center.Y - from_connector.Center.Y));
							}
						}
						// The hand-made route is still refined by RouteAlgorithm1 against this
						// pin's obstacle boxes and stored as offsets from from_connector.Center.
						PointD[] route_points = new PointD[from_connector.line.GraphProps.point.Count];
						for (int k = 0; k < from_connector.line.GraphProps.point.Count; k++)
						{
							route_points[k] = from_connector.line._f347d_(k);
						}
						long from_inst_id = (from_connector.component._f3891_ == null) ? 0L : from_connector.component._f3891_.ID;
						List<RectangleD> from_boxes = circuit._f3236_(from_connector, true, false, from_inst_id);
						List<PointD> tee_routing = RouteAlgorithm1(from_connector.Center, tee_cn.Center, from_boxes, new List<PointD>(route_points), 0);
						route_points = new PointD[tee_routing.Count];
						for (int k = 0; k < tee_routing.Count; k++)
						{
							route_points[k] = new PointD(tee_routing[k].X - from_connector.Center.X, tee_routing[k].Y - from_connector.Center.Y);
						}
						from_connector.line.GraphProps.point = new List<PointD>(route_points);
						from_connector.line._f34a1_();
						// Records every connected connector of the new tee under the target, so
						// the next branch of the same net can choose between the original target
						// and these branches.
						if (!track_overlaps.ContainsKey(to_connector))
						{
							track_overlaps[to_connector] = new List<FTConnector>();
						}
						foreach (FTConnector tee_conn in tee_comp.GetAllConnectors())
						{
							if (tee_conn.connection != null)
							{
								track_overlaps[to_connector].Add(tee_conn);
							}
						}
					}
				}

				RectangleD circuit_extent = circuit.GetRealExtent();
				// Only when the drawing's extent begins right of -100 and below -200, everything
				// is shifted so the extent starts at (6, 6). Example: extent starting at (40, 30)
				// gives a shift of (-34, -24).
				if (circuit_extent.Left > -100.0 && circuit_extent.Top > -200.0)
				{
					FTCircuit.ComponentList<FTComponent> fixit = new FTCircuit.ComponentList<FTComponent>(circuit.Components.Count, circuit._fea7_);
					foreach (FTComponent comp in circuit.Components)
					{
						fixit.Add(comp);
					}
					FTCircuit.MoveObjects(fixit, new PointD(-circuit_extent.X + 6.0, -circuit_extent.Y + 6.0), false);
				}

				// Vertical compaction: bands 20 tall are scanned down the drawing. A band that
				// touches a horizontal wire longer than 8, or a component on layer 1 or above,
				// restarts just past that obstacle. A clear band with components past it pulls
				// them up to the band's top.
				double top = 0.0;
				double vert_hop = 20.0;
				while (true)
				{
					circuit_extent = circuit.GetRealExtent();
					RectangleD band = new RectangleD(0.0, top, circuit_extent.Width, vert_hop);
					double next_highest_point = 1e10;
					bool no_overlap = true;
					FTCircuit.ComponentList<FTComponent> adjust_comps = new FTCircuit.ComponentList<FTComponent>();
					List<RectangleD> line_extents = new List<RectangleD>();
					foreach (FTComponent component in circuit.Components)
					{
						foreach (FTConnector connector in component.GetAllConnectors())
						{
							if (connector.line != null)
							{
								for (int j5 = 1; j5 < connector.line.GraphProps.point.Count; j5++)
								{
									LineSegmentD seg = connector.line._f347e_(j5);
									if (seg.IsHorizontal && seg.Length > 8.0)
									{
										line_extents.Add(new RectangleD(Math.Min(seg.p1.X, seg.p2.X), seg.p1.Y - 3.0, seg.Length, 6.0));
									}
								}
							}
						}
					}
					foreach (RectangleD r in line_extents)
					{
						// Obstacles wholly before the band are ignored. The first one touching it
						// ends the scan, and the rest are used to find the nearest obstacle past
						// the band.
						if (r.Bottom <= band.Top)
						{
							continue;
						}
						if (r.IntersectsWith(band))
						{
							top = r.Bottom;
							no_overlap = false;
							break;
						}
						if (r.Top > band.Bottom && r.Top < next_highest_point)
						{
							next_highest_point = r.Top;
						}
					}
					foreach (FTComponent component in circuit.Components)
					{
						// Layer-0 components neither block a band nor get moved by it.
						if (component.GraphProps.layer < 1)
						{
							continue;
						}
						RectangleD overlap_extent = component.GetGroupRoot().GraphProps.GetRealExtentWithMargins();
						if (overlap_extent.Bottom <= band.Top)
						{
							continue;
						}
						if (overlap_extent.IntersectsWith(band))
						{
							top = overlap_extent.Bottom;
							no_overlap = false;
							break;
						}
						if (overlap_extent.Top > band.Bottom)
						{
							adjust_comps.Add(component);
							if (overlap_extent.Top < next_highest_point)
							{
								next_highest_point = overlap_extent.Top;
							}
						}
					}
					// The gap to close is next_highest_point - band.Top. Example: band top 300 and
					// the nearest later obstacle at 380 move everything past the band by -80.
					if (no_overlap && adjust_comps.Count > 0)
					{
						circuit._f2f07_();
						foreach (FTComponent component in circuit.Components)
						{
							foreach (FTConnector connector in component.GetAllConnectors())
							{
								if (connector.connection != null && connector.line != null)
								{
									List<PointD> pts = new List<PointD>(connector.line.GraphProps.point.Count);
									pts.Add(new PointD(0.0, 0.0));
									// Lines starting before the band get their later corners
									// pulled in by the gap. Lines starting past it get their
									// earlier corners pushed back by the same amount, since their
									// start moves with the component. Corner positions are tested
									// with _f347d_ and shifted through Point(k).
									if (connector.Center.Y <= band.Top)
									{
										for (int k = 1; k < connector.line.GraphProps.point.Count; k++)
										{
											PointD pp = connector.line.Point(k);
											PointD op = connector.line._f347d_(k);
											if (op.Y >= next_highest_point)
											{
												pts.Add(new PointD(pp.X, pp.Y + band.Top - next_highest_point));
											}
											else
											{
												pts.Add(new PointD(pp.X, pp.Y));
											}
										}
									}
									if (connector.Center.Y > next_highest_point)
									{
										for (int k = 1; k < connector.line.GraphProps.point.Count; k++)
										{
											PointD pp = connector.line.Point(k);
											PointD op = connector.line._f347d_(k);
											if (op.Y <= band.Top)
											{
												pts.Add(new PointD(pp.X, pp.Y - band.Top + next_highest_point));
											}
											else
											{
												pts.Add(new PointD(pp.X, pp.Y));
											}
										}
									}
									connector.line.GraphProps.point = pts;
								}
							}
						}
						FTCircuit.MoveObjects(adjust_comps, new PointD(0.0, band.Top - next_highest_point), false);
						foreach (FTComponent component in circuit.Components)
						{
							circuit._f2e3f_(null, null, component);
						}
						// Scanning resumes past the closed gap. When the band is clear and nothing
						// lies past it, top advances by 20 until it passes the drawing's bottom,
						// which ends the loop.
						top = band.Bottom + vert_hop;
					}
					else
					{
						top += vert_hop;
						if (top > circuit_extent.Bottom)
						{
							break;
						}
					}
				}
				// _f34a1_ is called on every line once vertical compaction is finished.
				foreach (FTComponent component in circuit.Components)
				{
					foreach (FTConnector connector in component.GetAllConnectors())
					{
						if (connector.line != null)
						{
							connector.line._f34a1_();
						}
					}
				}
				// Connector user attributes are copied onto the line of the pair, own or
				// partner's, and then cleared on every connector, even one without a line. The
				// per-component try means a failure drops only the rest of that component's
				// connectors.
				foreach (FTComponent component in circuit.Components)
				{
					try
					{
						foreach (FTConnector connector in component.GetAllConnectors())
						{
							if (connector.UserAttributes != null && connector.UserAttributes.Count > 0 && connector.connection != null)
							{
								FTLine the_line = connector.line;
								if (the_line == null)
								{
									the_line = connector.connection.line;
								}
								if (the_line != null)
								{
									foreach (FTComponent.ComponentAttribute attribute in connector.UserAttributes)
									{
										the_line.SetAttribute(attribute.name, attribute.value, attribute.comment);
									}
								}
							}
							connector.UserAttributes = null;
						}
					}
					catch
					{
					}
				}

				// Creates one text per flow info entry, next to its component. Entries without a
				// component are skipped.
				foreach (XMLInOut._c26d_ flow_info_text in flow_info_texts)
				{
					FTComponent fromdiff = flow_info_text.comp;
					if (fromdiff == null)
					{
						continue;
					}
					FTComponent text_comp = new FTComponent(FTObject.ObjectType.Text, fromdiff._f3891_, false);
					RectangleD r_comp = fromdiff.GraphProps.GetRealExtent();
					text_comp.GraphProps.origin = fromdiff._f346f_();
					// The start point is the component centre plus the entry's offsets, 10 units
					// further up in y.
					text_comp.GraphProps.origin.X = fromdiff.GraphProps.center.X + flow_info_text.x_offset;
					text_comp.GraphProps.origin.Y = fromdiff.GraphProps.center.Y + flow_info_text.y_offset - 10.0;
					text_comp.GraphProps.rotation = flow_info_text.rotation;
					text_comp.GraphProps.extent.Width = 10.0;
					text_comp.GraphProps.extent.Height = 10.0;
					text_comp.GraphProps.layer = circuit.DrawingLayers._f2da1_ ? fromdiff.GraphProps.layer : circuit.DrawingLayers.new_object_layer;
					string[] tokens = new string[]
					{
						fromdiff.designation + "." + flow_info_text.attrib
					};
					FTComponent.ComponentGraphics._f354f_ horiz_align = FTComponent.ComponentGraphics._f354f_.Center;
					// An explicit halign wins. Otherwise a negative x_offset right-aligns, a
					// positive one left-aligns, and zero keeps Center.
					if (flow_info_text.halign != default(FTComponent.ComponentGraphics._f354f_))
					{
						horiz_align = flow_info_text.halign;
					}
					else
					{
						if (flow_info_text.x_offset < 0.0)
						{
							horiz_align = FTComponent.ComponentGraphics._f354f_.Right;
						}
						if (flow_info_text.x_offset > 0.0)
						{
							horiz_align = FTComponent.ComponentGraphics._f354f_.Left;
						}
					}
					// Text aligned against the component is pushed past half its width. Example:
					// width 60, centre x 200, x_offset -5, right-aligned: 195 - (30 + 10) = 155.
					if (horiz_align == FTComponent.ComponentGraphics._f354f_.Right)
					{
						if (flow_info_text.x_offset < 0.0)
						{
							text_comp.GraphProps.origin.X -= r_comp.Width / 2.0 + 10.0;
						}
						else
						{
							text_comp.GraphProps.origin.X += r_comp.Width / 2.0;
						}
					}
					if (horiz_align == FTComponent.ComponentGraphics._f354f_.Left)
					{
						if (flow_info_text.x_offset > 0.0)
						{
							text_comp.GraphProps.origin.X += r_comp.Width / 2.0;
						}
						else
						{
							text_comp.GraphProps.origin.X -= r_comp.Width / 2.0;
						}
					}
					FTComponent.ComponentGraphics._f3550_ vertical_style = FTComponent.ComponentGraphics._f3550_.Center;
					if (flow_info_text.valign != default(FTComponent.ComponentGraphics._f3550_))
					{
						vertical_style = flow_info_text.valign;
					}
					else
					{
						// Without an explicit valign, the sign of y_offset decides only when
						// _f4812_ is non-zero. Bottom moves the text back by half the component
						// height; Top moves it forward by half the height plus the text height.
						if (flow_info_text.y_offset < 0.0 && flow_info_text._f4812_ != 0.0)
						{
							vertical_style = FTComponent.ComponentGraphics._f3550_.Bottom;
						}
						if (flow_info_text.y_offset > 0.0 && flow_info_text._f4812_ != 0.0)
						{
							vertical_style = FTComponent.ComponentGraphics._f3550_.Top;
						}
					}
					if (vertical_style == FTComponent.ComponentGraphics._f3550_.Bottom)
					{
						text_comp.GraphProps.origin.Y -= r_comp.Height / 2.0;
					}
					if (vertical_style == FTComponent.ComponentGraphics._f3550_.Top)
					{
						text_comp.GraphProps.origin.Y += r_comp.Height / 2.0 + flow_info_text.height;
					}
					// Rotated text is forced to Left/Top for its text box after the position
					// shifts, so the offsets above were still worked out with the unrotated
					// choice.
					if (flow_info_text.rotation > 0.0)
					{
						horiz_align = FTComponent.ComponentGraphics._f354f_.Left;
						vertical_style = FTComponent.ComponentGraphics._f3550_.Top;
					}
					text_comp.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(tokens, "Arial", flow_info_text.height, FontStyle.Regular, 0.0, Color.Black, horiz_align, vertical_style, FTComponent.ComponentGraphics.FTTextBox.TextType._e186_);
					text_comp.GraphProps.text_box.FrameStyle = flow_info_text._f2d28_;
					circuit.Components.Add(text_comp);
					// An attribute ending in the object id makes the text the component's label.
					// Any other attribute is passed to _f3421_ with the text.
					if (flow_info_text.attrib.EndsWith(FTConst.ObjectID))
					{
						text_comp.parent_object = fromdiff;
						fromdiff.label_component = text_comp;
					}
					else
					{
						fromdiff._f3421_(flow_info_text.attrib, text_comp);
					}
				}
				// _f321b_ and UpdateTextLinks run here, once every new text is in
				// circuit.Components.
				FTCircuit._f321b_(circuit.Components);
				FTCircuit.UpdateTextLinks(circuit, null, kb);

				// Horizontal compaction, the same as the vertical pass: bands 30 wide and twice
				// the drawing's height are scanned left to right. Vertical wires longer than 8 and
				// components on layer 1 or above act as obstacles. Clear gaps are closed by moving
				// everything to their right.
				double left_edge = 0.0;
				double hop_right = 30.0;
				while (true)
				{
					circuit_extent = circuit.GetRealExtent();
					RectangleD band = new RectangleD(left_edge, circuit_extent.Top - 10.0, hop_right, circuit_extent.Height * 2.0);
					double next_left = 1e10;
					bool no_overlap = true;
					FTCircuit.ComponentList<FTComponent> adjust_comps = new FTCircuit.ComponentList<FTComponent>();
					List<RectangleD> vertical_overlaps = new List<RectangleD>();
					foreach (FTComponent component in circuit.Components)
					{
						foreach (FTConnector connector in component.GetAllConnectors())
						{
							if (connector.line != null)
							{
								for (int j6 = 1; j6 < connector.line.GraphProps.point.Count; j6++)
								{
									LineSegmentD connector_seg = connector.line._f347e_(j6);
									if (connector_seg.IsVertical && connector_seg.Length > 8.0)
									{
										vertical_overlaps.Add(new RectangleD(connector_seg.p1.X - 3.0, Math.Min(connector_seg.p1.Y, connector_seg.p2.Y), 6.0, connector_seg.Length));
									}
								}
							}
						}
					}
					foreach (RectangleD b in vertical_overlaps)
					{
						if (b.Right <= band.Left)
						{
							continue;
						}
						// On a hit, the next band is placed so it ends at the obstacle's right
						// edge.
						if (b.IntersectsWith(band))
						{
							left_edge = b.Right - hop_right;
							no_overlap = false;
							break;
						}
						if (b.Left > band.Right && b.Left < next_left)
						{
							next_left = b.Left;
						}
					}
					foreach (FTComponent component in circuit.Components)
					{
						if (component.GraphProps.layer < 1)
						{
							continue;
						}
						RectangleD overlap_extent = component.GetGroupRoot().GraphProps.GetRealExtentWithMargins();
						if (overlap_extent.Right <= band.Left)
						{
							continue;
						}
						if (overlap_extent.IntersectsWith(band))
						{
							left_edge = overlap_extent.Right - hop_right;
							no_overlap = false;
							break;
						}
						if (overlap_extent.Left > band.Right)
						{
							adjust_comps.Add(component);
							if (overlap_extent.Left < next_left)
							{
								next_left = overlap_extent.Left;
							}
						}
					}
					if (no_overlap && adjust_comps.Count > 0)
					{
						circuit._f2f07_();
						foreach (FTComponent component in circuit.Components)
						{
							foreach (FTConnector connector in component.GetAllConnectors())
							{
								if (connector.connection != null && connector.line != null)
								{
									List<PointD> pts = new List<PointD>(connector.line.GraphProps.point.Count);
									pts.Add(new PointD(0.0, 0.0));
									// Same corner rewrite as in the vertical pass, on x, with
									// shifts of band.Left - next_left.
									if (connector.Center.X <= band.Left)
									{
										for (int k = 1; k < connector.line.GraphProps.point.Count; k++)
										{
											PointD pp = connector.line.Point(k);
											PointD op = connector.line._f347d_(k);
											if (op.X >= next_left)
											{
												pts.Add(new PointD(pp.X + band.Left - next_left, pp.Y));
											}
											else
											{
												pts.Add(new PointD(pp.X, pp.Y));
											}
										}
									}
									if (connector.Center.X > next_left)
									{
										for (int k = 1; k < connector.line.GraphProps.point.Count; k++)
										{
											PointD pp = connector.line.Point(k);
											PointD op = connector.line._f347d_(k);
											if (op.X <= band.Left)
											{
												pts.Add(new PointD(pp.X - band.Left + next_left, pp.Y));
											}
											else
											{
												pts.Add(new PointD(pp.X, pp.Y));
											}
										}
									}
									connector.line.GraphProps.point = pts;
								}
							}
						}
						// Label components of the moved components' connectors travel with them,
						// unless they are already in the move list, so labels stay beside their
						// pins.
						List<FTComponent> linked_comps = new List<FTComponent>();
						foreach (FTComponent adjust_comp in adjust_comps)
						{
							foreach (FTConnector connector in adjust_comp.GetAllConnectors())
							{
								if (connector.label_component != null && !adjust_comps.Contains(connector.label_component))
								{
									linked_comps.Add(connector.label_component);
								}
							}
						}
						adjust_comps.AddRange(linked_comps);
						FTCircuit.MoveObjects(adjust_comps, new PointD(band.Left - next_left, 0.0), false);
						foreach (FTComponent component in circuit.Components)
						{
							circuit._f2e3f_(null, null, component);
						}
						left_edge = band.Right + hop_right;
					}
					else
					{
						left_edge += hop_right;
						if (left_edge > circuit_extent.Right)
						{
							break;
						}
					}
				}
				// _f34a1_ is called on every line once horizontal compaction is finished.
				foreach (FTComponent component in circuit.Components)
				{
					foreach (FTConnector connector in component.GetAllConnectors())
					{
						if (connector.line != null)
						{
							connector.line._f34a1_();
						}
					}
				}

				foreach (FTComponent component in circuit.Components)
				{
					// Components with any connected Top or Bottom pin are skipped here, so only
					// purely side-connected components are pulled left.
					bool is_pair_arrow = false;
					foreach (FTConnector connector in component.GetAllConnectors())
					{
						if (connector.connection != null && connector.component != null && (connector._f39c9_() == FTConnector.Pos.Top || connector._f39c9_() == FTConnector.Pos.Bottom))
						{
							is_pair_arrow = true;
							break;
						}
					}
					if (is_pair_arrow)
					{
						continue;
					}
					foreach (FTConnector connector in component.GetAllConnectors())
					{
						if (connector.connection != null && connector.component != null)
						{
							FTConnector othercon = connector.connection;
							if (component.GraphProps.origin.X > othercon.component.GraphProps.origin.X && connector._f39c9_() == FTConnector.Pos.Left && othercon._f39c9_() == FTConnector.Pos.Right)
							{
								// For an ADJ_SMART_LEFT component whose Left pin is level (within
								// 1) with a Right pin on a component to its left, the whole net
								// from GetAllConnections is shifted by the x gap. Example: partner
								// at 120, pin at 160, giving -40. Each group root moves once,
								// tracked by ID, and only the first matching pin acts.
								if (component.GraphProps.dock == ADJUSTMENTTYPE.ADJ_SMART_LEFT)
								{
									double y_diff = othercon.Center.Y - connector.Center.Y;
									if (Math.Abs(y_diff) < 1.0)
									{
										double x_offset = othercon.Center.X - connector.Center.X;
										List<FTComponent> connected_comps = GetAllConnections(component, components);
										if (connected_comps != null)
										{
											Dictionary<long, FTComponent> processed = new Dictionary<long, FTComponent>();
											foreach (FTComponent comp in connected_comps)
											{
												FTComponent root_comp = comp.GetGroupRoot();
												if (!processed.ContainsKey(root_comp.ID))
												{
													root_comp._f38c7_(x_offset, 0.0);
													processed.Add(root_comp.ID, root_comp);
												}
											}
											break;
										}
									}
								}
							}
						}
					}
				}

				// Creates a line label for each flow info entry. The line comes from the entry,
				// the entry's connector, or that connector's partner. processed_lines makes sure
				// each line ID gets at most one label.
				Dictionary<long, bool> processed_lines = new Dictionary<long, bool>();
				foreach (XMLInOut._c26d_ flow_info_text in flow_info_texts)
				{
					try
					{
						FTLine the_line = flow_info_text.line;
						if (the_line == null && flow_info_text.con != null)
						{
							the_line = flow_info_text.con.line;
							if (the_line == null)
							{
								the_line = flow_info_text.con.connection.line;
							}
						}
						if (the_line != null)
						{
							if (processed_lines.ContainsKey(the_line.ID))
							{
								continue;
							}
							processed_lines.Add(the_line.ID, true);
							if (the_line.connector != null && the_line.connector.line != null)
							{
								the_line = the_line.connector.line;
								if (the_line.GraphProps.point != null && the_line.GraphProps.point.Count > 1)
								{
									FTComponent comp = the_line.connector.component;
									int layer_num = the_line.GraphProps.layer;
									FTComponent parent = null;
									if (comp != null)
									{
										parent = comp._f3891_;
									}
									FTComponent text_comp = new FTComponent(FTObject.ObjectType.Text, parent, false);
									int pair_position = 0;
									FTComponent.ComponentGraphics._f354f_ line_align;
									double text_orient;
									// The position and rotation come from _f346f_ on the line,
									// with pair position 0. The text is centred and top-aligned.
									text_comp.GraphProps.origin = the_line._f346f_(out line_align, out text_orient, pair_position, 0.0);
									text_comp.GraphProps.rotation = text_orient;
									text_comp.GraphProps.extent.Width = 10.0;
									text_comp.GraphProps.extent.Height = 10.0;
									text_comp.GraphProps.layer = circuit.DrawingLayers._f2da1_ ? layer_num : circuit.DrawingLayers.new_object_layer;
									string[] tokens = new string[]
									{
										the_line.designation + "." + flow_info_text.attrib
									};
									FTComponent.ComponentGraphics._f354f_ horiz_align = FTComponent.ComponentGraphics._f354f_.Center;
									FTComponent.ComponentGraphics._f3550_ vertical_align = FTComponent.ComponentGraphics._f3550_.Top;
									text_comp.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(tokens, "Arial", flow_info_text.height, FontStyle.Regular, 0.0, Color.Black, horiz_align, vertical_align, FTComponent.ComponentGraphics.FTTextBox.TextType._e186_);
									circuit.Components.Add(text_comp);
									if (flow_info_text.attrib.EndsWith(FTConst.ObjectID))
									{
										text_comp.parent_object = comp;
										the_line.label_component = text_comp;
									}
									else
									{
										the_line._f3421_(flow_info_text.attrib, text_comp);
									}
								}
							}
						}
					}
					catch
					{
					}
				}
				// UpdateTextLinks runs again so the new line labels are included.
				FTCircuit.UpdateTextLinks(circuit, null, kb);

				// The six orderings of three indices, so each of a node's three connectors is
				// tried in every role.
				int[,] next_comb = new int[,]
				{
					{ 0, 1, 2 },
					{ 0, 2, 1 },
					{ 1, 0, 2 },
					{ 1, 2, 0 },
					{ 2, 0, 1 },
					{ 2, 1, 0 }
				};
				bool restructured = true;
				// At most 100 passes, and each pass makes at most one change. After a change the
				// scan restarts from the start, because components.Remove would break the foreach
				// over components.
				for (int comb_loop = 0; comb_loop < 100 && restructured; comb_loop++)
				{
					restructured = false;
					foreach (FTComponent node in components)
					{
						if (node.ObjType != FTObject.ObjectType._e159_)
						{
							continue;
						}
						try
						{
							List<FTConnector> conns = node.GetConnectedConnectors();
							// Only _e159_ components with exactly three connected connectors are
							// considered.
							if (conns.Count == 3)
							{
								for (int k = 0; k < next_comb.GetLength(0) && !restructured; k++)
								{
									FTConnector con1 = conns[next_comb[k, 0]];
									FTConnector con2 = conns[next_comb[k, 1]];
									FTConnector con3 = conns[next_comb[k, 2]];
									FTConnector c1 = con1.connection;
									FTConnector c2 = con2.connection;
									FTConnector c3 = con3.connection;
									// If c3 leads to another _e159_ component, c3 is replaced by
									// the first Left connector reached through it on a component
									// of another type.
									if (c3.component.ObjType == FTObject.ObjectType._e159_)
									{
										foreach (FTConnector fc in c3.component.GetConnectedConnectors())
										{
											if (fc.connection.component.ObjType != FTObject.ObjectType._e159_ && fc.connection._f39c9_() == FTConnector.Pos.Left)
											{
												c3 = fc.connection;
												break;
											}
										}
									}
									FTLine line_becomes_tee = (con1.line != null) ? con1.line : con1.connection.line;
									double dist_c1_c2 = FTCompare.Distance(c1.Center, c2.Center);
									double dist_c1_c3 = FTCompare.Distance(c1.Center, c3.Center);
									double dist_c2_c3 = FTCompare.Distance(c2.Center, c3.Center);
									if (c3._f39c9_() != FTConnector.Pos.Left)
									{
										continue;
									}
									// The ordering is used only when c1 and c3 are the closest
									// pair, c1 is left of c3, and they are level within 2.
									if (!(dist_c1_c3 < dist_c1_c2 && dist_c1_c3 < dist_c2_c3 && c1.Center.X < c3.Center.X && Math.Abs(c1.Center.Y - c3.Center.Y) < 2.0))
									{
										continue;
									}
									if (line_becomes_tee.GraphProps.point.Count > 1)
									{
										for (int m = 1; m < line_becomes_tee.GraphProps.point.Count; m++)
										{
											LineSegmentD seg = line_becomes_tee._f347e_(m);
											if (!seg.IsVertical)
											{
												continue;
											}
											// Looks for a vertical segment on con1's line that
											// crosses the point 12 past c1's component bottom. If
											// one is found, a tee is spliced there.
											RectangleD r_comp = c1.component.GraphProps.GetRealExtent();
											PointD below_comp = new PointD(seg.p1.X, r_comp.Bottom + 12.0);
											if (below_comp.Y > Math.Min(seg.p1.Y, seg.p2.Y) && below_comp.Y < Math.Max(seg.p1.Y, seg.p2.Y))
											{
												FTComponent tee = line_becomes_tee._f34a8_(circuit, m, below_comp.X, below_comp.Y, Color.Black, SharedResources.StandardLineWidth, LineStyle.STY_STDLINE, FTComponent.ComponentGraphics.TriConStyle.Normal, true);
												if (tee != null)
												{
													// The former partner component of c3 is read before
													// _f39d1_ is called on c3. c3 is then connected to
													// tee._f3969_() with a vertical leg to the tee's
													// level and a horizontal leg across.
													FTComponent diff_pair = c3.connection.component;
													c3._f39d1_();
													PointD[] points = new PointD[]
													{
														new PointD(0.0, 0.0),
														new PointD(0.0, tee.GraphProps.center.Y - c3.Center.Y),
														new PointD(tee.GraphProps.center.X - c3.Center.X, tee.GraphProps.center.Y - c3.Center.Y)
													};
													c3.Connect(tee._f3969_(), points, true, false);
													// If the old partner was an _e159_ with two
													// connected connectors, _f324c_ is called with them.
													// It is removed from components either way.
													if (diff_pair.ObjType == FTObject.ObjectType._e159_)
													{
														List<FTConnector> diff_con = diff_pair.GetConnectedConnectors();
														if (diff_con.Count == 2)
														{
															diff_pair._f324c_(diff_con[0], diff_con[1]);
														}
													}
													components.Remove(diff_pair);
													restructured = true;
													break;
												}
											}
										}
									}
								}
							}
						}
						catch
						{
						}
						if (restructured)
						{
							break;
						}
					}
				}

				// For ADJ_RIGHT components, _f34e3_ fills comps_to_shift. All of them move by the
				// gap from the first Right pin that is level (within 1) with a Left partner to its
				// right. Example: pin at 200, partner at 260, shift 60. With no such pin the shift
				// is 0.
				foreach (FTComponent component in components)
				{
					if (component.GraphProps.dock == ADJUSTMENTTYPE.ADJ_RIGHT)
					{
						List<FTComponent> comps_to_shift = new List<FTComponent>();
						component._f34e3_(circuit, comps_to_shift);
						double x_shift = 0.0;
						foreach (FTConnector connector in component.GetAllConnectors())
						{
							bool align = connector.connection != null && connector.Center.X < connector.connection.Center.X && connector._f39c9_() == FTConnector.Pos.Right && connector.connection._f39c9_() == FTConnector.Pos.Left && Math.Abs(connector.Center.Y - connector.connection.Center.Y) < 1.0;
							if (align)
							{
								x_shift = connector.connection.Center.X - connector.Center.X;
								break;
							}
						}
						foreach (FTComponent comp_to_shift in comps_to_shift)
						{
							comp_to_shift._f38c7_(x_shift, 0.0);
						}
					}
				}
				// Connectors whose line has _f3407_ set get _f39d1_. Failures are ignored per
				// component.
				foreach (FTComponent floating_comp in circuit.Components)
				{
					try
					{
						foreach (FTConnector floating_conn in floating_comp.GetAllConnectors())
						{
							if (floating_conn.line != null && floating_conn.line._f3407_)
							{
								floating_conn._f39d1_();
							}
						}
					}
					catch
					{
					}
				}
				foreach (FTComponent component in circuit.Components)
				{
					// A via here means a root component with one connector and extent narrower
					// than 13.
					bool is_via = component.GroupParent == null && component.ConnectorCount == 1 && component.GraphProps.GetRealExtent().Width < 13.0;
					if (!is_via)
					{
						continue;
					}
					List<FTConnector> via_connectors = component.GetConnectedConnectors();
					if (via_connectors != null && via_connectors.Count == 1)
					{
						FTConnector via_connector = via_connectors[0];
						FTConnector via_other_connector = via_connector.connection;
						// A via whose Top pin sits below a Bottom partner is moved onto that
						// partner. Both line fields are dropped, and it is shifted by the
						// difference between the two pin centres. Example: (200, 150) to (200,
						// 120) is a shift of (0, -30). It joins the partner's group when the
						// partner has a group parent.
						bool stacked = via_other_connector != null && via_connector.Center.Y > via_other_connector.Center.Y && via_connector._f39c9_() == FTConnector.Pos.Top && via_other_connector._f39c9_() == FTConnector.Pos.Bottom;
						if (stacked)
						{
							via_connector.line = null;
							via_other_connector.line = null;
							component._f38c7_(-via_connector.Center.X + via_other_connector.Center.X, -via_connector.Center.Y + via_other_connector.Center.Y);
							if (via_other_connector.component.GroupParent != null)
							{
								via_other_connector.component.GroupParent._f388a_.Add(component);
								component.GroupParent = via_other_connector.component.GroupParent;
							}
							via_other_connector.connection = null;
						}
					}
				}
				foreach (FTComponent component in circuit.Components)
				{
					foreach (FTConnector connector in component.GetAllConnectors())
					{
						if (connector.line != null)
						{
							long inst_id = (connector.component._f3891_ == null) ? 0L : connector.component._f3891_.ID;
							List<RectangleD> bounding_boxes = circuit._f3236_(connector, true, false, inst_id);
							PointD[] points = new PointD[connector.line.GraphProps.point.Count];
							for (int k = 0; k < connector.line.GraphProps.point.Count; k++)
							{
								points[k] = connector.line._f347d_(k);
							}
							List<PointD> routing = RouteAlgorithm1(connector.Center, connector.connection.Center, bounding_boxes, new List<PointD>(points), 0);
							points = new PointD[routing.Count];
							for (int k = 0; k < routing.Count; k++)
							{
								points[k] = new PointD(routing[k].X - connector.Center.X, routing[k].Y - connector.Center.Y);
							}
							connector.line.GraphProps.point = new List<PointD>(points);
							connector.line._f34a1_();
						}
					}
				}

				// Each ungrouped text's box is shrunk away from every line segment that crosses
				// it, to 2 past the segment on the nearer edge. The origin then follows only the
				// change in top and left. Example: box from 100 to 112 with a horizontal wire at
				// 103 gives a new top of 105, so the origin moves 5.
				foreach (FTComponent text_comp in circuit.Components)
				{
					try
					{
						if (text_comp.ObjType == FTObject.ObjectType.Text && text_comp.GroupParent == null)
						{
							RectangleD box_r = text_comp.GraphProps.GetRealExtent();
							PointD box_current_pos = new PointD(box_r.Left, box_r.Top);
							foreach (FTComponent component in circuit.Components)
							{
								foreach (FTConnector connector in component.GetAllConnectors())
								{
									if (connector.line != null)
									{
										for (int j10 = 1; j10 < connector.line.GraphProps.point.Count; j10++)
										{
											LineSegmentD test_seg = connector.line._f347e_(j10);
											if (test_seg.IntersectsWith(box_r))
											{
												if (test_seg.IsHorizontal)
												{
													if (Math.Abs(test_seg.p1.Y - box_r.Top) < Math.Abs(test_seg.p1.Y - box_r.Bottom))
													{
														box_r.Top = test_seg.p1.Y + 2.0;
													}
													else
													{
														box_r.Bottom = test_seg.p1.Y - 2.0;
													}
												}
												if (test_seg.IsVertical)
												{
													if (Math.Abs(test_seg.p1.X - box_r.Left) < Math.Abs(test_seg.p1.X - box_r.Right))
													{
														box_r.Left = test_seg.p1.X + 2.0;
													}
													else
													{
														box_r.Right = test_seg.p1.X - 2.0;
													}
												}
											}
										}
									}
								}
							}
							text_comp.GraphProps.origin.X += box_r.Left - box_current_pos.X;
							text_comp.GraphProps.origin.Y += box_r.Top - box_current_pos.Y;
						}
					}
					catch
					{
					}
				}

				// Builds a list of free rooms. It starts from the drawing extent and repeatedly
				// splits a room wider than 100 and taller than 10 around the first non-text
				// component it overlaps. The overlap test uses the component's extent shrunk by 2;
				// the split uses it grown to 2 beyond its extent. Smaller rooms are never split
				// again, which ends the loop.
				List<RectangleD> room_list = new List<RectangleD>();
				room_list.Add(circuit.GetRealExtent());
				bool found_collision = true;
				while (found_collision)
				{
					found_collision = false;
					foreach (RectangleD room in room_list)
					{
						if (room.Width > 100.0 && room.Height > 10.0)
						{
							foreach (FTComponent comp in circuit.Components)
							{
								if (comp.ObjType == FTObject.ObjectType.Text)
								{
									continue;
								}
								RectangleD collider = comp.GraphProps.GetRealExtent();
								collider.Inflate(-2.0, -2.0);
								if (room.IntersectsWith(collider))
								{
									collider.Inflate(4.0, 4.0);
									// The room is removed and up to four pieces are added: before,
									// after, left of and right of the collider. The break then
									// leaves the foreach at once, since room_list has just
									// changed.
									room_list.Remove(room);
									if (collider.Top >= room.Top)
									{
										room_list.Add(new RectangleD(new PointD(room.Left, room.Top), new PointD(room.Right, collider.Top)));
									}
									if (collider.Bottom <= room.Bottom)
									{
										room_list.Add(new RectangleD(new PointD(room.Left, collider.Bottom), new PointD(room.Right, room.Bottom)));
									}
									if (collider.Left >= room.Left)
									{
										room_list.Add(new RectangleD(new PointD(room.Left, Math.Max(room.Top, collider.Top)), new PointD(collider.Left, Math.Min(room.Bottom, collider.Bottom))));
									}
									if (collider.Right <= room.Right)
									{
										room_list.Add(new RectangleD(new PointD(collider.Right, Math.Max(room.Top, collider.Top)), new PointD(room.Right, Math.Min(room.Bottom, collider.Bottom))));
									}
									found_collision = true;
									break;
								}
							}
						}
						if (found_collision)
						{
							break;
						}
					}
				}
				// Only rotated texts owned by a line are moved, and only in y. The text goes to
				// the centre of the first room its extent touches. If it touches none, its origin
				// y is set to its own extent centre.
				foreach (FTComponent component in circuit.Components)
				{
					if (component.ObjType == FTObject.ObjectType.Text && component.parent_object != null && component.parent_object is FTLine)
					{
						if (FTCompare.IsZero(component.GraphProps.rotation))
						{
							continue;
						}
						RectangleD comp_rect = component.GraphProps.GetRealExtent();
						double curr_y = component.GraphProps.origin.Y;
						double orig_y = curr_y;
						double best_dist = double.MaxValue;
						foreach (RectangleD room in room_list)
						{
							if (comp_rect.IntersectsWith(room))
							{
								curr_y = room.Center.Y;
								break;
							}
							if (Math.Abs(comp_rect.Center.Y - orig_y) < best_dist)
							{
								curr_y = comp_rect.Center.Y;
								best_dist = Math.Abs(curr_y - orig_y);
							}
						}
						component.GraphProps.origin.Y = curr_y;
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Grows a set of components reachable through _f39b8_, starting from c, keyed by ID.
		/// Rounds repeat until one adds nothing new. Returns the set, including c, or null if an
		/// exception occurs.
		/// </summary>
		private static List<FTComponent> GetAllConnections(FTComponent c, FTCircuit.ComponentList<FTComponent> comps)
		{
			try
			{
				Dictionary<long, FTComponent> pins = new Dictionary<long, FTComponent>();
				pins.Add(c.ID, c);
				List<FTComponent> new_pins = new List<FTComponent>();
				for (;;)
				{
					new_pins.Clear();
					// Every known component is rescanned in each round. Duplicate discoveries
					// within a round are collapsed by the ContainsKey check when adding.
					foreach (long key in pins.Keys)
					{
						FTComponent _c = pins[key];
						foreach (FTConnector con in _c.GetAllConnectors())
						{
							List<FTConnector> cons = con._f39b8_(comps);
							if (cons != null)
							{
								foreach (FTConnector _con in cons)
								{
									if (!pins.ContainsKey(_con.component.ID))
									{
										new_pins.Add(_con.component);
									}
								}
							}
						}
					}
					if (new_pins.Count > 0)
					{
						foreach (FTComponent new_pin in new_pins)
						{
							if (!pins.ContainsKey(new_pin.ID))
							{
								pins.Add(new_pin.ID, new_pin);
							}
						}
						continue;
					}
					break;
				}
				return new List<FTComponent>(pins.Values);
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Counts the polyline segments that hit at least one box. Each segment counts once. Boxes
		/// less than 8 high are ignored for vertical segments and boxes less than 8 wide for
		/// horizontal ones. On an exception it returns the count reached so far.
		/// </summary>
		private static int _segments_intersect(List<PointD> points, List<RectangleD> boxes)
		{
			int count = 0;
			try
			{
				for (int i = 1; i < points.Count; i++)
				{
					LineSegmentD segment = new LineSegmentD(points[i - 1], points[i]);
					foreach (RectangleD r in boxes)
					{
						if (r.IntersectsWith(segment) > 0.0)
						{
							if (segment.IsVertical)
							{
								if (r.Height < 8.0)
								{
									continue;
								}
							}
							if (segment.IsHorizontal)
							{
								if (r.Width < 8.0)
								{
									continue;
								}
							}
							count++;
							break;
						}
					}
				}
			}
			catch
			{
			}
			return count;
		}

		/// <summary>
		/// Polyline length divided by 10, used as a small tie-breaker in route scores. Example:
		/// (0,0) to (0,30) to (40,30) is 70, giving 7.
		/// </summary>
		private static double _calc_dist_(List<PointD> points)
		{
			double dist = 0.0;
			try
			{
				for (int i = 1; i < points.Count; i++)
				{
					PointD p1 = points[i - 1];
					PointD p2 = points[i];
					dist += FTCompare.Distance(p1, p2);
				}
			}
			catch
			{
			}
			return dist / 10.0;
		}

		/// <summary>
		/// Recursive detour router. It walks the segments and, on the first one blocked by a box,
		/// inserts corners that go around the box. Candidates are refined recursively and scored.
		/// It returns either the input list, possibly changed in place, or a new list, so callers
		/// pass in a copy.
		/// </summary>
		public static List<PointD> RouteAlgorithm1(PointD p1, PointD p2, List<RectangleD> boxes, List<PointD> points, int depth)
		{
			try
			{
				// Recursion stops at depth 7 and on lists longer than 100 points, returning the
				// route as it stands.
				if (depth > 6)
				{
					return points;
				}
				// With fewer than two points, a Z-shaped seed is appended. Example: p1 (0,0) and
				// p2 (100,60) give (0,0), (0,30), (100,30), (100,60).
				if (points.Count < 2)
				{
					points.Add(p1);
					points.Add(new PointD(p1.X, (p1.Y + p2.Y) / 2.0));
					points.Add(new PointD(p2.X, (p1.Y + p2.Y) / 2.0));
					points.Add(p2);
				}
				bool restart;
				do
				{
					restart = false;
					if (points.Count > 100)
					{
						return points;
					}
					for (int i = 1; i < points.Count && !restart; i++)
					{
						LineSegmentD segment = new LineSegmentD(points[i - 1], points[i]);
						foreach (RectangleD r in boxes)
						{
							// Boxes are shrunk by 2 for the hit test, so a wire running along a
							// box edge is not treated as blocked.
							RectangleD smaller_r = r;
							smaller_r.Inflate(-2.0, -2.0);
							if (!(smaller_r.IntersectsWith(segment) > 0.0))
							{
								continue;
							}
							if (segment.IsVertical)
							{
								if (r.Height < 8.0)
								{
									continue;
								}
								// A vertical segment crossing the whole box, from at or before
								// r.Top to at or past r.Bottom, is tried around the left and the
								// right side, at margins 6 and 12. Each candidate is refined
								// recursively. Score = 100 × blocked segments + point count. A
								// score below 100 is returned at once; otherwise the lowest score
								// is returned.
								if (segment.p1.Y <= r.Top && segment.p2.Y >= r.Bottom)
								{
									double best_dist = double.MaxValue;
									List<PointD> best_points = points;
									List<PointD> new_points = new List<PointD>(points);
									List<PointD> new_points_wide = new List<PointD>(points);
									for (double r_margin = 6.0; r_margin < 18.0; r_margin += 6.0)
									{
										PointD bend1 = new PointD(segment.p1.X, r.Top - r_margin);
										PointD bend2 = new PointD(r.Left - r_margin, r.Top - r_margin);
										PointD bend3 = new PointD(r.Left - r_margin, r.Bottom + r_margin);
										PointD bend4 = new PointD(r.Right + r_margin, r.Top - r_margin);
										PointD bend5 = new PointD(r.Right + r_margin, r.Bottom + r_margin);
										PointD bend6 = new PointD(segment.p1.X, r.Bottom + r_margin);
										new_points.Clear();
										new_points.AddRange(points);
										new_points_wide.Clear();
										new_points_wide.AddRange(points);
										new_points.InsertRange(i, new PointD[]
										{
											bend1,
											bend2,
											bend3,
											bend6
										});
										new_points_wide.InsertRange(i, new PointD[]
										{
											bend1,
											bend4,
											bend5,
											bend6
										});
										new_points = RouteAlgorithm1(p1, p2, boxes, new_points, depth + 1);
										new_points_wide = RouteAlgorithm1(p1, p2, boxes, new_points_wide, depth + 1);
										double test_1 = _segments_intersect(new_points, boxes) * 100 + new_points.Count;
										double test_2 = _segments_intersect(new_points_wide, boxes) * 100 + new_points_wide.Count;
										// The left-side candidate is checked first, so it wins
										// when both are free of crossings.
										if (test_1 < best_dist)
										{
											if (test_1 < 100.0)
											{
												return new_points;
											}
											best_dist = test_1;
											best_points = new List<PointD>(new_points);
										}
										if (test_2 < best_dist)
										{
											if (test_2 < 100.0)
											{
												return new_points_wide;
											}
											best_dist = test_2;
											best_points = new List<PointD>(new_points_wide);
										}
									}
									return best_points;
								}
								// Mirror case for a vertical segment crossing the whole box in the
								// opposite direction, with the same scoring.
								if (segment.p1.Y >= r.Bottom && segment.p2.Y <= r.Top)
								{
									double best_dist = double.MaxValue;
									List<PointD> best_points = points;
									List<PointD> new_points = new List<PointD>(points);
									List<PointD> new_points_wide = new List<PointD>(points);
									for (double r_margin = 6.0; r_margin < 18.0; r_margin += 6.0)
									{
										PointD bend1 = new PointD(segment.p1.X, r.Bottom + r_margin);
										PointD bend2 = new PointD(r.Right + r_margin, r.Bottom + r_margin);
										PointD bend3 = new PointD(r.Right + r_margin, r.Top - r_margin);
										PointD bend4 = new PointD(r.Left - r_margin, r.Bottom + r_margin);
										PointD bend5 = new PointD(r.Left - r_margin, r.Top - r_margin);
										PointD bend6 = new PointD(segment.p1.X, r.Top - r_margin);
										new_points.Clear();
										new_points.AddRange(points);
										new_points_wide.Clear();
										new_points_wide.AddRange(points);
										new_points.InsertRange(i, new PointD[]
										{
											bend1,
											bend4,
											bend5,
											bend6
										});
										new_points_wide.InsertRange(i, new PointD[]
										{
											bend1,
											bend2,
											bend3,
											bend6
										});
										new_points = RouteAlgorithm1(p1, p2, boxes, new_points, depth + 1);
										new_points_wide = RouteAlgorithm1(p1, p2, boxes, new_points_wide, depth + 1);
										double test_3 = _segments_intersect(new_points, boxes) * 100 + new_points.Count;
										double test_4 = _segments_intersect(new_points_wide, boxes) * 100 + new_points_wide.Count;
										if (test_3 < best_dist)
										{
											if (test_3 < 100.0)
											{
												return new_points;
											}
											best_dist = test_3;
											best_points = new List<PointD>(new_points);
										}
										if (test_4 < best_dist)
										{
											if (test_4 < 100.0)
											{
												return new_points_wide;
											}
											best_dist = test_4;
											best_points = new List<PointD>(new_points_wide);
										}
									}
									return best_points;
								}
								bool inside_box = segment.p1.Y >= r.Bottom && segment.p1.Y <= r.Top && segment.p2.Y >= r.Bottom && segment.p2.Y <= r.Top;
								if (!inside_box)
								{
									// A vertical segment that ends within the box and is followed
									// by a horizontal one has its end point replaced. The new
									// corners run 6 past r.Top, along the side the next segment
									// heads to, and back to the original end level, so the
									// horizontal continues from there. The scan then restarts.
									if (i + 1 < points.Count && segment.p1.Y <= r.Top && segment.p1.Y < segment.p2.Y && segment.p2.Y <= r.Bottom)
									{
										LineSegmentD sub_seg = new LineSegmentD(points[i], points[i + 1]);
										if (sub_seg.IsHorizontal)
										{
											if (sub_seg.p2.X <= r.Left)
											{
												PointD v1 = new PointD(segment.p1.X, r.Top - 6.0);
												PointD v2 = new PointD(r.Left - 6.0, r.Top - 6.0);
												PointD v3 = new PointD(r.Left - 6.0, segment.p2.Y);
												points.RemoveAt(i);
												points.InsertRange(i, new PointD[]
												{
													v1,
													v2,
													v3
												});
												restart = true;
												break;
											}
											if (sub_seg.p2.X >= r.Right)
											{
												PointD v2 = new PointD(segment.p1.X, r.Top - 6.0);
												PointD v3 = new PointD(r.Right + 6.0, r.Top - 6.0);
												PointD v4 = new PointD(r.Right + 6.0, segment.p2.Y);
												points.RemoveAt(i);
												points.InsertRange(i, new PointD[]
												{
													v2,
													v3,
													v4
												});
												restart = true;
												break;
											}
										}
									}
								}
							}
							if (segment.IsHorizontal)
							{
								if (r.Width < 8.0)
								{
									continue;
								}
								// A horizontal segment crossing the whole box is routed over or
								// under it. Score = 1000 × blocked segments + length/10 + point
								// count, so among several candidates the shortest one is kept.
								// Example: a crossing-free candidate 500 long with 8 points scores
								// 58 and is returned at once.
								if (segment.p1.X <= r.Left && segment.p2.X >= r.Right)
								{
									double best_dist = double.MaxValue;
									List<PointD> best_points = points;
									List<PointD> new_points = new List<PointD>(points);
									List<PointD> new_points_wide = new List<PointD>(points);
									for (double r_margin = 6.0; r_margin < 18.0; r_margin += 6.0)
									{
										PointD bend1 = new PointD(r.Left - r_margin, segment.p1.Y);
										PointD bend2 = new PointD(r.Left - r_margin, r.Top - r_margin);
										PointD bend3 = new PointD(r.Right + r_margin, r.Top - r_margin);
										PointD bend4 = new PointD(r.Left - r_margin, r.Bottom + r_margin);
										PointD bend5 = new PointD(r.Right + r_margin, r.Bottom + r_margin);
										PointD bend6 = new PointD(r.Right + r_margin, segment.p1.Y);
										new_points.Clear();
										new_points.AddRange(points);
										new_points_wide.Clear();
										new_points_wide.AddRange(points);
										new_points.InsertRange(i, new PointD[]
										{
											bend1,
											bend2,
											bend3,
											bend6
										});
										new_points_wide.InsertRange(i, new PointD[]
										{
											bend1,
											bend4,
											bend5,
											bend6
										});
										new_points = RouteAlgorithm1(p1, p2, boxes, new_points, depth + 1);
										new_points_wide = RouteAlgorithm1(p1, p2, boxes, new_points_wide, depth + 1);
										double test_5 = _segments_intersect(new_points, boxes) * 1000 + _calc_dist_(new_points) + new_points.Count;
										double test_6 = _segments_intersect(new_points_wide, boxes) * 1000 + _calc_dist_(new_points_wide) + new_points_wide.Count;
										if (test_5 < best_dist)
										{
											if (test_5 < 100.0)
											{
												return new_points;
											}
											best_dist = test_5;
											best_points = new List<PointD>(new_points);
										}
										if (test_6 < best_dist)
										{
											if (test_6 < 100.0)
											{
												return new_points_wide;
											}
											best_dist = test_6;
											best_points = new List<PointD>(new_points_wide);
										}
									}
									return best_points;
								}
								if (segment.p1.X >= r.Right && segment.p2.X <= r.Left)
								{
									double best_dist = double.MaxValue;
									List<PointD> best_points = points;
									List<PointD> new_points = new List<PointD>(points);
									List<PointD> new_points_wide = new List<PointD>(points);
									for (double r_margin = 6.0; r_margin < 18.0; r_margin += 6.0)
									{
										PointD bend1 = new PointD(r.Right + r_margin, segment.p1.Y);
										PointD bend2 = new PointD(r.Right + r_margin, r.Top - r_margin);
										PointD bend3 = new PointD(r.Left - r_margin, r.Top - r_margin);
										PointD bend4 = new PointD(r.Right + r_margin, r.Bottom + r_margin);
										PointD bend5 = new PointD(r.Left - r_margin, r.Bottom + r_margin);
										PointD bend6 = new PointD(r.Left - r_margin, segment.p1.Y);
										new_points.Clear();
										new_points.AddRange(points);
										new_points_wide.Clear();
										new_points_wide.AddRange(points);
										new_points.InsertRange(i, new PointD[]
										{
											bend1,
											bend2,
											bend3,
											bend6
										});
										new_points_wide.InsertRange(i, new PointD[]
										{
											bend1,
											bend4,
											bend5,
											bend6
										});
										new_points = RouteAlgorithm1(p1, p2, boxes, new_points, depth + 1);
										new_points_wide = RouteAlgorithm1(p1, p2, boxes, new_points_wide, depth + 1);
										double test_7 = _segments_intersect(new_points, boxes) * 1000 + _calc_dist_(new_points) + new_points.Count;
										double test_8 = _segments_intersect(new_points_wide, boxes) * 1000 + _calc_dist_(new_points_wide) + new_points_wide.Count;
										if (test_7 < best_dist)
										{
											if (test_7 < 100.0)
											{
												return new_points;
											}
											best_dist = test_7;
											best_points = new List<PointD>(new_points);
										}
										if (test_8 < best_dist)
										{
											if (test_8 < 100.0)
											{
												return new_points_wide;
											}
											best_dist = test_8;
											best_points = new List<PointD>(new_points_wide);
										}
									}
									return best_points;
								}
								// A leftward horizontal segment that starts right of a box larger
								// than 18 each way, but does not cross it fully, gets a loop
								// around the nearer of the top or bottom edge, 6 units clear. It
								// then continues at its own level past the left edge, and the scan
								// restarts.
								if (segment.p1.X >= r.Right && segment.p2.X < segment.p1.X && r.Width > 18.0 && r.Height > 18.0)
								{
									PointD bend1 = new PointD(r.Right + 6.0, segment.p1.Y);
									PointD right_x;
									PointD top_x;
									if (segment.p1.Y - r.Top < r.Bottom - segment.p1.Y)
									{
										right_x = new PointD(r.Right + 6.0, r.Top - 6.0);
										top_x = new PointD(r.Left - 6.0, r.Top - 6.0);
									}
									else
									{
										right_x = new PointD(r.Right + 6.0, r.Bottom + 6.0);
										top_x = new PointD(r.Left - 6.0, r.Bottom + 6.0);
									}
									PointD bot_x = new PointD(r.Left - 6.0, segment.p1.Y);
									points.InsertRange(i, new PointD[]
									{
										bend1,
										right_x,
										top_x,
										bot_x
									});
									restart = true;
									break;
								}
							}
						}
					}
				}
				while (restart);
			}
			catch
			{
			}
			// Reached when no segment is blocked, or after an exception, with whatever points the
			// list holds.
			return points;
		}
	}
}
