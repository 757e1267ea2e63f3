/*
 * Draws text for component graphics, either onto a GDI+ Graphics or into
 * SharedResources.RenderContext when that is set, and routes PDF and SVG text output to
 * draw_grafcet_text. DrawString gets the font from SharedResources and maps the alignment enums to
 * a StringFormat. For box text it shrinks or truncates the string until it fits the box. Otherwise
 * it may install a mirroring or scaling transform and pass measured per-character widths to
 * DrawStringSpaced, which fits the string to width w. DrawGrafcetString removes inline markers,
 * draws the text, then measures character positions with get_string_dims to add overlines, arrow
 * marks and red underlines. Most of the drawing methods catch and discard exceptions, so bad input
 * draws nothing rather than failing.
 */
namespace FTLib
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Collections;
	using System.Collections.Generic;
	using System.Text;
	using FTCharacterMap = FTLib.StringUtil;

	public partial class FTComponent : FTObject, System.Collections.IEnumerable
	{
		public partial class ComponentGraphics
		{
			public partial class GraphicsLayer
			{
				public partial struct GraphicPrimitive
				{
					/// <summary>
					/// Fits text to width w by adding or removing a uniform gap between characters;
					/// char_widths must hold at least one entry per character, and scale only
					/// affects the starting offset of centred text.
					/// </summary>
					private static void DrawStringSpaced(Graphics e, SolidBrush brush, double x1, double y1, double w, _f354f_ h_align, string text, Font drawFont, StringFormat format, double[] char_widths, double scale)
					{
						try
						{
							if (drawFont.Size < 0.1)
								return;
							int i;
							int len = text.Length;
							double draw_pos = x1;

							double full_len = char_widths[0];
							for (i = 1; i < len; ++i)
								full_len += char_widths[i];

							double delta;
							// The overflow is spread over len + 1 gaps. For example, widths
							// summing to 100 with w = 90 and len = 9 give delta = 10 / 10 = 1, so
							// each step advances one unit less than the character width; a
							// negative delta spreads the characters apart.
							delta = (full_len - w) / (len + 1);
							// When an SVG export is active, negative gaps are clamped to zero, so
							// text there is only compressed, never spread.
							if (delta <= 0 && SharedResources.SVG != null)
								delta = 0;

							// If the total adjustment is under one unit, or the text has
							// right-to-left characters, the string is drawn in one call so the
							// text engine keeps its own shaping and direction.
							if (Math.Abs(delta * len) < 1 || FTCharacterMap.IsAnyCharacterRightToLeft(text))
							{
								if (SharedResources.RenderContext != null)
									SharedResources.RenderContext.AddText(text, drawFont, brush, (float)draw_pos, (float)y1, format, e.Transform);
								else
									e.DrawString(text, drawFont, brush, (float)draw_pos, (float)y1, format);
							}
							else
							{
								if (h_align == _f354f_.Left)
								{
									for (i = 0; i < len; ++i)
									{
										if (SharedResources.RenderContext != null)
											SharedResources.RenderContext.AddText(text.Substring(i, 1), drawFont, brush, (float)draw_pos, (float)y1, format, e.Transform);
										else
											e.DrawString(text.Substring(i, 1), drawFont, brush, (float)draw_pos, (float)y1, format);
										draw_pos += char_widths[i] - delta;
									}
								}
								else if (h_align == _f354f_.Right)
								{
									// The format arrives from DrawString with Far alignment, so
									// each character ends at draw_pos and placement runs from the
									// last character leftwards.
									for (i = len - 1; i >= 0; --i)
									{
										if (SharedResources.RenderContext != null)
											SharedResources.RenderContext.AddText(text.Substring(i, 1), drawFont, brush, (float)draw_pos, (float)y1, format, e.Transform);
										else
											e.DrawString(text.Substring(i, 1), drawFont, brush, (float)draw_pos, (float)y1, format);
										draw_pos -= char_widths[i] - delta;
									}
								}
								else	// center
								{
									// Moves the start left by half the scaled full length and
									// right by half the scaled first width, so that the first
									// character's centre is placed. For example, widths [10, 20]
									// at scale 1 start at x1 - 15 + 5 = x1 - 10.
									draw_pos -= Math.Abs(full_len * scale) / 2 - char_widths[0] / 2 * scale;
									for (i = 0; i < len; ++i)
									{
										if (SharedResources.RenderContext != null)
											SharedResources.RenderContext.AddText(text.Substring(i, 1), drawFont, brush, (float)draw_pos, (float)y1, format, e.Transform);
										else
											e.DrawString(text.Substring(i, 1), drawFont, brush, (float)draw_pos, (float)y1, format);
										// With Center alignment each character is positioned by
										// its centre, so the step is the average of adjacent
										// widths minus the gap; for [10, 20] the second centre
										// lands at x1 - 10 + 15 = x1 + 5.
										if (i < len - 1)
											draw_pos += (char_widths[i] + char_widths[i + 1]) / 2 - delta;
									}
								}
							}
						}
						catch { }
					}
					/// <summary>
					/// Draws a string either fitted into a w by h box (is_boxtext) or spaced to
					/// width w at (x1, y1). A negative w mirrors the text horizontally and a
					/// negative height flips it vertically.
					/// </summary>
					public static void DrawString(Graphics e, System.Drawing.Drawing2D.Matrix myMatrix, SolidBrush brush, double x1, double y1, double w, double h, string font_name, double height, _f354f_ h_align, _f3550_ v_align, FontStyle attribs, string text, bool is_boxtext, bool ldots)
					{
						// Nothing is drawn while _f32bc_ is set.
						if (_f32bc_)
							return;

						if (FTCompare.IsEqual(height, 0) || FTCompare.IsEqual(w, 0) || FTCompare.IsEqual(h, 0) || text == null)
							return;

						float yvert_flip = 1;		// used to flip the characters upside down to make them look proper
						// A negative height means the characters must be drawn upside down. The
						// magnitude is used for the font and the sign becomes a y scale of -1.
						if (height < 0)
						{
							height = -height;
							yvert_flip = -1;
						}

						try
						{
							Font drawFont = SharedResources.GetFont(e, font_name, height, attribs);

							StringFormat format = new StringFormat();
							if (FTCharacterMap.IsAnyCharacterRightToLeft(text))
								format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;

							if (h_align == _f354f_.Left)
								format.Alignment = StringAlignment.Near;
							else if (h_align == _f354f_.Right)
								format.Alignment = StringAlignment.Far;
							else
								format.Alignment = StringAlignment.Center;

							if (v_align == _f3550_.Top)
								format.LineAlignment = StringAlignment.Near;
							else if (v_align == _f3550_.Bottom)
								format.LineAlignment = StringAlignment.Far;
							else
								format.LineAlignment = StringAlignment.Center;

							// Box text is measured against a layout 10 times larger than the box,
							// which allows wrapping, and the loop ends once the measured size fits
							// or the font reaches 0.5.
							if (is_boxtext)
							{
								double zoom_height = drawFont.Size;
								SizeF sz = new SizeF((float)Math.Abs(w) * 10, (float)Math.Abs(h) * 10);
								while (true)
								{
									SizeF str_sz = e.MeasureString(text, drawFont, sz, format);
									// Without ldots, the font shrinks by 0.5 per pass whenever the
									// text is too wide or too tall.
									if (!ldots)
									{
										if (str_sz.Width > w || str_sz.Height > h)
										{
											if (drawFont.Size <= 0.5)
												break;

											drawFont = SharedResources.GetFont(e, font_name, zoom_height -= 0.5, attribs);
										}
										else
											break;
									}
									else if (str_sz.Height > h)
									{
										if (drawFont.Size <= 0.5)
											break;

										// With ldots only excess height shrinks the font; excess
										// width is handled by truncation below.
										drawFont = SharedResources.GetFont(e, font_name, zoom_height -= 0.5, attribs);
									}
									else if (text != null && text.Length >= 4 && str_sz.Width > w)
										text = text.Remove(text.Length - 4) + "...";
									else
										break;
								}

								// in the case we have to draw boxtext we have to round first since
								// the width and height of the rect are floored on export. in the case
								// where the width is too much (box too small) the value is rounded
								// down and the text will not be shown.
								e.DrawString(text, drawFont, brush, (RectangleF)new Rectangle((int)Math.Round(x1), (int)Math.Round(y1), (int)Math.Round(w), (int)Math.Round(h)), format);
							}
							else
							{
								// Trailing spaces must count in measurements so that the
								// per-character widths add up to the full drawn length.
								format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
								SizeF sz = new SizeF((float)Math.Abs(w) * 10, (float)Math.Abs(h) * 10);

								SizeF str_sz = e.MeasureString(text, drawFont);
								System.Drawing.Drawing2D.GraphicsState graphics_state = null;
								bool is_local_copy = false;

								// trying to make all FTLib graphical strings the same size,
								// regardless of what the space character width on the current
								// system font.
								double sign_multiplier = Math.Sign(w / str_sz.Width);
								// The sign of w / width mirrors the text when w is negative, and
								// LineWidthFactor stretches it horizontally. For example, a factor
								// of 2 with a positive w gives a multiplier of 2.
								if (!FTCompare.IsEqual(SharedResources.LineWidthFactor, 1))
									sign_multiplier *= SharedResources.LineWidthFactor;
								if (!FTCompare.IsEqual(sign_multiplier, 1) || !FTCompare.IsEqual(yvert_flip, 1))
								{
									System.Drawing.Drawing2D.Matrix oVerticalFVFlipRotMatrix;
									if (myMatrix == null)
									{
										oVerticalFVFlipRotMatrix = new System.Drawing.Drawing2D.Matrix();
										is_local_copy = true;
									}
									else
										oVerticalFVFlipRotMatrix = myMatrix.Clone();

									// Flip the horizontal width of a string if the rectangle width (w)
									// is negative.
									sign_multiplier = Math.Sign(w / str_sz.Width);
									if (!FTCompare.IsEqual(SharedResources.LineWidthFactor, 1))
										sign_multiplier *= SharedResources.LineWidthFactor;

									// The prepended translate, scale, translate sequence scales
									// about the anchor point (x1, y1), so the flipped or stretched
									// text stays in place instead of moving toward the origin.
									oVerticalFVFlipRotMatrix.Translate((float)(x1 * SharedResources.ExportScaleX), (float)(y1 * SharedResources.ExportScaleX), System.Drawing.Drawing2D.MatrixOrder.Prepend);
									oVerticalFVFlipRotMatrix.Scale((float)sign_multiplier, yvert_flip, System.Drawing.Drawing2D.MatrixOrder.Prepend);
									oVerticalFVFlipRotMatrix.Translate((float)(-x1 * SharedResources.ExportScaleX), (float)(-y1 * SharedResources.ExportScaleX), System.Drawing.Drawing2D.MatrixOrder.Prepend);

									// The prior graphics state is saved only when no caller matrix
									// exists; otherwise the finally block puts myMatrix back.
									if (is_local_copy)
										graphics_state = e.Save();
									e.Transform = oVerticalFVFlipRotMatrix;
								}

								try
								{
									// GetTextScale supplies the per-character widths and the pixel
									// scale that DrawStringSpaced uses for placement.
									double pixel_scale = GetTextScale(e, w, h_align, text, drawFont, format, sz, sign_multiplier, out double[] char_widths);

									// The transform already multiplies x by LineWidthFactor, so w
									// and every width are divided by it to avoid applying it
									// twice; for example, w = 100 with factor 2 becomes 50. The
									// centring scale is then fixed at 0.9.
									if (!FTCompare.IsEqual(SharedResources.LineWidthFactor, 1))
									{
										w /= SharedResources.LineWidthFactor;
										for (int i = 0; i < char_widths.Length; ++i)
											char_widths[i] /= SharedResources.LineWidthFactor;

										DrawStringSpaced(e, brush, x1, y1, w, h_align, text, drawFont, format, char_widths, 0.9);
									}
									else
										DrawStringSpaced(e, brush, x1, y1, w, h_align, text, drawFont, format, char_widths, pixel_scale);
								}
								finally
								{
									// Restoring here, even after an exception, keeps the caller's
									// Graphics transform unchanged for later primitives.
									if (graphics_state != null)
										e.Restore(graphics_state);
									else if (myMatrix != null)
										e.Transform = myMatrix;
								}
							}
						}
						catch { }
					}
					/// <summary>
					/// Draws grafcet text whose inline markers request overlines, point marks, node
					/// marks or red underlines; the marks are added after the text is drawn.
					/// </summary>
					public static void DrawGrafcetString(Graphics e, string text, Font font, SolidBrush brush, int x, int y, StringFormat string_format)
					{
						try
						{
							// parse the marker ranges first and remove the markers from the string
							double zoom_height = font.Height;

							// These three lists run in parallel: entry a overlines the characters
							// from invert_range_a[a] to invert_range_b[a] - 1, at a height level
							// given by invert_range_c[a].
							List<int> invert_range_a = new List<int>();
							List<int> invert_range_b = new List<int>();
							List<int> invert_range_c = new List<int>();

							List<int> invert_range_point = new List<int>();
							List<int> invert_range_node = new List<int>();
							List<int> invert_range_life_ringer = new List<int>();

							try
							{
								// If parsing throws, the original text is used and whatever
								// markers were collected up to that point still apply.
								text = parse_grafcet_text(text, invert_range_a, invert_range_b, invert_range_c, invert_range_point, invert_range_node, invert_range_life_ringer);
							}
							catch { }

							// Text without marks is drawn in one call; marked text is drawn one
							// character at a time at measured positions, so that marks and glyphs
							// line up.
							if (invert_range_a.Count < 1 && invert_range_point.Count < 1 && invert_range_node.Count < 1 && invert_range_life_ringer.Count < 1)
								e.DrawString(text, font, invert_range_life_ringer.Count < 1 ? brush : SharedResources.GetBrush(Color.Red), x, y, string_format);
							else
							{
								StringFormat p_sf = new StringFormat(string_format);
								p_sf.Alignment = StringAlignment.Near;

								// Each character is drawn left-aligned at its measured X less one
								// eighth of the font height.
								for (int k = 0; k < text.Length; ++k)	// draw the characters one by one to avoid clipping at string ends (probably some sort of italics, overdraw anomaly)
								{
									string one_char = text.Substring(k, 1);
									RectangleF rect2 = get_string_dims(e, text, font, x, y, string_format, zoom_height, k, k);
									e.DrawString(one_char, font,
									  invert_range_life_ringer.Count < 1 ? brush : SharedResources.GetBrush(Color.Red), (int)(rect2.X - zoom_height / 8), y, p_sf);
								}
							}
							// Any underline marker turns the text and every mark red; the pen
							// width follows the font height and the ratio of the device DPI to
							// ReferenceDpi.
							Pen p = SharedResources.GetPen(invert_range_life_ringer.Count < 1 ? brush.Color : Color.Red, zoom_height / 12 * e.DpiX / ReferenceDpi);
							if (invert_range_a.Count > 0)
							{
								for (int a = 0; a < invert_range_a.Count; ++a)
								{
									int beg = invert_range_a[a];
									int end = invert_range_b[a] - 1;
									// Ranges that are empty or extend past the cleaned text are
									// skipped.
									if (beg <= end && text.Length > beg && text.Length > end)
									{
										RectangleF rect = get_string_dims(e, text, font, x, y, string_format, zoom_height, beg, end);
										// The overline rises with the level in invert_range_c. At
										// level 0 the line is drawn 0.65 character heights above
										// rect.Y, and at level 1 it is drawn about 0.82 heights
										// above.
										double line_height = rect.Height * (1.3 + 0.333 * invert_range_c[a]);
										e.DrawLine(p, new PointD((double)rect.X, rect.Y - line_height / 2).ToPointF(), new PointD(rect.X + rect.Width, rect.Y - line_height / 2).ToPointF());
									}
								}
							}
							if (invert_range_point.Count > 0)
							{
								for (int a = 0; a < invert_range_point.Count; ++a)
								{
									int pos = invert_range_point[a];
									if (text.Length > pos)
									{
										RectangleF rect = get_string_dims(e, text, font, x, y, string_format, zoom_height, pos, pos);
										double circle_x = rect.X + rect.Width / 2.0;
										double circle_height = rect.Height * 0.8;
										double circle_width = rect.Width * 1.6;
										// A vertical stroke through the character centre with two
										// diagonals meeting at its top draws an upward arrow over
										// the character.
										e.DrawLine(p, new PointD(circle_x, rect.Y - circle_height / 2.0).ToPointF(), new PointD(circle_x, rect.Y + circle_height / 2.0).ToPointF());
										e.DrawLine(p, new PointD(circle_x - circle_width / 2, rect.Y - circle_height / 6).ToPointF(), new PointD(circle_x, rect.Y - circle_height / 2).ToPointF());
										e.DrawLine(p, new PointD(circle_x + circle_width / 2, rect.Y - circle_height / 6).ToPointF(), new PointD(circle_x, rect.Y - circle_height / 2).ToPointF());
									}
								}
							}
							if (invert_range_node.Count > 0)
							{
								for (int a = 0; a < invert_range_node.Count; ++a)
								{
									int pos = invert_range_node[a];
									if (text.Length > pos)
									{
										RectangleF rect = get_string_dims(e, text, font, x, y, string_format, zoom_height, pos, pos);
										double circle_x = rect.X + rect.Width / 2.0;
										double circle_height = rect.Height * 0.8;
										double circle_width = rect.Width * 1.6;
										e.DrawLine(p, new PointD(circle_x, rect.Y - circle_height / 2.0).ToPointF(), new PointD(circle_x, rect.Y + circle_height / 2.0).ToPointF());
										// The node mark mirrors the point mark, with the diagonals
										// meeting at the bottom, so the arrow points down.
										e.DrawLine(p, new PointD(circle_x - circle_width / 2, rect.Y + circle_height / 6).ToPointF(), new PointD(circle_x, rect.Y + circle_height / 2).ToPointF());
										e.DrawLine(p, new PointD(circle_x + circle_width / 2, rect.Y + circle_height / 6).ToPointF(), new PointD(circle_x, rect.Y + circle_height / 2).ToPointF());
									}
								}
							}
							if (invert_range_life_ringer.Count > 0)
							{
								for (int a = 0; a < invert_range_life_ringer.Count; ++a)
								{
									int beg = invert_range_life_ringer[a];
									if (text.Length > beg)
									{
										RectangleF rect = get_string_dims(e, text, font, x, y, string_format, zoom_height, beg, beg);
										double line_height = rect.Height * 1.3;
										// The red underline sits 0.65 character heights below
										// rect.Y and uses its own pen, which is one unit thicker
										// and not DPI-scaled.
										e.DrawLine(SharedResources.GetPen(Color.Red, zoom_height / 12 + 1), new PointD((double)rect.X, rect.Y + line_height / 2).ToPointF(), new PointD(rect.X + rect.Width, rect.Y + line_height / 2).ToPointF());
									}
								}
							}
						}
						catch { }
					}
					/// <summary>
					/// Returns the bounds of characters beg through end_pos as if the string were
					/// laid out at (x, y) with string_format's alignment. If measuring fails it
					/// returns an empty rectangle, and the caller's graphics state is always
					/// restored.
					/// </summary>
					private static RectangleF get_string_dims(Graphics e, string text, Font font, int x, int y, StringFormat string_format, double zoom, int beg, int end_pos)
					{
						System.Drawing.Drawing2D.GraphicsState state = e.Save();

						RectangleF rect;
						try
						{
							// We have to also pass the string_format to the following code in
							// order to support not only Alignment = near, regardless of
							// what the string_format wants.
							StringFormat sf = new StringFormat(string_format);

							// We need to use a CharacterRange for beg..end_pos AND one
							// for the string at once, since the LineAlignment shifts the
							// string, not the character dimension rectangle
							CharacterRange[] ranges = new CharacterRange[]{
							new CharacterRange(beg, end_pos - beg + 1),
							new CharacterRange(0, text.Length)
					};
							sf.SetMeasurableCharacterRanges(ranges);

							sf.Alignment = string_format.Alignment;
							sf.LineAlignment = string_format.LineAlignment;

							// Measuring happens under an identity transform, so the result is in
							// untransformed coordinates whatever transform the caller has set.
							e.Transform = new System.Drawing.Drawing2D.Matrix();
							// The layout box is square with side 20 * zoom * text length, large
							// enough that no wrapping occurs, and the offsets below remove its
							// size again.
							RectangleD layout_rect = new RectangleD(x, y, 20 * zoom * text.Length, 20 * zoom * text.Length);
							RectangleF layout_rectangle = layout_rect.ToRectangleF();
							Region[] regions = e.MeasureCharacterRanges(text, font, layout_rectangle, sf);
							rect = regions[0].GetBounds(e);		// we only want this range
							RectangleF str_rect = regions[1].GetBounds(e);
							// Far alignment puts the text at the right edge of the box, so
							// shifting by the full width makes it end at x; Center shifts by half
							// the width, and LineAlignment is handled the same way vertically.
							if (string_format.Alignment == StringAlignment.Far)
								rect.Offset(-layout_rectangle.Width, 0);
							if (string_format.Alignment == StringAlignment.Center)
								rect.Offset(-layout_rectangle.Width / 2, 0);
							// Moves the rectangle down by half the height of the whole string's
							// line.
							rect.Offset(0, str_rect.Height / 2);
							if (string_format.LineAlignment == StringAlignment.Far)
								rect.Offset(0, -layout_rectangle.Height);
							if (string_format.LineAlignment == StringAlignment.Center)
								rect.Offset(0, -layout_rectangle.Height / 2);
						}
						catch
						{
							rect = new RectangleF();
						}
						e.Restore(state);
						return rect;
					}
					/// <summary>
					/// Forwards to draw_grafcet_text with only the PDF target set and no font
					/// family, SVG id, class or style.
					/// </summary>
					public static void DrawPdfString(FTPDFlib.FTPdfDoc pdf, string text, Font font, System.Drawing.Color col, double x, double y, int x_offset, int y_offset, StringFormat string_format, double rotation, System.Drawing.Drawing2D.Matrix o_matrix)
					{
						draw_grafcet_text(pdf, null, text, font, null, col, x, y, x_offset, y_offset, null, null, string_format, rotation, null, o_matrix);
					}

					public static void DrawSvgString(StringBuilder svg_line, string text, Font font, string font_family, System.Drawing.Color col, double x, double y, string svg_id, string svg_class, StringFormat string_format, double rotation, string svg_style, System.Drawing.Drawing2D.Matrix o_matrix)
					{
						// Forwards to draw_grafcet_text with only the SVG target set and zero
						// offsets.
						draw_grafcet_text(null, svg_line, text, font, font_family, col, x, y, 0, 0, svg_id, svg_class, string_format, rotation, svg_style, o_matrix);
					}
				}
			}
		}
	}
}
