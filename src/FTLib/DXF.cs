/*
 * Exports a circuit to a DXF text file by appending group-code strings to the output list and
 * saving that list at the end. ExportToDXF makes three passes over circuit.Components, each with
 * the same system, visibility and layer filters. The first pass registers the layer indices it
 * needs in current_layer. The second writes fixed symbol blocks and then one BLOCK per surviving
 * component, and the third draws connector lines after the INSERT entities. The insertions map
 * ties each component that got a BLOCK to its block name, so INSERTs only reference blocks already
 * written. X_WEIGHT and MAX_Y, set first, scale and flip the coordinates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using ValdeVan.FluidTools.Network;

namespace FTLib
{
	public partial class DXF
	{

		// This function outputs a DXF file that encompasses all FTComponents in a FTCircuit object.
		public bool ExportToDXF(string filename, FTCircuit circuit, double scale, FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions options, long SystemSelectedOnly, bool bUseOptimization)
		{
			int j;
			string a;
			RectangleD r;
			int layer_index;

			// X_WEIGHT is the factor that circuit coordinates and sizes are multiplied by below; a
			// scale of 8 gives X_WEIGHT = 2, so a point at x = 100 is written at 200.
			X_WEIGHT = scale / 4;

			// Flatten circuit info so we don't have so many nested components

			FTCircuit._f3212_(circuit.Components);

			// fix min and max

			r = circuit.GetRealExtent();
			// The extent corners are kept in fields; MAX_Y is used below to flip y, written as
			// (MAX_Y - y) * X_WEIGHT for INSERT points, arrows and labels.
			MIN_X = r.Left;
			MIN_Y = r.Top;
			MAX_X = r.Left + r.Width;
			MAX_Y = r.Top + r.Height;

			// Any exception not caught by the per-component handlers ends in the empty catch at
			// the bottom, so the method returns false instead of propagating it.
			try
			{
				// Maps each component that receives a BLOCK in the second pass to its block name,
				// which the ENTITIES pass reuses for its INSERT; components skipped or failing
				// before the Add get no entry and are never inserted.
				Dictionary<FTComponent, string> insertions = new Dictionary<FTComponent, string>(circuit.Components.Count);

				// One entry per drawing layer; later passes read current_layer[index] as the layer
				// name written after group code 8, for the indices passed to _f3b3b_ in this first
				// pass.
				string[] current_layer = new string[circuit.DrawingLayers.Layers.Length];

				// Make a list of layers that we actually need to write. This is for optimization purposes.

				foreach (FTComponent ftc in circuit.Components)
				{
					// The && terms bind tighter than ||: a component with _f3891_ is kept only
					// when its ID equals SystemSelectedOnly, and one without is kept only when
					// SystemSelectedOnly is zero or less. With SystemSelectedOnly = 0, a component
					// whose _f3891_.ID is 5 is skipped and one with no _f3891_ is kept.
					if (ftc._f3891_ != null && ftc._f3891_.ID != SystemSelectedOnly || (ftc._f3891_ == null) && (SystemSelectedOnly > 0))
					{
						continue;
					}

					if (!ftc.GraphProps.visible)
					{
						continue;
					}

					// When _f38b5_ is set, the layer comes from the component returned by
					// _f38b1_() rather than from the component itself, and visibility is judged on
					// this resolved index.
					layer_index = ftc._f38b5_ ? ftc._f38b1_().GraphProps.layer : ftc.GraphProps.layer;

					// Indices outside 0..255 are dropped; a null drawing-layer entry counts as
					// visible, and only a non-null layer with visible false excludes the
					// component.
					if (layer_index < 0 || layer_index > 255 || circuit.DrawingLayers.Layers[layer_index] != null && !circuit.DrawingLayers.Layers[layer_index].visible)
					{
						continue;
					}

					// Both the component's own layer and the resolved index are registered,
					// because the INSERT pass reads GraphProps.layer while the block contents use
					// the resolved index.
					j = ftc.GraphProps.layer;
					_f3b3b_(circuit.DrawingLayers.Layers, current_layer, j);
					_f3b3b_(circuit.DrawingLayers.Layers, current_layer, layer_index);

					// Connector lines with at least two points are registered on their own layer
					// with the same range and visibility test; a failing test skips only that
					// connector.
					foreach (FTConnector connector in ftc.GetAllConnectors())
					{
						if (connector.connection != null)
						{
							if (connector.line != null && connector.line.GraphProps.point != null && connector.line.GraphProps.point.Count > 1)
							{
								layer_index = connector.line.GraphProps.layer;
								if (layer_index < 0 || layer_index > 255 || circuit.DrawingLayers.Layers[layer_index] != null && !circuit.DrawingLayers.Layers[layer_index].visible)
								{
									continue;
								}
								j = connector.line.GraphProps.layer;
								_f3b3b_(circuit.DrawingLayers.Layers, current_layer, j);
							}
						}
					}
				}

				// Write header

				WriteHeader(0, 0, r.Width, r.Height, circuit._f2624_.width, circuit._f2624_.height);

				// current_layer is handed to WriteTables here, so the registration pass above has
				// to run before this call.
				WriteTables("7", current_layer); // Main Symbol Color

				// Define all block types

				// *TRICON
				a = "  0\nSECTION\n  2\nBLOCKS";
				// Fixed blocks follow, each a BLOCK/ENDBLK pair with base point 0,0 on layer 0;
				// junction components later INSERT the TRICON ones by name instead of using a
				// block of their own.
				output.Add(a);
				a = string.Format(numberFormat, "  0\nBLOCK\n  8\n0\n  2\n{0}\n 70\n0\n 10\n{1}\n 20\n{2}",
					"TRICON",
					0,
					0);
				output.Add(a);
				double semi_s = 2 * X_WEIGHT;
				// A closed (70 = 1) two-vertex polyline whose vertices both carry bulge 1 forms
				// two half circles, a ring of diameter semi_s drawn with start and end width
				// semi_s. With X_WEIGHT = 1, semi_s = 2 and the vertices sit at x = -1 and +1.
				a = "  0\nPOLYLINE\n  8\n1\n 62\n7";
				a += string.Format(numberFormat, "\n 70\n1\n 66\n1\n 40\n{0}\n 41\n{1}\n  0\nVERTEX\n  8\n1\n 10\n{2}\n 20\n{3}\n 42\n1\n  0\nVERTEX\n  8\n1\n 10\n{4}\n 20\n{5}\n 42\n1\n  0\nSEQEND\n  8\n1",
				  semi_s, semi_s, -semi_s / 2, 0, +semi_s / 2, 0);
				output.Add(a);
				a = "  0\nENDBLK\n  8\n0";
				output.Add(a);

				// *TRICONSMALL
				a = string.Format(numberFormat, "  0\nBLOCK\n  8\n0\n  2\n{0}\n 70\n0\n 10\n{1}\n 20\n{2}",
					"TRICONSMALL",
					0,
					0);
				output.Add(a);
				// Same ring as TRICON at half the size.
				semi_s = 1 * X_WEIGHT;
				a = "  0\nPOLYLINE\n  8\n1\n 62\n7";
				a += string.Format(numberFormat, "\n 70\n1\n 66\n1\n 40\n{0}\n 41\n{1}\n  0\nVERTEX\n  8\n1\n 10\n{2}\n 20\n{3}\n 42\n1\n  0\nVERTEX\n  8\n1\n 10\n{4}\n 20\n{5}\n 42\n1\n  0\nSEQEND\n  8\n1",
				  semi_s, semi_s, -semi_s / 2, 0, +semi_s / 2, 0);
				output.Add(a);
				a = "  0\nENDBLK\n  8\n0";
				output.Add(a);

				// *TRICONCIRCLE
				a = string.Format(numberFormat, "  0\nBLOCK\n  8\n0\n  2\n{0}\n 70\n0\n 10\n{1}\n 20\n{2}",
					"TRICONCIRCLE",
					0,
					0);
				output.Add(a);
				// This one is a plain CIRCLE, and group 40 is its radius, so diamen is written as
				// a radius of 2 * X_WEIGHT.
				double diamen = 2 * X_WEIGHT;
				a = "  0\nCIRCLE\n  8\n1\n 62\n7";
				a += string.Format(numberFormat, "\n 10\n{0}\n 20\n{1}\n 40\n{2}",
				                   0, 0, diamen);
				output.Add(a);
				a = "  0\nENDBLK\n  8\n0";
				output.Add(a);

				// *LCBP0
				a = string.Format(numberFormat, "  0\nBLOCK\n  8\n0\n  2\n{0}\n 70\n0\n 10\n{1}\n 20\n{2}",
					"LCBP0",
					0,
					0);
				output.Add(a);
				// A vertical line centred on the base point whose half-length scales with
				// options._fea7_: with X_WEIGHT = 1 and _fea7_ = 2 it runs from y = -3.75 to 3.75.
				// LCBP1 and LCBP2 repeat this with factors 2.5 and 3.75.
				a = "  0\nLINE\n  8\n1\n 62\n7";
				a += string.Format(numberFormat, "\n 10\n{0}\n 20\n{1}\n 11\n{2}\n 21\n{3}",
				                   0, -1.875 * X_WEIGHT*options._fea7_, 0, 1.875 * X_WEIGHT*options._fea7_);
				output.Add(a);
				a = "  0\nENDBLK\n  8\n0";
				output.Add(a);

				// *LCBP1
				a = string.Format(numberFormat, "  0\nBLOCK\n  8\n0\n  2\n{0}\n 70\n0\n 10\n{1}\n 20\n{2}",
					"LCBP1",
					0,
					0);
				output.Add(a);
				a = "  0\nLINE\n  8\n1\n 62\n7";
				a += string.Format(numberFormat, "\n 10\n{0}\n 20\n{1}\n 11\n{2}\n 21\n{3}",
				                   0, -2.5 * X_WEIGHT*options._fea7_, 0, 2.5 * X_WEIGHT*options._fea7_);
				output.Add(a);
				a = "  0\nENDBLK\n  8\n0";
				output.Add(a);

				// *LCBP2
				a = string.Format(numberFormat, "  0\nBLOCK\n  8\n0\n  2\n{0}\n 70\n0\n 10\n{1}\n 20\n{2}",
					"LCBP2",
					0,
					0);
				output.Add(a);
				a = "  0\nLINE\n  8\n1\n 62\n7";
				a += string.Format(numberFormat, "\n 10\n{0}\n 20\n{1}\n 11\n{2}\n 21\n{3}",
				                   0, -3.75 * X_WEIGHT*options._fea7_, 0, 3.75 * X_WEIGHT*options._fea7_);
				output.Add(a);
				a = "  0\nENDBLK\n  8\n0";
				output.Add(a);

				// *LCA1
				double wedge_size1 = 5 * X_WEIGHT*options._fea7_+X_WEIGHT*0.6;
				// Each wedge size is a length scaled by _fea7_ plus a fixed 0.6 * X_WEIGHT: with
				// X_WEIGHT = 1 and _fea7_ = 1, wedge_size1 = 5.6 and wedge_size2 = 1.1.
				// Odd-numbered sizes are triangle lengths and even-numbered ones half-widths for
				// the three LCA blocks.
				double wedge_size2 = 0.5 * X_WEIGHT*options._fea7_ + X_WEIGHT * 0.6;
				double wedge_size3 = 6 * X_WEIGHT*options._fea7_ + X_WEIGHT * 0.6;
				double wedge_size4 = 1.5 * X_WEIGHT * options._fea7_ + X_WEIGHT * 0.6;
				double wedge_size5 = 8 * X_WEIGHT*options._fea7_ + X_WEIGHT * 0.6;
				double wedge_size6 = 4 * X_WEIGHT * options._fea7_ + X_WEIGHT * 0.6;

				a = string.Format(numberFormat, "  0\nBLOCK\n  8\n0\n  2\n{0}\n 70\n0\n 10\n{1}\n 20\n{2}",
					"LCA1",
					0,
					0);
				output.Add(a);
				// A SOLID whose fourth corner repeats the third is a triangle: the tip at the base
				// point and the base at x = -wedge_size1, spanning y = -wedge_size2 to
				// +wedge_size2.
				a = "  0\nSOLID\n  8\n1\n 62\n7";
				a += string.Format(numberFormat, " \n 10\n{0}\n 20\n{1}\n 11\n{2}\n 21\n{3}\n 12\n{4}\n 22\n{5}\n 13\n{4}\n 23\n{5}",
				                   0, 0, -wedge_size1, -wedge_size2, -wedge_size1, +wedge_size2);
				output.Add(a);
				a = "  0\nENDBLK\n  8\n0";
				output.Add(a);

				// *LCA2
				a = string.Format(numberFormat, "  0\nBLOCK\n  8\n0\n  2\n{0}\n 70\n0\n 10\n{1}\n 20\n{2}",
					"LCA2",
					0,
					0);
				output.Add(a);
				a = "  0\nSOLID\n  8\n1\n 62\n7";
				a += string.Format(numberFormat, " \n 10\n{0}\n 20\n{1}\n 11\n{2}\n 21\n{3}\n 12\n{4}\n 22\n{5}\n 13\n{4}\n 23\n{5}",
				                   0, 0, -wedge_size3, -wedge_size4, -wedge_size3, +wedge_size4);
				output.Add(a);
				a = "  0\nENDBLK\n  8\n0";
				output.Add(a);

				// *LCA3
				a = string.Format(numberFormat, "  0\nBLOCK\n  8\n0\n  2\n{0}\n 70\n0\n 10\n{1}\n 20\n{2}",
					"LCA3",
					0,
					0);
				output.Add(a);
				a = "  0\nSOLID\n  8\n1\n 62\n7";
				a += string.Format(numberFormat, " \n 10\n{0}\n 20\n{1}\n 11\n{2}\n 21\n{3}\n 12\n{4}\n 22\n{5}\n 13\n{4}\n 23\n{5}",
				                   0, 0, -wedge_size5, -wedge_size6, -wedge_size5, +wedge_size6);
				output.Add(a);
				a = "  0\nENDBLK\n  8\n0";
				output.Add(a);

				// *LCA1R
				a = string.Format(numberFormat, "  0\nBLOCK\n  8\n0\n  2\n{0}\n 70\n0\n 10\n{1}\n 20\n{2}",
					"LCA1R",
					0,
					0);
				output.Add(a);
				a = "  0\nSOLID\n  8\n1\n 62\n7";
				// The R variants mirror the same triangles across the y axis, putting their base
				// at positive x.
				a += string.Format(numberFormat, " \n 10\n{0}\n 20\n{1}\n 11\n{2}\n 21\n{3}\n 12\n{4}\n 22\n{5}\n 13\n{4}\n 23\n{5}",
				                   0, 0, wedge_size1, -wedge_size2, wedge_size1, +wedge_size2);
				output.Add(a);
				a = "  0\nENDBLK\n  8\n0";
				output.Add(a);

				// *LCA2R
				a = string.Format(numberFormat, "  0\nBLOCK\n  8\n0\n  2\n{0}\n 70\n0\n 10\n{1}\n 20\n{2}",
					"LCA2R",
					0,
					0);
				output.Add(a);
				a = "  0\nSOLID\n  8\n1\n 62\n7";
				a += string.Format(numberFormat, " \n 10\n{0}\n 20\n{1}\n 11\n{2}\n 21\n{3}\n 12\n{4}\n 22\n{5}\n 13\n{4}\n 23\n{5}",
				                   0, 0, wedge_size3, -wedge_size4, wedge_size3, +wedge_size4);
				output.Add(a);
				a = "  0\nENDBLK\n  8\n0";
				output.Add(a);

				// *LCA3R
				a = string.Format(numberFormat, "  0\nBLOCK\n  8\n0\n  2\n{0}\n 70\n0\n 10\n{1}\n 20\n{2}",
					"LCA3R",
					0,
					0);
				output.Add(a);
				a = "  0\nSOLID\n  8\n1\n 62\n7";
				a += string.Format(numberFormat, " \n 10\n{0}\n 20\n{1}\n 11\n{2}\n 21\n{3}\n 12\n{4}\n 22\n{5}\n 13\n{4}\n 23\n{5}",
				                   0, 0, wedge_size5, -wedge_size6, wedge_size5, +wedge_size6);
				output.Add(a);
				a = "  0\nENDBLK\n  8\n0";
				output.Add(a);

				// Insert all of our objects

				foreach (FTComponent ftc in circuit.Components)
				{   // adding a try-catch to overcome circuits with empty components (which then fail) but alow other components to continue...
					// Each component is wrapped so that a failing component is skipped while the
					// following ones are still written.
					try
					{

						// The filters repeat those of the first pass, so each component reaching
						// the BLOCK below had its resolved layer registered in current_layer.
						if (!ftc.GraphProps.visible)
						{
							continue;
						}

						if (ftc._f3891_ != null && ftc._f3891_.ID != SystemSelectedOnly || (ftc._f3891_ == null) && (SystemSelectedOnly > 0))
						{
							continue;
						}

						layer_index = ftc._f38b5_ ? ftc._f38b1_().GraphProps.layer : ftc.GraphProps.layer;
						if (layer_index < 0 || layer_index > 255 || circuit.DrawingLayers.Layers[layer_index] != null && !circuit.DrawingLayers.Layers[layer_index].visible)
						{
							continue;
						}

						// Block names combine the component ID and, if set, DKI.sym_name, then go
						// through _f3b28_; both the BLOCK and the INSERT prefix the result with B.
						string name = ftc.ID.ToString();

						if (ftc.DKI.sym_name != null)
							name += "_" + ftc.DKI.sym_name;

						name = _f3b28_(name);

						string cur_layer = current_layer[layer_index];

						a = string.Format(numberFormat, "  0\nBLOCK\n  8\n0\n  2\n" + "B" + "{0}\n 70\n0\n 10\n{1}\n 20\n{2}",
								name,
								0,
								0);
						output.Add(a);
						// The map entry is added right after the BLOCK header, so a component
						// whose graphics fail below still gets its ENDBLK and an INSERT.
						insertions.Add(ftc, name);

						// Exceptions in the graphics are swallowed here so that the ENDBLK after
						// this try is still written and the BLOCK stays closed.
						try { // Exception catcher for graphic portion

							// A component with a non-empty text_box is laid out as text only when
							// _f38aa_ is false and either _f38ad_ or IsPartsList holds; other text
							// boxes get an empty block.
							if (ftc.GraphProps.text_box != null && ftc.GraphProps.text_box.lines != null && ftc.GraphProps.text_box.lines.Length > 0)
							{						
								// This is a text box, special case, so do it and continue

								if (!ftc._f38aa_ && (ftc._f38ad_ || ftc.GraphProps.text_box.IsPartsList))
								{

									// The box is built centred on the block base point in weighted
									// units using absolute scales, while the scale signs only set
									// the mirror flags. Width 80, height 60, scales 1 and X_WEIGHT
									// 1 give x from -40 to 40 and y from -30 to 30.
									double box_x_abs_scale = Math.Abs(ftc.GraphProps.scale_x);
									double box_y_abs_scale = Math.Abs(ftc.GraphProps.scale_y);

									double xmin = -ftc.GraphProps.extent.Width / 2 * X_WEIGHT * box_x_abs_scale;
									double ymax = +ftc.GraphProps.extent.Height / 2 * X_WEIGHT * box_y_abs_scale;
									double xmax = -xmin;
									double ymin = -ymax;

									// Font size follows the vertical scale only.
									double f_sz = ftc.GraphProps.text_box.height * X_WEIGHT * box_y_abs_scale;

									FTComponent.ComponentGraphics._f354f_ h_align = ftc.GraphProps.text_box.halign;
									FTComponent.ComponentGraphics._f3550_ v_align = ftc.GraphProps.text_box.valign;

									// Each line gets an equal share of the box height: 60 units
									// over 3 lines with X_WEIGHT 1 gives row_height = 20.
									double row_height = ftc.GraphProps.extent.Height * box_y_abs_scale / ftc.GraphProps.text_box.lines.Length * X_WEIGHT;

									bool mirror_x = ftc.GraphProps.scale_x < 0;
									bool mirror_y = ftc.GraphProps.scale_y < 0;

									List<String> lines = new List<string>(ftc.GraphProps.text_box.lines);
						
									// A vertical mirror reverses the line order so that the first
									// line is placed in the last row.
									if (mirror_y)
									{
										lines.Reverse();
									}
									int nrows = lines.Count;
									int max_columns = 0;

									List<string[]> tabsplit = new List<string[]>(nrows);

									// Each line is split on tabs into cells; null lines become a
									// single empty cell, and max_columns is the largest cell count
									// of any row.
									for (int i1 = 0; i1 < nrows; ++i1)
									{
										string s = lines[i1];
										if (s == null) s = "";
										string[] cells = s.Split('\t');
										tabsplit.Add(cells);
										if (cells.Length > max_columns)
											max_columns = cells.Length;
									}

									double[] colwidth = new double[max_columns];

									// Each column is as wide as its longest cell measured by
									// GetTextLength at the font size; rows with fewer cells leave
									// the later columns untouched.
									for (int irow = 0; irow < nrows; ++irow)
									{
										string[] cells = tabsplit[irow];
										for (int n = 0; n < cells.Length; ++n)
										{
											double gl = GetTextLength(cells[n], f_sz); // height happens width, we're writing these sideways
											if (gl > colwidth[n])
												colwidth[n] = gl;
										}
									}

									// abssize is the total natural width; each column then gets
									// the share colwidth / abssize of the actual box width, so
									// text widths only set the proportions.
									double abssize = 0.0;

									for (int n = 0; n < max_columns; ++n)
									{
										abssize += colwidth[n];
									}

									Color Tcol = Color.Transparent;

									if (ftc.GraphProps.text_box.IsPartsList && ftc.GraphProps.text_box.PartsListSettings != null)
									{
										Tcol = ftc.GraphProps.text_box.PartsListSettings.frame_color;
									}

									// Grid lines are drawn only for parts lists whose frame_color
									// is not transparent; every other text box keeps Tcol
									// transparent.
									if (!FTCompare.ColorEqual(Tcol, Color.Transparent))
									{ 
										// draw horizontal lines
										double ppx = ymax - row_height; // its sideways

										// Starting at ymax - row_height and stepping down, nrows -
										// 1 separators are drawn: with ymax 30 and row_height 20,
										// three rows get lines at y = 10 and -10.
										for (int i2 = 1; i2 < nrows; ++i2) // no need to draw the last one
										{
											a = "  0\nLINE\n  8\n" + cur_layer + "\n 62\n7";
											a += string.Format(numberFormat, "\n 10\n{0}\n 20\n{1}\n 11\n{2}\n 21\n{3}",
												xmin, ppx, xmax, ppx);
											output.Add(a);
											ppx -= row_height;
										}

										// draw vertical lines
										double ppy = xmin + colwidth[0] / abssize * (xmax - xmin);

										if (mirror_x)
											ppy = xmax - colwidth[0] / abssize * (xmax - xmin);

										for (int i2 = 1; i2 < max_columns; ++i2) // no need to draw the last one
										{
											a = "  0\nLINE\n  8\n" + cur_layer + "\n 62\n7";
											a += string.Format(numberFormat, "\n 10\n{0}\n 20\n{1}\n 11\n{2}\n 21\n{3}",
												ppy, ymax, ppy, ymin);
											output.Add(a);
											ppy += (mirror_x ? -colwidth[i2] : colwidth[i2]) / abssize * (xmax - xmin);
										}
									}

									// draw parts column
									double thisx = xmin, thisy = xmax;

									// thisx and thisy start at the two box edges; after each
									// column thisx moves right by the column's share, or thisy
									// moves left when mirrored, and both go to _f3af4_ together
									// with the row's y.
									for (int column = 0; column < max_columns; ++column)
									{
										double locw = colwidth[column] / abssize * (xmax - xmin);

										switch (v_align)
										{
											case FTComponent.ComponentGraphics._f3550_.Center:
												// basecy starts half a row above ymax and drops one
												// row before each use, giving the row centres: ymax
												// 30 and row_height 20 give 20, 0 and -20.
												double basecy = ymax + row_height / 2;

												for (int irow = 0; irow < nrows; ++irow)
												{
													basecy -= row_height;

													// Empty cells and cells missing from short rows are
													// not written.
													if (tabsplit[irow].Length > column && tabsplit[irow][column].Length > 0)
														_f3af4_(cur_layer,
															"7",
															thisx,
															thisy,
															basecy,
															f_sz,
															0,
															h_align,
															v_align,
															tabsplit[irow][column],
															0, 0, mirror_x, mirror_y, 1);
												}
												break;
											case FTComponent.ComponentGraphics._f3550_.Bottom:
												// nrows * row_height equals the box height, so ttl
												// starts at ymax and each row uses its bottom edge:
												// 10, -10 and -30 for the example box.
												double ttl = ymin + (nrows * row_height);

												for (int irow = 0; irow < nrows; ++irow)
												{
													ttl -= row_height;

													if (tabsplit[irow].Length > column && tabsplit[irow][column].Length > 0)
														_f3af4_(cur_layer,
															"7",
															thisx,
															thisy,
															ttl,
															f_sz,
															0,
															h_align,
															v_align,
															tabsplit[irow][column],
															0, 0, mirror_x, mirror_y, 1);
												}
												break;
											default:
												// top align
												double ax = ymax;

												// Top alignment starts at ymax and places each row
												// at its top edge; with PartsListSettings present,
												// leading_below * f_sz is added to x and
												// leading_above * f_sz is subtracted from y.
												for (int irow = 0; irow < nrows; ++irow)
												{
												 double dx = 0, dy = 0;
												 
												 if (ftc.GraphProps.text_box.PartsListSettings != null)
												 {
														 var box_f_size = new SizeD(f_sz, f_sz);
														  dx = ftc.GraphProps.text_box.PartsListSettings.leading_below;
														  dy = ftc.GraphProps.text_box.PartsListSettings.leading_above;
														  dx *= box_f_size.Width;
														  dy *= box_f_size.Height;
												 }

													if (tabsplit[irow].Length > column && tabsplit[irow][column].Length > 0)
														_f3af4_(cur_layer,
															"7",
															thisx + dx,
															thisy,
															ax - (dy),
															f_sz,
															0,
															h_align,
															v_align,
															tabsplit[irow][column],
															0, 0, mirror_x, mirror_y, 1);


													ax -= row_height;
												}
												break;
										}

										if (mirror_x)
											thisy -= locw;
										else
											thisx += locw;
										
									}

									// A rectangle is drawn for Rect frames and also for any parts
									// list with a visible grid colour, so the grid gets an
									// outline.
									if (ftc.GraphProps.text_box.FrameStyle == FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Rect || (!FTCompare.ColorEqual(Tcol, Color.Transparent)))
									{
										// draw box

										double ts = 1 / X_WEIGHT;
										// ts divides out X_WEIGHT, turning the weighted box
										// corners back into unweighted values before
										// WritePolyline, which receives 0 and MAX_Y; the first
										// point is repeated to close the rectangle.
										double ts2 = 1 / X_WEIGHT;
										List<PointD> lp = new List<PointD>(5);

										PointD p1 = new PointD(xmin * ts, ymax * ts2);
										lp.Add(p1);
										PointD p2 = new PointD(xmax * ts, ymax * ts2);
										lp.Add(p2);
										PointD p3 = new PointD(xmax * ts, ymin * ts2);
										lp.Add(p3);
										PointD p4 = new PointD(xmin * ts, ymin * ts2);
										lp.Add(p4);
										PointD p5 = p1;
										lp.Add(p5);

										WritePolyline(lp, LineStyle.STY_STDLINE, cur_layer, "7", 0, MAX_Y);
									}

									// dh and dv are the box width and height; do_corners holds for
									// styled text and for stadium shapes that are not wider than
									// tall.
									double dh = Math.Abs(xmax - xmin);
									double dv = Math.Abs(ymin - ymax);
									bool dh_longer = Math.Abs(dh) >= Math.Abs(dv);
									bool do_corners = ftc.GraphProps.text_box.IsStyledText || (ftc.GraphProps.text_box.IsStadiumShape && !dh_longer );

									if (do_corners)
									{
										// draw corners
										double radius = Math.Min(dh / 2, dv / 2);

										// The corner radius is half the shorter side, and styled
										// text caps it at 8 * X_WEIGHT: an 80 by 20 box gets 10, a
										// 100 by 60 styled box with X_WEIGHT 1 gets 8. For a tall
										// stadium the radius is dh / 2, so the top and bottom
										// straight lines have zero length.
										if (ftc.GraphProps.text_box.IsStyledText) radius = Math.Min(radius, 8 * X_WEIGHT);

										// The y values are negated for WriteEllipsePolyline, unlike the point
										// lists, which are passed with MAX_Y.
										WriteEllipsePolyline(xmin + radius,
											-(ymax - radius),
											radius,
											radius,
											180, 270,
											0,
											LineStyle.STY_STDLINE,
											cur_layer,
											"7",
											0, 0,
											false,
											false,
											false);

										WriteEllipsePolyline(xmin + radius,
											-(ymin + radius),
											radius,
											radius,
											90, 180,
											0,
											LineStyle.STY_STDLINE,
											cur_layer,
											"7",
											0, 0,
											false,
											false,
											false);

										WriteEllipsePolyline(xmax - radius,
											-(ymax - radius),
											radius,
											radius,
											270, 360,
											0,
											LineStyle.STY_STDLINE,
											cur_layer,
											"7",
											0, 0,
											false,
											false,
											false);

										WriteEllipsePolyline(xmax - radius,
											-(ymin + radius),
											radius,
											radius,
											0, 90,
											0,
											LineStyle.STY_STDLINE,
											cur_layer,
											"7",
											0, 0,
											false,
											false,
											false);

										// connect lines

										double ts = 1 / X_WEIGHT;
										// The four straight sides run between the corner arcs,
										// each shortened by the radius at both ends and scaled
										// back by ts before WritePolyline.
										double ts2 = 1 / X_WEIGHT;
										List<PointD> lp = new List<PointD>(2);

										PointD p1 = new PointD(xmin * ts + radius * ts, ymax * ts2);
										lp.Add(p1);
										PointD p2 = new PointD(xmax * ts - radius * ts, ymax * ts2);
										lp.Add(p2);

										WritePolyline(lp, LineStyle.STY_STDLINE, cur_layer, "7", 0, MAX_Y);

										List<PointD> lp1 = new List<PointD>(2);

										PointD p3 = new PointD(xmin * ts + radius * ts, ymin * ts2);
										lp1.Add(p3);
										PointD p4 = new PointD(xmax * ts - radius * ts, ymin * ts2);
										lp1.Add(p4);

										WritePolyline(lp1, LineStyle.STY_STDLINE, cur_layer, "7", 0, MAX_Y);

										List<PointD> lp2 = new List<PointD>(2);
										PointD p5 = new PointD(xmin * ts, ymax * ts2 - radius * ts2);
										lp2.Add(p5);
										PointD p6 = new PointD(xmin * ts, ymin * ts2 + radius * ts2);
										lp2.Add(p6);

										WritePolyline(lp2, LineStyle.STY_STDLINE, cur_layer, "7", 0, MAX_Y);

										List<PointD> lp3 = new List<PointD>(2);
										PointD p7 = new PointD(xmax * ts, ymax * ts2 - radius * ts2);
										lp3.Add(p7);
										PointD p8 = new PointD(xmax * ts, ymin * ts2 + radius * ts2);
										lp3.Add(p8);

										WritePolyline(lp3, LineStyle.STY_STDLINE, cur_layer, "7", 0, MAX_Y);

									}
									else
									{
										// A wide stadium gets two half circles of radius dv / 2,
										// the left one over 90..270 and the right one over
										// 270..90, joined only by top and bottom lines.
										if (ftc.GraphProps.text_box.IsStadiumShape && dh_longer)
										{
											// Text frame is oblong


											double radius = dv / 2;

											WriteEllipsePolyline(xmin + radius,
												-(ymax - radius),
												radius,
												radius,
												90, 270,
												0,
												LineStyle.STY_STDLINE,
												cur_layer,
												"7",
												0, 0,
												false,
												false,
												false);

											WriteEllipsePolyline(xmax - radius,
												-(ymax - radius),
												radius,
												radius,
												270, 90,
												0,
												LineStyle.STY_STDLINE,
												cur_layer,
												"7",
												0, 0,
												false,
												false,
												false);


											// connect lines

											double ts = 1 / X_WEIGHT;
											double ts2 = 1 / X_WEIGHT;
											List<PointD> lp = new List<PointD>(2);

											PointD p1 = new PointD(xmin * ts + radius * ts, ymax * ts2);
											lp.Add(p1);
											PointD p2 = new PointD(xmax * ts - radius * ts, ymax * ts2);
											lp.Add(p2);

											WritePolyline(lp, LineStyle.STY_STDLINE, cur_layer, "7", 0, MAX_Y);

											List<PointD> lp1 = new List<PointD>(2);

											PointD p3 = new PointD(xmin * ts + radius * ts, ymin * ts2);
											lp1.Add(p3);
											PointD p4 = new PointD(xmax * ts - radius * ts, ymin * ts2);
											lp1.Add(p4);

											WritePolyline(lp1, LineStyle.STY_STDLINE, cur_layer, "7", 0, MAX_Y);

										}
									}

									// ellipse

									if (ftc.GraphProps.text_box.FrameStyle == FTComponent.ComponentGraphics.FTTextBox.TextFrameStyle.Ellipse)
									{
										// An Ellipse frame is drawn in addition to any frame
										// above, centred in the box with half-axes dh / 2 and dv /
										// 2 over 0..360.
										WriteEllipsePolyline(xmin + dh / 2,
											-(ymax - dv / 2),
											dh / 2,
											dv / 2,
											0,
											360,
											0,
											LineStyle.STY_STDLINE,
											cur_layer,
											"7",
											0, 0,
											true,
											false,
											false);
									}
								}
							}
							else
							// Not a text box. A picture
							if (ftc.GraphProps.Layers.Length > 0)
							{
								// Graphic components write each visible layer's primitives into
								// the block, all on cur_layer with colour 7.
								foreach (FTComponent.ComponentGraphics.GraphicsLayer layer in ftc.GraphProps.Layers)
								{
									if (layer.visible && layer.Primitives != null && layer.Primitives.Length > 0)
									{
										// options is mutated: TextMapping is set per layer from
										// TextMappings by layer name, or set to null when the name
										// is absent, and the last value stays on the caller's
										// object; with TextMappings null, TextMapping is left
										// unchanged.
										if (options.TextMappings != null)
										{
											if (options.TextMappings.ContainsKey(layer.name))
											{
												options.TextMapping = options.TextMappings[layer.name];
											}
											else
											{
												options.TextMapping = null;
											}
										}

										double offset_x = layer.reference_x;
										double offset_y = layer.reference_y;
										double xsc = layer._f247_;
										double ysc = layer._f248_;

										// A non-null drawing layer's stroke_style replaces each
										// primitive's own style unless it is STY_NO_VALUE.
										LineStyle override_linestyle = LineStyle.STY_NO_VALUE;
										if (circuit.DrawingLayers.Layers[layer_index] != null)
										{
											override_linestyle = circuit.DrawingLayers.Layers[layer_index].stroke_style;
										}

										foreach (FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive dg in layer.Primitives)
										{
											// Each primitive gets the layer's reference offset and
											// _f247_/_f248_; the last argument tests Hatching on
											// the component's first graphics layer, not on this
											// one.
											_f3ae8_(dg,
												override_linestyle != LineStyle.STY_NO_VALUE ? override_linestyle : dg.style,
												cur_layer,
												"7",
												offset_x,
												offset_y,
												xsc,
												ysc,
												options, ftc.GraphProps.Layers[0].Hatching != null);
										}
									}

									// Add connectors

									if (layer._f36d1_ != null)
									{
										// Marker positions combine the connector point with the
										// layer reference offset in weighted units, so y =
										// -(point.Y + reference_y) * X_WEIGHT.
										double conn_offset_x = layer.reference_x;
										double conn_offset_y = layer.reference_y;

										double COX = conn_offset_x * X_WEIGHT;
										double COY = conn_offset_y * X_WEIGHT;

										foreach (FTConnector ftcon in layer._f36d1_)
										{
											double x = ftcon.GraphProps._f3997_.X * X_WEIGHT;
											double y = -ftcon.GraphProps._f3997_.Y * X_WEIGHT;
											// A zero-diameter circle marks the connector position
											// on layer connectionLayer without drawing anything visible.
											double diam = 0;
											string ll = "7";

											a = "  0\nCIRCLE\n  8\n" + connectionLayer + "\n 62\n" + ll;
											a += string.Format(numberFormat, "\n 10\n{0}\n 20\n{1}\n 40\n{2}",
											                   x + COX, y - COY, diam);

											output.Add(a);
										}
									}
								}
							}
						}
						catch
						{

						}

						a = "  0\nENDBLK\n  8\n0";
						output.Add(a);

					}
					catch
					{   // if the component generated an error, skip it.
					}
				}

				a = "  0\nENDSEC";
				output.Add(a);

				// Generate DXF components and lines

				a = "  0\nSECTION\n  2\nENTITIES";
				output.Add(a);   // start entities section

				// iterate on dictiary structure with block insert points:

				foreach (FTComponent c in insertions.Keys)
				{
					
					// The INSERT point is the component's centre, origin plus half the extent,
					// flipped about MAX_Y: with MAX_Y 500, a centre y of 100 and X_WEIGHT 1,
					// PassThrough receives 400.
					double CX = c.GraphProps.origin.X + c.GraphProps.extent.Width / 2;
					double CY = c.GraphProps.origin.Y + c.GraphProps.extent.Height / 2;
					double XSCALE = c.GraphProps.scale_x;
					double YSCALE = c.GraphProps.scale_y;
					int layer = c.GraphProps.layer;

					// The INSERT uses the component's own GraphProps.layer, which the first pass
					// also registered.
					string layer_name = current_layer[layer];

					if( c.GraphProps.text_box != null )
					{
						XSCALE = YSCALE = 1; // text boxes are expanded at block drawing time so we don't need a scaling transform for them.
					}


					// A component of type _e159_ without primitives is placed by inserting one of
					// the shared TRICON blocks chosen by tricon_style, and its own B block is not
					// inserted.
					if(c.ObjType == FTObject.ObjectType._e159_ && (c.GraphProps.Layers.Length<1 || c.GraphProps.Layers[0].Primitives == null))
					{
						// Junction - special case treated separately

						if (c.GraphProps.tricon_style == FTComponent.ComponentGraphics.TriConStyle.Normal)
						{
							a = string.Format(numberFormat,
								"  0\nINSERT\n  8\n" + layer_name + "\n  2\n{0}\n 10\n{1}\n 20\n{2}",
								"TRICON",
								PassThrough(CX * X_WEIGHT),
								PassThrough((MAX_Y - CY) * X_WEIGHT));
						} else
						if (c.GraphProps.tricon_style == FTComponent.ComponentGraphics.TriConStyle.Small)
						{
							a = string.Format(numberFormat,
								"  0\nINSERT\n  8\n" + layer_name + "\n  2\n{0}\n 10\n{1}\n 20\n{2}",
								"TRICONSMALL",
								PassThrough(CX * X_WEIGHT),
								PassThrough((MAX_Y - CY) * X_WEIGHT));
						} else
						if (c.GraphProps.tricon_style == FTComponent.ComponentGraphics.TriConStyle.Circle)
						{
							a = string.Format(numberFormat,
								"  0\nINSERT\n  8\n" + layer_name + "\n  2\n{0}\n 10\n{1}\n 20\n{2}",
								"TRICONCIRCLE",
								PassThrough(CX * X_WEIGHT),
								PassThrough((MAX_Y - CY) * X_WEIGHT));
						}
					}
					else
					{
						string nm = insertions[c];

						// Rotation (50), x scale (41) and y scale (42) are appended only when they
						// differ from 0 or 1, so an unrotated, unscaled symbol is a bare INSERT.
						a = string.Format(numberFormat,
							"  0\nINSERT\n  8\n" + layer_name + "\n  2\n" + "B" + "{0}\n 10\n{1}\n 20\n{2}",
							nm,
							PassThrough(CX * X_WEIGHT),
							PassThrough((MAX_Y - CY) * X_WEIGHT));


						// rotation must happen first or mirroring could get skewed
						if (!FTCompare.IsZero(c.GraphProps.rotation))
						{
							a += string.Format(numberFormat, "\n 50\n{0}", c.GraphProps.rotation);
						}

						if (!FTCompare.IsEqual(XSCALE, 1))
						{
							a += string.Format(numberFormat, "\n 41\n{0}", XSCALE);
						}

						// The test reads the component's scale_y even where YSCALE was forced to 1
						// for text boxes, in which case 42 is written as 1. When
						// DO_NOT_MIRROR_CIRCLES is set and both scales match in magnitude within
						// 1e-6, group 43 is set to |XSCALE|.
						if (!FTCompare.IsEqual(c.GraphProps.scale_y, 1))
						{
							a += string.Format(numberFormat, "\n 42\n{0}", YSCALE);

							if (DO_NOT_MIRROR_CIRCLES && Math.Abs(Math.Abs(XSCALE) - Math.Abs(YSCALE)) < 0.000001)
								a += string.Format(numberFormat, "\n 43\n{0}", Math.Abs(XSCALE));
						}
					}
					output.Add(a);

					// dotted simple transmission line handling:

					if (c.ObjType == FTObject.ObjectType.connlink && c.connlink != null)
					{
						PointF[] arrow;
						PointF[] line;

						if (circuit.GetArrowPoints(c, 1, 0, 0, out arrow, out line))
						{
							double ax1 = line[0].X * X_WEIGHT;
							double ay1 = (MAX_Y - line[0].Y) * X_WEIGHT;

							double ax2 = line[1].X * X_WEIGHT;
							double ay2 = (MAX_Y - line[1].Y) * X_WEIGHT;

							a = "  0\nLINE\n  8\n" + layer_name + "\n 62\n7";
							a += string.Format(numberFormat, "\n 10\n{0}\n 20\n{1}\n 11\n{2}\n 21\n{3}",
								ax1, ay1, ax2, ay2);

							output.Add(a);

							// solid triangle

							ax1 = arrow[0].X * X_WEIGHT;
							ay1 = (MAX_Y - arrow[0].Y) * X_WEIGHT;

							ax2 = arrow[1].X * X_WEIGHT;
							ay2 = (MAX_Y - arrow[1].Y) * X_WEIGHT;

							double ax3 = arrow[2].X * X_WEIGHT;
							double ay3 = (MAX_Y - arrow[2].Y) * X_WEIGHT;

							// The fourth SOLID corner repeats the third, so the arrowhead is the
							// triangle arrow[0], arrow[1], arrow[2].
							double ax4 = ax3;
							double ay4 = ay3;

							a = string.Format(numberFormat, "  0\nSOLID\n  8\n{0}\n 62\n{1}\n 10\n{2}\n 20\n{3}\n 11\n{4}\n 21\n{5}\n 12\n{6}\n 22\n{7}\n 13\n{8}\n 23\n{9}", 
												layer_name, "7", ax1, ay1, ax2, ay2, ax4, ay4, ax3, ay3);

							output.Add(a);
						}

					}

					// text labeling

					try
					{

						// Labels need circuit labels on, label_origin.X above Double.MinValue and
						// _f2f1_ set; the text must contain exactly one tab, and only the part
						// before it is written at size 8 * X_WEIGHT, raised by 8 units. A failing
						// label is swallowed without affecting the loop.
						if (circuit._bLabels && c.GraphProps.label_origin.X > Double.MinValue && c._f2f1_ != null)
						{
							string[] split = c._f2f1_.Split('\t');

							if (split.Length == 2)
							{
								string layer1 = current_layer[layer];

								double ppx = CX + c.GraphProps.label_origin.X; // DXF is upside down

								_f3af4_(layer1, "7", ppx * X_WEIGHT, ppx * X_WEIGHT, (MAX_Y - CY + 8 - c.GraphProps.label_origin.Y) * X_WEIGHT, 8 * X_WEIGHT, 0, FTComponent.ComponentGraphics._f354f_.Center, FTComponent.ComponentGraphics._f3550_.Bottom, split[0], 0, 0, false, false, 1);
							}
						}
					}
					catch
					{
					}
				}

				// Write connectors

				foreach (FTComponent ftc in circuit.Components)
				{
					// The third pass applies the same filters again and draws each connected
					// connector's line as a polyline on the line's own layer, after all INSERTs.
					if (ftc._f3891_ != null && ftc._f3891_.ID != SystemSelectedOnly || (ftc._f3891_ == null) && (SystemSelectedOnly > 0))
					{
						continue;
					}

					if (!ftc.GraphProps.visible)
					{
						continue;
					}

					layer_index = ftc._f38b5_ ? ftc._f38b1_().GraphProps.layer : ftc.GraphProps.layer;
					if (layer_index < 0 || layer_index > 255 || circuit.DrawingLayers.Layers[layer_index] != null && !circuit.DrawingLayers.Layers[layer_index].visible)
					{
						continue;
					}

					// Other symbols. Doesn't have to be a junction. Draw connectors

					if (ftc.GraphProps.Layers.Length > 0)
					{
						// Text boxes contribute no connector lines, and a connector whose line
						// layer fails the range or visibility test is skipped on its own.
						if (ftc.GraphProps.text_box == null)
						{
							foreach (FTConnector con in ftc.GetAllConnectors())
							{
								// Draw lines

								if (con.connection != null)
								{
									if (con.line != null && con.line.GraphProps.point != null && con.line.GraphProps.point.Count > 1)
									{
										layer_index = con.line.GraphProps.layer;
										if (layer_index < 0 || layer_index > 255 || circuit.DrawingLayers.Layers[layer_index] != null && !circuit.DrawingLayers.Layers[layer_index].visible)
										{
											continue;
										}
										a = current_layer[layer_index];
										// These points are passed as stored, with the connector's
										// centre, its Origin plus half its extent, as the last two
										// arguments.
										WritePolyline(con.line.GraphProps.point, con.line.GraphProps.style, a, "7", con.Origin.X + con.GraphProps.extent.Width / 2, con.Origin.Y + con.GraphProps.extent.Height / 2);
									}
								}
							}
						}
					}
				}

				// ENDSEC closes ENTITIES and EOF ends the file; from here on only whole output
				// entries are transformed.
				a = "  0\nENDSEC\n  0\nEOF";
				output.Add(a); // close entities section and file

				// dos saving

				var encode_target = FTConvert.GetEncodingFromLang(SharedResources.language_program, System.Text.Encoding.Default);

				// The encoding comes from the program language with Encoding.Default as second
				// argument. When _RESTORE_DXF_SELECTED_COLOR is set, each entry after the one
				// ending in BLOCKS, ENTITIES included, drops every group 62 value 7 pair that is
				// followed by a newline; a pair ending an entry is left in place.
				if (_RESTORE_DXF_SELECTED_COLOR)
				{
					bool _inblocksec = false;
					List<string> atrans = new List<string>();

					foreach (string line in output)
					{
						if (_inblocksec)
						{
							atrans.Add(line.Replace(" 62\n7\n", ""));
						}
						else
						{
							if (line.EndsWith("\nBLOCKS"))
								_inblocksec = true;

							atrans.Add(line);
						}
					}

					output = atrans;
				}

				// With optimization on, each entry is replaced by the result of hexrep, applied
				// after the colour pass.
				if (bUseOptimization)
				{
						List<string> sublist = new List<string>(output.Count);

						foreach (string line in output)
						{
							string subbed = hexrep(line);
							sublist.Add(subbed);
						}

					output = sublist;
				}

				// Each entry already holds its own \n separators, and WriteAllLines appends one
				// more line ending after every entry.
				File.WriteAllLines(filename, output.ToArray(), encode_target);

				return true;
			}
			catch
			{
			}

			// Reached only through the catch above, so false signals that an exception ended the
			// export.
			return false;
		}
	}
}
