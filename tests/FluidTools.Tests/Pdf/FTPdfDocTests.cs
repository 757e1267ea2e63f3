/*
 * Draws through FTPdfDoc, saves to disk and reads the file back with PdfSharp's PdfReader to check
 * its pages, title, outline tree, annotations, shown text and image resources. Other tests check
 * where a metafile lands, the -1 font-style rule and the matrix that Translate sets. The helpers
 * turn a page's content streams into text and map the hex glyph strings of its text operators back
 * to characters through the fonts' ToUnicode maps.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using FTPDFlib;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using Xunit;

namespace FluidTools.Tests.Pdf
{
    /// <summary>
    /// Each test builds its own document and writes any files next to the test assembly.
    /// </summary>
    public class FTPdfDocTests
    {
        [Fact]
        public void WritesTwoPagesWithDrawingTextImageBookmarkAndLink()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FTPdfDocTests.pdf");
            // A4 landscape at 72 dpi: one unit is one point.
            var pdf = new FTPdfDoc(29.7, 21.0, true, "FluidTools.Tests", "Two pages");
            pdf.OldDPI = 72;
            // The first string becomes the single top-level bookmark and the second a child of it,
            // so both pages end up under one "Circuit" outline.
            Assert.True(pdf.AddPage(new[] { "Circuit", "Page 1" }));
            pdf.SetLineWidth(2);
            pdf.SetStrokeColor(Color.Blue);
            pdf.DrawLine(50, 50, 400, 50);
            pdf.SetCustomLineDash("[6 3] 0");
            pdf.DrawPolyline(new double[] { 50, 80, 150, 150, 250, 80 });
            // An empty pattern resets the pen to solid.
            Assert.True(pdf.SetCustomLineDash("[] 0"));
            // The dash reset shows on CurrentPen straight away.
            Assert.Equal(PdfSharp.Drawing.XDashStyle.Solid, pdf.CurrentPen.DashStyle);
            pdf.SetLineDash(System.Drawing.Drawing2D.DashStyle.Solid);
            pdf.SetFillColor(Color.Yellow);
            pdf.DrawPolygon(new double[] { 300, 80, 400, 80, 350, 160 });
            pdf.DrawCircle(500, 120, 40);
            pdf.DrawEllipse(600, 80, 750, 160);
            pdf.DrawArc(50, 200, 150, 300, 0, 180);
            using (var bitmap = new Bitmap(20, 20))
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.Clear(Color.Red);
                // A single bitmap is drawn, and that is why exactly one XObject is expected on
                // page 1.
                Assert.True(pdf.DrawImage(bitmap, 300, 200, 100, 100));
            }
            pdf.SetFillColor(Color.Black);
            pdf.UseFont("Arial", 18, 1, 0, 0, 0);
            Assert.True(pdf.DrawText(50, 400, "Hello PDF", 0, 0));
            pdf.SetFillColor(0, 0, 255, 1.0, true);
            // The last argument is the target page; the link is expected to be the only annotation
            // on page 1.
            Assert.True(pdf.DrawTextLink(50, 450, "Go to page 2", 0, 0, 2));
            Assert.True(pdf.AddPage(new[] { "Circuit", "Page 2" }));
            Assert.True(pdf.DrawText(50, 50, "Second page", 0, 0));
            Assert.True(pdf.Save(path, false));

            var read = PdfReader.Open(path, PdfDocumentOpenMode.Import);
            Assert.Equal(2, read.PageCount);
            Assert.Equal("Two pages", read.Info.Title);
            var bookmark = read.Outlines.Single();
            Assert.Equal("Circuit", bookmark.Title);
            Assert.Equal(new[] { "Page 1", "Page 2" }, bookmark.Outlines.Select(o => o.Title));
            Assert.Equal(1, read.Pages[0].Annotations.Count);
            // Only strings shown with Tj are counted, so the shapes and the image add nothing to
            // this list.
            Assert.Equal(new[] { "Hello PDF", "Go to page 2" }, ShownText(read.Pages[0]));
            Assert.Equal(new[] { "Second page" }, ShownText(read.Pages[1]));
            Assert.Single(read.Pages[0].Resources.Elements.GetDictionary("/XObject").Elements);
        }

        [Fact]
        public void MetafileIsPlacedInPointsLikeTheOtherShapes()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FTPdfDocTests.png");
            using (var bitmap = new Bitmap(30, 30))
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            // At the default 300 DPI, (300, 300) is one inch, 72 pt, from the top left corner.
            var pdf = new FTPdfDoc(29.7, 21.0, true, "FluidTools.Tests", "Metafile");
            Assert.True(pdf.AddPage(new[] { "Circuit" }));
            // The 30-pixel PNG saved above is what gets drawn here.
            Assert.True(pdf.DrawMetafile(path, 300, 300, 1, 1));
            Assert.True(pdf.Save(Path.ChangeExtension(path, ".pdf"), false));
            // 30 pixels are 7.2 pt; the page is 595.2756 pt high and PDF counts y from the bottom.
            Assert.Contains("7.2 0 0 7.2 72 516.0756 cm", Content(PdfReader.Open(Path.ChangeExtension(path, ".pdf"), PdfDocumentOpenMode.Import).Pages[0]));
        }

        [Fact]
        public void FontStyleOfMinusOneKeepsTheOldStyle()
        {
            var pdf = new FTPdfDoc(29.7, 21.0, true, "FluidTools.Tests", "Font");
            pdf.UseFont("Arial", 12, 1, 1, 0, 0);
            // Passing -1 for the style flags keeps bold and italic from the previous call, while
            // the size still changes.
            pdf.UseFont("Arial", 14, -1, -1, -1, -1);
            Assert.True(pdf.CurrentFont.Bold && pdf.CurrentFont.Italic);
        }

        [Fact]
        public void TranslateShiftsInDocumentUnitsLikeTheMatrixSetter()
        {
            // At the default 300 DPI, a shift of (300, 600) is (72, 144) pt, as SetTransformationMatrix gives it.
            var pdf = new FTPdfDoc(29.7, 21.0, true, "FluidTools.Tests", "Translate");
            Assert.True(pdf.AddPage(new[] { "Circuit" }));
            Assert.True(pdf.Translate(300, 600));
            // 300 / 300 × 72 = 72 and 600 / 300 × 72 = 144; no other matrix entry changes.
            Assert.Equal(new PdfSharp.Drawing.XMatrix(1, 0, 0, 1, 72, 144), pdf.CurrentMatrix);
        }

        /// <summary>The strings of the page's text operators, with the glyph ids mapped back through
        /// the ToUnicode maps of the page's fonts.</summary>
        static string[] ShownText(PdfPage page)
        {
            var toUnicode = ToUnicode(page);
            var content = Content(page);
            // Each hex string before Tj is split into 4-digit glyph ids, and each id is looked up;
            // a glyph missing from the map throws rather than being skipped.
            return Regex.Matches(content, @"<([0-9A-F]+)>\s*Tj").Cast<Match>()
                .Select(m => string.Concat(Enumerable.Range(0, m.Groups[1].Length / 4).Select(i => toUnicode[m.Groups[1].Value.Substring(i * 4, 4)])))
                .ToArray();
        }

        /// <summary>The glyph ids of the page's fonts mapped back to characters through their ToUnicode maps.</summary>
        internal static System.Collections.Generic.Dictionary<string, char> ToUnicode(PdfPage page)
        {
            var toUnicode = new System.Collections.Generic.Dictionary<string, char>();
            var fonts = page.Resources.Elements.GetDictionary("/Font");
            foreach (var name in fonts.Elements.Keys)
            {
                // Each font's ToUnicode stream is decoded and read as ASCII text.
                var map = Encoding.ASCII.GetString(((PdfDictionary)fonts.Elements.GetReference(name).Value).Elements.GetDictionary("/ToUnicode").Stream.UnfilteredValue);
                // Only range entries of three uppercase 4-digit groups are matched; single-glyph
                // entries with two groups are not picked up.
                foreach (Match m in Regex.Matches(map, @"<([0-9A-F]{4})>\s*<([0-9A-F]{4})>\s*<([0-9A-F]{4})>"))
                    for (int g = Convert.ToInt32(m.Groups[1].Value, 16), u = Convert.ToInt32(m.Groups[3].Value, 16); g <= Convert.ToInt32(m.Groups[2].Value, 16); g++, u++)
                        toUnicode[g.ToString("X4")] = (char)u;
            }
            return toUnicode;
        }

        /// <summary>The page's content streams as text.</summary>
        internal static string Content(PdfPage page) =>
            string.Concat(page.Contents.Elements.Select(e => Encoding.ASCII.GetString(((PdfDictionary)((PdfReference)e).Value).Stream.UnfilteredValue)));
    }
}
