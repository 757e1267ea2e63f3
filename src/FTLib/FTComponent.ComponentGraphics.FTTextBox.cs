/*
 * Gives the nested text-box graphics type a copy operation, a bounding-box measurement and a short
 * Draw overload. Clone makes a memberwise copy. When asked, it also gives the copy its own arrays
 * and cloned settings objects, so edits to one box do not reach the other. _f35c5_ measures the
 * text lines with GDI+, using either the reference device's Graphics or a shared bitmap created on
 * demand. It then places the resulting rectangle around the anchor point according to the
 * alignment and the sign of height. Draw forwards to a fuller overload with the shared standard
 * line width.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace FTLib
{
	public partial class FTComponent
	{
		public partial class ComponentGraphics
		{
			public partial class FTTextBox
			{
				/// <summary>
				/// Without copy_text_strings the result shares every reference-type field with the
				/// source, so changing an array element in one box changes it in the other.
				/// </summary>
				public FTTextBox Clone(bool copy_text_strings = false)
				{
					var gfttb = (FTTextBox)MemberwiseClone();
					if (copy_text_strings)
					{
						// The copy starts with _f35af_ cleared instead of sharing the source's
						// value.
						gfttb._f35af_ = null;
						gfttb.font_name = font_name;
						if (lines != null)
						{
							// The elements are immutable strings, so copying the references into a
							// new array is enough to make the two arrays independent.
							gfttb.lines = new string[lines.Length];
							for (var cnt = 0; cnt < lines.Length; cnt++)
								gfttb.lines[cnt] = lines[cnt];
						}
						// attributeIds and attributeIdLists are only copied inside this branch, so
						// when variableLines is null they stay shared with the source.
						if (variableLines != null)
						{
							gfttb.variableLines = new string[variableLines.Length];
							for (var cnt = 0; cnt < variableLines.Length; cnt++)
								gfttb.variableLines[cnt] = variableLines[cnt];

							// added Jul 31, 2023
							if (attributeIds != null)
							{
								gfttb.attributeIds = new long[attributeIds.Length];
								for (var cnt = 0; cnt < attributeIds.Length; cnt++)
									gfttb.attributeIds[cnt] = attributeIds[cnt];
							}
							if (attributeIdLists != null)
							{
								// The jagged array is copied row by row; a null row stays null in
								// the copy because new array elements default to null.
								gfttb.attributeIdLists = new long[attributeIdLists.Length][];
								for (var cnt = 0; cnt < attributeIdLists.Length; cnt++)
								{
									if (attributeIdLists[cnt] != null)
									{
										gfttb.attributeIdLists[cnt] = new long[attributeIdLists[cnt].Length];
										for (var cnt2 = 0; cnt2 < attributeIdLists[cnt].Length; cnt2++)
											gfttb.attributeIdLists[cnt][cnt2] = attributeIdLists[cnt][cnt2];
									}
								}
							}
						}
						if (displayLines != null)
						{
							gfttb.displayLines = new string[displayLines.Length];
							for (var cnt = 0; cnt < displayLines.Length; cnt++)
								gfttb.displayLines[cnt] = displayLines[cnt];
						}

						if (PartsListSettings != null)
							gfttb.PartsListSettings = PartsListSettings.Clone();

						if (TerminalAssignmentDiagram != null)
							gfttb.TerminalAssignmentDiagram = TerminalAssignmentDiagram.Clone();

						if (CableMap != null)
							gfttb.CableMap = CableMap.Clone();

						if (CableList != null)
							gfttb.CableList = CableList.Clone();

						if (ConnectionList != null)
							gfttb.ConnectionList = ConnectionList.Clone();

						if (SwitchingElementsTable != null)
							gfttb.SwitchingElementsTable = SwitchingElementsTable.Clone();

						if (_f35ae_ != null)
							gfttb._f35ae_ = _f35ae_.Clone();

						if (_f35ad_ != null)
							gfttb._f35ad_ = _f35ad_.Clone();

						// The copy gets a new DisplayList only when SharedResources.OptionFlag7 is
						// set, otherwise none, and always a fresh _f35c3_ instance.
						gfttb._fe7c_ = SharedResources.OptionFlag7 ? new DisplayList() : null;
						gfttb._f35c3_ = new _s2b_();
					}
					return gfttb;
				}

				/// <summary>
				/// Returns an empty RectangleD when lines is null or anything throws; if no font is
				/// found it returns a zero-size rectangle at the point itself.
				/// </summary>
				public RectangleD _f35c5_(PointD point)
				{
					if (lines == null)
						return new RectangleD();
					try
					{
						// Without a reference device, a 1000x100 bitmap is created once and kept
						// as the measuring surface for later calls.
						if (SharedResources.reference_device == null && SharedResources.BackgroundImage == null)
							SharedResources.BackgroundImage = new System.Drawing.Bitmap(1000, 100);
						using (var g = SharedResources.reference_device == null ? System.Drawing.Graphics.FromImage(SharedResources.BackgroundImage) : SharedResources.reference_device.CreateGraphics())
						{
							var x = point.X;
							var y = point.Y;
							// The font uses the absolute height because a negative height only
							// changes how the box is placed below.
							var font = SharedResources.GetFont(g, font_name, Math.Abs(height), font_style);
							double realw = 0, realh = 0;
							if (font != null)
							{
								var sf = new System.Drawing.StringFormat();
								if (halign == _f354f_.Left)
									sf.Alignment = System.Drawing.StringAlignment.Near;
								else if (halign == _f354f_.Right)
									sf.Alignment = System.Drawing.StringAlignment.Far;
								else
									sf.Alignment = System.Drawing.StringAlignment.Center;
								if (valign == _f3550_.Top)
									sf.LineAlignment = System.Drawing.StringAlignment.Near;
								else if (valign == _f3550_.Center)
									sf.LineAlignment = System.Drawing.StringAlignment.Center;
								else if (valign == _f3550_.Bottom)
									sf.LineAlignment = System.Drawing.StringAlignment.Far;

								var @lines = this.lines.Length;
								if (IsPartsList)
								{
									// The size of "Wg" is the unit for the row and column padding
									// added after the widths are summed.
									var size = g.MeasureString("Wg", font);
									int maxlen = 0;
									// Each line is split on tabs into cells; maxlen becomes the
									// cell count of the widest row.
									List<string[]> atokens = new List<string[]>(lines);
									for (int i = 0; i < lines; i++)
									{
										var token = this.lines[i].Split('\t');
										atokens.Add(token); // save this for later
										if (token.Length > maxlen)
											maxlen = token.Length;
									}

									// two-pass measurement
									// first; measure
									float[] colwidth = new float[maxlen];
									// Each column width is the widest cell in that column and each
									// row height is the tallest cell; empty cells are measured as
									// a space. Example: rows "A\tBB" and "CCC" give column 0 the
									// width of "CCC" and column 1 the width of "BB".
									for (int i = 0; i < lines; i++)
									{
										double rowheight = 0;
										var charwidths = atokens[i];
										for (int j = 0; j < charwidths.Length; j++)
										{
											var ss = charwidths[j]; if (ss.Length < 1) ss = " ";
											var msize = g.MeasureString(ss, font);
											if (msize.Width > colwidth[j])
												colwidth[j] = msize.Width;

											if (msize.Height > rowheight)
												rowheight = msize.Height;
										}
										realh += rowheight;
									}

									try
									{
										// A positive entry in column_indices replaces the measured
										// width only when the array length matches maxlen; any
										// exception here keeps the measured widths.
										if (PartsListSettings.wrap_text)
										{
											// use minimum column width
											// eg. 115.0	380.0	150.0
											var mindef = PartsListSettings.column_indices;
											if (mindef != null && mindef.Length == maxlen)
											{
												for (var i1 = 0; i1 < maxlen; i1++)
													if (mindef[i1] > 0)
														colwidth[i1] = mindef[i1];
											}
										}
									}
									catch { } // just in case

									for (int i = 0; i < maxlen; i++)
										realw += colwidth[i];

									// Example: 3 rows, leading_above 0.5 and a "Wg" height of 10
									// add 15 to the height.
									realh += lines * PartsListSettings.leading_above * size.Height; // adjust R-padding
									realw += maxlen * PartsListSettings.leading_below * size.Width; // adjust C-padding late 181113
								}
								else
								{
									// For plain text the width is the widest line and the height
									// is the sum of line heights.
									for (int i = 0; i < lines; i++)
									{
										var T = this.lines[i];
										if (string.IsNullOrEmpty(T)) T = " ";
										var size = g.MeasureString(T, font);
										var sw = size.Width;
										var sh = size.Height;
										if (sw > realw) realw = sw;
										realh += sh;
									}
								}

								var px = point.X;
								var py = point.Y;
								var wd = realw;
								var ht = realh;
								var paralel = 1;
								// With a non-negative height, Left puts the box's left edge at the
								// point, Right puts its right edge there, and other alignments
								// centre it.
								if ((height >= 0 && halign == _f354f_.Left) || (paralel < 0 && halign == _f354f_.Right))
									x = px;
								else if ((height >= 0 && halign == _f354f_.Right) || (paralel < 0 && halign == _f354f_.Left))
									x = px - wd;
								else
									x = px - wd / 2;

								// A negative height swaps Top and Bottom. Baseline puts the point
								// 70% down the box, or 30% for a negative height; for example ht
								// 20 and py 100 give y 86.
								if ((height >= 0 && valign == _f3550_.Top) || (height < 0 && valign == _f3550_.Bottom))
									y = py;
								else if ((height >= 0 && valign == _f3550_.Bottom) || (height < 0 && valign == _f3550_.Top))
									y = py - ht;
								else if (height >= 0 && valign == _f3550_.Baseline)
									y = (py - ht * 0.7);
								else if (height < 0 && valign == _f3550_.Baseline)
									y = (py - ht * 0.3);
								else
									y = py - ht / 2;
							}
							return new RectangleD(x, y, realw, realh);
						}
					}
					catch
					{
					}
					return new RectangleD();
				}

				public void Draw(System.Drawing.Graphics g, PointD ori_point, SizeD box_size, double _f247_, double _f248_, double rotation, double zoom, System.Drawing.PointF _fe36_, System.Drawing.Color _f2268_, bool _f36ec_)
				{
					// Uses SharedResources.StandardLineWidth as the line width.
					Draw(g, ori_point, box_size, _f247_, _f248_, rotation, zoom, _fe36_, _f2268_, SharedResources.StandardLineWidth, _f36ec_);
				}
			}
		}
	}
}
