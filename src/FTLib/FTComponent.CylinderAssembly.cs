/*
 * Rebuilds the cylinder's graphic layers from a template component. Each template layer is cloned
 * into its own one-layer component, and the parts to use are picked by name according to the flag
 * arguments and the first layer name of cyl_type. Piston, cushioning and rod layers are shifted
 * along x by the piston position. Connectors of old layers move onto same-named new layers;
 * leftover ones can have their connections handed over or be removed from circ_comps. The result
 * is then scaled, re-centred and repositioned. Exceptions inside are swallowed, and rotation and
 * scale are restored in every case.
 */
#region "Using directives"
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Resources;
using System.Xml.Linq;
#endregion

namespace FTLib
{
	public partial class FTComponent : FTObject, IEnumerable
	{
				public void AssembleCylinder (FTCircuit.ComponentList<FTComponent> circ_comps,
										  bool remove_lost_connector_objects,
										  double piston_pos,
										  double piston_max_pos,
										  bool is_single_acting_re,
										  bool is_single_acting_ex,
										  bool is_double_acting,
										  bool has_left_spring,
										  bool has_right_spring,
										  bool has_cushioning,
										  bool has_adjustable_cushioning,
										  bool has_pps_cushioning,
										  FTComponent cyl_type,
										  FTComponent piston,
										  FTComponent piston_rod)
		{
			// Template whose named layers supply every part of the symbol; which of the two shared
			// defaults is used depends on _f389a_.
			FTComponent cyl
				= _f389a_ ? SharedResources.DefaultComponent2 : SharedResources.DefaultComponent1;	// Vorlage Einkolbenzylinder oder Doppelkolbenzylinder

			// Saved here and written back after all the try blocks, so even a failed assembly
			// leaves rotation and scale as they were.
			double rotation = GraphProps.rotation;
			double size_x = GraphProps.scale_x;
			double size_y = GraphProps.scale_y;
			// Stays 1.0, so the later scaling changes nothing, unless a CON layer is found both
			// here and in the template.
			double hfactor = 1.0;

			// Neutral rotation and scale so every extent and reference point below is measured in
			// unrotated template units.
			GraphProps.rotation = 0.0f;
			GraphProps.scale_x = GraphProps.scale_y = 1.0f;
			try
			{
				// Connector positions are recorded before the rebuild so they can be put back
				// after ScaleGraphics.
				Dictionary<FTConnector, PointD> con_pos = new Dictionary<FTConnector, PointD>();
				foreach (FTConnector con in GetAllConnectors ())
				{
					// The flag is set again after the call so the final loop can find these
					// connectors, clear the flag and call _f39a2_ on the visible ones.
					if (con._f39aa_)
					{
						con._f39a4_();
						con._f39aa_ = true;
					}

					// Dictionary.Add throws on a connector returned twice, which ends the whole
					// assembly through the outermost catch.
					con_pos.Add (con, con.GraphProps._f3997_);
				}

				RectangleD con_layer_extent = new RectangleD();
				string con_layer_name = "";

				// Only the first layer starting with "CON" counts; with none, the name stays empty
				// and the extent stays default.
				foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in GraphProps.Layers)
				{
					if (layer.name.StartsWith ("CON"))
					{
						con_layer_name = layer.name;
						con_layer_extent = layer.GetRealExtent();
						break;
					}
				}

				// hfactor is the height ratio of the current connector layer to the template layer
				// of the same name, e.g. 30 / 20 = 1.5.
				foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in cyl.GraphProps.Layers)
				{
					if (layer.name == con_layer_name)
					{
						RectangleD re = layer.GetRealExtent ();
						hfactor = con_layer_extent.Height / re.Height;
						break;
					}
				}

				const double cyl_len		= 54.0;		// Zylinderlaenge
				const double rod_len		= 24.0;		// Staebelaenge
				const double spr_off		= 6.0;		// Startabstand Feder
				const double dam_off		= 3.0;		// Startabstand Daempfung
				const double piston_len		= 12.0;		// Kolbenlaenge
				const double spr_len		= 36.0;
				// 54 − 2·6 − 12 = 30, the x travel the piston gets between its two end positions.
				const double piston_incr	= cyl_len - 2.0 * spr_off - piston_len;		// Inkrement

				double piston_factor = 0.0;

				try
				{
					// Maps the position to a 0..1 factor, e.g. 15 / 30 = 0.5; a non-positive
					// maximum leaves the factor at 0.
					if (piston_max_pos > 0.0)
						piston_factor = piston_pos / piston_max_pos;
				}
				catch
				{
					piston_factor = 0.0;
				}

				FTComponent lo = null, lc = null, ls = null, cu = null, cc = null;
				FTComponent ld = null;
				FTComponent bd = null;
				FTComponent tp = null;
				FTComponent mc = null;

				try
				{
					// Keyed by template layer name; a duplicate name makes Add throw, and the
					// layer assembly is abandoned.
					Hashtable hashtab = new Hashtable();
					foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in cyl.GraphProps.Layers)
					{
						FTComponent new_layer = new FTComponent (ObjectType.Component);
						new_layer.GraphProps.Layers = new ComponentGraphics.GraphicsLayer[1];

						ComponentGraphics.GraphicsLayer new_graphics = layer.Clone (true, true);
						new_layer.GraphProps.Layers [0] = new_graphics;
						// Reference reset to 0 so the offsets added below place each part from the
						// cylinder's left end.
						new_graphics.reference_x =
						new_graphics.reference_y = 0.0;

						RectangleD re = new_graphics.GetRealExtent ();
						new_layer.GraphProps.extent = new SizeD (re.Width, re.Height);

						hashtab.Add (layer.name, new_layer);

						// The `&` evaluates both sides; if several port flags are true, the
						// matching layer that comes last in the template wins.
						if (layer.name.Equals ("CON1") & is_single_acting_re)
							lo = new_layer;

						if (layer.name.Equals ("CON1EX") & is_single_acting_ex)
							lo = new_layer;

						if (layer.name.Equals ("CON2") & is_double_acting)
							lo = new_layer;

						if (layer.name.Equals ("SPL_S") & has_left_spring)
							ls = new_layer;

						if (layer.name.Equals ("SPR_S") & has_right_spring)
							cu = new_layer;

						// CU_S_1 only for plain cushioning. If both adjustable and PPS are set,
						// CU_S_2 and CU_S_4 both match and the later one is kept.
						if (layer.name.Equals ("CU_S_1") & has_cushioning & !has_adjustable_cushioning & !has_pps_cushioning)
							cc = new_layer;

						if (layer.name.Equals ("CU_S_2") & has_cushioning & has_adjustable_cushioning)
							cc = new_layer;

						if (layer.name.Equals ("CU_S_4") & has_cushioning & has_pps_cushioning)
							cc = new_layer;

						// ld replaces cc further down, but only when the chosen piston layer is
						// named PS_3.
						if (layer.name.Equals ("CU_S_3") & has_cushioning & has_adjustable_cushioning)
							ld = new_layer;

						// bd, tp and mc are only used to build the extra rod connectors of a
						// tandem cylinder.
						if (layer.name.Equals ("MC_L"))
							bd = new_layer;

						if (layer.name.Equals ("MC_C_L"))
							tp = new_layer;

						if (layer.name.Equals ("MC_R"))
							mc = new_layer;
					}

					// Layers are collected in drawing order; this list becomes the component's new
					// layer array.
					List<ComponentGraphics.GraphicsLayer> new_list
						= new List<ComponentGraphics.GraphicsLayer> ();

					bool is_tandem = false;
					bool is_double = false;
					bool is_double_active = false;

					try
					{
						if (cyl_type != null)
						{
							if (cyl_type.GraphProps.Layers != null)
							{
								if (cyl_type.GraphProps.Layers.Length > 0)
								{
									// The name is split at underscores; for "X_T_2", comp[1] "T"
									// marks tandem, comp[2] "2" marks double, and the extra port
									// layer "B_T_2" is looked up.
									string layer_name = cyl_type.GraphProps.Layers [0].name;
									string[] comp = layer_name.Split (new char[] { '_' });

									if (comp.Length >= 3)
									{
										if (comp [1] == "T")
											is_tandem = true;

										if (comp [2] == "2")
											is_double = true;

										if (is_tandem & is_double)
											if (layer_name.EndsWith ("2"))
												is_double_active = true;

										string hashtab_name = "B_" + comp [1] + "_" + comp [2];

										if (hashtab.ContainsKey (hashtab_name))
											lc = (FTComponent)hashtab [hashtab_name];
									}
								}
							}
						}

						if (lo != null)		// lo ist der Zylinderanschluss
						{
							ComponentGraphics.GraphicsLayer g = lo.GraphProps.Layers [0].Clone (true, true);

							if (g._f36d1_ != null)
							{
								char shortname = 'A';
								bool conleft = false;
								bool conright = false;

								// Each connector is named "A" if its x lies left of 27 (half the
								// cylinder length) and "B" otherwise; shortname is reset on every
								// pass.
								foreach (FTConnector ft in g._f36d1_)
								{
									if (ft.GraphProps._f3997_.X < cyl_len/2.0)
									{
										shortname = 'A';
										conleft = true;
									}
									else
									{
										shortname = 'B';
										conright = true;
									}

									ft._f2d74_ = (shortname++).ToString ();
								}

								// Model name and port flags depend on the first connector's
								// domain; any other domain leaves them unchanged.
								if (g._f36d1_ [0].domain == FTObject.Domain.Pneumatic)
								{
									_f3406_.MoName = "Pneu.Actuator.CYL_CONF";
									FTAssert.Verify (_f3406_.SetParameterValue ("connector_left", conleft) != null);
									FTAssert.Verify (_f3406_.SetParameterValue ("connector_right", conright) != null);
								}
								else if (g._f36d1_ [0].domain == FTObject.Domain.Hydraulic)
								{
									_f3406_.MoName = "Hyd.Actuator.CYL_CONF";
									FTAssert.Verify (_f3406_.SetParameterValue ("connector_left", conleft) != null);
									FTAssert.Verify (_f3406_.SetParameterValue ("connector_right", conright) != null);
								}
							}

							// The tandem port sits half a rod length (12) lower.
							if (is_tandem)
								g.reference_y += rod_len/2.0;

							new_list.Add (g);
						}

						if (lc != null)		// lc ist ein weiterer Anschluss am Tandemzylinder hinzu
						{
							ComponentGraphics.GraphicsLayer g = lc.GraphProps.Layers [0].Clone (true, true);
							new_list.Add (g);
						}

						// Written before any optional part is checked, so it reflects only the
						// cyl_type name.
						FTAssert.Verify (_f3406_.SetParameterValue ("cylNumber", is_tandem ? 2 : 1) != null);

						if (piston != null)		// Das Kolbenlayer
						{
							ComponentGraphics.GraphicsLayer g = piston.GraphProps.Layers [0].Clone (true, true);

							// The tandem variant is named by turning every "S" into "T"; if that
							// layer is missing, the single version is kept.
							if (is_tandem)
							{
								string newname = g.name.Replace ("S", "T");

								if (hashtab.ContainsKey (newname))
								{
									piston = (FTComponent) hashtab [newname];
									g = piston.GraphProps.Layers [0].Clone (true, true);
								}
							}

							// Piston x = 6 + factor · 30, e.g. 21 at factor 0.5.
							g.reference_x += spr_off;
							g.reference_x += piston_factor * piston_incr;
							new_list.Add (g);

							// Swaps in the alternate cushioning layer only when cc and ld both
							// exist, which needs the adjustable flag.
							if (cc != null)
								if (ld != null)
								{
									if (g.name == "PS_3")
										cc = ld;
								}
						}

						if (cc != null)		// Die Daempfung
						{
							ComponentGraphics.GraphicsLayer g = cc.GraphProps.Layers [0].Clone (true, true);

							if (is_tandem)
							{
								string newname = g.name.Replace ("S", "T");
								if (hashtab.ContainsKey (newname))
								{
									cc = (FTComponent) hashtab [newname];
									g = cc.GraphProps.Layers [0].Clone (true, true);
								}
							}

							// Offset 6 − 3 = 3 puts the cushioning 3 units ahead of the piston and
							// moves it by the same factor · 30.
							g.reference_x += spr_off - dam_off;
							g.reference_x += piston_factor * piston_incr;
							new_list.Add (g);
						}

						// Left and right damping always get the same value.
						FTAssert.Verify (_f3406_.SetParameterValue ("damping_left", cc != null) != null);
						FTAssert.Verify (_f3406_.SetParameterValue ("damping_right", cc != null) != null);

						if (piston_rod != null)		// Die Staebe
						{
							ComponentGraphics.GraphicsLayer g = piston_rod.GraphProps.Layers [0].Clone (true, true);

							try
							{
								// A Hashtable indexer returns null for a missing key; a missing LC
								// layer then throws here, and the empty catch skips only this
								// extra layer.
								if (g.name.EndsWith ("_3") || g.name.EndsWith ("_4") || g.name.EndsWith ("_6"))
								{
									ComponentGraphics.GraphicsLayer lc_graphics = null;

									FTComponent ln = null;
									ln = (FTComponent) hashtab [is_tandem ? "LC_T" : "LC_S"];

									lc_graphics = ln.GraphProps.Layers [0].Clone (true, true);

									if (cc != null)
										lc_graphics.reference_x += dam_off;

									new_list.Add (lc_graphics);
								}
							}
							catch
							{
							}

							if (is_tandem)
							{
								string newname = g.name.Replace ("S", "T");
								if (hashtab.ContainsKey (newname))
								{
									piston_rod = (FTComponent) hashtab [newname];
									g = piston_rod.GraphProps.Layers [0].Clone (true, true);

									ComponentGraphics.GraphicsLayer tandem_cconnector = mc.GraphProps.Layers [0].Clone (true , true);
									// Offset = 6, plus 3 with cushioning, plus 12 with a piston,
									// plus factor · 30; e.g. all parts at factor 0 gives 21, the
									// piston's right face.
									tandem_cconnector.reference_x += spr_off;

									if (cc != null)
										tandem_cconnector.reference_x += dam_off;

									if (piston != null)
										tandem_cconnector.reference_x += piston_len;

									tandem_cconnector.reference_x += piston_factor * piston_incr;

									new_list.Add (tandem_cconnector);

									// The second connector uses tp when cushioned and bd
									// otherwise, placed with the same offset.
									if (is_double_active)
									{
										if (cc != null)
											tandem_cconnector = tp.GraphProps.Layers [0].Clone (true, true);
										else
											tandem_cconnector = bd.GraphProps.Layers [0].Clone (true, true);

										tandem_cconnector.reference_x += spr_off;

										if (cc != null)
											tandem_cconnector.reference_x += dam_off;

										if (piston != null)
											tandem_cconnector.reference_x += piston_len;

										tandem_cconnector.reference_x += piston_factor * piston_incr;

										new_list.Add (tandem_cconnector);
									}
								}
							}

							if (is_double)
							{
								// Every underscore gains "_D_", e.g. "X_1" becomes "X_D_1", and
								// with cushioning "X_D_C_1".
								string newname = g.name.Replace ("_", "_D_");

								if (cc != null)
									newname = newname.Replace ("_D_", "_D_C_");

								if (hashtab.ContainsKey (newname))
								{
									piston_rod = (FTComponent) hashtab [newname];
									g = piston_rod.GraphProps.Layers [0].Clone (true, true);
								}
							}

							// Same offset rule as the tandem connectors, so the rod starts at the
							// piston's right face.
							g.reference_x += spr_off;

							if (cc != null)
								g.reference_x += dam_off;

							if (piston != null)
								g.reference_x += piston_len;

							g.reference_x += piston_factor * piston_incr;

							new_list.Add (g);
						}

						// rod_left is true only for a double rod, and both flags need a rod layer.
						FTAssert.Verify (_f3406_.SetParameterValue ("rod_right", piston_rod != null) != null);
						FTAssert.Verify (_f3406_.SetParameterValue ("rod_left", piston_rod != null & is_double) != null);

						if (ls != null)		// Feder links
						{
							ComponentGraphics.GraphicsLayer g = ls.GraphProps.Layers [0].Clone (true, true);

							if (is_tandem)
							{
								// For a tandem the spring drops 12 here and 12 more below, 24 in
								// total, against 12 for a single cylinder.
								string newname = g.name.Replace ("_S", "_T");
								if (hashtab.ContainsKey (newname))
								{
									ls = (FTComponent) hashtab [newname];
									g = ls.GraphProps.Layers [0].Clone (true, true);

									g.reference_y += rod_len / 2.0;
								}
							}

							// At factor 0 this gives 6/36 ≈ 0.167; at factor 1 it gives 1.0.
							g._f247_ = piston_factor + (1.0 - piston_factor) * spr_off/spr_len;
							g.reference_y += rod_len / 2.0;
							new_list.Add (g);
						}

						FTAssert.Verify (_f3406_.SetParameterValue ("spring_left", ls != null) != null);

						if (cu != null)		// Feder rechts
						{
							ComponentGraphics.GraphicsLayer g = cu.GraphProps.Layers [0].Clone (true, true);

							if (is_tandem)
							{
								string newname = g.name.Replace ("_S", "_T");
								if (hashtab.ContainsKey (newname))
								{
									cu = (FTComponent) hashtab [newname];
									g = cu.GraphProps.Layers [0].Clone (true, true);

									g.reference_y += rod_len / 2.0;
								}
							}

							// The right spring starts at the cylinder's right end, x = 54. Its
							// value runs the opposite way: 1.0 at factor 0 and ≈ 0.167 at factor
							// 1.
							g.reference_x += cyl_len;
							g._f247_ = 1.0 - piston_factor + piston_factor * spr_off/spr_len;
							g.reference_y += rod_len / 2.0;
							new_list.Add (g);
						}

						FTAssert.Verify (_f3406_.SetParameterValue ("spring_right", cu != null) != null);

						// If no layer was built, the old layers and connectors stay untouched.
						if (new_list.Count > 0)
						{
							PointD old_on_org = new PointD ();

							// Im Illustrator bestimmen wir die Anschluesse durch Ziehen
							// des Origins der einzelnen Eingenschaftslayer,
							// vorher speichern wir aber, ob und wenn ja,
							// wo sich die Anschluesse befunden haben
							Dictionary<string, FTComponent.ComponentGraphics.GraphicsLayer> pre_connector_layer
								= new Dictionary<string, FTComponent.ComponentGraphics.GraphicsLayer> ();

							// Old layers that carry connectors, keyed by name; old_on_org ends up
							// as the first connector origin of the last such CON layer.
							foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in GraphProps.Layers)
							{
								if (layer._f36d1_ != null && layer._f36d1_.Length > 0)
								{
									pre_connector_layer.Add (layer.name, layer);

									if (layer.name.StartsWith ("CON"))
										old_on_org = layer._f36d1_ [0].Origin;
								}
							}

							FTConnector pre_conleft = null;
							FTConnector pre_conright = null;

							GraphProps.Layers = new ComponentGraphics.GraphicsLayer[new_list.Count];
							int pos = 0;
							foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in new_list)
							{
								GraphProps.Layers [pos++] = layer;

								// A same-named old layer hands over its connector arrays, and its
								// connectors are pointed at the new layer. Removing the entry
								// leaves only old layers without a counterpart.
								if (pre_connector_layer.ContainsKey (layer.name))
								{
									FTComponent.ComponentGraphics.GraphicsLayer pre_layer
										= pre_connector_layer [layer.name];

									layer._f36d1_ = pre_layer._f36d1_;
									layer._f36d3_ = pre_layer._f36d3_;
									layer.reference_y_before_move = pre_layer.reference_y_before_move;

									foreach (FTConnector con in pre_layer._f36d1_)
										con.layer = layer;

									pre_connector_layer.Remove (layer.name);
								}
								else if (layer._f36d1_ != null)
								{
									foreach (FTConnector con in layer._f36d1_)
										con.component = this;

									pre_conleft = layer._f36d1_ [0];

									if (layer._f36d1_.Length > 1)
										pre_conright = layer._f36d1_ [1];
								}
							}

							// Leftover first and second connectors pass their designation,
							// connection (both directions), line and label to the new pair. Any
							// other connector is disconnected, and its label and linked component
							// leave their group and circ_comps.
							if (remove_lost_connector_objects && pre_connector_layer.Count > 0)		// Alle noch uebrig gebliebenen Angschluesse entfernen!!!
								foreach (FTComponent.ComponentGraphics.GraphicsLayer lay in pre_connector_layer.Values)
								{
									foreach (FTConnector con in lay._f36d1_)
									{
										if (con == lay._f36d1_ [0] && pre_conleft != null)
										{
											pre_conleft.designation = con.designation;

											if (con.connection != null)
											{
												pre_conleft.connection = con.connection;
												pre_conleft.connection.connection = pre_conleft;
												con.connection = null;

												if (con.line != null)
												{
													pre_conleft.line = con.line;
													pre_conleft.line.connector = pre_conleft;
													con.line = null;
												}
											}

											if (con.label_component != null)
											{
												pre_conleft.label_component = con.label_component;
												pre_conleft.label_component.parent_object = pre_conleft;
												con.label_component = null;
											}
										} else if (lay._f36d1_.Length > 1 && con == lay._f36d1_ [1] && pre_conright != null)
										{
											pre_conright.designation = con.designation;

											if (con.connection != null)
											{
												pre_conright.connection = con.connection;
												pre_conright.connection.connection = pre_conright;
												con.connection = null;

												if (con.line != null)
												{
													pre_conright.line = con.line;
													pre_conright.line.connector = pre_conright;
													con.line = null;
												}
											}

											if (con.label_component != null)
											{
												pre_conright.label_component = con.label_component;
												pre_conright.label_component.parent_object = pre_conright;
												con.label_component = null;
											}
										}
										else
										{
											if (con.connection != null)
												con._f39d1_();		// Verbindung kappen

											if (con.label_component != null)
											{
												if (con.label_component.GroupParent != null)
													if (con.label_component.GroupParent._f388a_.Contains (con.label_component))
														con.label_component.GroupParent._f388a_.Remove (con.label_component);

												FTCircuit._f2ea2_ (circ_comps, con.label_component);
											}			// Symbol entfernen

											FTComponent curr_comp = null;
											if ((curr_comp = con._f39bd_ (circ_comps)) != null)
											{
												if (con.component.GroupParent != null)
													if (con.component.GroupParent._f388a_.Contains (curr_comp))
														con.component.GroupParent._f388a_.Remove (curr_comp);

												FTCircuit._f2ea2_ (circ_comps, curr_comp);
											}		// Komponente entfernen
										}
									}
								}

							// A group left with fewer than two members is removed from the circuit
							// and unlinked from this cylinder.
							if (GroupParent != null)		// Zylinder war auch mal in einem Symbol assoziiert
							{
								if (GroupParent._f388a_.Count < 2)
								{
									// der Zylinder kann aus dem Symbol entfernt werden
									FTCircuit._f2ea2_ (circ_comps, GroupParent);
									GroupParent = null;
									GraphProps.parent_graphics = null;
								}
							}

							// trick 17 mit dem Skalieren und Verschieben
							PointD pd_org = GraphProps.origin;
							// Origin and extent before and after move are saved so the scaling
							// call does not change the component's placement.
							SizeD s22_ext = GraphProps.extent;
							PointD pd_con = GraphProps.originBeforeMove;
							SizeD s22_scn = GraphProps.extentBeforeMove;

							GraphProps.ScaleGraphics(hfactor, true, false);

							GraphProps.origin = pd_org;
							GraphProps.extent = s22_ext;
							GraphProps.originBeforeMove = pd_con;
							GraphProps.extentBeforeMove = s22_scn;

							// die alte Lage der Anschluesse wiederherstellen
							foreach (FTConnector con in GetAllConnectors ())
							{
								if (con_pos.ContainsKey (con))
									con.GraphProps._f3997_ = con_pos [con];
							}

							// Die Layer an die Zentrierung des Anschlusses anpassen
							// Zentrierung der Zylinderlinie muss ich uebernehmen
							double min = 0.0;
							// Starting min and max at 0 always keeps 0 inside the range; layers
							// spanning −4..60 give shift_x = 28.
							double max = 0.0;

							double mid_con = 0.0;

							foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in GraphProps.Layers)
							{
								RectangleD re = layer.GetRealExtent ();

								if (re.X < min)
									min = re.X;

								if (re.X + re.Width > max)
									max = re.X + re.Width;
							}

							double shift_x = (min + max)/2.0;

							min = max = 0.0;

							foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in GraphProps.Layers)
							{
								RectangleD re = layer.GetRealExtent ();

								if (re.Y < min)
									min = re.Y;

								if (re.Y + re.Height > max)
									max = re.Y + re.Height;
							}

							double shift_y = (min + max)/2.0;

							// Shifts every layer so the combined box is centred on 0. mid_con
							// records how far the CON layer's first connector moved from
							// old_on_org.
							foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in GraphProps.Layers)
							{
								layer.reference_x -= shift_x;
								layer.reference_y -= shift_y;

								if (layer.name.StartsWith ("CON"))
								{
									if (layer._f36d1_ != null && layer._f36d1_.Length > 0)
									{
										PointD on_org = layer._f36d1_ [0].Origin;
										mid_con = on_org.X - old_on_org.X;
									}
								}
							}

							RectangleD mid_re = GraphProps.GetRealExtent ();

							// With an unmoved connector the symbol is just centred in its old
							// extent. Otherwise the shift, scaled by size_x and rotated by the
							// saved rotation, is subtracted so the port keeps its place on the
							// sheet.
							if (FTCompare.IsZero(mid_con))
								GraphProps.origin = new PointD (GraphProps.origin.X + GraphProps.extent.Width/2.0 - mid_re.Width/2.0,
																GraphProps.origin.Y + GraphProps.extent.Height/2.0 - mid_re.Height/2.0);
							else
							{
								double x = FTObject.RotateCoordinate(1, rotation, mid_con * size_x, 0.0);
								double y = FTObject.RotateCoordinate(0, rotation, mid_con * size_x, 0.0);

								GraphProps.origin = new PointD (GraphProps.origin.X - x + GraphProps.extent.Width/2.0 - mid_re.Width/2.0,
																GraphProps.origin.Y - y + GraphProps.extent.Height/2.0 - mid_re.Height/2.0);
							}

							// The new extent is the real extent of the rebuilt layers.
							GraphProps.extent = new SizeD (mid_re.Width, mid_re.Height);

							foreach (FTConnector con in GetAllConnectors ())
							{
								if (con._f39aa_)
								{
									con._f39aa_ = false;

									if (con.GraphProps.visible)
										con._f39a2_ (circ_comps._fea7_, false);
								}
							}
						}
					}
					catch { }
				}
				catch { }
			}
			catch { }

			// Restored after all catches, so it runs whether assembly succeeded or not.
			GraphProps.rotation = rotation;
			GraphProps.scale_x = size_x;
			GraphProps.scale_y = size_y;
		}
	}
}
