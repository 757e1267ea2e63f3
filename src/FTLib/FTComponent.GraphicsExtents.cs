/*
 * Moves, measures, fills, copies and paints the drawing held by a component's graphics, which is
 * either one text box or an array of primitive layers. The bounding-box methods build a scaled
 * rectangle from origin, extent and the absolute scales, or from the previous geometry saved
 * before a move. The extent-tracking methods read the drawn extent, cache it in elementBounds and
 * scale it for display. The layer-filling methods find or create a layer by name or index and fill
 * it only while it is empty. The drawing methods resolve zoom, offset and fill colour first, then
 * paint a text box background and text, or each visible layer, with any exception turning into a
 * false result.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using Microsoft.Win32;

namespace FTLib
{
	public partial class FTComponent : FTLib.FTObject, IEnumerable
	{
    #region COMPONENTGRAPHICS

    // device graphics
    public partial class ComponentGraphics
    {
      /// <summary>
      /// Bakes a shift, and optionally a vertical mirror, into every layer's primitives. Each
      /// primitive is cloned, adjusted by shape type, and the layer is then emptied with the same
      /// call SetPrimitives makes before refilling it and given the adjusted copies. Types not
      /// listed are cloned unchanged. With offsetY 10 and y1 3, y1 becomes 13, or -13 when
      /// flipping.
      /// </summary>
      public void _f357a_(double offsetX, double offsetY, bool flip)
      {
        // A text box has no layers to move, so nothing is changed.
        if (text_box != null)
          return;

        foreach (GraphicsLayer l in Layers)
        {
          // The array is sized from get_prim_count and filled in enumeration order.
          var prims = new GraphicsLayer.GraphicPrimitive[l.get_prim_count];
          int n = 0;
          foreach (GraphicsLayer.GraphicPrimitive p in l.Primitives)
          {
            prims[n] = p.Clone();
            switch (p.shape_type)
            {
              case GraphicsLayer.GraphicPrimitive.ShapeType.Line:
                {
                  prims[n].x1 += offsetX;
                  if (flip)
                    prims[n].y1 = -prims[n].y1 - offsetY;
                  else
                    prims[n].y1 += offsetY;
                  prims[n].x2 += offsetX;
                  if (flip)
                    prims[n].y2 = -prims[n].y2 - offsetY;
                  else
                    prims[n].y2 += offsetY;
                  break;
                }

              case GraphicsLayer.GraphicPrimitive.ShapeType.Text:
                {
                  prims[n].x1 += offsetX;
                  if (flip)
                  {
                    // Text is anchored by its top edge, so mirroring also subtracts its height:
                    // the old bottom (-y1 - h) becomes the new top. The vertical alignment swaps
                    // Top and Bottom so the text stays on the same side of its anchor.
                    prims[n].y1 = -prims[n].y1 - prims[n].h - offsetY;
                    if (prims[n]._f35b4_ == _f3550_.Top)
                    {
                      prims[n]._f35b4_ = _f3550_.Bottom;
                    }
                    else
                    if (prims[n]._f35b4_ == _f3550_.Bottom)
                    {
                      prims[n]._f35b4_ = _f3550_.Top;
                    }
                  }
                  else
                    prims[n].y1 += offsetY;
                  break;
                }

              // For these shapes only the anchor point x1,y1 is moved; x2 and y2 keep their
              // values.
              case GraphicsLayer.GraphicPrimitive.ShapeType.Rectangle:
              case GraphicsLayer.GraphicPrimitive.ShapeType.FilledRectangle:
              case GraphicsLayer.GraphicPrimitive.ShapeType.Circle:
              case GraphicsLayer.GraphicPrimitive.ShapeType.Arc:
              case GraphicsLayer.GraphicPrimitive.ShapeType.Ellipse:
              case GraphicsLayer.GraphicPrimitive.ShapeType.EllipticArc:
              case GraphicsLayer.GraphicPrimitive.ShapeType.Marker:
                {
                  prims[n].x1 += offsetX;
                  if (flip)
                    prims[n].y1 = -prims[n].y1 - offsetY;
                  else
                    prims[n].y1 += offsetY;
                  break;
                }

              case GraphicsLayer.GraphicPrimitive.ShapeType.Polyline:
                // _f3600_ holds the x values and _f3601_ the y values, with each index giving one
                // vertex.
                for (int i = 0; i < prims[n]._f3600_.Length; i++)
                {
                  prims[n]._f3600_[i] += offsetX;
                  if (flip)
                    prims[n]._f3601_[i] = -prims[n]._f3601_[i] - offsetY;
                  else
                    prims[n]._f3601_[i] += offsetY;
                }
                break;
            }

            n++;
          }

          l._f36f6_();
          l._f36f8_(prims);
        }
      }

      /// <summary>
      /// Returns the component box in display units. Magnitudes of the scales are used, so a
      /// flipped shape gives the same box, and the scaled box stays centred on the unscaled one.
      /// Example: origin (10,20), extent 100x40, scales 0.5 and -2, zoom 2: x = (10+25)*2 = 70,
      /// width 100; y = (20-20)*2 = 0, height 160.
      /// </summary>
      public RectangleD _f357b_(double offsetX, double offsetY, double zoom)
      {
        RectangleD rect;
        // With both scales at 1 the general formula reduces to this one, so the shortcut gives the
        // same result.
        if (FTCompare.IsEqual(scale_x, 1) && FTCompare.IsEqual(scale_y, 1))
          rect = new RectangleD(origin.X * zoom + offsetX, origin.Y * zoom + offsetY, extent.Width * zoom, extent.Height * zoom);
        else
        {
          double scalex = Math.Abs(scale_x);
          double scaley = Math.Abs(scale_y);
          rect = new RectangleD((origin.X + (extent.Width - extent.Width * scalex) / 2) * zoom + offsetX, (origin.Y + (extent.Height - extent.Height * scaley) / 2) * zoom + offsetY, extent.Width * scalex * zoom, extent.Height * scaley * zoom);
        }

        return rect;
      }

      public RectangleD _f357b_()
      {
        RectangleD rect = _f357b_(0, 0, 1.0);
        return rect;
      }

      /// <summary>
      /// Each field is rounded on its own with Math.Round, which rounds halves to even, so the
      /// right edge can differ by one from the rounded true right. For example, left 2.5 and width
      /// 2.5 give 2 and 2, with right 4 against a true 5.
      /// </summary>
      public Rectangle _f357c_(double offsetX, double offsetY, double zoom)
      {
        RectangleD bounds = _f357b_(offsetX, offsetY, zoom);
        Rectangle rect = new((int)Math.Round(bounds.Left), (int)Math.Round(bounds.Top), (int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height));
        return rect;
      }

      public Rectangle _f357c_()
      {
        Rectangle rect = _f357c_(0, 0, 1.0);
        return rect;
      }

      /// <summary>
      /// Same computation as _f357b_, using the origin, extent and scales stored in the BeforeMove
      /// fields.
      /// </summary>
      public RectangleD _f357d_(double offsetX, double offsetY, double zoom)
      {
        RectangleD rect;
        if (FTCompare.IsEqual(scaleXBeforeMove, 1) && FTCompare.IsEqual(scaleYBeforeMove, 1))
          rect = new RectangleD(originBeforeMove.X * zoom + offsetX, originBeforeMove.Y * zoom + offsetY, extentBeforeMove.Width * zoom, extentBeforeMove.Height * zoom);
        else
        {
          double scalex = Math.Abs(scaleXBeforeMove);
          double scaley = Math.Abs(scaleYBeforeMove);
          rect = new RectangleD((originBeforeMove.X + (extentBeforeMove.Width - extentBeforeMove.Width * scalex) / 2) * zoom + offsetX,
                                (originBeforeMove.Y + (extentBeforeMove.Height - extentBeforeMove.Height * scaley) / 2) * zoom + offsetY, extentBeforeMove.Width * scalex * zoom, extentBeforeMove.Height * scaley * zoom);
        }

        return rect;
      }

      /// <summary>
      /// Measures the drawn extent with every option of the seven-flag DrawOptions set and stores
      /// it in elementBounds, replacing any value set through _f3580_.
      /// </summary>
      public RectangleD _f357e_()
      {
        GraphicsLayer.DrawOptions options = new(true, true, true, true, true, true, true);
        elementBounds = GetRealExtent(options);

        RectangleD result = elementBounds;
        return result;
      }

      /// <summary>
      /// Zoom is applied before the offset, so offsetX and offsetY are in display units.
      /// </summary>
      public RectangleD _f357e_(double offsetX, double offsetY, double zoom)
      {
        var rect = _f357e_();
        RectangleD scaled = new(rect.Left * zoom + offsetX, rect.Top * zoom + offsetY, rect.Width * zoom, rect.Height * zoom);
        return scaled;
      }

      public Rectangle _f357f_(Graphics g)
      {
        var rect = _f357e_();
        Rectangle bounds = rect.ToRectangle();
        return bounds;
      }

      public Rectangle _f357f_(double offsetX, double offsetY, double zoom)
      {
        var rect = _f357e_(offsetX, offsetY, zoom);
        Rectangle bounds = rect.ToRectangle();
        return bounds;
      }

      /// <summary>
      /// The stored value lasts only until the next _f357e_ call recomputes it.
      /// </summary>
      public void _f3580_(RectangleD rect)
      {
        elementBounds = rect;
      }

      /// <summary>
      /// Rebuilds the layers with rotation and scale temporarily cleared, then sets extent and
      /// origin to the measured real extent while keeping the side nearest the old origin in place.
      /// </summary>
      public void _f3581_()
      {
        double savedRotation = rotation, savedScaleX = scale_x, savedScaleY = scale_y;
        SizeD savedExtent = extent;
        PointD savedOrigin = origin;
        try
        {
          rotation = 0.0;
          scale_x = 1.0;
          scale_y = 1.0;
          foreach (GraphicsLayer l in Layers)
            l._f359f_();

          // Measured with rotation 0 and scales 1, so r is in unscaled, unrotated coordinates.
          var r = GetRealExtent();

          scale_x = savedScaleX;
          scale_y = savedScaleY;
          rotation = savedRotation;

          // d1 and d2 are the offsets of the old box's left and right edges from the measured
          // edges, and d3 and d4 do the same vertically. Example: origin.X 0, width 100, r.X 5,
          // r.Width 80 give d1 -5 and d2 15.
          double d1 = origin.X - r.X, d2 = d1 + extent.Width - r.Width;
          double d3 = origin.Y - r.Y, d4 = d3 + extent.Height - r.Height;
          // -1 picks the left or top side when its gap is smaller, otherwise the right or bottom
          // side is used. With d1 -5 and d2 15, d5 is -1.
          double d5 = Math.Abs(d1) < Math.Abs(d2) ? -1 : 1, d6 = Math.Abs(d3) < Math.Abs(d4) ? -1 : 1;

          PointD p = center;
          double x1 = p.X + d5 * extent.Width / 2 * scale_x, y1 = p.Y + d6 * extent.Height / 2 * scale_y;

          // dx and dy are the distance between the chosen edge of the old scaled box and the same
          // edge of the new one, added to the new origin so that edge does not move.
          double dx = x1 - (r.X + r.Width / 2 + d5 * r.Width / 2 * scale_x), dy = y1 - (r.Y + r.Height / 2 + d6 * r.Height / 2 * scale_y);

          // p holds the centre from before extent and origin are replaced; the rotation correction
          // below compares against it.
          p = center;
          extent = r.Extent;
          // Layer 0 receives the mean of the two gaps; with d1 -5 and d2 15 this is 5.
          Layers[0]._f36ba_((d1 + d2) / 2, (d3 + d4) / 2);
          origin = new PointD(r.X + dx, r.Y + dy);

          // When the shape is rotated and the rebuild moved its center, the origin is shifted by
          // the rotated center offset so the rotated picture does not jump. Any exception puts
          // the saved rotation, scales, extent and origin back and is swallowed.
          if (!FTCompare.IsZero(rotation) && !FTCompare.IsEqual(p, center))
          {
            double dx1 = center.X - p.X, dy1 = center.Y - p.Y;
            double dx2 = RotateCoordinate(1, rotation, dx1, dy1),
                   dy2 = RotateCoordinate(0, rotation, dx1, dy1);

            origin.Offset(-dx1 + dx2, -dy1 + dy2);

          }
        }
        catch
        {
          // Only these five fields are restored; work already done on the layers by _f359f_ and
          // _f36ba_ stays as it is.
          rotation = savedRotation;
          scale_x = savedScaleX;
          scale_y = savedScaleY;
          extent = savedExtent;
          origin = savedOrigin;
        }
      }

      /// <summary>
      /// The name "default0" and a null Layers array go straight to index 0, whose automatic name
      /// is "default". Otherwise the first layer with an equal name is used; if none matches,
      /// AddLayer is called and the last slot is taken as the new layer.
      /// </summary>
      public bool _f36f8_(GraphicsLayer.GraphicPrimitive[] primitives, string layerName, int add_count)
      {
        if (Layers == null || layerName == "default0")
          return _f36f8_(primitives, 0, add_count);

        for (int n = 0; n < Layers.Length; n++)
        {
          if (Layers[n].name == layerName)
            return _f36f8_(primitives, n, add_count);
        }

        AddLayer(layerName);

        return _f36f8_(primitives, Layers.Length - 1, add_count);
      }

      /// <summary>
      /// Grows Layers to at least num+1 slots, keeping existing entries, and creates the target
      /// layer when its slot is empty. Unnamed layers get "default" at index 0 and "default" plus
      /// the index elsewhere, such as "default2".
      /// </summary>
      public bool _f36f8_(GraphicsLayer.GraphicPrimitive[] primitives, int num, int add_count)
      {
        if (Layers == null)
          Layers = new GraphicsLayer[num + 1];
        if (Layers.Length < num + 1)
        {
          GraphicsLayer[] layerArray = new GraphicsLayer[num + 1];
          Layers.CopyTo(layerArray, 0);
          Layers = layerArray;
        }

        if (Layers[num] == null)
          Layers[num] = new GraphicsLayer();

        // Adding to a layer that already holds primitives is refused; the SetPrimitives overloads clear
        // the layer first to replace its content.
        if (Layers[num].get_prim_count > 0)
          return false;

        if (Layers[num].name == null)
        {
          Layers[num].name = "default";
          if (num > 0)
            Layers[num].name += num;
        }
        // The full array goes in when add_count equals its length; otherwise the count is passed
        // on to the layer's two-argument SetPrimitives.
        return primitives.Length == add_count ? Layers[num].SetPrimitives(primitives) : Layers[num].SetPrimitives(primitives, add_count);
      }

      public bool _f36f8_(GraphicsLayer.GraphicPrimitive[] primitives, int num)
      {
        return _f36f8_(primitives, num, primitives.Length);
      }

      /// <summary>
      /// Replaces the content of layer num. The bounds and null checks let a missing layer fall
      /// through to _f36f8_, which creates it.
      /// </summary>
      public bool SetPrimitives(GraphicsLayer.GraphicPrimitive[] primitives, int num)
      {
        if (Layers != null && Layers.Length > num && Layers[num] != null && Layers[num].get_prim_count > 0)
          Layers[num]._f36f6_();
        return _f36f8_(primitives, num, primitives.Length);
      }

      /// <summary>
      /// Fills layer num with clones of the given primitives recoloured to col and given the
      /// thickness. The clones are modified and passed on, not the caller's array.
      /// </summary>
      public bool SetPrimitives(GraphicsLayer.GraphicPrimitive[] primitives, int num, Color col, double thickness)
      {
        List<GraphicsLayer.GraphicPrimitive> list = new(primitives.Length);
        foreach (GraphicsLayer.GraphicPrimitive p in primitives)
        {
          GraphicsLayer.GraphicPrimitive copy = p.Clone();
          copy.color = col;
          copy.thickness = thickness;
          list.Add(copy);
        }

        if (Layers != null && Layers.Length > num && Layers[num] != null && Layers[num].get_prim_count > 0)
          Layers[num]._f36f6_();
        return _f36f8_(list.ToArray(), num, primitives.Length);
      }

      /// <summary>
      /// MemberwiseClone copies every field first, so sub_graphics and parent_graphics are cleared
      /// to keep the copy out of the original's hierarchy. When a text box is present the text box
      /// is cloned and Layers is left untouched, so the copy shares the original's layer array.
      /// </summary>
      public ComponentGraphics Clone(bool copy_primitives, bool copy_extra)
      {
        ComponentGraphics copy = (ComponentGraphics)MemberwiseClone();
        copy.sub_graphics = null;
        copy.parent_graphics = null;

        if (text_box != null)
          copy.text_box = text_box.Clone(copy_primitives);
        else
        if (Layers != null)
        {
          copy.Layers = new GraphicsLayer[Layers.Length];
          for (int n = 0; n < Layers.Length; n++)
          {
            // Empty slots stay null in the copy.
            if (Layers[n] != null)
              copy.Layers[n] = Layers[n].Clone(copy_primitives, copy_extra);
          }
        }

        if (circuit_item != null)
          copy.circuit_item = circuit_item.Clone(copy_primitives);

        return copy;
      }

      /// <summary>
      /// Draws one primitive in the given colour by swapping it into the primitive's _f3292_ and
      /// putting the old value back after layer.Draw returns. A text box, when present, is drawn
      /// instead and prim is not used.
      /// </summary>
      public bool _f3725_(Graphics g, GraphicsLayer layer, GraphicsLayer.GraphicPrimitive prim, Color color, double zoom, PointF offset, GraphicsLayer.DrawOptions options)
      {
        if (text_box != null)
          text_box.Draw(g, origin, new SizeD(extent.Width, extent.Height), scale_x, scale_y, rotation, zoom, offset, color, options.LineThicknessOverride, options._f36ec_);
        else
        {
          Color col = prim._f3292_;
          prim._f3292_ = color;
          // Half the extent is passed as the point the scaling and rotation are applied around.
          layer.Draw(g, prim, origin, new PointD(extent.Width / 2, extent.Height / 2), scale_x, scale_y, rotation, zoom, offset, options);
          prim._f3292_ = col;
        }

        return true;
      }

      /// <summary>
      /// Draws a whole layer, or the text box, in the graphics' own colour.
      /// </summary>
      public bool _f3726_(Graphics g, GraphicsLayer layer, double zoom, PointF offset, GraphicsLayer.DrawOptions options)
      {
        if (text_box != null)
          text_box.Draw(g, origin, new SizeD(extent.Width, extent.Height), scale_x, scale_y, rotation, zoom, offset, color, options.LineThicknessOverride, options._f36ec_);
        else
          layer.Draw(g, origin, new PointD(extent.Width / 2, extent.Height / 2), scale_x, scale_y, rotation, zoom, offset, options, color);

        return true;
      }

      /// <summary>
      /// Returns false when hidden, when Layers is null (even after drawing a text box) or when
      /// drawing throws.
      /// </summary>
      public bool Draw(Graphics g, double zoom, PointF offset, GraphicsLayer.DrawOptions options)
      {
        if (!visible)
          return false;

        // NoScroll components keep their place on screen by dropping the scroll offset.
        if ((z_order & _f3551_.NoScroll) != 0)
          offset = new PointF();

        if ((z_order & _f3551_.NoZoom) != 0)
        {
          zoom = 1;
          // NoZoom components draw at zoom 1, or at the display scale when it is above 1.05.
          if (SharedResources.dpi_scale > 1.05)
            zoom = SharedResources.dpi_scale;
        }

        try
        {
          Color fill_color = color;
          // A child whose parent colour is not transparent takes the root graphics' colour.
          if (parent_graphics != null && !FTCompare.ColorEqual(parent_graphics.color, Color.Transparent))
            fill_color = GetRootGraphics().color;

          if (text_box != null)
          {
            // textbox background:
            if (!FTCompare.IsTransparent(text_box.backColor))
            {
              SolidBrush bk = SharedResources.GetBrush(text_box.backColor);
              // The background is the extent scaled about its centre, then zoomed and offset.
              // Scales are not made absolute here, so a flipped box reaches CorrectSize with a
              // negative size; for example origin.X 0, width 100, scale_x -1 gives x 100 and width
              // -100.
              RectangleD f = new RectangleD(origin.X + extent.Width / 2 - extent.Width / 2 * scale_x, origin.Y + extent.Height / 2 - extent.Height / 2 * scale_y,
                                            extent.Width * scale_x, extent.Height * scale_y) * zoom;
              f.CorrectSize();
              f.Offset(offset.X, offset.Y);

              // True when the box is at least as wide as tall; this chooses between the
              // rounded-rectangle and stadium shapes.
              bool double_size = Math.Abs(f.Width) >= Math.Abs(f.Height);

              if (text_box.IsEllipseFrame)
              {
                // The axis-aligned fill is used only at rotation 0 modulo 360 or exactly 180;
                // other angles go through a point list.
                if (FTCompare.IsEqual(rotation % 360, 0) || FTCompare.IsEqual(rotation, 180))
                  GraphicsLayer.GraphicPrimitive.FillEllipse(g, bk, f.X, f.Y, f.Width, f.Height);
                else
                {
                  PointD[] p = GeometryMath.GetEllipsePoints(zoom, f, scale_x, scale_y, rotation);
                  GraphicsLayer.GraphicPrimitive.FillPolygon(g, bk, p);
                }
              }
              else
              if (text_box.IsStyledText || (text_box.IsStadiumShape && !double_size))
              {
                var r = f;
                // Example: a 200x50 box gives radius 25; styled text caps it at 8*zoom, so 16 at
                // zoom 2.
                double radius = Math.Min(r.Width / 2, r.Height / 2);
                if (text_box.IsStyledText) // rounded corners
                  radius = Math.Min(radius, 8 * zoom);

                if (FTCompare.IsEqual(rotation % 360, 0) || FTCompare.IsEqual(rotation, 180))
                {
                  // Four quarter pies fill the corners, and the two overlapping rectangles fill
                  // the cross between them.
                  GraphicsLayer.GraphicPrimitive.FillPie(g, bk, r.X, r.Y, 2 * radius, 2 * radius, 180, 90);
                  GraphicsLayer.GraphicPrimitive.FillPie(g, bk, r.X, r.Bottom - 2 * radius, 2 * radius, 2 * radius, 90, 90);
                  GraphicsLayer.GraphicPrimitive.FillPie(g, bk, r.Right - 2 * radius, r.Y, 2 * radius, 2 * radius, 270, 90);
                  GraphicsLayer.GraphicPrimitive.FillPie(g, bk, r.Right - 2 * radius, r.Bottom - 2 * radius, 2 * radius, 2 * radius, 0, 90);
                  GraphicsLayer.GraphicPrimitive.FillRectangle(g, bk, r.X, r.Y + radius, r.Width, r.Height - 2 * radius);
                  GraphicsLayer.GraphicPrimitive.FillRectangle(g, bk, r.X + radius, r.Y, r.Width - 2 * radius, r.Height);
                }
                else
                {
                  // p[0] to p[3] are the rotated corner centres and p[4] to p[11] are the corners
                  // of the two rotated cross rectangles; each pie's start angle is turned back by
                  // the rotation.
                  PointD[] p = GeometryMath.GetBevelRectPoints(f, r, radius, rotation);

                  double x1 = p[0].X, y1 = p[0].Y, x2 = p[1].X, y2 = p[1].Y;
                  double x3 = p[2].X, y3 = p[2].Y, x4 = p[3].X, y4 = p[3].Y;

                  GraphicsLayer.GraphicPrimitive.FillPie(g, bk, x1 - radius, y1 - radius, 2 * radius, 2 * radius, 180 - rotation, 90);
                  GraphicsLayer.GraphicPrimitive.FillPie(g, bk, x2 - radius, y2 - radius, 2 * radius, 2 * radius, 90 - rotation, 90);
                  GraphicsLayer.GraphicPrimitive.FillPie(g, bk, x3 - radius, y3 - radius, 2 * radius, 2 * radius, 270 - rotation, 90);
                  GraphicsLayer.GraphicPrimitive.FillPie(g, bk, x4 - radius, y4 - radius, 2 * radius, 2 * radius, 0 - rotation, 90);
                  GraphicsLayer.GraphicPrimitive.FillPolygon(g, bk, new PointD[] { p[4], p[5], p[7], p[6] });
                  GraphicsLayer.GraphicPrimitive.FillPolygon(g, bk, new PointD[] { p[8], p[9], p[11], p[10] });
                }
              }
              else
              if (text_box.IsStadiumShape && double_size)
              {
                var r = f;
                // A wide stadium uses half the height as radius: two half-discs as end caps and a
                // middle rectangle. For 200x50 the radius is 25 and the rectangle is 150 wide.
                double radius = r.Height / 2;
                if (FTCompare.IsEqual(rotation % 360, 0) || FTCompare.IsEqual(rotation, 180))
                {
                  GraphicsLayer.GraphicPrimitive.FillPie(g, bk, r.X, r.Y, r.Height, r.Height, 90, 180);
                  GraphicsLayer.GraphicPrimitive.FillPie(g, bk, r.Right - 2 * radius, r.Y, r.Height, r.Height, 270, 180);
                  GraphicsLayer.GraphicPrimitive.FillRectangle(g, bk, r.X + radius, r.Y, r.Width - 2 * radius, r.Height);
                }
                else
                {
                  PointD[] p = GeometryMath.GetSlantedRectPoints(f, r, radius, rotation);
                  double x1 = p[0].X, y1 = p[0].Y, x2 = p[1].X, y2 = p[1].Y;

                  GraphicsLayer.GraphicPrimitive.FillPie(g, bk, x1 - radius, y1 - radius, 2 * radius, 2 * radius, 90 - rotation, 180);
                  GraphicsLayer.GraphicPrimitive.FillPie(g, bk, x2 - radius, y2 - radius, 2 * radius, 2 * radius, 270 - rotation, 180);
                  GraphicsLayer.GraphicPrimitive.FillPolygon(g, bk, new PointD[] { p[2], p[3], p[5], p[4] });
                }
              }
              else
              if (FTCompare.IsZero(rotation) || FTCompare.AngleEqual(rotation, 180))
                GraphicsLayer.GraphicPrimitive.FillRectangle(g, bk, f);
              else
              {
                PointD[] p = FTObject.RotateRectangle(f, f.Center, rotation);
                GraphicsLayer.GraphicPrimitive.FillPolygon(g, bk, p);
              }
            }

            // a custom text color takes precedence;
            // otherwise black text may be switched to white
            if (!FTCompare.ColorEqual(options._f2268_, Color.Transparent))
              fill_color = options._f2268_;
            else
            if (options._fea9_ && FTCompare.ColorEqual(text_box.color, Color.Black))
              fill_color = Color.White;

            // text_box overrides fill settings:
            text_box.Draw(g, origin, new SizeD(extent.Width, extent.Height), scale_x, scale_y, rotation, zoom, offset, fill_color, options.LineThicknessOverride, options._f36ec_);
          }
          else
          if (Layers != null)
            for (int n = 0; n < Layers.Length; n++)
            {
              GraphicsLayer layer = Layers[n];
              if (layer == null || !layer.visible)
                continue;

              double scx = scale_x, scy = scale_y, rot = rotation;

              // mappings override
              if (options.TextMappings != null)
              {
                if (options.TextMappings.ContainsKey(layer.name))
                  options.TextMapping = options.TextMappings[layer.name];
                else
                  options.TextMapping = null;
              }

              PointD org = origin;

              // camera: use simple camera mode
              try
              {
                // A layer named CAM with exactly three primitives is drawn unscaled and unrotated,
                // with its origin moved so its reference point lands where scaling would put it.
                // Example: reference_x 10 and scale_x 3 move org.X by 30 - 10 = 20.
                if (layer.name == "CAM" && layer.get_prim_count == 3)
                {
                  org.X += Math.Abs(scx) * layer.reference_x - layer.reference_x;
                  org.Y += Math.Abs(scy) * layer.reference_y - layer.reference_y;
                  scx = scy = 1;
                  rot = 0;
                }
              }
              catch
              {
                // Any failure here falls back to the plain origin, so the layer is still drawn.
                org = origin;
              }

              layer.Draw(g, org, new PointD(extent.Width / 2, extent.Height / 2), scx, scy, rot, zoom, offset, options, fill_color);
            }

          return Layers != null;
        }
        catch
        {
        }

        return false;
      }

      /// <summary>
      /// Sets the factor and flag on the shared static GraphicsLayer._f36f1_, draws with it, then
      /// puts them back to 1 and true. The inner Draw catches its own exceptions, so the reset is
      /// reached after it returns; any TextMapping it writes stays on the shared object.
      /// </summary>
      public bool Draw(Graphics g, double zoom, PointF offset, double factor, bool flag = true)
      {
        try
        {
          GraphicsLayer._f36f1_._fea7_ = factor;
          GraphicsLayer._f36f1_._f36f0_ = flag;
          var result = Draw(g, zoom, offset, GraphicsLayer._f36f1_);
          GraphicsLayer._f36f1_._fea7_ = 1;
          GraphicsLayer._f36f1_._f36f0_ = true;
          return result;
        }
        catch
        {
        }

        return false;
      }
    }

    #endregion

  }
}
