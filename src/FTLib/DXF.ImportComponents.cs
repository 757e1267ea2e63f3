using System;
using System.Collections.Generic;
using System.Drawing;
using static FTLib.FTComponent;

namespace FTLib
{
	// DXF import: the blocks and entities Open has parsed into pendingItems become circuit
	// components (the first commit calls save_fluidsim_blocks and does not hold it).
	public partial class DXF
	{
		/// <summary>
		/// Turns the parsed drawing into components. The drawing's entities are those of the
		/// implicit first block (files without sections) and of the ENTITIES section; the other
		/// blocks are definitions, drawn where an INSERT names them. At level 1 every INSERT of the
		/// drawing becomes one Graphic component holding its block (nested inserts flattened into
		/// it), the way ExportToDXF writes each component as one block and one insert; all other
		/// entities together make one more component. The inverse of ExportToDXF: DXF coordinates
		/// are divided by the X_WEIGHT the export uses for scale, their y axis is turned downwards
		/// from the top of the drawing's own extent (the export's MAX_Y − y) and (x, y) is added.
		/// </summary>
		private FTCircuit.ComponentList<FTComponent> save_fluidsim_blocks(double scale, double x, double y, int level)
		{
			FTCircuit.ComponentList<FTComponent> components = new FTCircuit.ComponentList<FTComponent>();
			X_WEIGHT = scale / 4;
			double[] drawing = { 1 / X_WEIGHT, 0, 0, 1 / X_WEIGHT, x, -y };
			List<id_object> loose = new List<id_object>();
			for (int i = 0; i < pendingItems.Count; i++)
			{
				id_block block = (id_block)pendingItems[i];
				if (i != 0 && block.name != "ENTITIES")
					continue;
				foreach (id_object o in block.objs)
				{
					if (o.obj == ObjType.OBJ_INSERT && level <= 1)
						AddImportedComponent(components, new List<id_object> { o }, drawing);
					else
						loose.Add(o);
				}
			}
			AddImportedComponent(components, loose, drawing);

			// The drawing's top (its greatest DXF y) comes to y.
			double top = double.MaxValue;
			foreach (FTComponent component in components)
				top = Math.Min(top, component.GraphProps.origin.Y);
			foreach (FTComponent component in components)
				component.GraphProps.origin = new PointD(component.GraphProps.origin.X, component.GraphProps.origin.Y + y - top);
			return components;
		}

		/// <summary>
		/// One Graphic component from the objects: the primitives are placed around the centre of
		/// their extent, which gives the component's origin and extent. Nothing drawable, no
		/// component.
		/// </summary>
		private void AddImportedComponent(FTCircuit.ComponentList<FTComponent> components, List<id_object> objs, double[] t)
		{
			List<ComponentGraphics.GraphicsLayer.GraphicPrimitive> prims = new List<ComponentGraphics.GraphicsLayer.GraphicPrimitive>();
			foreach (id_object o in objs)
				AddImportedPrimitives(o, t, prims, new List<id_block>());
			if (prims.Count == 0)
				return;

			FTComponent component = new FTComponent(FTObject.ObjectType.Graphic);
			component.GraphProps.AddLayer("default");
			component.GraphProps._f36f8_(prims.ToArray(), 0);
			ComponentGraphics.GraphicsLayer layer = component.GraphProps.Layers[0];
			RectangleD extent = layer.GetRealExtent();
			layer._f36ba_(-(extent.Left + extent.Width / 2), -(extent.Top + extent.Height / 2));
			component.GraphProps.origin = new PointD(extent.Left, extent.Top);
			component.GraphProps.extent = new SizeD(extent.Width, extent.Height);
			components.Add(component);
		}

		/// <summary>
		/// The primitives of one parsed object, through the transform t (DXF drawing units to
		/// circuit units, y still upwards; Map turns it down). An INSERT adds the objects of its
		/// block through the insert's own placement; a block that is already being drawn is not
		/// entered again. Hidden objects (paper or model space switched off) stay, transparent.
		/// </summary>
		private void AddImportedPrimitives(id_object o, double[] t, List<ComponentGraphics.GraphicsLayer.GraphicPrimitive> prims, List<id_block> open_blocks)
		{
			ComponentGraphics.GraphicsLayer.GraphicPrimitive prim = new ComponentGraphics.GraphicsLayer.GraphicPrimitive();
			double line_width = SharedResources.StandardLineWidth;
			Color color = o.hidden ? Color.Transparent : o.color;
			switch (o.obj)
			{
				case ObjType.OBJ_LINE:
					prim.AddLine(Map(t, o.x[0], o.y[0]), Map(t, o.x[1], o.y[1]), line_width, color, o.LineStyle, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
					break;

				case ObjType.OBJ_CIRCLE:
					prim._f3608_(Map(t, o.x[0], o.y[0]), o.r[0] * LinearScale(t), line_width, color, Color.Transparent, o.LineStyle);
					break;

				case ObjType.OBJ_ARC:
					{
						// Arc angles stay counter-clockwise with y upwards, as ExportToDXF writes
						// them; a mirroring placement turns the sweep round.
						double start = MapAngle(t, o.z[0]);
						double end = MapAngle(t, o.z[1]);
						if (Determinant(t) < 0)
						{
							double swap = start;
							start = end;
							end = swap;
						}
						prim._f360a_(Map(t, o.x[0], o.y[0]), o.r[0] * LinearScale(t), start, end, line_width, color, Color.Transparent, o.LineStyle, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
						break;
					}

				case ObjType.OBJ_POLYLINE:
				case ObjType.OBJ_LWPOLYLINE:
					{
						if (o.x == null || o.x1 < 2)
							return;
						double width = o.rot > 0 ? o.rot * LinearScale(t) : line_width;
						// A polyface mesh (flag 64) holds its vertices as points and draws the
						// faces its index records name (1-based, negative = invisible edge).
						if ((o.flags[0] & 64) == 64 && o.c1 != null)
						{
							for (int f = 0; f < o.c1.Length; f++)
							{
								List<PointD> face = new List<PointD>(5);
								foreach (int index in new int[] { o.c1[f], o.c2[f], o.n1[f], o.n2[f] })
								{
									int v = Math.Abs(index) - 1;
									if (v >= 0 && v < o.x1)
										face.Add(Map(t, o.x[v], o.y[v]));
								}
								if (face.Count < 2)
									continue;
								face.Add(face[0]);
								ComponentGraphics.GraphicsLayer.GraphicPrimitive face_prim = new ComponentGraphics.GraphicsLayer.GraphicPrimitive();
								face_prim._f3605_(face.ToArray(), width, color, Color.Transparent, o.LineStyle, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
								prims.Add(face_prim);
							}
							return;
						}
						List<PointD> points = new List<PointD>(o.x1);
						for (int j = 0; j < o.x1; j++)
						{
							points.Add(Map(t, o.x[j], o.y[j]));
							// A POLYLINE vertex's bulge (group 42) bends the segment to the next
							// vertex into an arc: tan(included angle / 4) = bulge.
							double bulge = o.obj == ObjType.OBJ_POLYLINE && o.r != null ? o.r[j] : 0;
							if (bulge != 0 && j + 1 < o.x1)
								AddBulgePoints(points, t, o.x[j], o.y[j], o.x[j + 1], o.y[j + 1], bulge);
						}
						prim._f3605_(points.ToArray(), width, color, Color.Transparent, o.LineStyle, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
						break;
					}

				case ObjType.OBJ_SOLID:
					{
						// A fourth corner at (0,0) is absent (see the parser): a triangle.
						int corners = (o.x[3] != 0 || o.y[3] != 0) ? 4 : 3;
						double mirror = o.flags[5] < 0 ? -1 : 1;
						PointD[] outline = new PointD[corners + 1];
						for (int j = 0; j < corners; j++)
							outline[j] = Map(t, mirror * o.x[j], o.y[j]);
						outline[corners] = outline[0];
						prim._f3605_(outline, line_width, color, color, LineStyle.STY_STDLINE, LineEndCap.CAP_NONE, LineEndCap.CAP_NONE);
						break;
					}

				case ObjType.OBJ_TEXT:
				case ObjType.OBJ_ATTRIB:
					{
						// Height and width factor are the inverse of ExportToDXF's (height * textScale,
						// group 41 = textWidthRatio * stretch); a missing 41 is the DXF default 1.
						double height = o.r[0] * LinearScale(t) * importTextScale;
						double stretch = (o.r[1] == 0 ? 1.0 : o.r[1]) / importTextWidthRatio;
						// Group 71: 2 = mirrored in x, 4 = upside down.
						if (((o.flags[1] & 2) == 2) != (Determinant(t) < 0))
							stretch = -stretch;
						if ((o.flags[1] & 4) == 4)
							height = -height;
						// Group 72 (the parser has made 3 and 5 centred) and 73.
						ComponentGraphics._f354f_ halign = o.flags[2] == 1 || o.flags[2] == 4 ? ComponentGraphics._f354f_.Center
							: o.flags[2] == 2 ? ComponentGraphics._f354f_.Right : ComponentGraphics._f354f_.Left;
						ComponentGraphics._f3550_ valign = o.flags[3] == 3 ? ComponentGraphics._f3550_.Top
							: o.flags[3] == 2 || o.flags[2] == 4 ? ComponentGraphics._f3550_.Center
							: o.flags[3] == 1 ? ComponentGraphics._f3550_.Bottom : ComponentGraphics._f3550_.Baseline;
						FontStyle style = o.textstyle == TextType.TEXT_BOLD ? FontStyle.Bold : FontStyle.Regular;
						prim.AddText(Map(t, o.x[0], o.y[0]), "Arial", style, height, halign, valign, MapAngle(t, o.z[0]), stretch, 1.0,
							color, Color.Transparent, new string[] { o.text }, 0L);
						break;
					}

				case ObjType.OBJ_INSERT:
					{
						id_block block = _f3b59_(o.name);
						if (block == null || open_blocks.Contains(block))
							return;
						// Block coordinates are relative to the block's base point (the parser
						// subtracts it); the insert scales, rotates, mirrors (negative extrusion,
						// whose insertion point the parser has mirrored already) and moves them.
						double sin = Math.Sin(o.z[0] * Math.PI / 180), cos = Math.Cos(o.z[0] * Math.PI / 180);
						double mirror = o.flags[5] < 0 ? -1 : 1;
						double[] insert = { mirror * cos * o.r[1], sin * o.r[1], -mirror * sin * o.r[2], cos * o.r[2], o.x[0], o.y[0] };
						double[] placed = {
							t[0] * insert[0] + t[2] * insert[1], t[1] * insert[0] + t[3] * insert[1],
							t[0] * insert[2] + t[2] * insert[3], t[1] * insert[2] + t[3] * insert[3],
							t[0] * insert[4] + t[2] * insert[5] + t[4], t[1] * insert[4] + t[3] * insert[5] + t[5] };
						open_blocks.Add(block);
						foreach (id_object child in block.objs)
							AddImportedPrimitives(child, placed, prims, open_blocks);
						open_blocks.Remove(block);
						return;
					}

				default:
					return;
			}
			prims.Add(prim);
		}

		/// <summary>
		/// The points between two polyline vertices that a bulge bends into an arc, one about every
		/// 10 degrees (the end vertex itself is not added).
		/// </summary>
		private static void AddBulgePoints(List<PointD> points, double[] t, double x0, double y0, double x1, double y1, double bulge)
		{
			double dx = x1 - x0, dy = y1 - y0;
			double chord = Math.Sqrt(dx * dx + dy * dy);
			if (chord == 0)
				return;
			double angle = 4 * Math.Atan(bulge);
			// Centre: from the chord's middle along its left normal.
			double offset = chord * (1 - bulge * bulge) / (4 * bulge);
			double cx = (x0 + x1) / 2 - dy / chord * offset;
			double cy = (y0 + y1) / 2 + dx / chord * offset;
			double radius = Math.Sqrt((x0 - cx) * (x0 - cx) + (y0 - cy) * (y0 - cy));
			double start = Math.Atan2(y0 - cy, x0 - cx);
			int steps = Math.Max(2, (int)Math.Ceiling(Math.Abs(angle) / (Math.PI / 18)));
			for (int k = 1; k < steps; k++)
			{
				double a = start + angle * k / steps;
				points.Add(Map(t, cx + radius * Math.Cos(a), cy + radius * Math.Sin(a)));
			}
		}

		/// <summary>
		/// A DXF point through t, with the y axis turned downwards as the circuit has it.
		/// </summary>
		private static PointD Map(double[] t, double x, double y)
		{
			return new PointD(t[0] * x + t[2] * y + t[4], -(t[1] * x + t[3] * y + t[5]));
		}

		/// <summary>
		/// A DXF angle (degrees, counter-clockwise) turned by t's rotation and mirroring, 0..360.
		/// </summary>
		private static double MapAngle(double[] t, double degrees)
		{
			double a = degrees * Math.PI / 180;
			double x = t[0] * Math.Cos(a) + t[2] * Math.Sin(a);
			double y = t[1] * Math.Cos(a) + t[3] * Math.Sin(a);
			double result = Math.Atan2(y, x) * 180 / Math.PI;
			return result < 0 ? result + 360 : result;
		}

		private static double Determinant(double[] t)
		{
			return t[0] * t[3] - t[1] * t[2];
		}

		/// <summary>
		/// The factor t applies to lengths (radii, heights, widths): the root of its area scale.
		/// </summary>
		private static double LinearScale(double[] t)
		{
			return Math.Sqrt(Math.Abs(Determinant(t)));
		}
	}
}
