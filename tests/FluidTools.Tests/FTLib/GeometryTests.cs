using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using FTLib;
using Xunit;

namespace FluidTools.Tests.FTLib
{
    public class GeometryTests
    {
        [Fact]
        public void CompareAndDistance()
        {
            Assert.True(FTCompare.IsEqual(1.0, 1.00009));
            Assert.False(FTCompare.IsEqual(1.0, 1.0002));
            Assert.True(FTCompare.NearlyEqual(1.0, 1.5, 0.5));
            Assert.True(FTCompare.NearlyEqual(new PointD(0, 0), new PointD(3, 4), 5.0));
            Assert.False(FTCompare.NearlyEqual(new PointD(0, 0), new PointD(3, 4), 4.9));
            Assert.Equal(5.0, FTCompare.Distance(new PointD(1, 1), new PointD(4, 5)), 9);
            var seg = new LineSegmentD { p1 = new PointD(0, 0), p2 = new PointD(10, 0) };
            Assert.Equal(3.0, FTCompare.Distance(new PointD(20, 3), seg), 9);         // to the line
            Assert.Equal(5.0, FTCompare.SegmentDistance(new PointD(14, 3), seg), 9);  // to the end point
        }

        [Fact]
        public void RotateCoordinateQuarterTurnsAgreeWithTheFormula()
        {
            // 90 degrees: (x, y) -> (y, -x); the exact quarter-turn branch must match the general one
            foreach (double a in new[] { 90.0, 180.0, 270.0, -90.0 })
            {
                double x = FTObject.RotateCoordinate(1, a, 3, 2), y = FTObject.RotateCoordinate(0, a, 3, 2);
                double xg = FTObject.RotateCoordinate(1, a + 0.0015, 3, 2), yg = FTObject.RotateCoordinate(0, a + 0.0015, 3, 2);
                Assert.Equal(xg, x, 3);
                Assert.Equal(yg, y, 3);
            }
            Assert.Equal(2.0, FTObject.RotateCoordinate(1, 90, 3, 2));
            Assert.Equal(-3.0, FTObject.RotateCoordinate(0, 90, 3, 2));
        }

        [Fact]
        public void TurnedBoxInATurnedLayerIsFoundWhereItIsDrawn()
        {
            // a 20 x 10 box at (10, 0) turned by 90 degrees about its corner, in a layer turned by 90:
            // drawn, a local point q goes to R90(P + R90(q - P)) with P = (10, 0)
            var box = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive();
            box._f3606_(new PointD(10, 0), new SizeD(20, 10), 0, System.Drawing.Color.Black, System.Drawing.Color.Transparent, LineStyle.STY_STDLINE);
            box._f35fb_ = 90;
            var all = new FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions(false, false, false, true, true, true, false);
            Func<double, double, PointD> turned = (x, y) => new PointD(10 + FTObject.RotateCoordinate(1, 90, x - 10, y), FTObject.RotateCoordinate(0, 90, x - 10, y));
            Func<double, double, PointD> drawn = (x, y) =>
            {
                PointD t = turned(x, y);
                return new PointD(FTObject.RotateCoordinate(1, 90, t.X, t.Y), FTObject.RotateCoordinate(0, 90, t.X, t.Y));
            };
            var origin = new PointD(0, 0);

            // hit on the top edge, and the corner (10, 0), given back before the layer's turn
            Assert.True(box._f368e_(drawn(20, 0), origin, 90, 0, 0, 1, 1, false, out _, out _, out _, 1, all));
            Assert.True(box._f36a0_(drawn(10, 0), origin, 90, 0, 0, 1, 1, false, out PointD corner, new List<PointD>(), 0, 1, all));
            Assert.Equal(turned(10, 0), corner);
            // snapping to the box centre (20, 5)
            Assert.True(box._f36a3_(drawn(20, 5), origin, 90, 0, 0, 1, 1, false, out _, new List<PointD>(), 0, 1, all));
            // snapping a target (given in the layer, before its turn) to the top edge, near (20, 0)
            Assert.True(box.FindSnapPoint(drawn(20, 0), turned(20, 3), origin, 90, 0, 0, 1, 1, false, out _, new List<PointD>(), 0, 1, all));
            // a short segment across the top edge at (20, 0)
            Assert.True(box.HitTest(new LineSegmentD(drawn(20, -1), drawn(20, 1)), origin, 90, 0, 0, 1, 1, out _, out _, false, 0, 1, all));
        }

        [Fact]
        public void PolynomialRootAtAStartingPointIsFound()
        {
            // (x + 0.125)(x - 1): the root -0.125 is one of the solver's two starting points
            double[] re = new double[2], im = new double[2];
            Assert.Equal(0, GeometryMath.SolvePolynomialRoots(2, new[] { -0.125, -0.875, 1.0 }, ref re, ref im));
            Assert.Equal(new[] { -0.125, 1.0 }, re.OrderBy(r => r).Select(r => Math.Round(r, 9)));
            Assert.All(im, i => Assert.Equal(0.0, i, 9));
        }

        [Fact]
        public void TriangulationCoversAConcavePolygon()
        {
            // L shape of area 3 (three unit squares)
            var contour = new List<CPoint> { new CPoint(0, 0), new CPoint(2, 0), new CPoint(2, 1), new CPoint(1, 1), new CPoint(1, 2), new CPoint(0, 2) };
            Assert.True(FTTriangulate.Process(contour, out List<CPoint> tris));
            Assert.True(tris.Count >= 12 && tris.Count % 3 == 0);
            double area = 0;
            for (int i = 0; i < tris.Count; i += 3)
                area += Math.Abs((tris[i + 1].x() - tris[i].x()) * (tris[i + 2].y() - tris[i].y()) - (tris[i + 2].x() - tris[i].x()) * (tris[i + 1].y() - tris[i].y())) / 2;
            Assert.Equal(3.0, area, 6);
        }

        [Fact]
        public void FillOfAnOpenTriangleAwayFromTheOriginIsTriangulated()
        {
            // The DXF fill of an outline whose last point is not its first: area 50, though the
            // sum without the closing edge is zero.
            var outline = new List<PointD> { new PointD(10, 10), new PointD(20, 10), new PointD(30, 20) };
            List<PointD[]> tris = DXF.CircuitImportGeom.CallPoly(outline);
            Assert.NotNull(tris);
            Assert.Single(tris);
        }

        [Theory]
        [InlineData(90, "0 1")]
        [InlineData(270, "1 1")]
        [InlineData(-90, "0 0")]
        public void SvgArcFollowsItsRecordedSweep(double sweep, string flags)
        {
            // Large-arc and sweep flags of the arc from 0 degrees, y growing downward as in GDI+.
            var list = new DisplayList();
            list.AddArc(Pens.Black, 0, 0, 100, 100, 0, sweep);
            SharedResources.SVG = new StringBuilder();
            try
            {
                using (var bitmap = new Bitmap(10, 10))
                using (Graphics g = Graphics.FromImage(bitmap))
                    list.Draw(g, 0, 0);
                Assert.Equal(flags, Regex.Match(SharedResources.SVG.ToString(), @"A 50 50 0 (\d \d) ").Groups[1].Value);
            }
            finally
            {
                SharedResources.SVG = null;
            }
        }

        [Fact]
        public void SvgEllipsesAreScaledWithTheirOffset()
        {
            // A 10 x 20 ellipse at (0, 0), drawn at (100, 100) at half scale: centre (52.5, 55).
            var list = new DisplayList();
            list.AddFilledEllipse(new SolidBrush(Color.Black), 0, 0, 10, 20);
            list.AddEllipse(Pens.Black, 0, 0, 10, 20);
            SharedResources.SVG = new StringBuilder();
            SharedResources.ExportScaleX = 0.5;
            try
            {
                using (var bitmap = new Bitmap(10, 10))
                using (Graphics g = Graphics.FromImage(bitmap))
                    list.Draw(g, 100, 100);
                Assert.Equal(2, Regex.Matches(SharedResources.SVG.ToString(), "cx=\"52.5\" cy=\"55\"").Count);
            }
            finally
            {
                SharedResources.SVG = null;
                SharedResources.ExportScaleX = 1.0;
            }
        }

        [Fact]
        public void ScreenReplayDrawsPastAFailingItemAndResetsTheClip()
        {
            var list = new DisplayList();
            list.AddGradientRectangle(Color.Red, Color.Blue, System.Drawing.Drawing2D.LinearGradientMode.Horizontal, new Rectangle(0, 0, 0, 5));   // no width: the brush throws
            list.AddRectangle(Pens.Black, 2, 2, 8, 8);
            using (var bitmap = new Bitmap(10, 10))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                list.Draw(g, 0, 0, new RectangleD(0, 0, 10, 10));
                Assert.True(g.Clip.IsInfinite(g));
                Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(2, 5).ToArgb());
            }
        }

        [Fact]
        public void DimensionLabelIsMadeForASymbolWithTwoPrimitives()
        {
            var comp = new FTComponent(FTObject.ObjectType.Component);
            comp.GraphProps.origin = new PointD(10, 10);
            comp.GraphProps.extent = new SizeD(20, 20);
            var line = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive();
            line._f3606_(new PointD(0, 0), new SizeD(20, 20), 0, Color.Black, Color.Transparent, LineStyle.STY_STDLINE);
            comp.GraphProps.AddLayer("default")._f36f8_(new[] { line, line });
            Assert.NotNull(comp._f395e_());
        }

        [Fact]
        public void PrimitivesAreSetInALayerSlotLeftEmpty()
        {
            // setting layer 1 first leaves slot 0 empty
            var graphics = new FTComponent(FTObject.ObjectType.Component).GraphProps;
            var line = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive();
            line._f3606_(new PointD(0, 0), new SizeD(20, 20), 0, Color.Black, Color.Transparent, LineStyle.STY_STDLINE);
            Assert.True(graphics.SetPrimitives(new[] { line }, 1));
            Assert.True(graphics.SetPrimitives(new[] { line }, 0));
            Assert.Equal(1, graphics.Layers[0].get_prim_count);
        }

        [Fact]
        public void FailedExtentRebuildLeavesTheGraphicsAsTheyWere()
        {
            // without a layer the rebuild stops, after the extent was taken from the empty picture
            var graphics = new FTComponent(FTObject.ObjectType.Component).GraphProps;
            graphics.extent = new SizeD(20, 20);
            graphics._f3581_();
            Assert.Equal(20.0, graphics.extent.Width);
        }

        [Fact]
        public void ScaledBoxBeforeAMoveIsCentredOnItsOwnHeight()
        {
            var graphics = new FTComponent(FTObject.ObjectType.Component).GraphProps;
            graphics.extentBeforeMove = new SizeD(20, 20);
            graphics.extent = new SizeD(40, 40);
            graphics.scaleXBeforeMove = graphics.scaleYBeforeMove = 0.5;
            // 20 high at half scale: 10 high, starting 5 down
            Assert.Equal(5.0, graphics._f357d_(0, 0, 1).Top, 9);
        }

        [Fact]
        public void TurnedEllipseSnapsToTheCornerItShows()
        {
            // a 40 x 20 ellipse at the origin turned by 90 degrees: (20, 10) shows at (10, -20)
            var ellipse = new FTComponent.ComponentGraphics.GraphicsLayer.GraphicPrimitive();
            ellipse._f3609_(new PointD(0, 0), 20, 10, 90, 0, Color.Black, Color.Transparent, LineStyle.STY_STDLINE);
            var all = new FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions(false, false, false, true, true, true, false);
            Assert.True(ellipse._f36a6_(new PointD(10, -20), new PointD(0, 0), 0, 0, 0, 1, 1, out PointD corner, new List<PointD>(), 0, 1, all));
            Assert.Equal(new PointD(10, -20), corner);
        }

        [Fact]
        public void DashedPenOfAShortOverloadKeepsItsDashesAtAFixedWidth()
        {
            SharedResources.FixedPenWidth = 0.5;
            try
            {
                // {12, 3} at the fixed width 0.5; the overload asks for no width of its own.
                Assert.Equal(new[] { 6f, 1.5f }, SharedResources.GetPen(Color.Blue, LineStyle.STY_DASH).DashPattern);
            }
            finally
            {
                SharedResources.FixedPenWidth = -1;
            }
        }

        [Fact]
        public void FixedWidthPenIsTakenFromTheCacheOnTheNextDraw()
        {
            SharedResources.FixedPenWidth = 0.5;
            try
            {
                Assert.Same(SharedResources.GetPen(Color.Teal, 2, LineStyle.STY_DASH), SharedResources.GetPen(Color.Teal, 2, LineStyle.STY_DASH));
                // Another requested width keeps dashes of its own: {12, 3} at 0.5 for none.
                Assert.Equal(new[] { 6f, 1.5f }, SharedResources.GetPen(Color.Teal, LineStyle.STY_DASH).DashPattern);
            }
            finally
            {
                SharedResources.FixedPenWidth = -1;
            }
        }

        [Fact]
        public void HatchingFillsARectangleWithParallelLines()
        {
            const string sym = "<s><symbol-layer ident=\"default\"><rect x1=\"0\" y1=\"0\" width=\"10\" height=\"10\"/></symbol-layer></s>";
            LineSegmentD[] lines = new Hatching().CreateHatching(sym, 0, 2, false);
            // horizontal lines 2 mm apart across a 10 mm square: y = 2,4,6,8 (maybe 0/10 on the edges)
            Assert.InRange(lines.Length, 4, 6);
            foreach (var l in lines)
            {
                Assert.Equal(l.p1.Y, l.p2.Y, 6);
                Assert.Equal(10.0, Math.Abs(l.p2.X - l.p1.X), 6);
                Assert.InRange(Math.Abs(l.p1.Y), 0.0, 10.0);
            }
            var ys = lines.Select(l => Math.Abs(l.p1.Y)).OrderBy(v => v).ToArray();
            for (int i = 1; i < ys.Length; i++)
                Assert.Equal(2.0, ys[i] - ys[i - 1], 6);
            Assert.Empty(new Hatching().CreateHatching(sym, 0, 0, false));

            // the outline's short edge (0, 4.004)-(-0.004, 3.996) is crossed by the line y = 4
            const string notched = "<s><symbol-layer ident=\"default\"><polyline points=\"0,0 10,0 10,10 0,10 0,4.004 -0.004,3.996\"/></symbol-layer></s>";
            Assert.Contains(new Hatching().CreateHatching(notched, 0, 2, false), l => Math.Abs(Math.Abs(l.p1.Y) - 4) < 1e-6 && Math.Abs(Math.Abs(l.p2.X - l.p1.X) - 10.002) < 1e-6);

            // two edges 0.08 long crossing at right angles meet at (0.04, 0)
            var crossing = new List<Vector3D>();
            new FTHatchingLineSegment(new Vector3D(0, 0), new Vector3D(0.08, 0)).CalculateIntersectionPoints(new FTHatchingLineSegment(new Vector3D(0.04, -0.04), new Vector3D(0.04, 0.04)), crossing);
            Assert.Single(crossing);
        }
    }
}
