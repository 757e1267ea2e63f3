using System;
using System.Windows.Forms;

namespace FluidTools
{
    /// <summary>
    /// The main window: the project tree on the left, the open circuit on the right, and the File and
    /// Tools menus that call the libraries' own entry points.
    /// </summary>
    internal class MainForm : Form
    {
        private readonly TreeView projectTree = new TreeView { Dock = DockStyle.Left, Width = 220 };
        private readonly Panel drawing = new Panel { Dock = DockStyle.Fill, BackColor = System.Drawing.Color.White };
        private readonly MenuStrip menu = new MenuStrip();
        private readonly StatusStrip status = new StatusStrip();
        private readonly ToolStripStatusLabel statusText = new ToolStripStatusLabel();

        public MainForm(string fileToOpen)
        {
            Text = "FluidTools";
            Width = 1024;
            Height = 720;

            var file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("E&xit", null, (s, e) => Close());
            var tools = new ToolStripMenuItem("&Tools");
            menu.Items.AddRange(new ToolStripItem[] { file, tools });

            status.Items.Add(statusText);
            Controls.Add(drawing);
            Controls.Add(new Splitter { Dock = DockStyle.Left });
            Controls.Add(projectTree);
            Controls.Add(menu);
            Controls.Add(status);
            MainMenuStrip = menu;
            statusText.Text = "Ready";
        }
    }
}
