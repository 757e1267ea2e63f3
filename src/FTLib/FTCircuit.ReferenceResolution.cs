using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.ComponentModel;
using System.Linq;

namespace FTLib
{
	/// <summary>
	/// A FTCircuit is a container for FTComponents. It can contain one or all drawings of a project
	/// </summary>
	public partial class FTCircuit
	{
		public static ComponentList<FTComponent> _f316d_(ComponentList<FTComponent> comps
			, FTCircuit ref_circ, FTProject prj
			, Hashtable _f1c6e_
			, FTObject.IdTextDictionary references
			, FTProject.ReferenceTree ref_tree, FTComponent[] pot_tri_cons, ref bool _f251_, System.ComponentModel.BackgroundWorker _f30eb_)
		{
			try
			{
				// 1. Referenzen und Objekt-IDs ermitteln
				bool is_project = prj != null && prj._f4252_ != null && prj._f2dc7_(ref_circ);
				if (is_project)
				{
					if (_f1c6e_ == null || references == null)
					{
						prj.CollectReferences(ref_circ, out ref_tree, out references
							, true, true, true, true, true, false, false, true, false);
						
						_f1c6e_ = prj.CollectObjectIDs(ref_circ);
					}
				}
				else
				{
					references = new FTObject.IdTextDictionary();
					ref_tree = new FTProject.ReferenceTree(SharedResources.TransProg("~AttributeTree"), 0, null, null);
					ref_tree = FTTreeNode.AddCircuitReferences(ref_circ, null, "", references, ref_tree, true, true, true, true, true, true, false, false, null, false);

					_f1c6e_ = ref_circ.CollectObjectIDs();
				}
				Hashtable props = new Hashtable();
				if (is_project)
				{
					// 2. Bezeichnungsparameter der Bauteile aller Schaltungen sammeln
					foreach (FTCircuit circ in prj._f4252_)
					{
						// schließe bestimmte schaltungen aus
						if (circ._f2d04_)
						{
							continue;
						}

						if (_f30eb_ != null && _f30eb_.CancellationPending)
							return comps;

						if (circ.Components != null)
						{
							object[] def_parse_params = null;
							foreach (FTComponent comp in circ.Components)
							{
								if (comp.ObjType == FTObject.ObjectType._e160_)
								{
									if (def_parse_params == null)
									{
										DesignationFormat df = circ.FindDesignationFormat(prj);
										string format_a = circ._f2e52_(prj);
										string format_b = circ._f2e53_(prj);
										string format_c = circ._f2e54_(prj);
										def_parse_params = new object[] { df, format_a, format_b, format_c };
									}
									props.Add(comp, def_parse_params);
								}
							}
						}
					}
				}
				else
				{
					DesignationFormat df = ref_circ.FindDesignationFormat(prj);
					string format_a = ref_circ._f2e52_(prj);
					string format_b = ref_circ._f2e53_(prj);
					string format_c = ref_circ._f2e54_(prj);
					object[] def_parse_params = new object[] { df, format_a, format_b, format_c };
					foreach (FTComponent comp in comps)
					{
						if (comp.ObjType == FTObject.ObjectType._e160_)
						{
							props.Add(comp, def_parse_params);
						}
					}
				}



				// 3. Wir korrigieren zunächst alle Designationen der Kabelübergänge (für Ext. Mappen)
				// Im Folgenden sind dann für die Kabelverzeichnisse nur die Bauteile-IDs erforderlich!
				foreach (FTComponent comp in comps)
				{
					if (_f30eb_ != null && _f30eb_.CancellationPending)
						return comps;
					
					try
					{
						if (comp.ObjType == FTObject.ObjectType.Table
						  && comp.GraphProps.text_box != null
						  && comp.GraphProps.text_box.CableMap != null)
						{
							CircuitAttribs wiremap = comp.GraphProps.text_box.CableMap;
							if (wiremap.source_id > 0 && _f1c6e_.ContainsKey(wiremap.source_id))
							{
								// korrigiere Designation des Kabelverzeichnisses, falls die
								// verknüpfte Komponente umbenannt wurde
								if (_f1c6e_[wiremap.source_id] is FTComponent)
									wiremap.source_name = ((FTComponent)_f1c6e_[wiremap.source_id]).designation;
							}
							else
							{
								// sonst die ID über die Designation ermitteln
								if (!string.IsNullOrEmpty(wiremap.source_name))
								{
									foreach (FTComponent comp2 in props.Keys)
									{
										if (comp2.designation == wiremap.source_name)
										{
											wiremap.source_id = comp2.ID;
											break;
										}
									}
								}
							}
						}
					}
					catch
					{
#if DEBUG
						throw;
#endif
					}
				}

				// 4. Jetzt erzeugen wir die Kabelverzeichnisse
				ComponentList<FTComponent> compcoll = new ComponentList<FTComponent>();

				List<FTLine> outer_lines = new List<FTLine>();
				List<FTLine> signal_lines = new List<FTLine>();
				Dictionary<FTLine, bool> cables = new Dictionary<FTLine, bool>();
				List<FTConnector> connectors = new List<FTConnector>();
				// baue Liste der Leitungen
				foreach (FTComponent comp in comps)
				{
					foreach (FTConnector con in comp.GetAllConnectors(connectors))
					{
						if (con.line != null)
						{
							if (con.domain == FTObject.Domain.Electric)
								outer_lines.Add(con.line);
							else if (con.domain == FTObject.Domain.ElectricSinglePole)
								signal_lines.Add(con.line);
						}
					}
				}

				foreach (FTComponent comp in comps)
				{
					if (_f30eb_ != null && _f30eb_.CancellationPending)
						return comps;

					if (comp.ObjType == FTObject.ObjectType.Cable && comp.Cable != null)
					{
						try
						{
							// 1. die zweipolig besetzten Leitungen ermitteln
							HashSet<long> single_line_ids = new HashSet<long>();
							if (!comp.Cable._f390b_
								&& comp.Cable._f390a_ == 1
								&& comp.Cable.wires != null)
							{
								foreach (FTComponent.WireGroup.WireGroupEntry cw in comp.Cable.wires)
								{
									single_line_ids.Add(cw._f196b_);
								}
							}

							// berücksichtige die Drehung in der Auswahl der Leitungen!
							// erstelle zunächst den Cursor
							List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive> lines_cursor = new List<FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive>();
							FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive line = comp.GraphProps.Layers[0].Primitives[0];
							lines_cursor.Add(line); // ORIGINAL!!!!! (nicht clonen!)
							double degree = comp.GraphProps.rotation;
							PointD cc = comp.GraphProps.center;
							double x1 = (cc.X + FTObject.RotateCoordinate(1, degree, line.x1, line.y1));
							double y1 = (cc.Y + FTObject.RotateCoordinate(0, degree, line.x1, line.y1));
							double x2 = (cc.X + FTObject.RotateCoordinate(1, degree, line.x2, line.y2));
							double y2 = (cc.Y + FTObject.RotateCoordinate(0, degree, line.x2, line.y2));
							LineSegmentD cc_rect = new LineSegmentD(x1, y1, x2, y2);
							
							// 2. Durchlaufe die einpoligen Leitungen und bestimme die erste,
							// die den Cursor des Kabelverzeichnisses schneidet
							bool found = false;
							foreach (FTLine outer_line in signal_lines)
							{
								// erstelle den virtuellen cursor: nur eine Verbindung brauchen wir also eine Strecke
								int point_index = 1; //wir fangen bei 1 an und fragen auch 1 ab
								while (point_index < outer_line.GraphProps.point.Count)
								{
									PointD pline_connector = outer_line.connector.Origin;
									PointD p1 = outer_line._f347d_(point_index - 1);
									PointD p2 = outer_line._f347d_(point_index);
									LineSegmentD outer_line_cursor = new LineSegmentD(p1, p2);
									if (cc_rect.IntersectsWith(outer_line_cursor))
									{
										if (comp.Cable.main_wire == null)//wenn noch nichts festgelegt wurde erfolgt der neue Eintrag 
											comp.Cable.main_wire = new FTComponent.WireGroup.WireGroupEntry();
										comp.Cable.main_wire._f196b_ = outer_line.ID;
										comp.Cable.main_wire._f3905_ = outer_line.connector._f39a5_ != null
											&& outer_line.connector._f39a5_.target_id > 0 ? outer_line.connector._f39a5_.target_id
													: outer_line.connector.ID;
										FTConnector con2 = outer_line.connector.connection;
										comp.Cable.main_wire._f3906_ = con2._f39a5_ != null
											&& con2._f39a5_.target_id > 0 ? con2._f39a5_.target_id : con2.ID;
										comp.Cable.main_wire._f3907_ = outer_line.designation;
										found = true;
										break;
									}
									point_index++;
								}
								if (found)
									break;
							}
							if (!found)
							{
								comp.Cable.main_wire = null;
							}
							
							// 3. Ebenso wird nach den Leitungen gesucht
							RectangleD comp_rect = comp.GraphProps.GetRealExtent();
							List<FTComponent.WireGroup.WireGroupEntry> found_wires = new List<FTComponent.WireGroup.WireGroupEntry>();

							Dictionary<FTLine, FTComponent.WireGroup.WireGroupEntry> outer_lines2 = new Dictionary<FTLine, FTComponent.WireGroup.WireGroupEntry>();
							foreach (FTLine outer_line in outer_lines)
							{
								// erstelle den virtuellen cursor: nur eine Verbindung brauchen wir also eine Strecke
								int point_index = 1; //wir fangen bei 1 an und fragen auch 1 ab
								while (point_index < outer_line.GraphProps.point.Count)
								{
									PointD pline_connector = outer_line.connector.Origin;
									PointD p1 = outer_line._f347d_(point_index - 1);
									PointD p2 = outer_line._f347d_(point_index);
									LineSegmentD outer_line_cursor = new LineSegmentD(p1, p2);
									if (cc_rect.IntersectsWith(outer_line_cursor))
									{
										// Clipping ermöglicht die Angabe der exakten Anschlusspunkte an das Kabelverzeichnis
										PointD intersection_point = new PointD();
										try
										{
											intersection_point = GeometryMath.IntersectLines(outer_line_cursor, cc_rect);
											// Schnittpunkt relativ zum Kabelverzeichnis
											PointD center = comp.GraphProps.center;
											intersection_point.Offset(-center.X, -center.Y);
											double local_x = FTObject.RotateCoordinate(1, -degree, intersection_point.X, intersection_point.Y);
											double local_y = FTObject.RotateCoordinate(0, -degree, intersection_point.X, intersection_point.Y);
											FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive mark_line = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive();
											double half_size = 5.56777;
											double start_x = FTObject.RotateCoordinate(1, -degree, -half_size, -half_size);
											double start_y = FTObject.RotateCoordinate(0, -degree, -half_size, -half_size);
											double end_x = FTObject.RotateCoordinate(1, -degree, half_size, half_size);
											double end_y = FTObject.RotateCoordinate(0, -degree, half_size, half_size);
											mark_line.AddLine(local_x + start_x, local_y + start_y, local_x + end_x, local_y + end_y, line.thickness, line.color, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
											lines_cursor.Add(mark_line);

											FTComponent.WireGroup.WireGroupEntry wire = new FTComponent.WireGroup.WireGroupEntry();
											wire._f196b_ = outer_line.ID;
											wire._f3905_ = outer_line.connector.ID;
											wire._f3906_ = outer_line.connector.connection.ID;
											wire._f3907_ = outer_line.designation;
											if (comp.Cable._f390b_ == false
												&& comp.Cable._f390a_ > 0
												&& !single_line_ids.Contains(outer_line.ID))
											{
												outer_line.display_in_parts_lists = false;
											}
											//es kann vorkommen, dass mehrfach auf dieselbe Linie
											//zugegriffen wird -> nur einmal eintragen
											if (!outer_lines2.ContainsKey(outer_line))
												outer_lines2.Add(outer_line, wire);
										}
										catch
										{
#if DEBUG
											throw;
#endif
										}

										// Komponenten verschieben, die direkt an der Leitung hängen,
										// sonst ein neues Label für die Leitung erzeugen
										try
										{
											PointD label_point = intersection_point;
											PointD center = comp.GraphProps.center;
											label_point.Offset(center.X, center.Y);
											FTComponent near_comp = outer_line.label_component;
											if (near_comp != null)
											{
												if (comps.Contains(near_comp))
												{
													bool can_move = true;
													if (comp.Cable.wires.Count > 0)
													{
														for (int k = 0; k < comp.Cable.wires.Count; k++)
														{
															var wire_ = comp.Cable.wires[k];
															if (outer_line.ID == wire_._f196b_)
															{
																can_move = false;
																break;
															}
														}							
													}
													if (can_move)
													{
														FTComponent compm = near_comp;
														RectangleD extent = compm.GraphProps._f357b_();
														RectangleD nearlabelextent = compm.GraphProps._f357e_();
														if (outer_line_cursor.IsVertical)
														{
															compm.GraphProps.origin = new PointD(label_point.X - extent.Width / 2 - nearlabelextent.Width / 2 + 2, label_point.Y - extent.Height / 2 - nearlabelextent.Height / 2 - 2);
														}
														else
														{
															compm.GraphProps.origin = new PointD(label_point.X + 5, label_point.Y - extent.Height / 2 - nearlabelextent.Height / 2 + 2);
														}
													}
												}
											}
											else
											{
												// Text sofort an die Linie gebunden
												bool ok = false;
												FTComponent label = new FTComponent(FTObject.ObjectType.Text, outer_line.connector.component._f3891_, false);
												FTComponent.ComponentGraphics._f354f_ text_alignment = FTComponent.ComponentGraphics._f354f_.Left;
												if (outer_line_cursor.IsVertical)
												{
													label.GraphProps.origin = new PointD(label_point.X - 10, label_point.Y - 15);
												}
												else
												{
													label.GraphProps.origin = new PointD(label_point.X + 5, label_point.Y - 10);
												}
												label.GraphProps.extent.Width = 10;
												label.GraphProps.extent.Height = 10;
												label.GraphProps.layer = ref_circ.DrawingLayers._f2da1_ ? outer_line.GraphProps.layer : ref_circ.DrawingLayers.new_object_layer;
												if (outer_line_cursor.IsVertical)
													label.GraphProps.rotation = 90;
												label.GraphProps.text_box = new FTComponent.ComponentGraphics.FTTextBox(new string[] { outer_line.designation + "." + FTConst.ObjectID }, FTComponent.ComponentGraphics.FTTextBox._f35b5_._e18b_, 0, System.Drawing.Color.Black, text_alignment, FTComponent.ComponentGraphics._f3550_.Center, FTComponent.ComponentGraphics.FTTextBox.TextType._e186_);
												label.GraphProps.text_box.FrameStyle = ref_circ._f316c_(ok, prj);
												label.GraphProps.text_box.attributeIds = new long[] { outer_line.ID };
												if (compcoll != null)
													compcoll.Add(label);

												outer_line.label_component = label;
												label.parent_object = outer_line;
											}
										}
										catch
										{
#if DEBUG
											throw;
#endif
										}
										if (!cables.ContainsKey(outer_line))
										{
											cables.Add(outer_line, true);
										}
										break;
									}
									point_index++;
								}
							}


							// das Sortieren der Einträge stellt sicher, dass die Leitungen von oben nach unten angeordnet werden
							bool is_vertical = (comp_rect.Width < comp_rect.Height);
							List<FTLine> ordered_outer_line = new List<FTLine>(outer_lines2.Keys);
							ordered_outer_line.Sort(new LineComparer(is_vertical));

							int pos = 0;
							foreach (FTLine ordered_line in ordered_outer_line)
							{
								if (String.IsNullOrEmpty(ordered_line.designation) || ordered_line.designation.StartsWith("?"))
									ordered_line.designation = (++pos).ToString();
								found_wires.Add(outer_lines2[ordered_line]);
							}

							comp.GraphProps.Layers[0]._f36f6_();
							comp.GraphProps.Layers[0].SetPrimitives(lines_cursor);
							comp._f2dae_(); //aktualisiert die Position der Adern!!

							List<FTComponent.WireGroup.WireGroupEntry> ordered_wire_line = new List<FTComponent.WireGroup.WireGroupEntry>(found_wires.Count);
							foreach (FTComponent.WireGroup.WireGroupEntry wire in comp.Cable.wires)
							{
								foreach (FTComponent.WireGroup.WireGroupEntry wire2 in found_wires)
								{
									if (wire._f196b_ == wire2._f196b_)
									{
										ordered_wire_line.Add(wire2);
										found_wires.Remove(wire2);
										break;
									}
								}
							}
							ordered_wire_line.AddRange(found_wires);

							//Wir vergleichen die alte mit der neuen Belegung
							if (comp.Cable.wires.Count != ordered_wire_line.Count)
							{
								comp.changed = _f251_ = true;//nur damit es gespeichert wird!
							}
							else
							{
								for (int i = 0; i < comp.Cable.wires.Count; i++)
								{
									FTComponent.WireGroup.WireGroupEntry wire1 = comp.Cable.wires[i];
									FTComponent.WireGroup.WireGroupEntry wire2 = ordered_wire_line[i];
									if ((wire1._f196b_ != wire2._f196b_)
									  || (wire1._f3905_ != wire2._f3905_)
									  || (wire1._f3906_ != wire2._f3906_))
									{
										comp.changed = _f251_ = true;//nur damit es gespeichert wird!
										break;
									}
								}
							}
							comp.Cable.wires = ordered_wire_line;
							comp.Cable._f390a_ = 1;
						}
						catch
						{
#if DEBUG
							throw;
#endif
						}
					}
				}
				FTLine[] cable_lines = new FTLine[cables.Keys.Count];
				cables.Keys.CopyTo(cable_lines, 0);
				AddMissingReferences(comps, ref_circ, prj, _f1c6e_, references, cable_lines, ref_circ.PageDivision, pot_tri_cons, ref _f251_, _f30eb_);

				if (compcoll.Count > 0)
				{
					comps.AddRange(compcoll);
				}
			}
			catch
			{
#if DEBUG
				throw;
#endif
			}
			return comps;
		}

		private static bool _f3179_(FTConnector con1, FTConnector con2)
		{
			try
			{
				if (con1.domain == con2.domain)
					return true;

				// legacy-Modus: einpolig -> label; label -> einpolig
				if (con1.domain == FTObject.Domain.ElectricLabel
					&& con2.domain == FTObject.Domain.ElectricSinglePole)
					return true;
				if (con1.domain == FTObject.Domain.ElectricSinglePole
					&& con2.domain == FTObject.Domain.ElectricLabel)
					return true;
			}
			catch
			{
#if DEBUG
				throw;
#endif
			}
			return false;
		}

		/// <summary>
		/// Die Methode ändert die Leitungsreihenfolge in den Kabelaelementen wenn eine objektübergreifende
		/// Sortierung erforderlich ist.
		/// </summary>
		public static ComponentList<FTComponent> _f317a_(ComponentList<FTComponent> comps
			, FTCircuit ref_circ, FTProject prj
			, Hashtable _f1c6e_
			, ref bool _f251_, System.ComponentModel.BackgroundWorker _f30eb_)
		{
			lock (FTProject.SyncRoot)
			{
				try
				{
					// A) Baue eine Liste aller Schaltungen, die zur Menge/Projekt gehören
					List<FTCircuit> circuits = new List<FTCircuit>();
					if (prj != null)
					{
						foreach (FTCircuit circ in prj._f4252_)
						{
							circuits.Add(circ);
						}
					}
					else
					{
						circuits.Add(ref_circ);
					}

					// B) Collect all cable elements. Build a data structure: cablename: dict{comp-ID: wire order} 
					Dictionary<string, Dictionary<long, long>> cabarray = new Dictionary<string, Dictionary<long, long>>();
					//ref_groups: cable component ID: ID of the component at the reference line
					Dictionary<long, long> ref_groups = new Dictionary<long, long>();
					//wire_groups: cable component ID: ID of the component at the wires
					Dictionary<long, long> wire_groups = new Dictionary<long, long>();
					foreach (FTCircuit circ in circuits)
					{
						foreach (FTComponent comp in circ.Components)
						{
							if (_f30eb_ != null && _f30eb_.CancellationPending)
								return comps;

							if (comp.ObjType == FTObject.ObjectType.Cable && comp.Cable != null)
							{
								string groupname = comp.Cable._f390c_;
								if (!string.IsNullOrEmpty(groupname))
								{
									if (!cabarray.ContainsKey(groupname))
									{
										cabarray[groupname] = new Dictionary<long, long>();
									}
									Dictionary<long, long> curgroup = cabarray[groupname];
									//1st case: First connector is referenceconnector
									if (comp.Cable.main_wire != null
										&& comp.Cable.main_wire._f196b_ > 0)
									{
										long lineid = comp.Cable.main_wire._f196b_;
										if (lineid > 0
											&& _f1c6e_.ContainsKey(lineid)
											&& (_f1c6e_[lineid] as FTLine) != null)
										{
											FTLine line = (_f1c6e_[lineid] as FTLine);
											long con_id = line.Wire._f2858_
												? comp.Cable.main_wire._f3905_
												: comp.Cable.main_wire._f3906_;
											if (con_id > 0
												&& _f1c6e_.ContainsKey(con_id)
												&& (_f1c6e_[con_id] as FTConnector) != null)
											{
												FTConnector connector = _f1c6e_[con_id] as FTConnector;
												long target_id = connector.component.ID;
												long compwireorder = comp.Cable._f3909_ ? -1 : comp._f3388_;
												if (curgroup.ContainsKey(target_id))
												{
													curgroup[target_id] = Math.Max(curgroup[target_id], compwireorder);
												}
												else
												{
													curgroup[target_id] = compwireorder;
												}
												ref_groups[comp.ID] = target_id;
											}
										}
									}
									else
									{
										// 2nd case no reference lines require iteration
										if (comp.Cable.wires != null)
										{
											foreach (FTComponent.WireGroup.WireGroupEntry wire in comp.Cable.wires)
											{
												if (wire._f196b_ > 0)
												{
													long lineid = wire._f196b_;
													if (lineid > 0
														&& _f1c6e_.ContainsKey(lineid)
														&& (_f1c6e_[lineid] as FTLine) != null)
													{
														FTLine line = (_f1c6e_[lineid] as FTLine);
														FTComponent target_comp = line.Wire._f2858_
														  ? line.connector.component
														  : line.connector.connection.component;
														long target_id = target_comp.ID;
														long compwireorder = comp.Cable._f3909_ ? -1 : comp._f3388_;
														if (curgroup.ContainsKey(target_id))
														{
															curgroup[target_id] = Math.Max(curgroup[target_id], compwireorder);
														}
														else
														{
															curgroup[target_id] = compwireorder;
														}
														wire_groups[comp.ID] = target_id;
													}
												}
											}
										}//wires != null
									}
								}
							}
						}
					}
					// C) Leitungsrichtungen innerhalb der Kabelgruppen angleichen
					foreach (FTComponent comp in comps)
					{
						try
						{
							//1st case
							if (ref_groups.ContainsKey(comp.ID))
							{
								long own_id = ref_groups[comp.ID];
								string groupname = comp.Cable._f390c_;
								bool has_group = cabarray.ContainsKey(groupname);
								if (has_group)
								{
									Dictionary<long, long> group = cabarray[groupname];
									foreach (long other_id in group.Keys)
									{
										bool must_reverse = (//ignore self-comparison
											other_id != own_id
											//filter for related group
											&& group.ContainsKey(own_id)
											&& (group[other_id] > group[own_id])
											);
										if (must_reverse)
										{
											long line_id = comp.Cable.main_wire._f196b_;
											// Von der ersten verwiesenen Leitung wird bestimmt, welches Ende gilt
											FTLine line = FindLineById(comps, line_id);
											if (line != null)
											{
												long end_id = -1;
												if (!line.Wire._f2858_)
												{
													if (line.connector._f39a5_ != null)
													{
														end_id = line.connector._f39a5_._f3989_;
													}
												}
												else
												{
													if (line.connector.connection != null
														&& line.connector.connection._f39a5_ != null)
													{
														end_id = line.connector.connection._f39a5_._f3989_;
													}
												}
												if (end_id == other_id)
												{
													line.Wire.Reverse();
													_f251_ = true;
												}
											}
											break;
										}
									} //if cablename exists
								}
							}
							//2nd case
							if (wire_groups.ContainsKey(comp.ID))
							{
								long own_id = wire_groups[comp.ID];
								string groupname = comp.Cable._f390c_;
								bool has_group = cabarray.ContainsKey(groupname);
								if (has_group)
								{
									Dictionary<long, long> group = cabarray[groupname];
									foreach (long other_id in group.Keys)
									{
										bool must_reverse = (//ignore self-comparison
											other_id != own_id
											//filter for related group
											&& group.ContainsKey(own_id)
											&& (group[other_id] > group[own_id])
											);
										if (must_reverse)
										{
											//Leitung richten
											foreach (FTComponent.WireGroup.WireGroupEntry wire in comp.Cable.wires)
											{
												long line_id = wire._f196b_;
												FTLine line = FindLineById(comps, line_id);
												if (line != null)
												{
													FTConnector far_con = line.Wire._f2858_ ? line.connector.connection : line.connector;
													if (far_con.component.ID == other_id)
													{
														line.Wire.Reverse();
														_f251_ = true;
													}
												}
											}
											break;
										}
									}
								}
							}
							if (comp.Cable != null)
							{
								comp.Cable._f3909_ = false;
							}
						}
						catch
						{
#if DEBUG
							throw;
#endif
						}
					}
				}
				catch
				{
#if DEBUG
					throw;
#endif
				}
			}
			return comps;
		}

		private static FTLine FindLineById(ComponentList<FTComponent> comps, long line_id)
		{
			FTLine found_line = null;
			foreach (FTComponent comp in comps)
			{
				foreach (FTConnector con in comp.GetAllConnectors())
				{
					if (con.line != null && con.line.ID == line_id)
					{
						found_line = con.line;
						break;
					}
				}
			}
			return found_line;
		}
	}
}
