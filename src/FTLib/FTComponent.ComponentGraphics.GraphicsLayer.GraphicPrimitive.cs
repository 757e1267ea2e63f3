/*
 * Draws a line of grafcet-annotated text to a PDF document, an SVG string, or both, then adds line
 * marks placed from the measured positions of single characters or character ranges.
 * draw_grafcet_text first lets parse_grafcet_text strip the insertion markers and fill index
 * lists, then writes the plain text. It measures the marked characters on a scratch Graphics at
 * six times the bitmap resolution, scales the rectangles back, maps them through o_matrix and
 * draws a bar over ranges or a three-line arrow at single characters. SVG text goes to svg_line,
 * while the marks go to SharedResources.SVG. has_visible_text reports whether a string holds
 * anything besides spaces and tabs.
 */
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.Caching;

using FTPDFlib;

namespace FTLib
{
  public partial class FTComponent : FTObject, IEnumerable
  {
    public partial class ComponentGraphics
    {
      public partial class GraphicsLayer
      {
        public partial struct GraphicPrimitive
        {
          /// <summary>
          /// Either pdf or svg_line may be null to skip that output. The mark positions come from
          /// untransformed measurement at (x, y) and only then pass through o_matrix. Any exception
          /// is caught and ends drawing silently, so output already written stays in place.
          /// </summary>
          private static  void draw_grafcet_text(FTPdfDoc pdf, StringBuilder svg_line, string text, Font font, string svg_font, Color col, double x, double y, int pdf_font_size, int pdf_font_index, string svg_anchor, string svg_baseline, StringFormat string_format, double zoom, string svg_transform, Matrix o_matrix)
          {
            try
            {
              // Font height is handed to every get_string_dims call as the row height for the
              // measured rectangles.
              double max_height = font.Height;

              // Parse any grafcet text insertions and save them...
              List<int> before_indices = new(), before_dimensions = new(), after_indices = new(), after_totals = new(), forcing1_indices = new(), forcing0_indices = new();
              // The returned text has the markers removed, and every index in the lists refers to
              // this stripped text. before_dimensions[i] - 1 is used as the last index of the
              // range starting at before_indices[i], and after_indices[i] lifts that range's bar.
              text = parse_grafcet_text(text, before_indices, before_dimensions, after_indices, forcing0_indices, forcing1_indices, after_totals);

              if (pdf != null)
              {
                // The text is drawn with the fill colour, with components scaled from 0–255 to
                // 0–1.
                pdf.SetFillColor(col.R / 255.0, col.G / 255.0, col.B / 255.0, col.A / 255.0);
                pdf.DrawText(x, y, text, pdf_font_index, pdf_font_size);
                pdf.ResetGraphics();
                // The colour is set again after ResetGraphics so the marks drawn later use the
                // text colour and the zoom-scaled line width.
                pdf.SetFillColor(col.R / 255.0, col.G / 255.0, col.B / 255.0, col.A / 255.0);
                pdf.SetLineWidth(0.6 * zoom);// this is normally 0.6 but scale down if zoomed text...
              }

              // The 1x1 bitmap exists only to supply a Graphics for measuring.
              using (Bitmap bmp = new Bitmap(1, 1))
              {
                const double scale = 6.0;
                // Raising the resolution sixfold gives finer measurements. For example, 96 dpi
                // becomes 576, and each rectangle is divided by scale afterwards.
                double resolution = bmp.VerticalResolution * scale;
                bmp.SetResolution((int)resolution, (int)resolution);

                using var g = Graphics.FromImage(bmp);

                // The measuring origin is x, y rounded to whole units, so the marks are placed
                // relative to this point rather than the exact one.
                int xx = (int)Math.Round(x);
                int yy = (int)Math.Round(y);
                if (svg_line != null)
                {
                  // With no bar or forcing markers, the whole string is emitted as one text
                  // element using the caller's anchor and baseline.
                  if (before_indices.Count < 1 && forcing0_indices.Count < 1 && forcing1_indices.Count < 1)
                  {
                    svg_line.AppendLine(string.Format(SharedResources.NumberFormat, "<text x=\"{0:G}\" y=\"{1:G}\" {2}{3}dominant-baseline=\"{4}\" fill=\"{5}\"{6}>{7}</text>", x * SharedResources.ExportScaleX, y * SharedResources.ExportScaleX, svg_font, svg_anchor, svg_baseline, DisplayList.SvgColor(col), svg_transform, DisplayList.SvgEncode(text)));
                  }
                  else
                  {
                    // Each character becomes its own text element, positioned at its measured left
                    // edge. The anchor is cleared so that x means the character's start. All
                    // characters keep the original y.
                    svg_anchor = "";
                    // If necessary strip out the '_' & '|' characters and make our own text tags for them individually
                    // So we can match the locations to the coordinates we have calculated below
                    for (int c = 0; c < text.Length; c++)
                    {
                      String strChar1 = text.Substring(c, 1);
                      RectangleF cr1 = get_string_dims(g, text, font, xx, yy, string_format, max_height, c, c);
                      // Measured offsets from the origin are divided by scale while the origin
                      // stays fixed. For example, with xx=100 and a left edge of 160, the result
                      // is 100+60/6=110.
                      cr1 = new RectangleD(xx + (cr1.Left - xx) / scale, yy + (cr1.Top - yy) / scale, cr1.Width / scale, cr1.Height / scale).ToRectangleF();
                      svg_line.AppendLine(string.Format(SharedResources.NumberFormat, "<text x=\"{0:G}\" y=\"{1:G}\" {2}{3}dominant-baseline=\"{4}\" fill=\"{5}\"{6}>{7}</text>", cr1.X * SharedResources.ExportScaleX, y * SharedResources.ExportScaleX, svg_font, svg_anchor, svg_baseline, DisplayList.SvgColor(col), svg_transform, DisplayList.SvgEncode(strChar1)));
                    }
                  }
                }

                // Process text replacement identifiers inserting graphics where appropiate

                // GS line options 1 & 2

                if (before_indices.Count > 0)
                {
                  for (int before_index_index = 0; before_index_index < before_indices.Count; before_index_index++)
                  {
                    int start_i = before_indices[before_index_index];
                    int end_i = before_dimensions[before_index_index] - 1;
                    // Ranges that are empty, reversed or run past the text are skipped without
                    // drawing.
                    if (start_i <= end_i && text.Length > start_i && text.Length > end_i)
                    {
                      RectangleF rin = get_string_dims(g, text, font, xx, yy, string_format, max_height, start_i, end_i);
                      rin = new RectangleD(xx + (rin.Left - xx) / scale, yy + (rin.Top - yy) / scale, rin.Width / scale, rin.Height / scale).ToRectangleF();
                      // offset a bit upwards
                      double off_setter = rin.Height * (1.3 + 0.333 * after_indices[before_index_index]);
                      PointF[] ps = new PointF[2] { new PointD(rin.X, rin.Y - off_setter / 2).ToPointF(), new PointD(rin.X + rin.Width, rin.Y - off_setter / 2).ToPointF() };
                      // The points are transformed in place, so the PDF and SVG lines below use
                      // the final coordinates.
                      o_matrix.TransformPoints(ps);

                      if (pdf != null)
                      {
                        pdf.DrawLine(ps[0].X, ps[0].Y, ps[1].X, ps[1].Y);
                      }
                      if (svg_line != null)
                      {
                        // Marks are appended to SharedResources.SVG rather than svg_line, but only
                        // when svg_line is non-null.
                        SharedResources.SVG.AppendLine(string.Format(SharedResources.NumberFormat, "<line x1=\"{0}\" y1=\"{1}\" x2=\"{2}\" y2=\"{3}\" stroke=\"{4}\" />", ps[0].X * SharedResources.ExportScaleX, ps[0].Y * SharedResources.ExportScaleX, ps[1].X * SharedResources.ExportScaleX, ps[1].Y * SharedResources.ExportScaleX, DisplayList.SvgColor(col)));
                      }
                    }
                  }
                }

                // GS forcing 0 line

                if (forcing0_indices.Count > 0)
                {
                  for (int forcing0_index = 0; forcing0_index < forcing0_indices.Count; forcing0_index++)
                  {
                    int start_i = forcing0_indices[forcing0_index];
                    // Only the start index is checked against the text length, and a single
                    // character is measured.
                    if (text.Length > start_i)
                    {
                      // forcing 0 could be handed with before - dimension I guess but at the mo we just handle the start index
                      RectangleF rin = get_string_dims(g, text, font, xx, yy, string_format, max_height, start_i, start_i);
                      rin = new RectangleD(xx + (rin.Left - xx) / scale, yy + (rin.Top - yy) / scale, rin.Width / scale, rin.Height / scale).ToRectangleF();
                      // For a 6-wide, 10-high character, height_off is 8 and width_off is 9.6.
                      double mid_x = rin.X + rin.Width / 2f;
                      double height_off = rin.Height * 0.8;
                      double width_off = rin.Width * 1.6;

                      // This forms a vertical stroke from Y-4 to Y+4 plus two side strokes from
                      // (mid∓4.8, Y-1.33) meeting it at its Y-4 end, making an arrowhead there.
                      PointF[] ps = new PointF[6] { new PointD(mid_x, rin.Y - height_off / 2).ToPointF(),
                          new PointD(mid_x, rin.Y + height_off / 2).ToPointF(),
                          new PointD(mid_x - (width_off / 2), rin.Y - height_off / 6).ToPointF(),
                          new PointD(mid_x, rin.Y - height_off / 2).ToPointF(),
                          new PointD(mid_x + (width_off / 2), rin.Y - height_off / 6).ToPointF(),
                          new PointD(mid_x, rin.Y - height_off / 2).ToPointF()
                        };
                      o_matrix.TransformPoints(ps);

                      if (pdf != null)
                      {
                        // Each DrawLine uses one consecutive point pair: 0–1 is the stem, and 2–3
                        // and 4–5 are the two side strokes.
                        pdf.DrawLine(ps[0].X, ps[0].Y, ps[1].X, ps[1].Y);
                        pdf.DrawLine(ps[2].X, ps[2].Y, ps[3].X, ps[3].Y);
                        pdf.DrawLine(ps[4].X, ps[4].Y, ps[5].X, ps[5].Y);
                      }
                      if (svg_line != null)
                      {
                        // These three elements mirror the three PDF lines, pair for pair.
                        SharedResources.SVG.AppendLine(string.Format(SharedResources.NumberFormat, "<line x1=\"{0}\" y1=\"{1}\" x2=\"{2}\" y2=\"{3}\" stroke=\"{4}\" />", ps[0].X * SharedResources.ExportScaleX, ps[0].Y * SharedResources.ExportScaleX, ps[1].X * SharedResources.ExportScaleX, ps[1].Y * SharedResources.ExportScaleX, DisplayList.SvgColor(col)));
                        SharedResources.SVG.AppendLine(string.Format(SharedResources.NumberFormat, "<line x1=\"{0}\" y1=\"{1}\" x2=\"{2}\" y2=\"{3}\" stroke=\"{4}\" />", ps[2].X * SharedResources.ExportScaleX, ps[2].Y * SharedResources.ExportScaleX, ps[3].X * SharedResources.ExportScaleX, ps[3].Y * SharedResources.ExportScaleX, DisplayList.SvgColor(col)));
                        SharedResources.SVG.AppendLine(string.Format(SharedResources.NumberFormat, "<line x1=\"{0}\" y1=\"{1}\" x2=\"{2}\" y2=\"{3}\" stroke=\"{4}\" />", ps[4].X * SharedResources.ExportScaleX, ps[4].Y * SharedResources.ExportScaleX, ps[5].X * SharedResources.ExportScaleX, ps[5].Y * SharedResources.ExportScaleX, DisplayList.SvgColor(col)));
                      }
                    }
                  }
                }//done forcing0 lines

                // GS forcing 1 line
                if (forcing1_indices.Count > 0)
                {
                  for (int forcing1_index = 0; forcing1_index < forcing1_indices.Count; forcing1_index++)
                  {
                    int start_i = forcing1_indices[forcing1_index];
                    if (text.Length > start_i)
                    {
                      // Forcing 1 could be handled with before - dimension I guess but at the mo we just handle the start index
                      RectangleF rin = get_string_dims(g, text, font, xx, yy, string_format, max_height, start_i, start_i);
                      rin = new RectangleD(xx + (rin.Left - xx) / scale, yy + (rin.Top - yy) / scale, rin.Width / scale, rin.Height / scale).ToRectangleF();
                      double mid_x = rin.X + rin.Width / 2f;
                      double height_off = rin.Height * 0.8;
                      double width_off = rin.Width * 1.6;

                      // This mirrors the forcing 0 shape. The side strokes start at Y+height_off/6
                      // and meet the stem at its Y+height_off/2 end, so the arrowhead sits at the
                      // opposite end.
                      PointF[] ps = new PointF[6] { new PointD(mid_x, rin.Y - height_off / 2).ToPointF(),
                          new PointD(mid_x, rin.Y + height_off / 2).ToPointF(),
                          new PointD(mid_x - (width_off / 2), rin.Y + height_off / 6).ToPointF(),
                          new PointD(mid_x, rin.Y + height_off / 2).ToPointF(),
                          new PointD(mid_x + (width_off / 2), rin.Y + height_off / 6).ToPointF(),
                          new PointD(mid_x, rin.Y + height_off / 2).ToPointF()
                        };
                      o_matrix.TransformPoints(ps);

                      if (pdf != null)
                      {
                        // The same three point pairs as in forcing 0 drive the PDF lines.
                        pdf.DrawLine(ps[0].X, ps[0].Y, ps[1].X, ps[1].Y);// the centre up line
                        pdf.DrawLine(ps[2].X, ps[2].Y, ps[3].X, ps[3].Y);// the left part down line
                        pdf.DrawLine(ps[4].X, ps[4].Y, ps[5].X, ps[5].Y);// the right part down line
                      }
                      if (svg_line != null)
                      {
                        // The forcing 1 marks go to SharedResources.SVG as well, pairing points
                        // exactly as the PDF lines do.
                        SharedResources.SVG.AppendLine(string.Format(SharedResources.NumberFormat, "<line x1=\"{0}\" y1=\"{1}\" x2=\"{2}\" y2=\"{3}\" stroke=\"{4}\" />", ps[0].X * SharedResources.ExportScaleX, ps[0].Y * SharedResources.ExportScaleX, ps[1].X * SharedResources.ExportScaleX, ps[1].Y * SharedResources.ExportScaleX, DisplayList.SvgColor(col)));
                        SharedResources.SVG.AppendLine(string.Format(SharedResources.NumberFormat, "<line x1=\"{0}\" y1=\"{1}\" x2=\"{2}\" y2=\"{3}\" stroke=\"{4}\" />", ps[2].X * SharedResources.ExportScaleX, ps[2].Y * SharedResources.ExportScaleX, ps[3].X * SharedResources.ExportScaleX, ps[3].Y * SharedResources.ExportScaleX, DisplayList.SvgColor(col)));
                        SharedResources.SVG.AppendLine(string.Format(SharedResources.NumberFormat, "<line x1=\"{0}\" y1=\"{1}\" x2=\"{2}\" y2=\"{3}\" stroke=\"{4}\" />", ps[4].X * SharedResources.ExportScaleX, ps[4].Y * SharedResources.ExportScaleX, ps[5].X * SharedResources.ExportScaleX, ps[5].Y * SharedResources.ExportScaleX, DisplayList.SvgColor(col)));
                      }
                    }
                  }
                }// done forcing1 lines
              }// done using

              // Graphics state is reset once after all marks, so the colour and line width set
              // earlier do not carry over to later PDF drawing.
              if (pdf != null)
              {
                pdf.ResetGraphics();
              }
            }
            catch
            {
            }
          }


          /// <summary>
          /// Returns true only for a non-null, non-empty string that still has characters after all
          /// spaces and tabs are removed. Other whitespace, such as newlines, counts as visible.
          /// </summary>
          private static bool has_visible_text(string str)
          {
            try
            {
              if (!string.IsNullOrEmpty(str))
              {
                // Only the space and tab characters are removed before the length test.
                String stripped = str.Replace(" ", "").Replace("\t", "");
                return stripped.Length > 0;
              }
            }
            catch
            {
            }
            // This covers null, empty and all-space-or-tab input, as well as any exception caught
            // above.
            return false;
          }
        }
      }
    }
  }
}
