using System;
using System.Linq;
using System.Windows.Forms;
using FTools;

namespace CanvasExample
{
    /// <summary>
    /// Puts an FTools canvas with three rectangles on a form, selects one with a click and two with a
    /// rubber band (the canvas is sent the mouse events a user's hand would make) and prints which are
    /// selected. With "--stay" the form stays open afterwards, to be looked at and used by hand.
    /// </summary>
    static class Program
    {
        class Canvas : CanvasBase
        {
            public void Press(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
            public void Move(int x, int y) { OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, x, y, 0)); }
            public void Release(int x, int y) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
        }

        static readonly string[] names = { "A", "B", "C" };
        static readonly RubberRectangle[] rectangles =
        {
            new RubberRectangle(30, 30) { Width = 60, Height = 40 },
            new RubberRectangle(130, 100) { Width = 60, Height = 40 },
            new RubberRectangle(260, 60) { Width = 60, Height = 40 },
        };

        static void Show(string step, Canvas canvas)
        {
            canvas.Refresh();
            Application.DoEvents();
            Console.WriteLine(step + ": selected " + string.Join(" ", names.Where((name, i) => rectangles[i].Selected)));
        }

        [STAThread]
        static int Main(string[] args)
        {
            var canvas = new Canvas { Dock = DockStyle.Fill };
            canvas.AddObject(new Element());   // the sheet: the root that stretches the rubber band
            foreach (RubberRectangle rectangle in rectangles)
                canvas.AddObject(rectangle);
            var form = new Form { Text = "Canvas", ClientSize = new System.Drawing.Size(360, 180) };
            form.Controls.Add(canvas);
            form.Show();
            Application.DoEvents();

            canvas.Press(290, 80);             // a click on C
            canvas.Release(290, 80);
            Show("click on C", canvas);
            canvas.Press(10, 10);              // a band from the empty corner over A and B
            canvas.Move(80, 60);
            canvas.Move(150, 120);
            Show("band over A and B, before the release", canvas);
            canvas.Release(150, 120);
            Show("band over A and B", canvas);

            if (args.Contains("--stay"))
                Application.Run(form);
            return rectangles[0].Selected && rectangles[1].Selected && !rectangles[2].Selected ? 0 : 1;
        }
    }
}
