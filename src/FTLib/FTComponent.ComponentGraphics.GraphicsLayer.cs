/*
 * Holds part of a graphics layer: its primitive array, placement and scale fields, optional
 * hatching and animation settings, and the methods that hit-test and remove primitives. The hit
 * tests walk the primitive array and measure each primitive against the caller's origin shifted by
 * reference_x and reference_y, returning only the nearest match. The removal methods copy the
 * array into a list, drop entries there, then call _f36f6_ and SetPrimitives with the rebuilt
 * array. GraphicPrimitive packs every shape kind into one set of numeric fields, and its
 * properties read those fields differently by shape type. HatchingOptions turns stored hatch
 * values into a scaled HatchingSettings.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.IO.Compression;

namespace FTLib
{
    public partial class FTComponent : FTObject, System.Collections.IEnumerable
    {
        public partial class ComponentGraphics
        {
            public partial class GraphicsLayer
            {
                #region nested class declarations
                /// <summary>
                /// Groups five _s2c_ values of the layer, three of them named for X scale, Y scale
                /// and rotation; the class has no logic of its own.
                /// </summary>
                public class AnimationSet
                {
                    public GraphicsLayer._s2c_ ScaleX;
                    public GraphicsLayer._s2c_ ScaleY;
                    public GraphicsLayer._s2c_ Rotation;
                    public GraphicsLayer._s2c_ _f35e9_;
                    public GraphicsLayer._s2c_ _f35ea_;
                }

                /// <summary>
                /// Null until assigned, so code that reads the layer's animations has to check for
                /// null first.
                /// </summary>
                public GraphicsLayer.AnimationSet Animations = null;

                /// <summary>
                /// Stored hatch parameters for the layer. The first group feeds the main hatch
                /// properties of HatchingSettings, and the group starting at _f35eb_ feeds its
                /// Outline properties.
                /// </summary>
                public class HatchingOptions
                {
                    /// <summary>
                    /// Builds a HatchingSettings from these settings at the given scale. Only the two
                    /// spacings are multiplied by _f1c62_. Angles, colours, styles and thicknesses
                    /// are copied unchanged. For example, spacing 5 with _f1c62_ 2 gives a hatch
                    /// spacing of 10.
                    /// </summary>
                    public HatchingSettings _f35f1_(double _f1c62_)
                    {
                        HatchingSettings hatch = new HatchingSettings();

                        hatch.Angle = angle;
                        hatch.LineColor = col;
                        hatch.Spacing = (spacing * _f1c62_);
                        hatch.LineStyle = style;
                        hatch.LineWidth = thickness;

                        hatch.OutlineAngle = _f35ec_;
                        hatch.OutlineColor = _f35ed_;
                        hatch.OutlineSpacing = (_f35eb_ * _f1c62_);
                        hatch.OutlineStyle = _f35ee_;
                        hatch.OutlineWidth = _f35ef_;

                        hatch.ConnectEndPointsViaCenter = _f35f0_;
                        return hatch;
                    }
                    /// <summary>
                    /// Main hatch defaults are spacing 5, angle 45 degrees, black, the standard
                    /// line style and the shared standard width.
                    /// </summary>
                    public double spacing = 5.0f;
                    public double angle = 45.0f;
                    public Color col = Color.Black;
                    public LineStyle style = LineStyle.STY_STDLINE;
                    public double thickness = SharedResources.StandardLineWidth;

                    /// <summary>
                    /// Outline defaults mirror the main ones except the angle, which is -45
                    /// degrees, so the two default angles differ by 90 degrees.
                    /// </summary>
                    public double _f35eb_ = 5.0f;
                    public double _f35ec_ = -45.0f;
                    public Color _f35ed_ = Color.Black;
                    public LineStyle _f35ee_ = LineStyle.STY_STDLINE;
                    public double _f35ef_ = SharedResources.StandardLineWidth;

                    /// <summary>
                    /// _f35f0_ is passed on as ConnectEndPointsViaCenter; _f1213_ and _f1214_ are
                    /// not read by _f35f1_.
                    /// </summary>
                    public bool _f35f0_ = false;
                    public bool _f1213_ = false;
                    public bool _f1214_ = false;
                    /// <summary>
                    /// MemberwiseClone copies every field, and the double, bool and Color fields
                    /// are copied by value, so changing those in the copy leaves this instance as
                    /// it was.
                    /// </summary>
                    public HatchingOptions Clone()
                    {
                        HatchingOptions copy = (HatchingOptions)MemberwiseClone();
                        return copy;
                    }
                }

                /// <summary>
                /// Null when the layer has no hatching options, so callers need a null check before
                /// calling _f35f1_ through it.
                /// </summary>
                public GraphicsLayer.HatchingOptions Hatching = null;
                #endregion
                /// <summary>
                /// Offset of the layer that both hit tests add to the origin o, so primitives are
                /// measured relative to o plus this point.
                /// </summary>
                public double reference_x = 0.0f;
                public double reference_y = 0.0f;
                public double _f36d3_ = 0.0f;
                public double reference_y_before_move = 0.0f;

                public string description = "";

                /// <summary>
                /// Primitive array searched by the hit tests and rebuilt by the removal methods.
                /// Null means the layer has none; the hit tests then return an empty list and the
                /// removals do nothing.
                /// </summary>
                private GraphicPrimitive[] _f36cf_ = null;
                public RectangleD _fea8_ = new RectangleD();
                public FTConnector[] _f36d0_ = null;
                public bool visible = true;

                private double _f36d4_ = 1.0f;
                private double my_scale_y = 1.0f;

                private double _f36d5_ = 0.0f;
                public double _fdcd_ = 0.0f;
                public double _fdce_ = 0.0f;

                private bool _f36d6_ = false;

                /// <summary>
                /// A DisplayList is created only when SharedResources.OptionFlag7 is set when the instance
                /// is built, so this field may be null.
                /// </summary>
                private DisplayList _fe7c_ = SharedResources.OptionFlag7 ? new DisplayList() : null;

                private double _f36d7_ = 0.0f, _f36d8_ = 1.0f, _f36d9_ = 1.0f;


                #region Public methods

                /// <summary>
                /// Static, so every layer shares this one DrawOptions value; a change made through
                /// this field is seen by all of them.
                /// </summary>
                public static DrawOptions _f36f1_ = new DrawOptions(true, true, true, true, true, true, false);

                public bool _f36da_ = false;


                /// <summary>
                /// Finds the single primitive nearest to point within _f2edf_ and returns it in a
                /// list, with the refined position in hit_point. Each primitive is first hit-tested
                /// with _f368e_ and its hit is refined by _f36a7_. The refined point is then tested
                /// again and must come back unchanged before its distance to point counts. Only a
                /// strictly smaller distance replaces the current best, so of two equally near
                /// primitives the earlier one in the array wins.
                /// </summary>
                public List<GraphicPrimitive> _f371f_(PointD point, PointD _f23a5_, PointD o, out PointD hit_point, List<PointD> _f2ef6_, double _f2edf_, DrawOptions options)
                {
                    int index = 0;
                    if (_f36cf_ != null && visible)
                    {
                        PointD best_point = new PointD();
                        // Starting at _f2edf_ means a candidate must be strictly closer than
                        // _f2edf_. For example, with _f2edf_ 5 a refined hit at distance 5 is
                        // rejected and one at 3 is kept.
                        double best_distance = _f2edf_;
                        List<GraphicPrimitive> result = new List<GraphicPrimitive>(2);
                        for (int i = 0; i < _f36cf_.Length; i++)
                        {
                            GraphicPrimitive prim = _f36cf_[i];
                            bool ignored = false;
                            // The origin handed to the primitive is o shifted by the layer's
                            // reference point. hit_point and index are overwritten on every call,
                            // and only an accepted refinement is remembered, in best_point.
                            if (prim._f368e_(point, new PointD(o.X + reference_x, o.Y + reference_y), rotation, _fdcd_, _fdce_, _f247_, _f248_, false, out hit_point, out ignored, out index, _f2edf_, options))
                            {
                                // The refinement starts from the first hit and receives the index
                                // found by _f368e_, together with _f23a5_ and the list _f2ef6_. It
                                // writes its result back into hit_point.
                                prim._f36a7_(hit_point, _f23a5_, new PointD(o.X + reference_x, o.Y + reference_y), rotation, _fdcd_, _fdce_, _f247_, _f248_, false, out hit_point, _f2ef6_, index, _f2edf_, options);

                                PointD check_point;
                                // The refined point is accepted only if _f368e_ hits it again and
                                // returns the same point, compared with FTCompare.IsEqual.
                                if (prim._f368e_(hit_point, new PointD(o.X + reference_x, o.Y + reference_y), rotation, _fdcd_, _fdce_, _f247_, _f248_, false, out check_point, out ignored, out index, _f2edf_, options) && FTCompare.IsEqual(hit_point, check_point))
                                {
                                    double distance = FTCompare.Distance(point, hit_point);
                                    if (distance < best_distance)
                                    {
                                        best_distance = distance;
                                        // Clearing before adding keeps at most one primitive in
                                        // the result, even though the return type is a list.
                                        result.Clear();
                                        result.Add(prim);
                                        best_point = hit_point;
                                    }
                                }
                            }
                        }
                        // If nothing qualified, control falls through to the empty result below.
                        // hit_point is then a default PointD, not the last tested position.
                        if (result.Count > 0)
                        {
                            hit_point = best_point;
                            return result;
                        }
                    }
                    hit_point = new PointD();
                    return new List<GraphicPrimitive>();
                }
                /// <summary>
                /// Same search as _f371f_, except that the middle step refines each hit with
                /// FindSnapPoint instead of _f36a7_. The re-test, the strict distance rule and the
                /// single-result list work the same way.
                /// </summary>
                public List<GraphicPrimitive> _f3720_(PointD point, PointD _f23a5_, PointD o, out PointD hit_point, List<PointD> _f2ef6_, double _f2edf_, DrawOptions options)
                {
                    int index = 0;
                    if (_f36cf_ != null && visible)
                    {
                        PointD best_point = new PointD();
                        double best_distance = _f2edf_;
                        List<GraphicPrimitive> result = new List<GraphicPrimitive>(2);
                        for (int i = 0; i < _f36cf_.Length; i++)
                        {
                            GraphicPrimitive prim = _f36cf_[i];
                            bool ignored = false;
                            if (prim._f368e_(point, new PointD(o.X + reference_x, o.Y + reference_y), rotation, _fdcd_, _fdce_, _f247_, _f248_, false, out hit_point, out ignored, out index, _f2edf_, options))
                            {
                                prim.FindSnapPoint(hit_point, _f23a5_, new PointD(o.X + reference_x, o.Y + reference_y), rotation, _fdcd_, _fdce_, _f247_, _f248_, false, out hit_point, _f2ef6_, index, _f2edf_, options);

                                PointD check_point;
                                if (prim._f368e_(hit_point, new PointD(o.X + reference_x, o.Y + reference_y), rotation, _fdcd_, _fdce_, _f247_, _f248_, false, out check_point, out ignored, out index, _f2edf_, options) && FTCompare.IsEqual(hit_point, check_point))
                                {
                                    double distance = FTCompare.Distance(point, hit_point);
                                    if (distance < best_distance)
                                    {
                                        best_distance = distance;
                                        result.Clear();
                                        result.Add(prim);
                                        best_point = hit_point;
                                    }
                                }
                            }
                        }
                        if (result.Count > 0)
                        {
                            hit_point = best_point;
                            return result;
                        }
                    }
                    hit_point = new PointD();
                    return new List<GraphicPrimitive>();
                }

                /// <summary>
                /// Removes the first primitive that Equals _f4d9f_. It copies the array into a
                /// list, removes the match there and passes the shorter array to SetPrimitives
                /// after calling _f36f6_. If no element matches, the same primitives are set again.
                /// Returns true in every case, including when the layer has no array.
                /// </summary>
                public bool _f3721_(GraphicPrimitive _f4d9f_)
                {
                    if (_f36cf_ != null)
                    {
                        // get_prim_count only sets the list's initial capacity; the contents come
                        // from AddRange.
                        List<GraphicPrimitive> prim_list = new List<GraphicPrimitive>(get_prim_count);
                        prim_list.AddRange(_f36cf_);
                        prim_list.Remove(_f4d9f_);
                        GraphicPrimitive[] prims = new GraphicPrimitive[prim_list.Count];
                        prim_list.CopyTo(prims);
                        // All three removal methods call _f36f6_ before SetPrimitives, so the new
                        // array is installed after it runs.
                        _f36f6_();
                        SetPrimitives(prims);
                    }

                    return true;
                }

                /// <summary>
                /// Each entry of del_prims removes the first matching element still in the list. A
                /// value listed twice therefore removes two equal primitives if the layer holds
                /// two, and entries with no match are ignored. Always returns true.
                /// </summary>
                public bool _f3723_(List<GraphicPrimitive> del_prims)
                {
                    if (_f36cf_ != null)
                    {
                        List<GraphicPrimitive> prim_list = new List<GraphicPrimitive>(get_prim_count);
                        prim_list.AddRange(_f36cf_);
                        foreach (GraphicPrimitive prim in del_prims)
                        {
                            prim_list.Remove(prim);
                        }
                        GraphicPrimitive[] prims =
                            new GraphicPrimitive[prim_list.Count];
                        prim_list.CopyTo(prims);
                        _f36f6_();
                        SetPrimitives(prims);
                    }

                    return true;
                }

                /// <summary>
                /// Drops every Line primitive whose hatch flag _f35f7_ is set and keeps all other
                /// primitives in their order. The array is then rebuilt the same way as in the
                /// other removal methods.
                /// </summary>
                public bool RemoveHatchLines()
                {
                    if (_f36cf_ != null)
                    {
                        List<GraphicPrimitive> prim_list = new List<GraphicPrimitive>(get_prim_count);
                        prim_list.AddRange(_f36cf_);
                        // The loop enumerates Primitives while removing from the separate list
                        // prim_list, so the collection being enumerated is not changed during the
                        // loop.
                        foreach (GraphicPrimitive prim in Primitives)
                        {
                            if (prim.shape_type == GraphicPrimitive.ShapeType.Line && prim._f35f7_)
                            {
                                prim_list.Remove(prim);
                            }
                        }
                        GraphicPrimitive[] prims =
                            new GraphicPrimitive[prim_list.Count];
                        prim_list.CopyTo(prims);
                        _f36f6_();
                        SetPrimitives(prims);
                    }

                    return true;
                }

                #endregion Public methods

                public partial struct GraphicPrimitive
                {
                    /// <summary>
                    /// Kind of a graphic primitive. The setters store Line, Rectangle, Image, Polyline,
                    /// Circle, Arc, Ellipse, Ellarc (elliptic arc with two radii), Text and Marker;
                    /// the file writer (XMLInOut.LayerItemWriter) has one element for each of these.
                    /// </summary>
                    private double _f311d_;
                    private double _f305f_;
                    /// <summary>
                    /// _f3060_ and f4 to f9 have no fixed meaning. _f3060_ is read by x2, w and
                    /// _f2eef_; f4 by y2, h and end; f5 by r1, _f10d9_, _f35f7_ and _f35f8_; f6 by
                    /// _f35f9_, _f35c9_, _f103e_ and _f35fa_; f7 by _f35fb_ and _f35fd_; f8 by
                    /// _f35fe_; f9 by _f35ff_. Writing through one property of a group changes what
                    /// the others return.
                    /// </summary>
                    private double _f3060_;
                    private double f4;
                    private double f5;
                    private double f6;
                    private double f7;
                    private double f8;
                    private double f9;
                    /// <summary>
                    /// _f35f3_ and _f33f_ back _f3600_ and _f3601_, the parallel x and y coordinate
                    /// arrays filled by _f3605_.
                    /// </summary>
                    private double[] _f35f3_;
                    private double[] _f33f_;
                    public Color _f3292_;
                    public Color _f2dd5_;
                    public Color bg_color2;
                    private ShapeType type;
                    public LineStyle style;
                    public LineEndCap _f345a_;
                    public LineEndCap _f345b_;
                    public ComponentGraphics._f354f_ _f35b3_;
                    public ComponentGraphics._f3550_ _f35b4_;
                    /// <summary>
                    /// _f2f81_ holds strings by position. Element 0 is read by text, and element 1
                    /// by _f35f5_ when _f103e_ is false.
                    /// </summary>
                    public string[] _f2f81_;
                    public double[] _f96c_;
                    /// <summary>
                    /// font_name is also exposed as comment, so the two properties read and write
                    /// the same string.
                    /// </summary>
                    public string font_name;
                    public FontStyle _f242_;
                    public long _f3fc_;
                    /// <summary>
                    /// Image buffer behind image_link when _f103e_ is false. Clone copies this
                    /// reference, so both copies share one buffer.
                    /// </summary>
                    private SharedResources.ImageBuffer _f35f4_;
                    public bool _f35fc_;
                    public double thickness;

                    /// <summary>
                    /// Requires _f2f81_ to be non-null with at least one element. Reading or
                    /// writing text on a primitive without such an array throws.
                    /// </summary>
                    public string text
                    {
                        get
                        {
                            return _f2f81_[0];
                        }
                        set
                        {
                            _f2f81_[0] = value;
                        }
                    }

                    public string comment
                    {
                        get
                        {
                            return font_name;
                        }
                        set
                        {
                            font_name = value;
                        }
                    }

                    /// <summary>
                    /// When _f103e_ is set, reading returns text (element 0) instead of element 1.
                    /// Writing always replaces _f2f81_ with a new two-element array whose element 1
                    /// is the value. Element 0 keeps the current text when _f103e_ is set and
                    /// becomes null otherwise.
                    /// </summary>
                    public string _f35f5_
                    {
                        get
                        {
                            return _f103e_ ? text : (_f2f81_ == null || _f2f81_.Length < 2 ? null : _f2f81_[1]);
                        }
                        set
                        {
                            bool f_letter = _f103e_;
                            if (f_letter)
                                _f2f81_ = new string[] { image_link, value };
                            else
                                _f2f81_ = new string[] { null, value };
                        }
                    }

                    /// <summary>
                    /// With _f103e_ set, the link lives in _f2f81_: reading returns text, and
                    /// writing stores the value in both elements, which also changes _f35f5_.
                    /// Without it, reading returns the image buffer's file_name or null, and
                    /// writing looks the buffer up through SharedResources.GetImageBuffer.
                    /// </summary>
                    public string image_link
                    {
                        get
                        {
                            return _f103e_ ? text : (_f35f4_ == null ? null : _f35f4_.file_name);
                        }
                        set
                        {
                            bool f_letter = _f103e_;
                            if (f_letter)
                                _f2f81_ = new string[] { value, value };
                            else
                                _f35f4_ = SharedResources.GetImageBuffer(value, true);
                        }
                    }
                    /// <summary>
                    /// Reads SharedResources.OptionFlag6 on every access, so it follows later
                    /// changes to that flag and has the same value for all primitives.
                    /// </summary>
                    public static bool _f32bc_ { get { return SharedResources.OptionFlag6; } }
                    #region Properties

                    public ShapeType shape_type { get { return type; } }

                    public double x1 { get { return _f311d_; } set { _f311d_ = value; } }

                    public double y1 { get { return _f305f_; } set { _f305f_ = value; } }

                    /// <summary>
                    /// For Rectangle, Text and FilledRectangle the shared field holds the width, so
                    /// x2 is derived as x1 plus that width; for other kinds it is the end
                    /// coordinate itself. The setter stores the value unchanged, so for those three
                    /// kinds assigning x2 sets the width. Example: x1 10 with a stored 30 gives x2
                    /// 40 for a Rectangle and 30 for a Line.
                    /// </summary>
                    public double x2
                    {
                        get
                        {
                            return (type == ShapeType.Rectangle || type == ShapeType.Text || type == ShapeType.FilledRectangle ? _f311d_ + _f3060_ : _f3060_);
                        }
                        set { _f3060_ = value; }
                    }

                    /// <summary>
                    /// y2 follows the same rule using f4: for the three box kinds it is y1 plus the
                    /// stored height, otherwise the stored value.
                    /// </summary>
                    public double y2
                    {
                        get
                        {
                            return (type == ShapeType.Rectangle || type == ShapeType.Text || type == ShapeType.FilledRectangle ? _f305f_ + f4 : f4);
                        }
                        set { f4 = value; }
                    }

                    /// <summary>
                    /// w is the stored value for the box kinds and x2 minus x1 for other kinds, so
                    /// x1 10 with a stored 30 gives w 20 for a Line. Its setter writes the same
                    /// field as the x2 setter.
                    /// </summary>
                    public double w
                    {
                        get
                        {
                            return (type == ShapeType.Rectangle || type == ShapeType.Text || type == ShapeType.FilledRectangle ? _f3060_ : (_f3060_ - _f311d_));
                        }
                        set { _f3060_ = value; }
                    }

                    /// <summary>
                    /// Unlike w, h returns f4 for every kind, so for a Line it is the end y, not a
                    /// height.
                    /// </summary>
                    public double h
                    {
                        get
                        {
                            return f4;
                        }
                        set
                        {
                            f4 = value;
                        }
                    }

                    /// <summary>
                    /// Horizontal anchor for Text: x1 for left alignment, x2 for right and the
                    /// middle for center, with left and right swapped when _f35c9_ is negative. Any
                    /// other alignment, and every non-Text kind, gives x1. Example: x1 10 and w 30
                    /// with center alignment give 25.
                    /// </summary>
                    public double _f1167_
                    {
                        get
                        {
                            double result = x1;
                            if (type == ShapeType.Text)
                            {
                                if ((_f35c9_ >= 0 && _f35b3_ == _f354f_.Left)
                                     || (_f35c9_ < 0 && _f35b3_ == _f354f_.Right))
                                {
                                    result = x1;
                                }
                                else if ((_f35c9_ >= 0 && _f35b3_ == _f354f_.Right)
                                     || (_f35c9_ < 0 && _f35b3_ == _f354f_.Left))
                                {
                                    result = x2;
                                }
                                else if (_f35b3_ == _f354f_.Center)
                                {
                                    result = x1 + w / 2;
                                }
                            }
                            return result;
                        }
                    }

                    /// <summary>
                    /// Vertical anchor for Text: y1 for top, y2 for bottom, y1 plus half of h for
                    /// center and y1 plus three quarters of h for baseline. Example: y1 0 and h 20
                    /// with baseline alignment give 15. Other alignments and other kinds return y1.
                    /// </summary>
                    public double _f1175_
                    {
                        get
                        {
                            double result = y1;
                            if (type == ShapeType.Text)
                            {
                                if (_f35b4_ == _f3550_.Top)
                                {
                                    result = y1;
                                }
                                else if (_f35b4_ == _f3550_.Bottom)
                                {
                                    result = y2;
                                }
                                else if (_f35b4_ == _f3550_.Center)
                                {
                                    result = y1 + h / 2;
                                }
                                else if (_f35b4_ == _f3550_.Baseline)
                                {
                                    result = y1 + (h * 0.75);
                                }
                            }
                            return result;
                        }
                    }

                    /// <summary>
                    /// Hatch-line flag stored in f5. It reads true only for a Line whose f5 rounds
                    /// to a nonzero value. The setter writes 1 or 0 whatever the type, which
                    /// replaces r1 and any gradient code.
                    /// </summary>
                    public bool _f35f7_
                    {
                        get
                        {
                            return type == ShapeType.Line &&
                                            !Math.Round(f5).Equals(0.0f);
                        }
                        set
                        {
                            f5 = (value ? 1 : 0);
                        }
                    }

                    /// <summary>
                    /// Gradient direction stored as a numeric code in f5 and read only for
                    /// Rectangle. Each direction has its own code; any other code, and any other
                    /// kind, reads as None.
                    /// </summary>
                    public GratientDirection _f35f8_
                    {
                        get
                        {
                            if (type == ShapeType.Rectangle)
                            {
                                if (Math.Round(f5).Equals(6.0f))
                                {
                                    return GratientDirection.E;
                                }
                                else if (Math.Round(f5).Equals(9.0f))
                                {
                                    return GratientDirection.NE;
                                }
                                else if (Math.Round(f5).Equals(8.0f))
                                {
                                    return GratientDirection.N;
                                }
                                else if (Math.Round(f5).Equals(7.0f))
                                {
                                    return GratientDirection.NW;
                                }
                                else if (Math.Round(f5).Equals(4.0f))
                                {
                                    return GratientDirection.W;
                                }
                                else if (Math.Round(f5).Equals(1.0f))
                                {
                                    return GratientDirection.SW;
                                }
                                else if (Math.Round(f5).Equals(2.0f))
                                {
                                    return GratientDirection.S;
                                }
                                else if (Math.Round(f5).Equals(3.0f))
                                {
                                    return GratientDirection.SE;
                                }
                            }
                            return GratientDirection.None;
                        }
                        // Each direction writes its own code. None matches no branch, so f5 keeps
                        // its previous value.
                        set
                        {
                            if (value == GratientDirection.E)
                            {
                                f5 = 6;
                            }
                            if (value == GratientDirection.NE)
                            {
                                f5 = 9;
                            }
                            if (value == GratientDirection.N)
                            {
                                f5 = 8;
                            }
                            if (value == GratientDirection.NW)
                            {
                                f5 = 7;
                            }
                            if (value == GratientDirection.W)
                            {
                                f5 = 4;
                            }
                            if (value == GratientDirection.SW)
                            {
                                f5 = 1;
                            }
                            if (value == GratientDirection.S)
                            {
                                f5 = 2;
                            }
                            if (value == GratientDirection.SE)
                            {
                                f5 = 3;
                            }
                        }
                    }

                    /// <summary>
                    /// r1 and _f10d9_ are plain aliases of f5, with no rounding or wrapping.
                    /// </summary>
                    public double r1 { get { return f5; } set { f5 = value; } }
                    public double _f10d9_ { get { return f5; } set { f5 = value; } }

                    /// <summary>
                    /// _f35f9_ and _f35c9_ expose f6 directly; the sign of _f35c9_ is what _f1167_
                    /// uses to swap left and right.
                    /// </summary>
                    public double _f35f9_ { get { return f6; } set { f6 = value; } }
                    public double _f35c9_ { get { return f6; } set { f6 = value; } }

                    /// <summary>
                    /// True when f6 is not zero according to FTCompare.IsZero. The setter stores 1
                    /// or 0, replacing any value written through _f35f9_ or _f35c9_.
                    /// </summary>
                    public bool _f103e_
                    {
                        get
                        {
                            return !FTCompare.IsZero(f6);
                        }
                        set
                        {
                            f6 = value ? 1 : 0;
                        }
                    }

                    /// <summary>
                    /// Also reads f6, but only for a Line and after rounding, so 0.4 reads false
                    /// here while _f103e_ may report true.
                    /// </summary>
                    public bool _f35fa_
                    {
                        get
                        {
                            return type == ShapeType.Line &&
                                            !Math.Round(f6).Equals(0.0f);
                        }
                        set
                        {
                            f6 = (value ? 1 : 0);
                        }
                    }

                    /// <summary>
                    /// Angle stored in the same field as x2 and w, wrapped into 0..360 by whole
                    /// turns: -90 becomes 270 and 450 becomes 90. Both 0 and 360 are kept as given,
                    /// because the loops run only below 0 and above 360.
                    /// </summary>
                    public double _f2eef_
                    {
                        get
                        {
                            return _f3060_;
                        }
                        set
                        {
                            _f3060_ = value;
                            while (_f3060_ < 0)
                            {
                                _f3060_ += 360;
                            }
                            while (_f3060_ > 360)
                            {
                                _f3060_ -= 360;
                            }
                        }
                    }

                    /// <summary>
                    /// end wraps f4, the field behind y2 and h, in the same way; 720 becomes 360,
                    /// not 0.
                    /// </summary>
                    public double end
                    {
                        get
                        {
                            return f4;
                        }
                        set
                        {
                            f4 = value;
                            while (f4 < 0)
                            {
                                f4 += 360;
                            }
                            while (f4 > 360)
                            {
                                f4 -= 360;
                            }
                        }
                    }

                    /// <summary>
                    /// _f35fb_ wraps f7 into 0..360 on write, while _f35fd_ writes the same field
                    /// without wrapping. A value set through _f35fd_ can therefore be read back
                    /// through _f35fb_ outside that range.
                    /// </summary>
                    public double _f35fb_
                    {
                        get
                        {
                            return f7;
                        }
                        set
                        {
                            f7 = value;
                            while (f7 < 0)
                            {
                                f7 += 360;
                            }
                            while (f7 > 360)
                            {
                                f7 -= 360;
                            }
                        }
                    }

                    public double _f35fd_
                    {
                        get
                        {
                            return f7;
                        }
                        set
                        {
                            f7 = value;
                        }
                    }

                    /// <summary>
                    /// Boolean view of f8: a value that is nonzero according to FTCompare.IsZero
                    /// reads true, and writing stores 1 or 0.
                    /// </summary>
                    public bool _f35fe_
                    {
                        get
                        {
                            return !FTCompare.IsZero(f8);
                        }
                        set
                        {
                            f8 = value ? 1 : 0;
                        }
                    }

                    public double _f35ff_ { get { return f9; } set { f9 = value; } }

                    public Color color { get { return _f3292_; } set { _f3292_ = value; } }

                    /// <summary>
                    /// The arrays are returned and stored by reference; Clone is the only method in
                    /// this file that copies them.
                    /// </summary>
                    public double[] _f3600_ { get { return _f35f3_; } set { _f35f3_ = value; } }
                    public double[] _f3601_ { get { return _f33f_; } set { _f33f_ = value; } }

                    /// <summary>
                    /// The struct assignment copies all fields, and then each non-empty array is
                    /// replaced by its own copy. The clone's coordinates, strings and _f96c_ values
                    /// can then change independently. Null and empty arrays stay shared, and so
                    /// does the image buffer in _f35f4_.
                    /// </summary>
                    public GraphicPrimitive Clone()
                    {
                        GraphicPrimitive prim = new GraphicPrimitive();
                        prim = this;
                        if (_f3600_ != null && _f3600_.Length > 0)
                        {
                            prim._f3600_ = (double[])_f3600_.Clone();
                        }
                        if (_f3601_ != null && _f3601_.Length > 0)
                        {
                            prim._f3601_ = (double[])_f3601_.Clone();
                        }
                        if (_f2f81_ != null && _f2f81_.Length > 0)
                        {
                            prim._f2f81_ = (string[])_f2f81_.Clone();
                        }
                        if (_f96c_ != null && _f96c_.Length > 0)
                        {
                            prim._f96c_ = (double[])_f96c_.Clone();
                        }
                        return prim;
                    }
                    #endregion Properties

                    #region Miscelaneous Functions

                    /// <summary>
                    /// Finds the first and last angles of an ellipse
                    /// </summary>
                    /// <param name="rx">x-coordinate of the ellipse(x-coordinate of end point - ellipse center)</param>
                    /// <param name="ry">y-coordinate of the ellipse(y-coordinate of end point - ellipse center)</param>
                    /// <param name="start">starting angle of the ellipse</param>
                    /// <param name="end">ending angle of the ellipse</param>
                    public static PointD _f3602_(double rx, double ry, double _f2eef_, double end)
                    {
                        // Exact 0, 90, 180 and 270 are set directly, which avoids calling Math.Tan
                        // where its value at 90 and 270 degrees is extremely large.
                        double start_angle = 0;
                        if (FTCompare.IsEqual(_f2eef_, 0))
                        {
                            start_angle = 0;
                        }
                        if (FTCompare.IsEqual(_f2eef_, 90))
                        {
                            start_angle = Math.PI / 2;
                        }
                        else if (FTCompare.IsEqual(_f2eef_, 180))
                        {
                            start_angle = Math.PI;
                        }
                        else if (FTCompare.IsEqual(_f2eef_, 270))
                        {
                            start_angle = 3 * Math.PI / 2;
                        }
                        else
                        {
                            double tan_value = Math.Tan(_f2eef_ * Math.PI / 180.0f); // value of tan(start angle)
                            // Maps the given angle in degrees to the ellipse parameter in radians
                            // through tan(t) = tan(angle)·rx/ry. Example: rx 2, ry 1 and 45
                            // degrees give Atan(2) ≈ 1.107, about 63.4 degrees.
                            start_angle = Math.Atan((tan_value * rx) / ry);
                            // Math.Atan only returns values between -π/2 and π/2, so π is added
                            // when the result lies in the wrong half. For angles 0..180, ry·sin
                            // must not be negative; for other angles it must not be positive.
                            // Example: rx 2, ry 1 and 135 degrees give Atan(-2) ≈ -1.107; sin is
                            // negative, so the result becomes ≈ 2.034. Angles between 270 and 360
                            // can stay negative: 315 with rx equal to ry gives -π/4.
                            if (_f2eef_ >= 0 && _f2eef_ <= 180)
                            {
                                if ((ry * (Math.Sin(start_angle))) < 0)
                                {
                                    start_angle = start_angle + Math.PI;
                                }

                            }
                            else if ((ry * (Math.Sin(start_angle))) > 0)
                            {
                                start_angle = start_angle + Math.PI;
                            }
                        }

                        // The end angle goes through the same steps, so the returned PointD holds
                        // the start in X and the end in Y, both in radians.
                        double end_angle = 0;
                        if (FTCompare.IsEqual(end, 0))
                        {
                            end_angle = 0;
                        }
                        if (FTCompare.IsEqual(end, 90))
                        {
                            end_angle = Math.PI / 2;
                        }
                        else if (FTCompare.IsEqual(end, 180))
                        {
                            end_angle = Math.PI;
                        }
                        else if (FTCompare.IsEqual(end, 270))
                        {
                            end_angle = 3 * Math.PI / 2;
                        }
                        else
                        {
                            double tan_value = Math.Tan(end * Math.PI / 180.0f);	// value of tan(end angle)
                            end_angle = Math.Atan((tan_value * rx) / ry);
                            if (end >= 0 && end <= 180)
                            {
                                if ((ry * (Math.Sin(end_angle))) < 0)
                                {
                                    end_angle = end_angle + Math.PI;
                                }

                            }
                            else if ((ry * (Math.Sin(end_angle))) > 0)
                            {
                                end_angle = end_angle + Math.PI;
                            }
                        }
                        PointD angles = new PointD(start_angle, end_angle);
                        return angles;
                    }

                    /// <summary>
                    /// Turns this primitive into a Line from p1 to p2. Because type is Line, x2 and
                    /// y2 hold the end point itself rather than a width and height. Thickness
                    /// outside 0..10 is replaced by 0, so 12 and -1 both become 0. Setting _f35f7_
                    /// writes f5, so any earlier r1 or gradient value is lost. Always returns true.
                    /// </summary>
                    public bool AddLine(PointD p1, PointD p2, double _f74c_, Color col, LineStyle _f2b19_, LineEndCap start, LineEndCap end, bool hatch_line)
                    {
                        type = ShapeType.Line;
                        x1 = p1.X;
                        y1 = p1.Y;
                        x2 = p2.X;
                        y2 = p2.Y;
                        thickness = _f74c_;
                        if (thickness < 0 || thickness > 10)
                            thickness = 0;
                        color = col;
                        style = _f2b19_;
                        _f345a_ = start;
                        _f345b_ = end;
                        _f35f7_ = hatch_line;
                        return true;
                    }

                    /// <summary>
                    /// Same as the full overload with the hatch flag set to false.
                    /// </summary>
                    public bool AddLine(PointD p1, PointD p2, double _f74c_, Color col, LineStyle _f2b19_, LineEndCap start, LineEndCap end)
                    {
                        return AddLine(p1, p2, _f74c_, col, _f2b19_, start, end, false);
                    }

                    /// <summary>
                    /// Coordinate form of AddLine: _f294_ and _f295_ are the start, and _f296_ and
                    /// _f297_ the end. The thickness clamping and the hatch flag work as in the
                    /// PointD form.
                    /// </summary>
                    public bool AddLine(double _f294_, double _f295_, double _f296_, double _f297_,
                                        double _f74c_, Color col, LineStyle _f2b19_, LineEndCap start, LineEndCap end, bool hatch_line)
                    {
                        type = ShapeType.Line;
                        x1 = _f294_;
                        y1 = _f295_;
                        x2 = _f296_;
                        y2 = _f297_;
                        thickness = _f74c_;
                        if (thickness < 0 || thickness > 10)
                            thickness = 0;
                        color = col;
                        style = _f2b19_;
                        _f345a_ = start;
                        _f345b_ = end;
                        _f35f7_ = hatch_line;
                        return true;
                    }

                    /// <summary>
                    /// Coordinate form without a hatch flag, which passes false.
                    /// </summary>
                    public bool AddLine(double _f294_, double _f295_, double _f296_, double _f297_,
                                        double _f74c_, Color col, LineStyle _f2b19_, LineEndCap start, LineEndCap end)
                    {
                        return
                            AddLine(_f294_, _f295_, _f296_, _f297_,
                                    _f74c_, col, _f2b19_, start, end, false);
                    }

                    /// <summary>
                    /// Sets this primitive up as a _e191_ path whose x and y coordinates go into
                    /// two parallel arrays of the same length as points. points must not be null.
                    /// An empty array gives empty coordinate arrays. Unlike AddLine, the thickness
                    /// is not clamped. The second colour is passed through SharedResources.NormalizeColor
                    /// before it is stored.
                    /// </summary>
                    public bool _f3605_(PointD[] points, double _f74c_, Color _f49ae_, Color _f49b0_, LineStyle _f2b19_, LineEndCap start, LineEndCap end)
                    {
                        // Only the type, the two arrays, thickness, both colours, style and end
                        // caps are assigned. x1, y1, f4 to f9 and the strings keep whatever the
                        // struct held before.
                        type = ShapeType.Polyline;
                        int count = points.Length;
                        _f3600_ = new double[count];
                        _f3601_ = new double[count];
                        for (int i = 0; i < count; i++)
                        {
                            _f3600_[i] = points[i].X;
                            _f3601_[i] = points[i].Y;
                        }

                        thickness = _f74c_;
                        _f3292_ = _f49ae_;
                        _f2dd5_ = SharedResources.NormalizeColor(_f49b0_);
                        style = _f2b19_;
                        _f345a_ = start;
                        _f345b_ = end;
                        return true;
                    }
                    #endregion Miscelaneous Functions
                }
            }
        }
    }
}
