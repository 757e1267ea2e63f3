/*
 * Turns line end caps into polygons and writes DXF entity text for polylines and filled triangles,
 * plus helpers that measure text width and turn strings into identifiers. Cap geometry is built in
 * the same unscaled, Y-down space that WritePolyline and _f3b26_ map back to DXF units with
 * X_WEIGHT and MAX_Y. The cap builder adds its results to the caller's all_filled_polygons list.
 * Both writers append group-code strings to this.output, formatting numbers through numberFormat.
 */
using static FTLib.FTComponent;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

using ValdeVan.FluidTools.Network;

using static FTLib.FTComponent.ComponentGraphics;

namespace FTLib
{
    public partial class DXF
    {
        /// <summary>
        /// Builds the shape for endCap around the line end (x2, y2), first pointing along +X, or -X
        /// when reverse is set, then rotated by angle about that end point. It adds a polygon to
        /// all_filled_polygons for each arrow or blind-plug value that matches; any other endCap
        /// adds nothing.
        /// </summary>
        private void _f3b20_(bool plain_coords, double plugScale, List<List<PointD>> all_outline_polygons, List<List<PointD>> all_filled_polygons, LineEndCap endCap, double lineWidth, double x2, double y2, double arrow1Length, double arrow1HalfWidth, double arrow2Length, double arrow2HalfWidth, double arrow3Length, double arrow3HalfWidth, double angle, bool reverse)
        {
            // Unless plain_coords is set, x2 and y2 arrive unscaled with Y growing downward, so
            // they are divided by X_WEIGHT and Y is flipped against MAX_Y. Example: with X_WEIGHT
            // = 2, MAX_Y = 100 and y2 = 40, y2 becomes 100 - 20 = 80.
            bool a = !plain_coords;
            // This is the inverse of the writers' mapping, which is x * X_WEIGHT and (MAX_Y - y) *
            // X_WEIGHT, so cap points written later land back on the original end point.
            if (a)
            {
                x2 /= this.X_WEIGHT;
                y2 /= this.X_WEIGHT;
                y2 = this.MAX_Y - y2;
            }

            // b is the direction sign for the arrow base. Example: with x2 = 10 and arrow1Length =
            // 4, the base lies at x = 6, or at x = 14 when reverse is set.
            double b = reverse ? -1 : 1;
            bool c = endCap == LineEndCap.CAP_ARROW1;
            if (c)
            {
                List<PointD> empty = new List<PointD>(4);
                PointD value = new PointD(x2, y2);
                empty.Add(value);
                // The two base corners sit one arrow length behind the tip, at plus and minus the
                // half width in Y. The tip is added again at the end so the outline is closed.
                PointD value2 = new PointD((x2 - arrow1Length * b), (y2 - arrow1HalfWidth));
                empty.Add(value2);
                PointD value3 = new PointD((x2 - arrow1Length * b), (y2 + arrow1HalfWidth));
                empty.Add(value3);
                PointD value4 = value;
                empty.Add(value4);
                // Mirroring the arrow with b flips its winding. Reversing only the non-reversed
                // list gives both directions the same vertex order.
                bool flag = !reverse;
                if (flag)
                {
                    empty.Reverse();
                }
                // Rotating about the tip keeps it on the line end while the arrow turns to the
                // line's angle.
                empty = new List<PointD>(FTObject.RotatePoints(empty.ToArray(), new PointD(x2, y2), angle));
                all_filled_polygons.Add(empty);
            }

            // Same construction as the first arrow, using the arrow2 length and half width.
            bool flag2 = endCap == LineEndCap.CAP_ARROW2;
            if (flag2)
            {
                List<PointD> empty2 = new List<PointD>(4);
                PointD value5 = new PointD(x2, y2);
                empty2.Add(value5);
                PointD value6 = new PointD((x2 - arrow2Length * b), (y2 - arrow2HalfWidth));
                empty2.Add(value6);
                PointD value7 = new PointD((x2 - arrow2Length * b), (y2 + arrow2HalfWidth));
                empty2.Add(value7);
                PointD value8 = value5;
                empty2.Add(value8);
                bool flag3 = !reverse;
                if (flag3)
                {
                    empty2.Reverse();
                }
                empty2 = new List<PointD>(FTObject.RotatePoints(empty2.ToArray(), new PointD(x2, y2), angle));
                all_filled_polygons.Add(empty2);
            }

            // Same construction again, using the arrow3 dimensions.
            bool flag4 = endCap == LineEndCap.CAP_ARROW3;
            if (flag4)
            {
                List<PointD> empty3 = new List<PointD>(4);
                PointD value9 = new PointD(x2, y2);
                empty3.Add(value9);
                PointD value10 = new PointD((x2 - arrow3Length * b), (y2 - arrow3HalfWidth));
                empty3.Add(value10);
                PointD value11 = new PointD((x2 - arrow3Length * b), (y2 + arrow3HalfWidth));
                empty3.Add(value11);
                PointD value12 = value9;
                empty3.Add(value12);
                bool flag5 = !reverse;
                if (flag5)
                {
                    empty3.Reverse();
                }
                empty3 = new List<PointD>(FTObject.RotatePoints(empty3.ToArray(), new PointD(x2, y2), angle));
                all_filled_polygons.Add(empty3);
            }

            bool flag6 = endCap == LineEndCap.CAP_BLIND_PLUG0;
            if (flag6)
            {
                List<PointD> empty4 = new List<PointD>(2);
                // The plug is a bar across the line, centred on the end point. Example: plugScale
                // = 2 gives ends at y2 ± 3.75, a bar 7.5 long before rotation.
                PointD value13 = new PointD(x2, y2 - 1.875 * plugScale);
                empty4.Add(value13);
                PointD value14 = new PointD(x2, y2 + 1.875 * plugScale);
                empty4.Add(value14);
                // The bar is rotated before widening, so the thickness is added along its final
                // direction.
                empty4 = new List<PointD>(FTObject.RotatePoints(empty4.ToArray(), new PointD(x2, y2), angle));
                // GetWallAxis turns the two-point bar into a polygon using lineWidth, so the plug is
                // as thick as the line.
                empty4 = GetWallAxis(empty4, lineWidth);
                all_filled_polygons.Add(empty4);
            }

            // The same bar with half-length 2.5 * plugScale.
            bool flag7 = endCap == LineEndCap.CAP_BLIND_PLUG1;
            if (flag7)
            {
                List<PointD> empty5 = new List<PointD>(2);
                PointD value15 = new PointD(x2, y2 - 2.5 * plugScale);
                empty5.Add(value15);
                PointD value16 = new PointD(x2, y2 + 2.5 * plugScale);
                empty5.Add(value16);
                empty5 = new List<PointD>(FTObject.RotatePoints(empty5.ToArray(), new PointD(x2, y2), angle));
                empty5 = GetWallAxis(empty5, lineWidth);
                all_filled_polygons.Add(empty5);
            }

            // The same bar with half-length 3.75 * plugScale.
            bool flag8 = endCap == LineEndCap.CAP_BLIND_PLUG2;
            if (flag8)
            {
                List<PointD> empty6 = new List<PointD>(2);
                PointD value17 = new PointD(x2, y2 - 3.75 * plugScale);
                empty6.Add(value17);
                PointD value18 = new PointD(x2, y2 + 3.75 * plugScale);
                empty6.Add(value18);
                empty6 = new List<PointD>(FTObject.RotatePoints(empty6.ToArray(), new PointD(x2, y2), angle));
                empty6 = GetWallAxis(empty6, lineWidth);
                all_filled_polygons.Add(empty6);
            }
        }

        /// <summary>
        /// Writes a DXF POLYLINE, one VERTEX per point, then SEQEND, all on the given layer and
        /// colour (code 62). The points and the offsets ox and oy are scaled by X_WEIGHT, and Y is
        /// flipped against MAX_Y before the offset is applied.
        /// </summary>
        private void WritePolyline(List<PointD> points, LineStyle style, string layer, string pen, double ox, double oy)
        {
            // The offsets are scaled here but not flipped. oy is subtracted after the Y flip, so a
            // positive oy moves points down in DXF space, matching Y-down input.
            ox *= this.X_WEIGHT;
            oy *= this.X_WEIGHT;
            // Group code 0 gives the entity type, 8 the layer and 62 the colour number; pen goes
            // in as text as it stands. A solid style adds no code 6, so no linetype name is
            // written.
            string item = "  0\nPOLYLINE\n  8\n" + layer + "\n 62\n" + pen;
            bool flag = style == LineStyle.STY_DASH;
            if (flag)
            {
                item += "\n  6\nDASHED";
            }
            else
            {
                bool flag2 = style == LineStyle.STY_DOT;
                if (flag2)
                {
                    item += "\n  6\nDOT";
                }
                else
                {
                    bool flag3 = style == LineStyle.STY_DASHDOT;
                    if (flag3)
                    {
                        item += "\n  6\nDASHDOT";
                    }
                }
            }
            // Code 66 set to 1 marks that VERTEX entities follow, ended by the SEQEND written
            // after the loop.
            item += "\n 66\n1";
            this.output.Add(item);
            foreach (PointD pointD in points)
            {
                // Example: with X_WEIGHT = 2, MAX_Y = 100 and point (10, 30), the vertex is (20,
                // 140). With ox = 1, scaled to 2 above, x becomes 22.
                double num = pointD.X * this.X_WEIGHT;
                double num2 = (this.MAX_Y - pointD.Y) * this.X_WEIGHT;
                // numberFormat is the format provider, so numbers are written in its culture and not the
                // machine's.
                item = string.Format(numberFormat, "  0\nVERTEX\n  8\n" + layer + "\n 62\n" + pen + "\n 10\n{0}\n 20\n{1}", new object[]
                {
            num + ox,
            num2 - oy
                });
                this.output.Add(item);
            }
            // SEQEND closes the vertex sequence and carries only the layer.
            item = "  0\nSEQEND\n  8\n" + layer;
            this.output.Add(item);
        }


        /// <summary>
        /// Fills a polygon as DXF SOLID entities, one per triangle returned by CircuitImportGeom.CallPoly. A
        /// null result writes nothing.
        /// </summary>
        private void _f3b26_(List<PointD> points, LineStyle style, string layer, string pen, double ox, double oy)
        {
            ox *= this.X_WEIGHT;
            oy *= this.X_WEIGHT;
            // Each element is read as a triangle, using indices 0 to 2.
            List<PointD[]> list = CircuitImportGeom.CallPoly(points);
            bool flag = list == null;
            if (!flag)
            {
                foreach (var pointD in list)
                {
                    double num = pointD[0].X * this.X_WEIGHT;
                    double num2 = (this.MAX_Y - pointD[0].Y) * this.X_WEIGHT;
                    double num3 = pointD[1].X * this.X_WEIGHT;
                    double num4 = (this.MAX_Y - pointD[1].Y) * this.X_WEIGHT;
                    double num5 = pointD[2].X * this.X_WEIGHT;
                    double num6 = (this.MAX_Y - pointD[2].Y) * this.X_WEIGHT;
                    // SOLID takes four corners (codes 10/20 to 13/23). The triangle's third corner
                    // is written twice to fill the fourth slot.
                    string item = string.Format(numberFormat, "  0\nSOLID\n  8\n{0}\n 62\n{1}\n 10\n{2}\n 20\n{3}\n 11\n{4}\n 21\n{5}\n 12\n{6}\n 22\n{7}\n 13\n{8}\n 23\n{9}", new object[]
                    {
                        layer,
                        pen,
                        num + ox,
                        num2 - oy,
                        num3 + ox,
                        num4 - oy,
                        num5 + ox,
                        num6 - oy,
                        num5 + ox,
                        num6 - oy
                    });
                    this.output.Add(item);
                }
            }
        }

        /// <summary>
        /// Measures text width by building a throwaway primitive holding str as one
        /// left/top-aligned Arial Regular line of height h at the origin. It returns the Width of
        /// the RectangleD that _f364d_ gives for the origin.
        /// </summary>
        private double GetTextLength(string str, double h)
        {
            GraphicsLayer.GraphicPrimitive t = new GraphicsLayer.GraphicPrimitive();
            t.AddText(new PointD(0.0, 0.0), "Arial", System.Drawing.FontStyle.Regular, h, ADJUSTMENTTYPE.ADJ_LEFT, ADJUSTMENTTYPE.ADJ_TOP, 0.0, System.Drawing.Color.Black, System.Drawing.Color.Transparent, new string[] { str });
            RectangleD b = t._f364d_(new PointD(0.0, 0.0));
            double result = b.Width;
            return result;
        }

        /// <summary>
        /// Makes an identifier from str by replacing each character that is not an ASCII letter,
        /// digit or underscore with an underscore. Null or empty input gives "_".
        /// </summary>
        private string _f3b28_(string str)
        {
            string result;
            try
            {
                bool flag = string.IsNullOrEmpty(str);
                if (flag)
                {
                    result = "_";
                    return result;
                }
                // Example: "Pump 1-A" becomes "Pump_1_A". Non-ASCII letters such as é are replaced
                // too.
                result = Regex.Replace(str, "[^0-9a-zA-Z_]", "_");
            }
            catch
            {
                // If the replacement throws, the input is returned unchanged.
                result = str;
            }
            return result;
        }
    }
}
