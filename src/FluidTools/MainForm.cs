/*
 * Builds the main window and joins its menus to the library. Most file items go through Ask to a
 * file dialog, then hand the chosen path to a job such as Open, Save or an export, and Report puts
 * the outcome in the status bar. The window keeps three pieces of state: the circuit shown, the
 * project it came from and the file that Save writes to. Open and Show set that state, and the
 * drawing panel repaints from the circuit's bitmap. The internal static methods wrap the reader,
 * writer, undo, routing, checks and reports so they run without the window; the ones that read or
 * write create a fresh XMLInOut per call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTLib;
using FTLib.ListAndTables;
using FTLib.Options;
using ValdeVan.FluidTools.FlexList;
using ValdeVan.FluidTools.FlexList.Base;
using ValdeVan.FluidTools.FlexList.Base.PosNo;
using ValdeVan.FluidTools.Table.Base;

namespace FluidTools
{
    /// <summary>
    /// The main window: the project tree on the left, the open circuit on the right, and the File, Edit,
    /// Tools and Help menus that call the libraries' own entry points.
    /// </summary>
    internal class MainForm : Form
    {
        private readonly TreeView projectTree = new TreeView { Dock = DockStyle.Left, Width = 220 };
        private readonly Panel drawing = new Panel { Dock = DockStyle.Fill, BackColor = Color.White };
        private readonly MenuStrip menu = new MenuStrip();
        private readonly StatusStrip status = new StatusStrip();
        private readonly ToolStripStatusLabel statusText = new ToolStripStatusLabel();
        /// <summary>
        /// The circuit every Edit, Tools and export item acts on. Show sets it, and so does
        /// selecting a circuit node in the tree.
        /// </summary>
        private FTCircuit circuit;
        /// <summary>
        /// Null after New or after opening a single circuit. The jobs that need a project then fall
        /// back to ProjectOf(circuit).
        /// </summary>
        private FTProject project;
        /// <summary>
        /// Null after New, so Save does nothing until Save As has chosen a path.
        /// </summary>
        private string fileName;

        public MainForm(string fileToOpen)
        {
            Text = "FluidTools";
            Width = 1024;
            Height = 720;

            var file = new ToolStripMenuItem("&File");
            // The project is cleared so later reports and saves do not use one opened before.
            file.DropDownItems.Add("&New", null, (s, e) => { project = null; Show(new FTCircuit(Program.Kb), null); });
            file.DropDownItems.Add("&Open...", null, (s, e) => Ask(new OpenFileDialog { Filter = "Circuits and projects|*.circ;*.prj;*.fdprj;*.ct|All files|*.*" }, Open));
            // Reuses the password stored on the circuit, which SaveCircuit sets on each save, so a
            // circuit saved encrypted is written encrypted again.
            file.DropDownItems.Add("&Save", null, (s, e) => { if (fileName != null) Save(fileName, circuit?.password); });
            // A name ending in .fdprj goes to SaveProject, because Save checks only for an ending
            // of "prj".
            file.DropDownItems.Add("Save &As...", null, (s, e) => Ask(new SaveFileDialog { Filter = "Circuit|*.circ|Project|*.fdprj" }, f => Save(f, PasswordFor(f))));
            // The imported circuit takes the DXF path with a .circ extension as its file, so a
            // later Save writes a circuit beside the DXF.
            file.DropDownItems.Add("Import &DXF...", null, (s, e) => Ask(new OpenFileDialog { Filter = "DXF|*.dxf" }, f => Show(ImportDxf(f), Path.ChangeExtension(f, ".circ"))));
            file.DropDownItems.Add("&Export DXF...", null, (s, e) => Ask(new SaveFileDialog { Filter = "DXF|*.dxf" }, f => Report(ExportDxf(circuit, f), f)));
            file.DropDownItems.Add("Export &PDF...", null, (s, e) => Ask(new SaveFileDialog { Filter = "PDF|*.pdf" }, f => Report(ExportPdf(circuit, f), f)));
            file.DropDownItems.Add("Export &bitmap...", null, (s, e) => Ask(new SaveFileDialog { Filter = "PNG|*.png" }, f => circuit.GetBitmap(null, drawing.Width, drawing.Height, 0).Save(f)));
            // The image draw_FT_bitmap returns for the chosen file at 400 by 300 becomes the
            // background of a separate window. The shown circuit does not change.
            file.DropDownItems.Add("Previe&w of a file...", null, (s, e) => Ask(new OpenFileDialog(), f => new Form { Text = f, BackgroundImage = new XMLInOut(Program.Kb).draw_FT_bitmap(f, 400, 300), Width = 420, Height = 340 }.Show()));
            // The window bounds and tree width go into ProgramOptions first. The layout then gets
            // one window entry: the current file with the drawing panel's place and size.
            file.DropDownItems.Add("Save &layout...", null, (s, e) => Ask(new SaveFileDialog { Filter = "Layout|*.xml" }, f => { ProgramOptions.Window.Value = Bounds; ProgramOptions.LeftDockWidth.Value = projectTree.Width; Report(new XMLInOut(Program.Kb)._f4864_(f, new List<string>(), new List<XMLInOut.LayoutWindow> { new XMLInOut.LayoutWindow { file = fileName, position = drawing.Location, size = drawing.Size } }, false), f); }));
            // After the read, bounds and tree width are taken back from ProgramOptions. Each
            // listed file is then opened in turn, so the last one ends up shown.
            file.DropDownItems.Add("L&oad layout...", null, (s, e) => Ask(new OpenFileDialog { Filter = "Layout|*.xml" }, f => { new XMLInOut(Program.Kb)._f4868_(f, out _, out List<XMLInOut.LayoutWindow> windows); Bounds = ProgramOptions.Window.Value; projectTree.Width = ProgramOptions.LeftDockWidth.Value; windows.ForEach(w => Open(w.file)); }));
            file.DropDownItems.Add("E&xit", null, (s, e) => Close());

            var edit = new ToolStripMenuItem("&Edit");
            // Going through Edit makes the new junction one undo step and repaints the drawing.
            edit.DropDownItems.Add("Insert &junction", null, (s, e) => Edit(() => circuit.AddJunction(FTObject.Domain.Pneumatic, 50, 50, FTComponent.ComponentGraphics.TriConStyle.Normal, false, null)));
            // Undo and Redo repaint directly: going through Edit would record a new undo state.
            edit.DropDownItems.Add("&Undo", null, (s, e) => { Undo(circuit); drawing.Invalidate(); });
            edit.DropDownItems.Add("&Redo", null, (s, e) => { Redo(circuit); drawing.Invalidate(); });
            edit.DropDownItems.Add("&Copy", null, (s, e) => Clipboard.SetDataObject(Copy(circuit)));
            edit.DropDownItems.Add("&Paste", null, (s, e) => Edit(() => Paste(circuit)));

            var tools = new ToolStripMenuItem("&Tools");
            // An empty finding list becomes the single line "No faults found.".
            tools.DropDownItems.Add("&Check circuit", null, (s, e) => MessageBox.Show(string.Join(Environment.NewLine, CheckCircuit(circuit, DataFile("kb", "rules.xml")).DefaultIfEmpty("No faults found.")), "Check circuit"));
            tools.DropDownItems.Add("&Parts list...", null, (s, e) => ShowPartsList());
            // Reports also updates the project's cross references and lists, so the drawing is
            // repainted after the grid opens.
            tools.DropDownItems.Add("Cross references and &reports", null, (s, e) => { ShowRows("Bill of materials", Reports(project ?? ProjectOf(circuit), circuit)); drawing.Invalidate(); });
            tools.DropDownItems.Add("Parts &database...", null, (s, e) => Ask(new OpenFileDialog { Filter = "Parts database|*.db" }, f => MessageBox.Show(PartsCount(f) + " parts", f)));
            tools.DropDownItems.Add("&Translation table...", null, (s, e) => Ask(new OpenFileDialog { Filter = "Translation table|*.xmltt" }, f => MessageBox.Show((SharedResources.GetTranslationTable(f, "EN", Path.GetDirectoryName(f))?.Texts.Count ?? 0) + " texts", f)));
            // The entry is parsed in the current culture. For example, the default 25.4 mm
            // converts to 1 in.
            tools.DropDownItems.Add("&Units (mm to in)...", null, (s, e) => MessageBox.Show(FTConvert.Value2Value(double.Parse(Microsoft.VisualBasic.Interaction.InputBox("mm", "Units", "25.4")), FTUnitLength.Unit_mm, FTUnitLength.Unit_in) + " in"));
            // The handler awaits the symbol stream and shows only the Error text of the result.
            tools.DropDownItems.Add("Symbol from &ident code...", null, async (s, e) => MessageBox.Show((await new FTIdentCode(Program.Kb, new List<FTProject>(), new List<XMLInOut.DkiDbStruct>(), false).GenerateFdSymbolStream(Microsoft.VisualBasic.Interaction.InputBox("Ident code", "Symbol"), "", null, null, null, "FluidTools", "", null, false, "", "EN")).Error, "Symbol from ident code"));
            tools.DropDownItems.Add("&Hatching", null, (s, e) => ShowRows("Hatching", new Hatching().CreateHatching(new XMLInOut(null).mk_output_buffer(new ArrayList { circuit }, true), 45, 2, false).Select(l => new[] { l.p1.ToString(), l.p2.ToString() })));
            tools.DropDownItems.Add("T&riangulation", null, (s, e) => ShowRows("Triangulation", Triangulate(circuit.GetRealExtent()).Select(p => new[] { p.x().ToString(), p.y().ToString() })));
            tools.DropDownItems.Add("R&oute a line", null, (s, e) => Edit(() => Route(circuit)));
            tools.DropDownItems.Add("&Layers...", null, (s, e) => ShowLayers(circuit.DrawingLayers.Layers));
            tools.DropDownItems.Add("&Game pad", null, (s, e) => MessageBox.Show(Gamepad.getControllerData() + " game pads"));
            var help = new ToolStripMenuItem("&Help");
            help.DropDownItems.Add("&Preview RTF file...", null, (s, e) => Ask(new OpenFileDialog { Filter = "Rich text|*.rtf" }, f => PreviewRtf(f)));
            menu.Items.AddRange(new ToolStripItem[] { file, edit, tools, help });

            drawing.Paint += (s, e) => { if (circuit != null) e.Graphics.DrawImage(circuit.GetBitmap(e.Graphics, drawing.Width, drawing.Height, 0), 0, 0); };
            drawing.Resize += (s, e) => drawing.Invalidate();
            // Only the circuit changes, not fileName. After opening a project, Save still writes
            // the project file.
            projectTree.AfterSelect += (s, e) => { if (e.Node.Tag is FTCircuit c) { circuit = c; drawing.Invalidate(); } };
            status.Items.Add(statusText);
            // WinForms docks the last-added controls first. So status and menu take their edges,
            // the tree takes the left, the splitter sits right of the tree and the drawing fills
            // the rest.
            Controls.Add(drawing);
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(projectTree);
            Controls.Add(menu);
            Controls.Add(status);
            MainMenuStrip = menu;
            statusText.Text = "Ready";
            // The file given at start is opened only once the window is shown, so any message box
            // comes up over it.
            if (fileToOpen != null) Shown += (s, e) => Open(fileToOpen);
        }

        /// <summary>A data file beside the program (kb/, lst/ ...).</summary>
        internal static string DataFile(string folder, string name) => Path.Combine(SharedResources.inst_path, folder, name);

        /// <summary>Asks for the password of an encrypted file; cancel gives null.</summary>
        internal static string AskPassword(XMLInOut xml, string file) => Microsoft.VisualBasic.Interaction.InputBox("Password for " + Path.GetFileName(file), "Encrypted file");

        /// <summary>
        /// Only a target with the exact extension ".circ" is offered encryption. Projects and other
        /// names are saved without a password.
        /// </summary>
        private static string PasswordFor(string file) => Path.GetExtension(file) == ".circ" && MessageBox.Show("Encrypt with a password?", "Save", MessageBoxButtons.YesNo) == DialogResult.Yes ? AskPassword(null, file) : null;

        private static void Ask(FileDialog dialog, Action<string> job)
        {
            // A cancelled dialog runs no job.
            if (dialog.ShowDialog() == DialogResult.OK) job(dialog.FileName);
        }

        private void Open(string file)
        {
            // The lower-cased extension chooses the reader. .prj and .fdprj are read as a project,
            // .ct by the FTCircuit constructor, and anything else by Import_FT2. An exception from
            // any of them is shown with the file as title.
            try
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (ext == ".prj" || ext == ".fdprj")
                {
                    project = OpenProject(file, AskPassword);
                    projectTree.Nodes.Clear();
                    // The tree is rebuilt from the project's root node, recursively, in
                    // ProjectTree.
                    if (project != null) projectTree.Nodes.Add(ProjectTree(project._f4252_));
                    projectTree.ExpandAll();
                    // Shows the first circuit the root node yields. With no project, Show gets
                    // null and reports that the file could not be read.
                    Show(project?._f4252_.Cast<FTCircuit>().FirstOrDefault(), project == null ? null : file);
                }
                else
                {
                    // Cleared so project jobs wrap the single circuit through ProjectOf.
                    project = null;
                    Show(ext == ".ct" ? new FTCircuit(file, Program.Kb) : OpenCircuit(file, AskPassword), file);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, file);
            }
        }

        private void Show(FTCircuit opened, string file)
        {
            // On a failed read, the previous circuit, file name and title stay as they were.
            if (opened == null)
            {
                MessageBox.Show("The file could not be read.", file);
                return;
            }
            circuit = opened;
            fileName = file;
            Text = "FluidTools - " + Path.GetFileName(file);
            drawing.Invalidate();
        }

        internal void Save(string file, string password)
        {
            bool saved;
            using (var progress = new CProgressDialog("Saving " + Path.GetFileName(file), true))
            {
                progress.Show();
                // Files ending in "prj" are saved as the open project, or as a one-circuit project
                // around the circuit. Every other file is saved as the circuit with the given
                // password.
                saved = file.EndsWith("prj") ? SaveProject(project ?? ProjectOf(circuit), file, progress.SetProgressBarValue) : SaveCircuit(circuit, file, password);
            }
            // fileName only moves on success, so a failed Save As leaves Save pointing at the old
            // file.
            if (saved) fileName = file;
            Report(saved, file);
        }

        private void Report(bool done, string file) => statusText.Text = (done ? "Written: " : "Not written: ") + file;

        private void Edit(Action change)
        {
            Edit(circuit, change);
            drawing.Invalidate();
        }

        internal static Form PreviewRtf(string file)
        {
            var form = new Form { Text = file, Width = 640, Height = 480 };
            FTPreviewer preview = FTPreviewer.renderRtf(form, 0, 0, 620, 440, false);
            // Shown before the text is read: under Mono a box filled while hidden is never painted.
            preview.Visible = true;
            preview.render(file);
            // The title shows a link's URL while the pointer is on it and returns to the file name
            // when the pointer leaves.
            preview.LinkEnter += (s, e) => form.Text = e.URL;
            preview.LinkLeave += (s, e) => form.Text = file;
            form.Show();
            return form;
        }

        private static void ShowLayers(FTCircuit.DrawingLayer[] layers)
        {
            var grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false };
            var color = new DataGridViewColorListBoxCell.DataGridViewColorListBoxColumn { HeaderText = "~Color" };
            var style = new DataGridViewLineStyleListBoxCell.DataGridViewLineStyleListBoxColumn { HeaderText = "~LineStyle" };
            // Null layer slots are skipped. Colours are 8-digit ARGB hex, e.g. opaque red is
            // "FFFF0000". Each distinct value becomes a list item, so every row's value appears in
            // its column's list.
            color.Items.AddRange(layers.Where(l => l != null).Select(l => l.color.ToArgb().ToString("X8")).Distinct().ToArray());
            style.Items.AddRange(layers.Where(l => l != null).Select(l => l.stroke_style.ToString()).Distinct().ToArray());
            grid.Columns.AddRange(new DataGridViewTextBoxColumn { HeaderText = "~Layer" }, color, style, new DataGridViewDisableCheckBoxCell.DataGridViewDisableCheckBoxColumn { HeaderText = "~Visible" });
            foreach (FTCircuit.DrawingLayer layer in layers.Where(l => l != null))
                grid.Rows.Add(layer.description, layer.color.ToArgb().ToString("X8"), layer.stroke_style.ToString(), layer.visible);
            var form = new Form { Text = "Layers", Width = 640, Height = 400 };
            form.Controls.Add(grid);
            form.Show();
        }

        private void ShowPartsList()
        {
            FlexListResult result = PartsList(project ?? ProjectOf(circuit), circuit, DataFile("lst", "partslist.fdrpt"));
            // A null result means there is no circuit or the definition file did not load.
            if (result == null) { MessageBox.Show("No parts list."); return; }
            var table = result.Table;
            // Each cell shows its main content only when that content is a string; other content
            // leaves the cell empty.
            ShowRows("Parts list", Enumerable.Range(0, table.Rows.Count).Select(r => Enumerable.Range(0, table.Columns.Count).Select(c => table.GetMainCell(r, c).Content as string).ToArray()));
            // After the grid opens, the table can be saved as CSV with ";" as delimiter and a
            // header row.
            Ask(new SaveFileDialog { Filter = "CSV|*.csv" }, f => Report(table.ToCsv(new TextTableExportParams { FileName = f, Delimiter = ";", IncludetableHeaders = true }), f));
        }

        private static void ShowRows(string title, IEnumerable<string[]> rows)
        {
            var grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
            foreach (string[] row in rows)
            {
                while (grid.ColumnCount < row.Length) grid.Columns.Add("c" + grid.ColumnCount, "");
                grid.Rows.Add(row);
            }
            var form = new Form { Text = title, Width = 640, Height = 400 };
            form.Controls.Add(grid);
            form.Show();
        }

        // The joins to the library's own entry points (the tests call them).

        internal static FTCircuit OpenCircuit(string file, XMLInOut.AskForPasswordDelegate askPassword) =>
            new XMLInOut(Program.Kb) { FTFileEncrypted = askPassword }.Import_FT2(file, Path.GetDirectoryName(file));

        internal static FTProject OpenProject(string file, XMLInOut.AskForPasswordDelegate askPassword) =>
            new XMLInOut(Program.Kb) { FTFileEncrypted = askPassword }.XMLReadProject(file, null);

        /// <summary>Writes the circuit as XML; with a password gzip-compressed and encrypted.</summary>
        internal static bool SaveCircuit(FTCircuit c, string file, string password)
        {
            // Stored on the circuit first, so the File Save item can reuse it.
            c.password = password;
            return new XMLInOut(Program.Kb).writefile(file, c, Path.GetDirectoryName(file), false, password != null, false, null);
        }

        /// <summary>A project of one circuit, for the jobs that need a project when only a circuit is open.</summary>
        internal static FTProject ProjectOf(FTCircuit c) => new FTProject(new FTTreeNode(null) { Circuits = new List<FTCircuit> { c } });

        internal static bool SaveProject(FTProject p, string file, CProgressDialog.SetProgressBarValueDelegate progress = null) => new XMLInOut(Program.Kb)._f495c_(file, p, false, progress);

        /// <summary>Records the edit in the circuit's undo history.</summary>
        internal static void Edit(FTCircuit c, Action change)
        {
            // The change runs between BackupForUndo and RecordUndoState, so it forms one undo
            // step. Every edit gets the label "~Insert", including Paste and Route.
            c.BackupForUndo(true);
            change();
            c.RecordUndoState("~Insert", true);
        }

        /// <summary>
        /// Undo restores level ValidCount - 1 and Redo level ValidCount + 1: one step either side
        /// of the current count.
        /// </summary>
        internal static void Undo(FTCircuit c) => c.RestoreLevel(c.ValidCount - 1);

        internal static void Redo(FTCircuit c) => c.RedoLevel(c.ValidCount + 1);

        internal static DataObject Copy(FTCircuit c)
        {
            var data = new DataObject();
            // The circuit is wrapped in an ArrayList and written into the DataObject that Copy
            // returns for the clipboard.
            new XMLInOut(Program.Kb).mk_output_buffer(data, new ArrayList { c }, false);
            return data;
        }

        internal static void Paste(FTCircuit c)
        {
            // A null result pastes nothing; otherwise each returned list is appended to the
            // circuit's components.
            foreach (FTCircuit.ComponentList<FTComponent> components in new XMLInOut(Program.Kb).XMLReadClipboardComponents(c._fea7_) ?? new List<FTCircuit.ComponentList<FTComponent>>())
                c.Components.AddRange(components);
        }

        /// <summary>
        /// Passes the extent's corners in order: top-left, top-right, bottom-right, bottom-left. If
        /// Process fails, the result is an empty list.
        /// </summary>
        internal static List<CPoint> Triangulate(RectangleD r) =>
            FTTriangulate.Process(new List<CPoint> { new CPoint(r.Left, r.Top), new CPoint(r.Right, r.Top), new CPoint(r.Right, r.Bottom), new CPoint(r.Left, r.Bottom) }, out List<CPoint> triangles) ? triangles : new List<CPoint>();

        /// <summary>Routes a new line around the components from the last free connector to the first free one of another component.</summary>
        internal static FTLine Route(FTCircuit c)
        {
            // Gathers the free connectors of all components. This needs at least one free
            // connector and a free one on a different component; otherwise Last or First throws.
            List<FTConnector> free = c.Components.SelectMany(k => k.GetAllConnectors()).Where(k => k.IsFree).ToList();
            FTConnector a = free.Last(), b = free.First(k => k.component != a.component);
            List<PointD> path = FTFlow.RouteAlgorithm1(a.Center, b.Center, c._f3236_(a, true, false, 0), new List<PointD>(), 0);
            // Path points are made relative to the first connector's centre. With the centre at
            // (100, 50), a point at (120, 50) becomes (20, 0).
            return a.Connect(b, path.Select(p => new PointD(p.X - a.Center.X, p.Y - a.Center.Y)).ToArray(), false, false);
        }

        internal static TreeNode ProjectTree(FTTreeNode node)
        {
            var tree = new TreeNode(node._f2f6a_);
            foreach (FTTreeNode sub in node.TreeNodes ?? new List<FTTreeNode>()) tree.Nodes.Add(ProjectTree(sub));
            // A circuit node is labelled with the description, or the file name when there is
            // none. Its Tag holds the circuit, which AfterSelect reads.
            foreach (FTCircuit c in node.Circuits ?? new List<FTCircuit>()) tree.Nodes.Add(new TreeNode(c.description ?? Path.GetFileName(c.file_name)) { Tag = c });
            return tree;
        }

        /// <summary>The number of parts of a parts database; 0 for a file the reader refuses.</summary>
        internal static int PartsCount(string file) => new XMLInOut(Program.Kb).XMLReadDkiDb(file, false, false, null, null)?.Count ?? 0;

        /// <summary>DXF drawing units per millimetre, for export and import alike.</summary>
        private const double DxfScale = 1.0;

        internal static FTCircuit ImportDxf(string file) => new DXF(null, null).Open(file, Program.Kb, DxfScale, true, true, false);

        internal static bool ExportDxf(FTCircuit c, string file) =>
            new DXF(null, null).ExportToDXF(file, c, DxfScale, new FTComponent.ComponentGraphics.GraphicsLayer.DrawOptions(true, true, true, true, true, true, true), 0, false);

        /// <summary>
        /// Draws the circuit into a PDF page through the display list, as the library's own PDF
        /// export does (FTIdentCode): page size in mm from the extent, zoom from 600 dpi.
        /// </summary>
        internal static bool ExportPdf(FTCircuit c, string file)
        {
            RectangleD extent = c.GetRealExtent();
            const int dpi = 600;
            // Integer division runs before conversion: 600 / 100 gives 6, so a dpi that is not a
            // multiple of 100 would lose its fraction.
            double zoom = dpi / 100;
            // Page size derived from the extent, e.g. a width of 1170 gives 1170 * 3 / 13 / 9 =
            // 30.
            SharedResources.PdfDocument = new FTPDFlib.FTPdfDoc(extent.Width * 3 / 13 / 9, extent.Height * 3 / 13 / 9, false, "FluidTools", Path.GetFileNameWithoutExtension(file), null);
            SharedResources.PdfDocument.OldDPI = dpi;
            SharedResources.PdfDocument.AddPage();
            // The drawing call below draws through this shared render context and PDF document, so
            // both must be set before it and cleared after it.
            SharedResources.RenderContext = new DisplayList { zoom = zoom, l_trans_x = 1, l_text_scale = 1 };
            SharedResources.ZoomPercent = dpi;
            SharedResources.ZoomFactor = zoom;
            // The bitmap only supplies a Graphics for the drawing call. The drawing origin is the
            // extent's corner less 2 on each axis.
            using (var bitmap = new Bitmap(1000, 100))
            using (Graphics g = Graphics.FromImage(bitmap))
                c._f2f37_(g, -1, new SizeD(extent.X - 2, extent.Y - 2), zoom, false, true, null, null, null);
            SharedResources.RenderContext = null;
            // The document is released before returning, whether or not the save succeeded.
            bool saved = SharedResources.PdfDocument.Save(file, false);
            SharedResources.PdfDocument = null;
            return saved;
        }

        /// <summary>
        /// The circuit's drawing checks and the connectivity rules' checks; one line per finding.
        /// </summary>
        internal static List<string> CheckCircuit(FTCircuit c, string rulesFile)
        {
            var rules = new FTDomainTools.ConnectivityRules();
            rules.intitialize(rulesFile);
            var checks = new FTCircuit.DrawingChecks();
            // Fills checks over the area given by the size of _f2624_, in pixels.
            FTCircuit.CheckWarnings(c.Components, c, rules, new RectangleD(new PointD(0, 0), c._f2624_.GetSizePx()), null, checks, null);
            var found = new List<string>();
            foreach (FTCircuit.DrawingCheck check in checks.Checks)
            {
                // A check with state 0 on components or connectors counts nothing on that side.
                // For example, one component state matching two components and connector state 0
                // gives "check: 2".
                int count = c.Components.Count(k => check.ComponentState != 0 && k.GraphProps.IsCompiled(check.ComponentState))
                    + c.Components.SelectMany(k => k.GetAllConnectors()).Count(k => check.ConnectorState != 0 && k.GraphProps.HasState(check.ConnectorState));
                if (count > 0) found.Add(check + ": " + count);
            }
            var checker = new FTDomainTools.CircuitChecker();
            MemoryStream stream = new XMLInOut(null)._f4926_(c.Components.ToArray(), null);
            // The checker reads from the start, wherever the writer left the position.
            stream.Position = 0;
            checker.intitialize(stream);
            found.AddRange(checker.FindInvalidConnections(rules).Select(id => "Invalid connection: " + id));
            found.AddRange(checker.FindDuplicateDesignations(rules).Select(id => "Duplicate designation: " + id));
            return found;
        }

        /// <summary>
        /// Gives the parts without a position number theirs through the project's position number
        /// provider (one number per product), then evaluates the list over the project.
        /// </summary>
        internal static FlexListResult PartsList(FTProject p, FTCircuit c, string definitionFile)
        {
            var definition = new FlexListDefinition();
            // Null without a circuit or when the definition file fails to load.
            if (c == null || !definition.Load(definitionFile)) return null;
            // Without a provider, the project gets an enabled one for FTConst.PosNo, and that
            // provider stays on the project.
            if (p.PosNoProvider == null) p.PosNoProvider = new StaticPosNoProvider(FTConst.PosNo) { IsEnabled = true };
            // Only parts whose position number attribute is empty, across every circuit of the
            // project, are passed on for numbering.
            p._f4277_(p.GetAllCircuits().SelectMany(pc => pc.Components).Where(part => string.IsNullOrEmpty(part.GetAttributeValue(p.PosNoProvider.PosNoAttributeName))).ToList(), new FlexListAdapterFactory()._f5d8b_(p, c, null));
            return new FTCircuit.FlexList { definition = definition }.Evaluate(c, p, null, new FlexListAdapterFactory());
        }

        /// <summary>
        /// Updates the project's cross references, reference tables and lists, then gives the bill
        /// of materials of the circuit: the headings first, then one row per part.
        /// </summary>
        internal static IEnumerable<string[]> Reports(FTProject p, FTCircuit c)
        {
            // Updated first, so the binding list sees current cross references.
            p._f1de9_(Program.Kb, null, new FlexListAdapterFactory());
            FTCircuit.LabelParts parts = FTCircuit.ComputeBindingList(c.Components, c, p, null, null, null, c.DrawingLayers.Layers, true, null);
            // The first row is the labels as text; after it comes each line's columns.
            return new[] { parts.labels.Select(l => l.ToString()).ToArray() }.Concat(parts.lines.Select(l => l.columns));
        }
    }
}
