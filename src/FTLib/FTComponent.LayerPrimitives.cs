/*
 * Holds the graphics-layer part of a component's drawing data: an array of primitives, an array of
 * connectors, optional hatching, and scale and rotation values. Methods edit these arrays by
 * building new arrays or replacing them, and transform methods scale or rotate primitives and
 * connector positions in place. Draw paints each primitive, sometimes with temporary colour, width
 * and style overrides, and it can also fill and replay a display list. GetRealExtent caches a
 * bounding box, and every method that changes primitives, connectors, scale or rotation clears the
 * _f36d6_ flag so the next extent query rebuilds the box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace FTLib
{
public partial class FTComponent : FTObject, System.Collections.IEnumerable
	{
		// ComponentGraphics class
		// contains drawing related primitives and extra information

		public partial class ComponentGraphics
		{
			public partial class GraphicsLayer
			{
				/// <summary>
				/// A null settings object removes hatching and its lines. Otherwise the settings
				/// are copied into a HatchingOptions object, which is reused if it already exists.
				/// Both spacings are converted to millimetres and divided by _f52c7_, so a
				/// conversion giving 5 mm with _f52c7_ of 2 stores 2.5. The two bool flags are
				/// stored inverted. The five-argument overload then runs with the geometry values.
				/// </summary>
				public void _f36db_(HatchingSettings new_hatching_settings, double sx, double sy, double r, double _f52c7_, bool fill_pie,
					bool scale_hatching, bool rotate_hatching)
				{
					if (new_hatching_settings == null)
					{
						this.Hatching = null;
						this.RemoveHatchLines();
					}
					else
					{
						if (this.Hatching == null)
							this.Hatching = new HatchingOptions();
						this.Hatching.angle = new_hatching_settings.Angle;
						this.Hatching.spacing = FTConvert.LengthValue2mm(new_hatching_settings.Spacing,
							FTConvert.GetFTUnitLength(new_hatching_settings.SpacingUnit)) / _f52c7_;
						this.Hatching.style = new_hatching_settings.LineStyle;
						this.Hatching.thickness = new_hatching_settings.LineWidth;
						this.Hatching.col = new_hatching_settings.LineColor;
						this.Hatching._f35f0_ = new_hatching_settings.ConnectEndPointsViaCenter;
						this.Hatching._f35ec_ = new_hatching_settings.OutlineAngle;
						this.Hatching._f35eb_ = FTConvert.LengthValue2mm(new_hatching_settings.OutlineSpacing,
							FTConvert.GetFTUnitLength(new_hatching_settings.OutlineSpacingUnit)) / _f52c7_;
						this.Hatching._f35ee_ = new_hatching_settings.OutlineStyle;
						this.Hatching._f35ef_ = new_hatching_settings.OutlineWidth;
						this.Hatching._f35ed_ = new_hatching_settings.OutlineColor;
						this.Hatching._f1213_ = !scale_hatching;
						this.Hatching._f1214_ = !rotate_hatching;
						this._f36db_(sx, sy, r, _f52c7_, fill_pie);
					}
				}

				/// <summary>
				/// Returns zero when no primitive array is set, so loops bounded by this count are
				/// safe on an empty layer.
				/// </summary>
				public int get_prim_count
				{
					get { return _f36cf_ == null ? 0 : _f36cf_.Length; }
				}

				/// <summary>
				/// A layer with exactly one primitive counts as 1 without any check. With more,
				/// each primitive counts except lines that have _f35f7_ set.
				/// </summary>
				public int _f36f2_
				{
					get
					{
						if (_f36cf_ == null)
							return 0;
						if (_f36cf_.Length == 1)
							return 1;

						int count = 0;
						foreach (GraphicPrimitive prim in Primitives)
						{
							if (prim.shape_type != GraphicPrimitive.ShapeType.Line || !prim._f35f7_)
								count++;
						}
						return count;
					}
				}

				public int _f36f3_
				{
					get
					{
						return _f36d1_ == null ? 0 : _f36d1_.Length;
					}
				}
				/// <summary>
				/// The setter wraps the value into 0..360, so -30 becomes 330 and 725 becomes 5.
				/// 360 itself is kept. It also clears the cached-extent flag.
				/// </summary>
				public double rotation
				{
					get
					{
						return _f36d5_;
					}
					set
					{
						_f36d5_ = value;
						while (_f36d5_ < 0)
							_f36d5_ = 360 + _f36d5_;
						while (_f36d5_ > 360)
							_f36d5_ -= 360;
						_f36d6_ = false;
					}
				}

				public double _f247_
				{
					get
					{
						return _f36d4_;
					}
					set
					{
						_f36d4_ = value;
						_f36d6_ = false;
					}

				}

				public double _f248_
				{
					get
					{
						return my_scale_y;
					}
					set
					{
						my_scale_y = value;
						_f36d6_ = false;
					}
				}


				public GraphicPrimitive[] Primitives
				{
					get
					{
						return this._f36cf_;
					}
				}

				/// <summary>
				/// Swaps the primitive with its next neighbour when dir is positive, or its
				/// previous neighbour when dir is negative, matching by Equals. Only the first
				/// match moves, nothing moves at the end the swap would pass, and dir of zero does
				/// nothing. The result is always true.
				/// </summary>
				public bool _f36f5_(GraphicPrimitive prim, int dir)
				{
					if (dir > 0)
					{
						for (int i = 0; i < get_prim_count - 1; i++)
						{
							if (prim.Equals(_f36cf_[i]))
							{
								this._f36cf_[i] = this._f36cf_[i + 1];
								this._f36cf_[i + 1] = prim;
								break;
							}
						}
					}
					else if (dir < 0)
					{
						for (int i = 1; i < get_prim_count; i++)
						{
							if (prim.Equals(_f36cf_[i]))
							{
								this._f36cf_[i] = this._f36cf_[i - 1];
								this._f36cf_[i - 1] = prim;
								break;
							}
						}
					}
					return true;
				}

				/// <summary>
				/// Drops every primitive and clears the cached-extent flag. Connectors and hatching
				/// are kept.
				/// </summary>
				public void _f36f6_()
				{
					this._f36cf_ = null;
					_f36d6_ = false;

				}
				/// <summary>
				/// MemberwiseClone makes the clone share this layer's primitive and hatching
				/// objects unless copy_primitives is true. Connectors are always deep-copied when
				/// present, and each copy is re-pointed at the clone.
				/// </summary>
				public GraphicsLayer Clone(bool copy_primitives, bool _f52ee_)
				{
					GraphicsLayer clone = (GraphicsLayer)this.MemberwiseClone();

					// Maps the _f3fc_ value of each text primitive to its index. It is filled only
					// when both copy_primitives and _f52ee_ are set, so connector clones can later
					// repoint those primitives at their new IDs.
					Dictionary<long, int> textIDs = null;
					if (copy_primitives)
					{
						// The clone gets its own display list, or none, rather than sharing this
						// layer's list.
						clone._fe7c_ = SharedResources.OptionFlag7 ? new DisplayList() : null;

						if (_f36cf_ != null)
						{
							if (_f52ee_)
								textIDs = new Dictionary<long, int>(_f36cf_.Length);

							clone._f36cf_ = new GraphicPrimitive[_f36cf_.Length];
							for (int i = 0; i < _f36cf_.Length; i++)
							{
								clone._f36cf_[i] = this._f36cf_[i].Clone();
								if (textIDs != null && clone._f36cf_[i]._f3fc_ > 0)
								{
									// Only the first text primitive that refers to a given _f3fc_
									// value is recorded, so later duplicates keep the old value.
									if (!textIDs.ContainsKey(clone._f36cf_[i]._f3fc_) && clone._f36cf_[i].shape_type == GraphicPrimitive.ShapeType.Text)
										textIDs.Add(clone._f36cf_[i]._f3fc_, i);
								}
							}
						}
						if (Hatching != null)
							clone.Hatching = Hatching.Clone();
					}
					if (this._f36d1_ != null && this._f36d1_.Length != 0)
					{
						FTConnector[] cons = new FTConnector[this._f36d1_.Length];
						clone._f36d1_ = cons;
						int c = 0;
						foreach (FTConnector con in this._f36d1_)
						{
							FTConnector con_clone = con.Clone(_f52ee_);
							cons[c++] = con_clone;
							con_clone.layer = clone;
							// A connector whose old ID was referenced by a text primitive has that
							// primitive in the clone switched to the cloned connector's ID.
							if (textIDs != null && textIDs.ContainsKey(con.ID))
							{
								int i = textIDs[con.ID];
								clone._f36cf_[i]._f3fc_ = con_clone.ID;
							}
						}
					}
					return clone;
				}
				/// <summary>
				/// Copies the first add_count entries of the source by reference, and the source
				/// must hold at least that many.
				/// </summary>
				public bool SetPrimitives(GraphicPrimitive[] _f3516_, int add_count)
				{
					// The existing array is reused only when its length equals add_count.
					if (this._f36cf_ == null || this._f36cf_.Length != add_count)
					{
						this._f36cf_ = new GraphicPrimitive[add_count];
					}
					for (int i = 0; i < add_count; i++)
					{
						this._f36cf_[i] = _f3516_[i];
					}
					_f36d6_ = false;
					return true;
				}


				/// <summary>
				/// Stores a shallow copy of the array, so later changes to the caller's array do
				/// not reach the layer. A null array returns false and leaves the layer as it was.
				/// </summary>
				public bool SetPrimitives(GraphicPrimitive[] _f3516_)
				{
					if (_f3516_ != null && _f3516_.Length >= 0)
					{
						this._f36cf_ = (GraphicPrimitive[])_f3516_.Clone();
						_f36d6_ = false;
						return true;
					}
					return false;
				}



				/// <summary>
				/// Same as the array overload but takes a list. Null returns false.
				/// </summary>
				public bool SetPrimitives(List<GraphicPrimitive> _f3b63_)
				{
					if (_f3b63_ != null && _f3b63_.Count >= 0)
					{
						this._f36cf_ = _f3b63_.ToArray();
						_f36d6_ = false;
						return true;
					}
					return false;
				}



				/// <summary>
				/// Appends primitives after the existing ones. On an empty layer it hands off to
				/// SetPrimitives, which stores a copy.
				/// </summary>
				public bool _f36f8_(GraphicPrimitive[] _f3516_)
				{
					if (this._f36cf_ == null || this._f36cf_.Length < 1)
						return this.SetPrimitives(_f3516_);

					GraphicPrimitive[] temp = new GraphicPrimitive[this._f36cf_.Length + _f3516_.Length];
					this._f36cf_.CopyTo(temp, 0);
					_f3516_.CopyTo(temp, this._f36cf_.Length);
					this._f36cf_ = temp;
					_f36d6_ = false;
					return true;
				}
				/// <summary>
				/// Appends a single primitive through the same path.
				/// </summary>
				public bool _f36f9_(GraphicPrimitive prim)
				{
					return this._f36f8_(new GraphicPrimitive[] { prim });
				}
				/// <summary>
				/// Acts only when the first primitive is a polyline. It inserts the point just
				/// after index, so with 3 points and index 1 the new point becomes the third of 4
				/// and old point 2 moves to slot 3. Any exception is swallowed, and an out-of-range
				/// index leaves the polyline unchanged.
				/// </summary>
				public void _f36fa_(int index, PointD new_point)
				{
					try
					{
						if (this._f36cf_ != null && this._f36cf_[0].shape_type == ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Polyline)
						{
							double[] x = this._f36cf_[0]._f3600_;
							double[] y = this._f36cf_[0]._f3601_;
							if (x != null && y != null && index >= 0 && index < x.Length)
							{
								this._f36cf_[0]._f3600_ = new double[x.Length + 1];
								this._f36cf_[0]._f3601_ = new double[y.Length + 1];
								for (int i = 0; i <= index; i++)
								{
									this._f36cf_[0]._f3600_[i] = x[i];
									this._f36cf_[0]._f3601_[i] = y[i];
								}
								this._f36cf_[0]._f3600_[index + 1] = new_point.X;
								this._f36cf_[0]._f3601_[index + 1] = new_point.Y;
								for (int i = index + 1; i < x.Length; i++)
								{
									this._f36cf_[0]._f3600_[i + 1] = x[i];
									this._f36cf_[0]._f3601_[i + 1] = y[i];
								}
								_f36d6_ = false;
							}
						}
					}
					catch
					{
					}
				}
				/// <summary>
				/// Removes the point at index from a polyline first primitive. A polyline must keep
				/// at least two points, so a 3-point line can drop to 2 but a 2-point line is
				/// refused. Returns false when nothing was removed or an exception was swallowed.
				/// </summary>
				public bool _f36fb_(int index)
				{
					try
					{
						if (this._f36cf_ != null && this._f36cf_[0].shape_type == ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Polyline)
						{
							double[] x = this._f36cf_[0]._f3600_;
							double[] y = this._f36cf_[0]._f3601_;
							if (x != null && y != null && index >= 0 && index < x.Length && x.Length > 2)
							{
								this._f36cf_[0]._f3600_ = new double[x.Length - 1];
								this._f36cf_[0]._f3601_ = new double[y.Length - 1];
								for (int i = 0; i < index; i++)
								{
									this._f36cf_[0]._f3600_[i] = x[i];
									this._f36cf_[0]._f3601_[i] = y[i];
								}
								for (int i = index + 1; i < x.Length; i++)
								{
									this._f36cf_[0]._f3600_[i - 1] = x[i];
									this._f36cf_[0]._f3601_[i - 1] = y[i];
								}
								_f36d6_ = false;
								return true;
							}
						}
					}
					catch
					{
					}
					return false;
				}
				/// <summary>
				/// When the connector is found, it is detached from this layer and the array is
				/// rebuilt without it. The array becomes null when the last connector goes. The
				/// result is true both when the connector was removed and when it was not present.
				/// </summary>
				public bool _f1021_(FTConnector con)
				{
					try
					{
						if (this._f36d1_ != null)
						{
							foreach (FTConnector c in this._f36d1_)
							{
								if (con == c)
								{
									con.layer = null;
									List<FTConnector> cons = new List<FTConnector>(this._f36d1_.Length);
									cons.AddRange(this._f36d1_);
									cons.Remove(con);
									if (cons.Count == 0)
										this._f36d1_ = null;
									else
									{
										this._f36d1_ = new FTConnector[cons.Count];
										cons.CopyTo(this._f36d1_);
									}
									cons = null;
									return true;
								}
							}
						}
					}
					catch
					{
						return false;
					}
					_f36d6_ = false;

					return true;
				}
				/// <summary>
				/// Sets the connector's layer first, then grows the array by one slot and puts the
				/// connector last. A null connector throws at the first step and returns false.
				/// </summary>
				public bool AddConnector(FTConnector con)
				{
					try
					{
						con.layer = this;
						if (this._f36d1_ == null)
							this._f36d1_ = new FTConnector[1];
						else
						{
							FTConnector[] cons = new FTConnector[this._f36d1_.Length + 1];
							this._f36d1_.CopyTo(cons, 0);
							this._f36d1_ = cons;
							cons = null;
						}
						this._f36d1_[this._f36d1_.Length - 1] = con;
					}
					catch
					{
						return false;
					}
					_f36d6_ = false;

					return true;
				}
				/// <summary>
				/// Resets two fields on the component, then binds every connector to this layer and
				/// the component before appending them.
				/// </summary>
				public bool _f36fd_(FTConnector[] cons, FTComponent comp)
				{
					comp._f3958_ = null;
					comp._f3574_ = null;
					try
					{
						foreach (FTConnector con in cons)
						{
							con.layer = this;
							con.component = comp;
						}

						if (this._f36d1_ == null)
							this._f36d1_ = (FTConnector[])cons.Clone();
						else
						{
							FTConnector[] all = new FTConnector[this._f36d1_.Length + cons.Length];
							this._f36d1_.CopyTo(all, 0);
							this._f36d1_ = all;
							// By this point the field already holds the enlarged array, so its
							// length minus the added count is the old length, which is where the
							// new connectors start.
							cons.CopyTo(all, this._f36d1_.Length - cons.Length);
							all = null;
						}
					}
					catch
					{
						return false;
					}
					_f36d6_ = false;


					return true;
				}
				/// <summary>
				/// Replaces the connector array by reference, which may be null, and assigns the
				/// component to each non-null entry. The connectors' layer is not changed.
				/// </summary>
				public bool _f36fe_(FTConnector[] cons, FTComponent comp)
				{
					try
					{
						this._f36d1_ = cons;

						if (this._f36d1_ != null)
						{
							foreach (FTConnector con in this._f36d1_)
							{
								if (con != null)
									con.component = comp;
							}
						}
					}
					catch
					{
						return false;
					}
					_f36d6_ = false;

					return true;
				}
	

				/// <summary>
				/// Returns true whenever primitives exist, whether or not painting happened. When
				/// _f35a0_ returns true, the primitive pass is skipped and only the stored display
				/// list is replayed.
				/// </summary>
				public bool Draw(Graphics g, PointD ori_point, PointD ref_point, double _f14e2_, double _f14e3_, double c_rotation, double zoom, System.Drawing.PointF _fe36_,
					DrawOptions options, Color _f2268_)
				{
					if (this._f36cf_ != null)
					{
						options._f36ee_ = this.Hatching != null;

						if (!this._f35a0_(zoom, _f14e2_, _f14e3_, c_rotation))
						{
							// The display list is emptied and given the screen reference point
							// plus the layer and caller transform values and colour. With
							// OptionFlag7 set, primitives drawn in this pass record into it
							// through RenderContext.
							if (this._fe7c_ != null)
							{
								this._fe7c_.Clear(true);
								this._fe7c_.reference_x = (int)(ori_point.X * zoom + _fe36_.X);
								this._fe7c_.reference_y = (int)(ori_point.Y * zoom + _fe36_.Y);
								this._fe7c_.l_scale_x = _f247_;
								this._fe7c_.l_scale_y = _f248_;
								this._fe7c_.l_trans_x = _f14e2_;
								this._fe7c_.l_text_scale = _f14e3_;
								this._fe7c_.l_rot = rotation;
								this._fe7c_.l_trans_y = c_rotation;
								this._fe7c_.color = _f2268_;
								this._fe7c_.zoom = zoom;
							}

							if (SharedResources.PdfDocument == null && SharedResources.SVG == null)
								SharedResources.RenderContext = SharedResources.OptionFlag7 ? _fe7c_ : null;

							// Anti-aliasing is switched on only when OptionFlag13 is set and the
							// DPI scale is below 1.5.
							bool smoothing = SharedResources.OptionFlag13 && SharedResources.dpi_scale < 1.5;

							if (smoothing)
							{
								g.SmoothingMode = SmoothingMode.HighQuality;
							}

							bool is_totally_visble = true;

							double use_line_width = options.LineThicknessOverride;
							LineStyle use_line_style = options.LineStyleOverride;

							// A non-transparent override colour in the options replaces the colour
							// passed in for every primitive.
							if (!FTCompare.ColorEqual(options._f2268_, Color.Transparent))
							{
								_f2268_ = options._f2268_;
							}

							for (int i = 0; i < this._f36cf_.Length; i++)
							{
								bool prim_vis = false;
								// Markers are skipped unless option _f36e6_ is set. A skipped
								// marker leaves prim_vis false, so it also marks the layer as not
								// fully visible.
								if (!(!options._f36e6_ && this._f36cf_[i].shape_type == ComponentGraphics.GraphicsLayer.GraphicPrimitive.ShapeType.Marker))
								{
									// This slow path runs only when some override is active. It
									// swaps the colour, fill, thickness and style on the primitive
									// itself, so they must be restored after drawing.
									if (!FTCompare.ColorEqual(_f2268_, Color.Transparent) || use_line_width >= 0 ||
										use_line_style != LineStyle.STY_NO_VALUE || options._fea9_)
									{
										Color col = this._f36cf_[i].color;
										Color fill = this._f36cf_[i]._f2dd5_;

										Color col_2 = col;
										Color fill_2 = fill;

										// make color and fill the highlight color when in display mode
										if (options._fea9_)
										{
											if (FTCompare.ColorEqual(col, Color.Black))
												col_2 = Color.White;

											if (FTCompare.ColorEqual(fill, Color.Black))
												fill_2 = Color.White;
										}

										// The override colour applies unless the primitive's own
										// colour is transparent. Fill is overridden unless it is
										// transparent or white, which keeps white fills white.
										this._f36cf_[i].color = (!FTCompare.ColorEqual(_f2268_, Color.Transparent) &&
											!FTCompare.ColorEqual(col, Color.Transparent)) ? _f2268_ : col_2;
										this._f36cf_[i]._f2dd5_ = !FTCompare.ColorEqual(fill_2, Color.Transparent) &&
											!FTCompare.ColorEqual(fill_2, Color.White) &&
											!FTCompare.ColorEqual(_f2268_, Color.Transparent) ? _f2268_ : fill_2;

										double temp_thickness = this._f36cf_[i].thickness;
										LineStyle temp_style = this._f36cf_[i].style;
										this._f36cf_[i].thickness = use_line_width >= 0 ? use_line_width : temp_thickness;
										if (!(use_line_style == LineStyle.STY_NO_VALUE))
											this._f36cf_[i].style = use_line_style;

										// With ApplyOffset, the layer's _fdcd_/_fdce_ offset is
										// added to its reference point for this primitive.
										if (options.ApplyOffset == true)
										{
											prim_vis = this._f36cf_[i].Draw(g, new PointD(ori_point.X, ori_point.Y), ref_point,
														new PointD(this.reference_x + this._fdcd_, this.reference_y + this._fdce_), _f14e2_, _f247_, _f14e3_, _f248_, c_rotation, rotation, zoom, _fe36_, options);
										}
										else
										{
											prim_vis = this._f36cf_[i].Draw(g, new PointD(ori_point.X, ori_point.Y), ref_point,
																	new PointD(this.reference_x, this.reference_y), _f14e2_, _f247_, _f14e3_, _f248_, c_rotation, rotation, zoom, _fe36_, options);
										}


										// Restores the values saved before the override, so stored
										// primitives never keep a draw-time colour, width or
										// style.
										this._f36cf_[i].color = col;
										this._f36cf_[i]._f2dd5_ = fill;

										this._f36cf_[i].thickness = temp_thickness;
										this._f36cf_[i].style = temp_style;
									}
									else if (options.ApplyOffset == true)
									{
										prim_vis = this._f36cf_[i].Draw(g, new PointD(ori_point.X, ori_point.Y), ref_point,
														new PointD(this.reference_x + this._fdcd_, this.reference_y + this._fdce_), _f14e2_, _f247_, _f14e3_, _f248_, c_rotation, rotation, zoom, _fe36_, options);
									}
									else
									{
										prim_vis = this._f36cf_[i].Draw(g, new PointD(ori_point.X, ori_point.Y), ref_point,
													new PointD(this.reference_x, this.reference_y), _f14e2_, _f247_, _f14e3_, _f248_, c_rotation, rotation, zoom, _fe36_, options);
									}

								}
								if (prim_vis == false)
									is_totally_visble = false;

							}

                            // On screen output, a partly hidden layer sets the display list zoom
                            // to 0 and the render context is released. For PDF or SVG export, the
                            // shared render context is drawn and cleared.
                            if (SharedResources.PdfDocument == null && SharedResources.SVG == null)
                            {
                                if (!is_totally_visble && this._fe7c_ != null)
                                {
                                    this._fe7c_.zoom = 0;
                                }
                                SharedResources.RenderContext = null;
                            }
                            else
                            {
                                SharedResources.RenderContext?.Draw(g, 0, 0, new RectangleD());                                
                                SharedResources.RenderContext?.Clear(false);                                
                            }

						}
						// The clip rectangle stays empty unless _fea8_ has a positive size.
						// Otherwise _fea8_ is moved to screen space: with ori and ref at 0,
						// reference_x 1, scale 2, zoom 1, no offset and _fea8_.X of 2, X becomes
						// (1*2 + 2*2) = 6 and the width doubles. The rectangle is then grown by
						// one unit before the display list is drawn.
						if (this._fe7c_ != null && SharedResources.PdfDocument == null && SharedResources.SVG == null)
						{
							RectangleD c = new RectangleD();
							if (this._fea8_.Width > 0 && this._fea8_.Height > 0)
							{
								c = this._fea8_;
								c.Location = new PointD((ori_point.X + (ref_point.X + this.reference_x * _f14e2_ +
									c.X * _f14e2_)) * zoom + _fe36_.X,
									(ori_point.Y + (ref_point.Y + this.reference_y * _f14e3_ +
									c.Y * _f14e3_)) * zoom + _fe36_.Y);
								c.Width = c.Width * _f14e2_ * zoom;
								c.Height = c.Height * _f14e3_ * zoom;
								c.Inflate(1.0, 1.0);
							}
							this._fe7c_.Draw(g, (int)(ori_point.X * zoom + _fe36_.X), (int)(ori_point.Y * zoom + _fe36_.Y), c);
						}
					}
					return this._f36cf_ != null;
				}
				/// <summary>
				/// Draws one primitive with the layer folded into the caller's transform: reference
				/// points are added, scales are multiplied and rotations are summed. ApplyOffset
				/// shifts the origin by _fdcd_/_fdce_. The result is always true.
				/// </summary>
				public bool Draw(Graphics g, GraphicPrimitive prim, PointD ori_point, PointD ref_point, double _f14e2_, double _f14e3_, double c_rotation, double zoom, System.Drawing.PointF _fe36_,
					DrawOptions options)
				{
					if (options.ApplyOffset)
					{
						prim.Draw(g, new PointD(ori_point.X + this._fdcd_, ori_point.Y + this._fdce_),
								new PointD(ref_point.X + this.reference_x, ref_point.Y + this.reference_y),
								_f14e2_ * this._f247_, _f14e3_ * this._f248_, c_rotation + this.rotation, zoom, _fe36_, options);
					}
					else
					{
						prim.Draw(g, new PointD(ori_point.X, ori_point.Y),
							new PointD(ref_point.X + this.reference_x, ref_point.Y + this.reference_y),
							_f14e2_ * this._f247_, _f14e3_ * this._f248_, c_rotation + this.rotation, zoom, _fe36_, options);
					}
					return true;
				}

				/// <summary>
				/// The box is cached in layer coordinates and rebuilt when the flag is clear or the
				/// rotation or scale in use differs from the cached ones. The reference point and
				/// _fdcd_/_fdce_ offset are added on every call, outside the cache.
				/// </summary>
				public RectangleD GetRealExtent(DrawOptions options)
				{
					double c_rot = options.ApplyRotation ? this.rotation : 0;
					double c_scale_x = options.ApplyScale ? this._f247_ : 1;
					double c_scale_y = options.ApplyScale ? this._f248_ : 1;

					if (!(c_rot == _f36d7_ && c_scale_x == _f36d8_ && c_scale_y == _f36d9_))
						_f36d6_ = false;

					if (!_f36d6_)
					{
						double ex_xmin = 1e12;
						double ex_ymin = 1e12;
						double ex_xmax = -1e12;
						double ex_ymax = -1e12;
						if (this._f36cf_ != null)
						{
							for (int i = 0; i < this.get_prim_count; i++)
							{
								// Primitives with a positive _f3fc_ or with _f35fe_ set are left
								// out unless OptionFlag11 is set. If every primitive is left out,
								// the ±1e12 start values stay in the box.
								if (SharedResources.OptionFlag11 || (this._f36cf_[i]._f3fc_ < 1 && 
									!this._f36cf_[i]._f35fe_))
								{
									RectangleD bbox = this._f36cf_[i].GetRealExtent(c_rot, c_scale_x, c_scale_y, this.Hatching != null);

									// Lines thicker than the standard width grow the box by their
									// thickness when option _f36e1_ asks for it.
									if (options._f36e1_ && _f36cf_[i].thickness > SharedResources.StandardLineWidth)
									{
										bbox.Inflate(_f36cf_[i].thickness, _f36cf_[i].thickness);
									}

									ex_xmin = Math.Min(ex_xmin, bbox.X);
									ex_ymin = Math.Min(ex_ymin, bbox.Y);
									ex_xmax = Math.Max(ex_xmax, bbox.X + bbox.Width);
									ex_ymax = Math.Max(ex_ymax, bbox.Y + bbox.Height);
								}
							}
						}

						// With option _f36dc_ and a non-empty _f mandatory? No: with option
						// _f36dc_ and a non-empty _fea8_, the box is clamped to _fea8_ on each
						// side.
						if (options._f36dc_ && this._fea8_.Width > 0 && this._fea8_.Height > 0)
						{
							if (ex_xmin < this._fea8_.Left) ex_xmin = this._fea8_.Left;
							if (ex_xmax > this._fea8_.Right) ex_xmax = this._fea8_.Right;
							if (ex_ymin < this._fea8_.Top) ex_ymin = this._fea8_.Top;
							if (ex_ymax > this._fea8_.Bottom) ex_ymax = this._fea8_.Bottom;
						}

						// Connectors add a 10-by-10 box centred on their _f3997_ point, but only
						// when OptionFlag10 is set or the layer has no primitives.
						if (SharedResources.OptionFlag10 || this._f36cf_ == null)
						{
							if (this._f36d1_ != null)
							{
								foreach (FTConnector c in this._f36d1_)
								{
									ex_xmin = Math.Min(ex_xmin, c.GraphProps._f3997_.X - 5);
									ex_ymin = Math.Min(ex_ymin, c.GraphProps._f3997_.Y - 5);
									ex_xmax = Math.Max(ex_xmax, c.GraphProps._f3997_.X + 5);
									ex_ymax = Math.Max(ex_ymax, c.GraphProps._f3997_.Y + 5);
								}
							}
						}
						// A layer with neither primitives nor connectors yields a zero-size box at
						// the origin instead of the start values.
						if (this._f36cf_ == null && this._f36d1_ == null)
						{
							ex_xmax = ex_xmin = ex_ymax = ex_ymin = 0;
						}

						_f36d6_ = true;
						this._f36d7_ = c_rot;
						this._f36d8_ = c_scale_x;
						this._f36d9_ = c_scale_y;
						this.extent = new RectangleD(ex_xmin, ex_ymin, ex_xmax - ex_xmin, ex_ymax - ex_ymin);

					}

					return new RectangleD(this.extent.X + this.reference_x + this._fdcd_, this.extent.Y + this.reference_y + this._fdce_,
						this.extent.Width,
						this.extent.Height
					   );
				}
				/// <summary>
				/// Uses a DrawOptions built with all seven flags true.
				/// </summary>
				public RectangleD GetRealExtent()
				{
					DrawOptions options = new DrawOptions(true, true, true, true, true, true, true);
					RectangleD bbox = this.GetRealExtent(options);
					return bbox;
				}

				// START OF TRANSFORM METHODS

				public bool _f3700_(double scale, bool scale_line_segments)
				{
					if (FTCompare.IsEqual(scale, 1))
						return false;

					reference_x *= scale;
					reference_y *= scale;
					this._f36d3_ *= scale;
					this.reference_y_before_move *= scale;

					for (int i = 0; i < this.get_prim_count; i++)
						this._f36cf_[i].Scale(scale);

					if (this._f36d1_ != null)
					{
						foreach (FTConnector con in this._f36d1_)
						{
							con.GraphProps._f3997_.X *= scale;
							con.GraphProps._f3997_.Y *= scale;
							con.GraphProps._f3998_.X *= scale;
							con.GraphProps._f3998_.Y *= scale;
							if (con.line != null)
							{
								if (scale_line_segments && con.line != null)
									con.line._f3482_(scale);
							}
						}
					}
					_f36d6_ = false;
					return this.get_prim_count > 0;
				}






				/// <summary>
				/// Scales X and Y separately. The reference point moves only when scale_reference
				/// is set, and only each connector's _f3997_ point is scaled, not _f3998_. Both
				/// factors equal to 1 return false with nothing changed.
				/// </summary>
				public bool _f3700_(double _f247_, double _f248_, bool scale_reference, bool scale_line_segments)
				{
					if (FTCompare.IsEqual(_f247_, 1) && FTCompare.IsEqual(_f248_, 1))
						return false;

					if (scale_reference)
					{
						reference_x *= _f247_;
						reference_y *= _f248_;
					}

					for (int i = 0; i < this.get_prim_count; i++)
						this._f36cf_[i].Scale(_f247_, _f248_);

					if (this._f36d1_ != null)
					{
						foreach (FTConnector con in this._f36d1_)
						{
							con.GraphProps._f3997_.X *= _f247_;
							con.GraphProps._f3997_.Y *= _f248_;
							if (scale_line_segments && con.line != null)
								con.line._f3482_(_f247_, _f248_);
						}
					}
					_f36d6_ = false;
					return this.get_prim_count > 0;
				}








				/// <summary>
				/// A rotation of 0 or 360 changes nothing. Otherwise each primitive is rotated
				/// through its one-argument Draw overload, and each connector's _f3997_ point is
				/// rotated with RotateCoordinate.
				/// </summary>
				public bool _f3701_(double rotation)
				{
					if (FTCompare.IsEqual(rotation, 0) || FTCompare.IsEqual(rotation, 360))
						return false;

					for (int i = 0; i < this.get_prim_count; i++)
						this._f36cf_[i].Draw(rotation);



					if (this._f36d1_ != null)
					{
						foreach (FTConnector con in this._f36d1_)
						{
							// Both new coordinates are computed from the old X and Y before either
							// is written back, which keeps the rotated point intact.
							double nX = FTObject.RotateCoordinate(1, rotation, con.GraphProps._f3997_.X, con.GraphProps._f3997_.Y);
							double nY = FTObject.RotateCoordinate(0, rotation, con.GraphProps._f3997_.X, con.GraphProps._f3997_.Y);

							con.GraphProps._f3997_.X = nX;
							con.GraphProps._f3997_.Y = nY;
						}
					}
					_f36d6_ = false;
					return this.get_prim_count > 0;
				}

			}




		}
	}
}
