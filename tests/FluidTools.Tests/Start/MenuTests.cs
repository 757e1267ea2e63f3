/*
 * Drives the program's menu jobs, some by clicking items on a real MainForm and some through
 * MainForm's static helpers, and checks the result on the drawing, the circuit, the project tree
 * or written files. It extends ProgramFolderTests, so the program is started and a private folder
 * is ready before each test. FourParts supplies a circuit with unique designations that the check,
 * rule and project tests change. Copy puts data on the clipboard that Paste or Edit > Paste then
 * reads back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FluidTools;
using FTLib;
using Xunit;

namespace FluidTools.Tests.Start
{
    /// <summary>The menu items' jobs, through the main window's menus and its joins to the library.</summary>
    public class MenuTests : ProgramFolderTests
    {
        /// <summary>
        /// Menus and items are matched by exact Text, ampersand included; First throws if either is
        /// missing, which fails the test.
        /// </summary>
        private static void Click(Form form, string menu, string item) =>
            form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().First(m => m.Text == menu).DropDownItems.Cast<ToolStripItem>().First(i => i.Text == item).PerformClick();

        /// <summary>Four junctions on the sheet, designated 1V1 to 1V4, joined in two pairs.</summary>
        private static FTCircuit FourParts()
        {
            var circuit = new FTCircuit(Program.Kb);
            // Junctions at x 100, 200, 300 and 400, all at y 100.
            FTComponent[] parts = Enumerable.Range(1, 4).Select(i => circuit.AddJunction(FTObject.Domain.Pneumatic, 100 * i, 100, FTComponent.ComponentGraphics.TriConStyle.Normal, false, null)).ToArray();
            for (int i = 0; i < 4; i += 2)
                parts[i].GetAllConnectors()[0].Connect(parts[i + 1].GetAllConnectors()[0], new[] { new PointD(0, 0), new PointD(100, 0) }, false, false);
            for (int i = 0; i < 4; i++)
                parts[i].designation = "1V" + (i + 1);
            return circuit;
        }

        [Fact]
        public void NewThenInsertJunctionDrawsAJunction()
        {
            using (var form = new MainForm(null) { Width = 400, Height = 300 })
            {
                // Single fails unless the form holds exactly one Panel, the one drawn into.
                Panel drawing = form.Controls.OfType<Panel>().Single();
                Click(form, "&File", "&New");
                Click(form, "&Edit", "Insert &junction");
                using (var bitmap = new Bitmap(drawing.Width, drawing.Height))
                {
                    drawing.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
                    // Index p walks the bitmap row by row, x = p % width and y = p / width; one
                    // pixel below half brightness is enough to show a drawing.
                    Assert.Contains(Enumerable.Range(0, bitmap.Width * bitmap.Height), p => bitmap.GetPixel(p % bitmap.Width, p / bitmap.Width).GetBrightness() < 0.5);
                }
            }
        }

        [Fact]
        public void CheckFindsNothingOnTheSheetThenThePastedDuplicates()
        {
            FTCircuit circuit = FourParts();
            // The unchanged circuit gives no findings at all, the baseline for what follows.
            Assert.Empty(MainForm.CheckCircuit(circuit, MainForm.DataFile("kb", "rules.xml")));
            Clipboard.SetDataObject(MainForm.Copy(circuit));
            // Pasting into the same circuit doubles each of 1V1 to 1V4.
            MainForm.Paste(circuit);
            List<string> found = MainForm.CheckCircuit(circuit, MainForm.DataFile("kb", "rules.xml"));
            // Each of the eight parts now shares its designation with one other, so eight
            // findings.
            Assert.Equal(8, found.Count(f => f.StartsWith("Duplicate designation")));
            // The pasted copies must still lie on the sheet.
            Assert.DoesNotContain(found, f => f.Contains("Outside"));
        }

        [Fact]
        public void RulesPassAPressureLinkAndFlagAThirdPressureConnector()
        {
            FTCircuit circuit = FourParts();
            List<FTConnector> pressure = circuit.Components.Select(k => k.GetAllConnectors()[0]).ToList();
            // Every part's first connector gets connector data whose _f154a_ is "P".
            pressure.ForEach(k => k._f39a5_ = new FTConnector.ConnectorData { _f154a_ = "P" });
            // Two connectors sharing the designation L1 pass the rules.
            pressure[0].designation = pressure[1].designation = "L1";
            Assert.Empty(MainForm.CheckCircuit(circuit, MainForm.DataFile("kb", "rules.xml")));
            pressure[2].designation = "L1";
            // A third connector named L1 yields three "Invalid connection" findings.
            Assert.Equal(3, MainForm.CheckCircuit(circuit, MainForm.DataFile("kb", "rules.xml")).Count(f => f.StartsWith("Invalid connection")));
        }

        [Fact]
        public void NewCircuitSavedAsProjectOpensInTheTree()
        {
            FTCircuit circuit = FourParts();
            Clipboard.SetDataObject(MainForm.Copy(circuit));
            using (var form = new MainForm(null))
            {
                Click(form, "&File", "&New");
                Click(form, "&Edit", "&Paste");
                // The pasted circuit is saved as a project with null passed for the password
                // argument.
                form.Save(FileIn("c.fdprj"), null);
            }
            FTProject opened = MainForm.OpenProject(FileIn("c.fdprj"), null);
            // The first tree node's Tag holds the opened circuit, whose count must match the
            // copied one.
            Assert.Equal(circuit.Components.Count, ((FTCircuit)MainForm.ProjectTree(opened._f4252_).Nodes[0].Tag).Components.Count);
        }

        [Fact]
        public void RtfPreviewShowsTheTextAndReportsALink()
        {
            // The RTF text carries Link and Target markup; the target is what the preview must
            // report.
            File.WriteAllText(FileIn("a.rtf"), @"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0\fs24 Hello <Link>manual<Target>http://localhost/manual</Link>\par}");
            using (Form form = MainForm.PreviewRtf(FileIn("a.rtf")))
            {
                FTPreviewer preview = form.Controls.OfType<FTPreviewer>().Single();
                Assert.True(preview.Visible);
                Assert.StartsWith("Hello", preview.ToString());
                Rectangle link = preview.GeneratedLinks.Single().getRectangle();
                // OnMouseMove is protected, so reflection calls it on the preview's first child at
                // a point one pixel inside the link.
                typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(preview.Controls[0], new object[] { new MouseEventArgs(MouseButtons.None, 0, link.X + 1, link.Y + 1, 0) });
                // Hovering the link is expected to put its target into the form's caption.
                Assert.Equal("http://localhost/manual", form.Text);
            }
        }

        [Fact]
        public void PartsDatabaseCountsItsPartsAndRefusesAnotherFile()
        {
            var parts = new List<XMLInOut.DkiDbStruct> { new XMLInOut.DkiDbStruct(), new XMLInOut.DkiDbStruct() };
            parts.ForEach(p => p.Init());
            parts[0].partno = "100";
            parts[1].partno = "200";
            // _f48a8_ writes both entries to a parts database with version "1.0.0" and reports
            // success.
            Assert.True(new XMLInOut(Program.Kb)._f48a8_(parts, "1.0.0", FileIn("parts.db")));
            Assert.Equal(2, MainForm.PartsCount(FileIn("parts.db")));
            File.WriteAllText(FileIn("no.db"), "no database");
            // A plain text file counts as 0 parts rather than making PartsCount fail.
            Assert.Equal(0, MainForm.PartsCount(FileIn("no.db")));
        }

        [Fact]
        public void SettingsOfAnotherProgramAreRefused()
        {
            // The folder is fresh, so own.fdcfg does not exist before this first load, which still
            // succeeds.
            Assert.True(Program.LoadSettings(FileIn("own.fdcfg")));
            // By the time it is read below the file exists, so a second load also succeeds.
            Assert.True(Program.LoadSettings(FileIn("own.fdcfg")));
            string text = File.ReadAllText(FileIn("own.fdcfg"));
            // The settings text names the creating program in quotes.
            string creator = "\"" + SharedResources.ApplicationName + "\"";
            Assert.Contains(creator, text);
            File.WriteAllText(FileIn("other.fdcfg"), text.Replace(creator, "\"Other program\""));
            // Changing only that name makes the same settings refused.
            Assert.False(Program.LoadSettings(FileIn("other.fdcfg")));
        }
    }
}
