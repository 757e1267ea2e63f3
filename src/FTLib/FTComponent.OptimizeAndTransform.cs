/*
 * Reshapes a component's graphics, identifiers, text angles and catalogue data. The graphics step
 * copies the non-marker primitives of every layer into one "default" layer, dropping repeated
 * primitives. It can also merge overlapping horizontal and vertical lines. Other methods register
 * the component, its connectors and its attributes in an ID table, and choose framing flags from
 * the designating system or the name prefix. Rotation is pushed down to child components, and text
 * attached to connectors is kept upright. Designations and attributes are filled from the
 * part-number remapping tables and a database record, and a text offset is chosen from where the
 * free connectors sit.
 */
namespace FTLib
{
	using Microsoft.Win32;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing.Drawing2D;
	using System.Linq;
	using System.Web;
	using System.IO.Compression;

	using static FTLib.XMLInOut;
	using FTLib;

	public partial class FTComponent : FTObject, IEnumerable
	{
		/// <summary>
		/// Flattens all layers into a single layer. Primitives and connectors are gathered first,
		/// lines are then merged if optimize_lines is set, and finally the layer list is replaced.
		/// Both ignore_double_* flags take no part in the result.
		/// </summary>
		public void _f3812_(bool ignore_double_prims, bool ignore_double_connectors, bool optimize_lines)
		{
			FTComponent component = this;

			// The extent is set to the size of the real drawing and the origin to zero, so the
			// real extent is read again before the layer offsets are computed from its top-left
			// corner.
			RectangleD r = component.GraphProps.GetRealExtent();
			component.GraphProps.extent = r.Extent;
			component.GraphProps.origin = new PointD(0, 0);

			r = component.GraphProps.GetRealExtent();

			// One table serves as the seen set for connector keys, text extents and primitive
			// copies. A primitive whose key equals any key already stored, by its own Equals and
			// GetHashCode, is skipped.
			Hashtable seen = new Hashtable();
			List<ComponentGraphics.GraphicsLayer.GraphicPrimitive> new2Dlist = new List<ComponentGraphics.GraphicsLayer.GraphicPrimitive>();
			List<FTConnector> connectors = new List<FTConnector>();
			int index = 0;

			foreach (ComponentGraphics.GraphicsLayer layer in component.GraphProps.Layers)
			{
				if ((layer.get_prim_count > 0) || (layer._f36f3_ > 0))
				{
					// Each layer gets its reference point measured from the real extent's corner,
					// and its reference is then cleared, so all layers share one frame before
					// merging.
					layer._f36ba_(layer.reference_x - r.Left, layer.reference_y - r.Top);
					layer.reference_x = 0;
					layer.reference_y = 0;

					if (layer._f36d1_ != null)
					{
						foreach (FTConnector cn in layer._f36d1_)
						{
							cn.component = component;
							// Only the first connector with a given key is recorded in the seen
							// set. The connector list below still receives every connector of the
							// layer.
							if (!seen.ContainsKey(cn.GraphProps._f3997_))
								seen.Add(cn.GraphProps._f3997_, index);
						}

						connectors.AddRange(layer._f36d1_);
					}

					if (layer.get_prim_count > 0)
					{
						foreach (ComponentGraphics.GraphicsLayer.GraphicPrimitive prim in layer.Primitives)
						{
							// Markers are never copied into the merged layer.
							if (prim.shape_type != ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Marker)
							{
								ComponentGraphics.GraphicsLayer.GraphicPrimitive copy = prim.Clone();
								// A text copy keeps the two fields from the source primitive. Its
								// extent is also entered in the seen set, so a later primitive
								// equal to that extent key is dropped.
								if (copy.shape_type == ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Text)
								{
									copy._f10d9_ = prim._f10d9_;
									copy._f35c9_ = prim._f35c9_;

									if (!seen.ContainsKey(copy.GetRealExtent(0, 1, 1, layer.Hatching != null)))
										seen.Add(copy.GetRealExtent(0, 1, 1, layer.Hatching != null), index);
								}

								if (!seen.ContainsKey(copy))
								{
									seen.Add(copy, index);
									new2Dlist.Add(copy);
								}

								index++;
							}
						}
					}
				}
			}

			List<ComponentGraphics.GraphicsLayer.GraphicPrimitive> optimized = new2Dlist;
			try
			{
				// Each pass reads new2Dlist and builds a new list. Passes repeat until one pass
				// leaves the count unchanged.
				while (optimize_lines)
				{
					// Coordinates and thickness are scaled by 10000 and rounded to long, so values
					// equal to within 0.0001 share a bucket. For example, x = 12.34567 becomes
					// 123457.
					double mult = 10000d;
					optimized = new List<ComponentGraphics.GraphicsLayer.GraphicPrimitive>(new2Dlist.Count);

					Hashtable verticalLines = new Hashtable();
					Hashtable horizontalLines = new Hashtable();
					// Only lines with no cap at either end are merge candidates. Capped lines and
					// other shapes pass through unchanged.
					foreach (ComponentGraphics.GraphicsLayer.GraphicPrimitive item in new2Dlist)
						if ((item.shape_type == ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Line) &&
							(item._f345a_ == LineEndCap.CAP_NONE) && (item._f345b_ == LineEndCap.CAP_NONE))
						{
							long x1 = (long)(Math.Round(item.x1 * mult));
							long y1 = (long)(Math.Round(item.y1 * mult));
							long x2 = (long)(Math.Round(item.x2 * mult));
							long y2 = (long)(Math.Round(item.y2 * mult));

							long minX = Math.Min(x1, x2);
							long maxX = Math.Max(x1, x2);
							long minY = Math.Min(y1, y2);
							long maxY = Math.Max(y1, y2);

							// A line whose rounded x values match is vertical and is bucketed by
							// that x. A zero-length line also lands here.
							if (minX == maxX)
							{
								List<LineSpan> line_brs_list = (List<LineSpan>)verticalLines[minX];
								if (line_brs_list == null)
								{
									line_brs_list = new List<LineSpan>();
									verticalLines.Add(minX, line_brs_list);
								}

								bool untouched;
								bool restart;
								// The list is modified inside foreach, so each removal breaks out
								// and the scan restarts. The grown span may now reach other spans,
								// which the next scan merges. Only spans with the same rounded
								// thickness, style and colour interact.
								do
								{
									restart = false;
									untouched = true;
									foreach (LineSpan existing in line_brs_list)
									{
										if ((long)(Math.Round(item.thickness * mult)) == existing._f3811_ &&
											item.style == existing.style && FTCompare.ColorEqual(item.color, existing.color))
										{
											// The new span lies inside an existing span, so it is
											// dropped. With existing [0,100] and new [20,50],
											// nothing is added.
											if ((minY >= existing._f2eef_) && (!(maxY > existing.end)))
											{
												untouched = false;
												break;
											}

											// The new span starts inside an existing one and runs
											// past its end, so the two join. With existing [0,100]
											// and new [50,150], the span becomes [0,150]. Touching
											// ends also join: [0,100] and [100,200] give [0,200].
											if ((minY >= existing._f2eef_) && (minY <= existing.end)
												&& (!(maxY < existing.end)))
											{
												line_brs_list.Remove(existing);
												minY = existing._f2eef_;
												restart = true;
												break;
											}

											// The new span starts before an existing one and ends
											// inside it. With existing [50,150] and new [0,100],
											// the span becomes [0,150].
											if ((minY <= existing._f2eef_) && (maxY >= existing._f2eef_)
												&& (!(maxY > existing.end)))
											{
												line_brs_list.Remove(existing);
												maxY = existing.end;
												restart = true;
												break;
											}

											// The new span covers the existing one entirely, so
											// the existing span is removed and the new bounds are
											// kept.
											if ((minY <= existing._f2eef_) && (!(maxY < existing.end)))
											{
												line_brs_list.Remove(existing);
												restart = true;
												break;
											}
										}
									}
								}
								while (restart);

								// The span is added unless it was found inside an existing one.
								if (untouched)
									line_brs_list.Add(new LineSpan(minY, maxY,
										(long)(Math.Round(item.thickness * mult)), item.color, item.style));
							}
							else
								if (minY == maxY)
							{
								// Horizontal lines use the same merge rules, bucketed by rounded
								// y, with the spans running along x.
								List<LineSpan> line_brs_list = (List<LineSpan>)horizontalLines[minY];
								if (line_brs_list == null)
								{
									line_brs_list = new List<LineSpan>();
									horizontalLines.Add(minY, line_brs_list);
								}

								bool untouched;
								bool restart;
								do
								{
									restart = false;
									untouched = true;
									foreach (LineSpan existing in line_brs_list)
									{
										if ((long)(Math.Round(item.thickness * mult)) == existing._f3811_ &&
											item.style == existing.style && FTCompare.ColorEqual(item.color, existing.color))
										{
											if ((minX >= existing._f2eef_) && (!(maxX > existing.end)))
											{
												untouched = false;
												break;
											}

											if ((minX >= existing._f2eef_) && (minX <= existing.end)
												&& (!(maxX < existing.end)))
											{
												line_brs_list.Remove(existing);
												minX = existing._f2eef_;
												restart = true;
												break;
											}

											if ((minX <= existing._f2eef_) && (maxX >= existing._f2eef_)
												&& (!(maxX > existing.end)))
											{
												line_brs_list.Remove(existing);
												maxX = existing.end;
												restart = true;
												break;
											}

											if ((minX <= existing._f2eef_) && (!(maxX < existing.end)))
											{
												line_brs_list.Remove(existing);
												restart = true;
												break;
											}
										}
									}
								}
								while (restart);

								if (untouched)
									line_brs_list.Add(new LineSpan(minX, maxX,
										(long)(Math.Round(item.thickness * mult)), item.color, item.style));
							}
							else
								optimized.Add(item);
						}
						else
							optimized.Add(item);

					// Merged spans are turned back into uncapped lines, scaled back by dividing by
					// mult. They run from the lower to the higher coordinate and are appended
					// after all pass-through primitives.
					foreach (long x in verticalLines.Keys)
					{
						List<LineSpan> segments = (List<LineSpan>)verticalLines[x];
						foreach (LineSpan existing in segments)
						{
							ComponentGraphics.GraphicsLayer.GraphicPrimitive line = new ComponentGraphics.GraphicsLayer.GraphicPrimitive();
							line.AddLine(x / mult, existing._f2eef_ / mult, x / mult, existing.end / mult,
								existing._f3811_ / mult, existing.color, existing.style, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
							optimized.Add(line);
						}
					}

					foreach (long y in horizontalLines.Keys)
					{
						List<LineSpan> segments = (List<LineSpan>)horizontalLines[y];
						foreach (LineSpan existing in segments)
						{
							ComponentGraphics.GraphicsLayer.GraphicPrimitive line = new ComponentGraphics.GraphicsLayer.GraphicPrimitive();
							line.AddLine(existing._f2eef_ / mult, y / mult, existing.end / mult, y / mult,
								existing._f3811_ / mult, existing.color, existing.style, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
							optimized.Add(line);
						}
					}

					// Every drop or merge lowers the count, so an equal count means the pass
					// changed nothing.
					if (optimized.Count == new2Dlist.Count)
						break;

					new2Dlist = optimized;
				}
			}
			catch
			{
				// On any exception the last list that a pass fully completed is used, or the
				// deduplicated list if no pass finished.
				optimized = new2Dlist;
			}

			// The absolute size of the extent read after the origin was zeroed becomes the
			// component's extent.
			component.GraphProps.extent = new SizeD(Math.Abs(r.Extent.Width), Math.Abs(r.Extent.Height));
			// All previous layers are discarded. The single new layer holds the optimized
			// primitives and every connector collected, including connectors with repeated keys.
			component.GraphProps.Layers = null;
			component.GraphProps.AddLayer("default");
			component.GraphProps.Layers[0].SetPrimitives(optimized);
			component.GraphProps.Layers[0]._f36d1_ = connectors.ToArray();
			r = component.GraphProps.GetRealExtent();
		}

		/// <summary>
		/// Registers this object under ID and its containing circuit under -ID. Connectors are
		/// registered with the circuit, and attributes with this component as container. Text
		/// objects skip the connector walk.
		/// </summary>
		public void CollectObjectIDs(Hashtable ids, FTCircuit containing_circ, List<FTConnector> connectors = null)
		{
			ids[ID] = this;
			ids[-ID] = containing_circ;

			if (ObjType != ObjectType.Text)
			{
				if ((GraphProps != null) && (GraphProps.Layers != null))
					foreach (ComponentGraphics.GraphicsLayer layer in GraphProps.Layers)
						if (layer._f36d1_ != null)
							foreach (FTConnector c in layer._f36d1_)
								c.CollectObjectIDs(ids, containing_circ);
			}

			if ((DKI != null) && (DKI._f3914_ != null))
				foreach (ComponentAttribute a in DKI._f3914_)
					a.CollectObjectIDs(ids, this);

			if (UserAttributes != null)
				foreach (ComponentAttribute a in UserAttributes)
					a.CollectObjectIDs(ids, this);
		}

		/// <summary>
		/// Works like CollectObjectIDs, but the connectors come from GetAllConnectors(connectors)
		/// and the attributes from _f344f_, without null checks or a text-type exception.
		/// </summary>
		public void _f3422_(Hashtable ids, FTCircuit containing_circ,
			List<FTConnector> connectors = null)
		{
			ids[ID] = this;
			ids[-ID] = containing_circ;

			foreach (FTConnector c in GetAllConnectors(connectors))
				c.CollectObjectIDs(ids, containing_circ);

			foreach (ComponentAttribute a in _f344f_)
				a.CollectObjectIDs(ids, this);
		}

		public bool _f34b8_(bool do_frame_fluidic, bool do_frame_electric, bool do_frame_user_defined, bool do_frame_free_input)
		{
			// Blueprint objects pick the flag that matches their designating system. A UserDefined
			// system uses the user-defined flag. None, any other system, and non-blueprint objects
			// all use the free-input flag.
			return
				(_f340c_.blueprint_object
				? (_f340c_.designating_system == FTComponent.DesignatingSystem.Standard
				? do_frame_fluidic
				: (_f340c_.designating_system == FTComponent.DesignatingSystem.Electric
				? do_frame_electric
				: (_f340c_.designating_system == FTComponent.DesignatingSystem.UserDefined
				? do_frame_user_defined
				: (_f340c_.designating_system == FTComponent.DesignatingSystem.None
				? do_frame_free_input
				: do_frame_free_input))))
				: do_frame_free_input);
		}

		public bool _f34b8_(DesignationFormat format)
		{
			// The utility flag of the format feeds the user-defined case.
			bool framing = _f34b8_(format.flag_fluidic, format.flag_electric, format.flag_utility, format.flag_free);
			return framing;
		}

		public bool _f34b8_(bool fluidic, bool electric)
		{
			try
			{
				// The electric flag applies to names starting with "ET.", and the fluidic flag
				// applies to "Hyd." or "Pneu.". A null name, any other prefix or an exception
				// gives false.
				if ((_f3406_ != null) && (_f3406_.MoName != null))
				{
					if (_f3406_.MoName.StartsWith("ET.") & electric)
						return true;
					else if (_f3406_.MoName.StartsWith("Hyd.") & fluidic)
						return true;
					else if (_f3406_.MoName.StartsWith("Pneu.") & fluidic)
						return true;
				}
			}
			catch { }

			return false;
		}

		public void SelectObject()
		{
			GraphProps.state = FTComponent.ComponentGraphics.HighlightState.Selected;
		}

		public void _f381f_(double horizontal, double vertical,
			double centerX, double centerY, bool mirror_owned_text)
		{
			// Forwards the scale factors and center to _f38b9_ with zero as the fourth argument
			// and both flags true. The mirror_owned_text argument is not passed on.
			_f38b9_(this, horizontal, vertical, 0, centerX, centerY, true, true);
		}

		/// <summary>
		/// For a component whose parent is a connector with an owning component, this finds the
		/// origin that keeps the component's offset to the connector as the owner rotates or flips.
		/// Any other case returns (x, y) as given.
		/// </summary>
		public PointD _f3820_(double x, double y, double scaleX, double scaleY)
		{
			try
			{
				if ((parent_object != null) && ((object)parent_object is FTConnector))
				{
					FTConnector connector = (FTConnector)((object)parent_object);
					FTComponent owner = connector.component;
					if (owner != null)
					{
						PointD connectorPoint = connector._f39c8_;
						PointD c1 = GraphProps.center;
						// This is the offset from this component's center to the connector point.
						double dx = connectorPoint.X - c1.X;
						double dy = connectorPoint.Y - c1.Y;
						// The owner's rotation before the move is undone to get a local offset.
						// The sign is flipped on each axis whose old scale times the given scale
						// is negative.
						double localX = FTObject.RotateCoordinate(1, -owner.GraphProps.rotationBeforeMove, dx, dy) * Math.Sign(owner.GraphProps.scaleXBeforeMove * scaleX);
						double localY = FTObject.RotateCoordinate(0, -owner.GraphProps.rotationBeforeMove, dx, dy) * Math.Sign(owner.GraphProps.scaleYBeforeMove * scaleY);
						// The local offset is rotated by the owner's current rotation. The origin
						// is then placed so the center sits at connector.Center minus that offset.
						dx = FTObject.RotateCoordinate(1, owner.GraphProps.rotation, localX, localY);
						dy = FTObject.RotateCoordinate(0, owner.GraphProps.rotation, localX, localY);
						PointD center = connector.Center;

						return new PointD(center.X - dx - GraphProps.extent.Width / 2,
							center.Y - dy - GraphProps.extent.Height / 2);
					}
				}
			}
			catch
			{
			}

			return new PointD(x, y);
		}

		/// <summary>
		/// Returns a readable angle for text. A component parent not of type _e161_ gives 0. A
		/// component parent of that type supplies its rotation, and a connector parent supplies
		/// owner rotation plus the connector's stored text angle.
		/// </summary>
		public double _f3823_(double deg)
		{
			try
			{
				if ((parent_object != null) && ((object)parent_object is FTComponent))
				{
					if (!(parent_object.ObjType == ObjectType._e161_))
						return 0;

					FTComponent owner = (FTComponent)((object)parent_object);
					deg = owner.GraphProps.rotation;
				}

				if ((parent_object != null) && ((object)parent_object is FTConnector))
				{
					FTConnector connector = (FTConnector)((object)parent_object);
					FTComponent owner = connector.component;
					if (owner != null)
						deg = owner.GraphProps.rotation + connector.GraphProps._f3999_;
				}

				while (deg < 0) deg += 360;
				while (deg >= 360) deg -= 360;

				// The angle is first wrapped into [0,360), and angles strictly between 90 and 270
				// are turned by 180. For example, 200 gives 20, -30 gives 330, and 90 and 270 stay
				// as they are.
				return (deg <= 90 || deg >= 270) ? deg : deg - 180;
			}
			catch
			{

			}

			return deg;
		}

		/// <summary>
		/// Rotates the component's center about (centerX, centerY) by deg, moves the origin so the
		/// center lands there, and adds deg to rotation. Child components get the same rotation
		/// with rotate_owned_text false.
		/// </summary>
		public void _f3824_(double deg, double centerX,
			double centerY, bool rotate_owned_text)
		{
			double newX = FTObject.RotateCoordinate(1, deg, GraphProps.origin.X + (GraphProps.extent.Width / 2) -
				centerX, GraphProps.origin.Y + (GraphProps.extent.Height / 2) - centerY)
				+ centerX - GraphProps.extent.Width / 2;
			double newY = FTObject.RotateCoordinate(0, deg, GraphProps.origin.X + (GraphProps.extent.Width / 2) -
				centerX, GraphProps.origin.Y + (GraphProps.extent.Height / 2) - centerY)
				+ centerY - GraphProps.extent.Height / 2;
			GraphProps.origin.X = newX;
			GraphProps.origin.Y = newY;
			GraphProps.rotation += deg;
			_f3825_();

			// Owned text, or text under a cross-reference group, that is not rotated with its
			// owner is reset to the readable angle from _f3823_.
			if ((GraphProps.text_box != null) && (!rotate_owned_text) &&
				((parent_object != null) || ((GroupParent != null) && GroupParent.is_cross_reference_object)))
				GraphProps.rotation = _f3823_(GraphProps.rotation);

			// Only values of 360 and above are wrapped. A negative rotation is left as it is.
			while (GraphProps.rotation >= 360)
				GraphProps.rotation -= 360;

			if (_f388a_ != null)
				foreach (FTComponent child in _f388a_)
					child._f3824_(deg, centerX, centerY, false);
		}

		/// <summary>
		/// When text attached to a connector is rotated while its owner is in the Normal state and
		/// unrotated, the text's angle is stored on the connector. _f3823_ later adds that angle to
		/// the owner's rotation.
		/// </summary>
		public void _f3825_()
		{
			try
			{
				if ((ObjType == ObjectType.Text) &&
					(parent_object != null) && ((object)parent_object is FTConnector))
				{
					FTConnector connector = (FTConnector)((object)parent_object);
					if ((connector.component != null) && (connector.component.GraphProps.state == ComponentGraphics.HighlightState.Normal) &&
						FTCompare.IsZero(connector.component.GraphProps.NormalizedRotation))
						connector.GraphProps._f3999_ = GraphProps.NormalizedRotation;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Applies to components with no symbol name that are not yet blueprint objects. The
		/// remapping table is searched with the record's key, and every mapping entry whose symbol
		/// has a specification overwrites the designation fields, so the last match wins.
		/// </summary>
		public void _f3826_(DkiDbStruct dbs)
		{
			FTComponent component = this;

			try
			{
				if (string.IsNullOrEmpty(component.DKI.sym_name) && !component._f340c_.blueprint_object)
				{
					SharedResources.PartNoMapping part;
					if (SharedResources.PartNoRemapping.TryGetValue(dbs._f2831_, out part))
					{
						foreach (SharedResources.PartNoMapping.MappingEntry device in part.Mappings)
						{
							SymbolSpec spec;
							if (SharedResources.SymbolSpecification.TryGetValue(device.SymbolName, out spec))
							{
								component.designation = component._f340c_.cm_id = spec.designation;
								component._f340c_.designating_system = spec.designating_system;
								component._f3954_ = spec._f3954_;
								component._f340c_.blueprint_object = true;
							}
						}
					}

					// The fallback designation comes from GetDefaultDesignation. The system is
					// Standard when _f38d1_ is set and Electric otherwise.
					if (!component._f340c_.blueprint_object && component._f38d5_)
					{
						component.designation = component._f340c_.cm_id = component.GetDefaultDesignation();
						if (component._f38d1_)
							component._f340c_.designating_system = DesignatingSystem.Standard;
						else
							component._f340c_.designating_system = DesignatingSystem.Electric;
						component._f340c_.blueprint_object = true;
					}

					try
					{
						if ((component.GraphProps.text_box != null) && component.GraphProps.text_box.IsDialogElement)
						{
							// The attribute name is the text after the last dot of the first
							// variable line, or the whole line if it has no dot. For example,
							// "A.B" gives "B". The name is resolved to the text box's only
							// attribute id.
							string text = component.GraphProps.text_box.variableLines[0];
							long id = component._f344e_(text.Substring(text.LastIndexOf('.') + 1));
							component.GraphProps.text_box.attributeIds = new long[] { id };
						}
					}
					catch
					{
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Copies a database record into DKI attributes, each labelled with its text translated for
		/// lang. Each failure is swallowed.
		/// </summary>
		public void _f3448_(DkiDbStruct dbs, string lang, bool withPrice)
		{
			try
			{
				FTComponent component = this;
				component.DKI._f1c1c_ = dbs._f3911_;
				component.DKI.part_nr = dbs.partno;

				component.DKI.SetAttribute(FTConst.DKIPartNumber, SharedResources.TransDoc(FTConst.DKIPartNumber, lang, false), dbs.partno, "");
				if (!string.IsNullOrEmpty(dbs.partno)) component._f3449_(FTConst.DKIPartNumber);

				// A custom part number is written only when the record holds exactly one.
				if ((dbs._f16f7_ != null) && (dbs._f16f7_.Count == 1))
					component.DKI.SetAttribute(FTConst.DKICustomPartNumber, SharedResources.TransDoc(FTConst.DKICustomPartNumber, lang, false),
						dbs._f16f7_[0].ToString(), "");

				if ((dbs.sym != null) && (dbs.sym.Length > 0))
					component.DKI.SetAttribute(FTConst.DKISymbolName, SharedResources.TransDoc(FTConst.DKISymbolName, lang, false), dbs.sym, "");

				if (!dbs._f1e91_)
					component.DKI.SetAttribute("~DKIAmountOfItems", SharedResources.TransDoc("~DKIAmountOfItems", lang, false),
						dbs.count.ToString(), "");

				if (!string.IsNullOrEmpty(dbs.ident1))
					component.DKI.SetAttribute(FTConst.DKIIdentCode1, SharedResources.TransDoc(FTConst.DKIIdentCode1, lang, false), dbs.ident1, "");
				if (!string.IsNullOrEmpty(dbs.ident2))
					component.DKI.SetAttribute(FTConst.DKIIdentCode2, SharedResources.TransDoc(FTConst.DKIIdentCode2, lang, false), dbs.ident2, "");

				// The price is formatted by FloatFormat.Price, with the translated "on request"
				// text as its fallback.
				if (withPrice)
					component.DKI.SetAttribute(FTConst.DKIListPriceUnitEUR, SharedResources.TransDoc(FTConst.DKIListPriceUnitEUR, lang, false),
						FloatFormat.Price(dbs.list_price, SharedResources.TransDoc("~DKIOnRequest", lang, false)), "");

				// When OptionFlag18 is set, the record's _f3911_ is empty and ident1 is present,
				// ident1 is used as the type. Otherwise the type field is used.
				component.DKI.SetAttribute(FTConst.DKIType, SharedResources.TransDoc(FTConst.DKIType, lang, false),
					SharedResources.OptionFlag18 && string.IsNullOrEmpty(dbs._f3911_)
					&& !string.IsNullOrEmpty(dbs.ident1) ? dbs.ident1 : dbs.type, "");
				if (!string.IsNullOrEmpty(dbs.type)) component._f3449_(FTConst.DKIType);

				component.DKI.SetAttribute(FTConst.DKIPackagingUnit, SharedResources.TransDoc(FTConst.DKIPackagingUnit, lang, false),
					dbs.packaging_unit_text, "");
				component.DKI.SetAttribute(FTConst.DKIArticleDesignation, SharedResources.TransDoc(FTConst.DKIArticleDesignation, lang, false),
					dbs.article_designation, "");
				component.DKI.SetAttribute(FTConst.DKIOther, SharedResources.TransDoc(FTConst.DKIOther, lang, false),
					dbs.other_info, "");
				component.DKI.SetAttribute(FTConst.DKIUnit, SharedResources.TransDoc(FTConst.DKIUnit, lang, false),
					dbs.quantity_unit, "");
				if ((dbs._f18c8_ != null) && (dbs._f18c8_.Length > 0))
					component.DKI.SetAttribute(FTConst.DKIxStroke, SharedResources.TransDoc(FTConst.DKIxStroke, lang, false), dbs._f18c8_, "");

				// A record with a null _f3911_ leaves _f1c1c_ null, and the supplier is then set
				// to a fixed value.
				if (component.DKI._f1c1c_ == null)
					component.SetAttribute(FTConst.DKISupplier, "Zallevia", "");

				if ((dbs._f1e99_ != null) && (dbs._f1e99_.Count > 0))
				{
					// Entries are name/value pairs, and shorter entries are skipped. Plain names
					// set the fourth flag only when _f1c1c_ is present and the name is neither
					// supplier nor description. Web-link names are stored with the upper prefix,
					// and a leading UriPrefix is stripped.
					foreach (string[] entry in dbs._f1e99_)
					{
						if ((entry != null) && (entry.Length > 1))
						{
							try
							{
								if (!FTConst.IsWebLink(entry[0]))
									component.SetAttribute(entry[0], entry[1], "",
										component.DKI._f1c1c_ != null && entry[0] != FTConst.DKISupplier && entry[0] != FTConst.DKIDescription);
								else if (entry[0].StartsWith(FTConst.UriPrefix))
									component.SetAttribute(entry[0].Substring(FTConst.UriPrefix.Length), entry[1], FTConst.UriPrefixUpper, true);
								else
									component.SetAttribute(entry[0], entry[1], FTConst.UriPrefixUpper, true);
							}
							catch
							{
							}
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Matches the upper-cased part number and symbol name against the remapping table, and the
		/// first symbol match ends the search. Primary entries, or any entry while the EN 81346-2
		/// option is on, give the full designation. Otherwise only its first letter is used, so
		/// "KF1" becomes "K".
		/// </summary>
		public void _f3827_()
		{
			try
			{
				if (DKI != null)
				{
					string part_no = DKI.part_nr?.ToUpper();
					string symbol_name = DKI.sym_name?.ToUpper();

					if ((part_no != null) && (symbol_name != null) && SharedResources.PartNoRemapping.ContainsKey(part_no))
					{
						foreach (SharedResources.PartNoMapping.MappingEntry device in SharedResources.PartNoRemapping[part_no].Mappings)
							if (device.SymbolName.ToUpper() == symbol_name)
							{
								if (device.Designation != null)
								{
									if (device.IsPrimary || FTLib.Options.ProgramOptions.ReferenceDesignationEN81346_2.Value)
										designation = _f340c_.cm_id = device.Designation;
									else
										designation = _f340c_.cm_id = device.Designation.Substring(0, 1);
								}
								// A matching entry with a null designation still ends the search
								// and leaves the designation unchanged.
								break;
							}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// True only when some entry with the matching symbol is primary. Unlike _f3827_, the scan
		/// continues past non-primary matches.
		/// </summary>
		public bool _f3828_
		{
			get
			{
				try
				{
					if (DKI != null)
					{
						string part_no = DKI.part_nr?.ToUpper();
						string symbol_name = DKI.sym_name?.ToUpper();

						if ((part_no != null) && (symbol_name != null) && SharedResources.PartNoRemapping.ContainsKey(part_no))
						{
							SharedResources.PartNoMapping part_group = SharedResources.PartNoRemapping[part_no];

							foreach (SharedResources.PartNoMapping.MappingEntry device in part_group.Mappings)
								if ((device.SymbolName.ToUpper() == symbol_name) && device.IsPrimary)
									return true;
						}
					}
				}
				catch
				{
				}

				return false;
			}
		}

		/// <summary>
		/// An exception from any step skips the steps after it.
		/// </summary>
		public void _f2dae_()
		{
			try
			{
				foreach (ComponentGraphics.GraphicsLayer layer in GraphProps.Layers)
					layer._f359f_();

				if (GraphProps.text_box != null)
					GraphProps.text_box.invalidateCache();

				if (GraphProps.circuit_item != null)
					GraphProps.circuit_item._f2de2_ = 0;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Returns the first child that is a Component and not flagged _f38a8_. It returns null
		/// when there is no such child or the lookup throws.
		/// </summary>
		public FTComponent _f3829_()
		{
			try
			{
				foreach (FTComponent child in _f38b4_)
					if ((child.ObjType == ObjectType.Component) && (!child._f38a8_))
						return child;
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// The search covers only texts of the first child from _f3829_ that are flagged _f35b6_
		/// and have exactly one attribute id. A text matches by that id, or by master_device_id
		/// when its first variable line ends with the object ID marker.
		/// </summary>
		public FTComponent _f382a_(long ID) // Returns the IO cross reference text if it is found under the object.
		{
			try
			{
				FTComponent child = _f3829_();

				if ((child != null) && (child._f388c_ != null))
				{
					foreach (FTComponent text in child._f388c_)
					{
						if (text._f35b6_ && (text.GraphProps.text_box.attributeIds.Length == 1))
						{
							if (text.GraphProps.text_box.attributeIds[0] == ID)
								return text;
							else if ((text.master_device_id == ID) && (text.GraphProps.text_box.variableLines != null) &&
								(text.GraphProps.text_box.variableLines.Length > 0) && text.GraphProps.text_box.variableLines[0].EndsWith(FTConst.ObjectID))
								return text;
						}
					}
				}
			}
			catch
			{
			}

			return null;
		}

		public PointD _f346f_() // Returns an offset for text owned by this component
		{
			return _f346f_(DesignationPos.S);
		}

		/// <summary>
		/// Adds one for each free connector less than 10 units below top and subtracts one for each
		/// free connector less than 10 units above bottom, over this component and its children.
		/// With top 0 and bottom 100, y = 5 counts +1, y = 95 counts -1 and y = 50 counts 0. The
		/// top test is checked first.
		/// </summary>
		private int CountEdgeConnectors(double top, double bottom)
		{
			int result = 0;

			foreach (FTConnector connector in GetAllConnectors())
				if (connector.IsFree)
				{
					double t = connector.Center.Y;
					if (t < top + 10)
						result++;
					else if (t > bottom - 10)
						result--;
				}

			if (_f388a_ != null)
				foreach (FTComponent child in _f388a_)
					result += child.CountEdgeConnectors(top, bottom);

			return result;
		}

		public PointD _f382d_()
		{
			try
			{
				PointD result = new PointD();

				FTComponent root = GetGroupRoot();
				RectangleD extent = root.GraphProps._f357b_();

				// The bounds come from the group root, so connectors of the whole group are
				// measured against the same edges.
				int balance = CountEdgeConnectors(extent.Top, extent.Bottom);

				// When more free connectors sit near the bottom, the text goes to the north
				// position shifted up by 16. Otherwise it goes to the south position shifted down
				// by 16. An exception gives the south offset without any shift.
				if (balance < 0)
				{
					result = _f346f_(DesignationPos.N);
					result.Offset(0, -16);
				}
				else
				{
					result = _f346f_();
					result.Offset(0, 16);
				}

				return result;
			}
			catch
			{
			}

			return _f346f_();
		}

		public PointD _f346f_(DesignationPos pos) // Returns an offset for text owned by this component
		{
			ComponentGraphics._f354f_ alignX;
			ComponentGraphics._f3550_ alignY;

			// The alignment outputs are discarded, and only the offset is returned.
			PointD offset = this._f346f_(pos, out alignX, out alignY);

			return offset;
		}
	}
}
