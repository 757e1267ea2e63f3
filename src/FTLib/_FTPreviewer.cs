using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Link = FTLib.TextLink;

namespace FTLib
{
    /// <summary>
    /// Preview RichTextBox drawing link rectangles and rendering via EM_FORMATRANGE
    /// </summary>
    internal class _FTPreviewer : FTRichTextBox
    {
        /// <summary>
        /// Height of the text in the original size
        /// </summary>
        public int textHeight;

        /// <summary>
        /// Height of the text after zooming
        /// </summary>
        public int newTextHeight;

        #region Structs

        /// <summary>
        /// Structure used with windows sendMessage
        /// </summary>
        private struct RECT
        {
            public int left, top, right, bottom;
        }

        /// <summary>
        /// Structure used with sendMessage
        /// </summary>
        private struct CHARRANGE
        {
            public int cpMin;
            public int cpMax;
        }

        /// <summary>
        /// Structure to pass to EM_FORMATRANGE
        /// </summary>
        private struct FORMATRANGE
        {
            public IntPtr hdc;
            public IntPtr hdcTarget;
            public RECT rc;
            public RECT rcPage;
            public CHARRANGE chrg;
        }

        #endregion Structs

        #region Declares

        private const int WM_PAINT = 15;
        private const int WM_MOUSEMOVE = 0X0200;
        private const int WM_KEYDOWN = 0X0100;
        private const int WM_KEYUP = 0X0101;
        private const int WM_LBUTTONDBLCLK = 0x0203;
        private const int WM_USER = 0x400;
        private const int EM_FORMATRANGE = WM_USER + 57;
        private const int LEFT_OFFSET = 1;
        private const int WIDTH_OFFSET = -2;
        private const int POSROLLBACKVS = 20;

        [DllImport("user32.dll")]
        public static extern bool HideCaret(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

        /// <summary>
        /// Convert to twips
        /// </summary>
        /// <param name="n"></param>
        /// <param name="dpi"></param>
        /// <returns></returns>
        private int convertFrom(int n, float dpi)
        {
            // Converts pixels at the given dpi into twips, at 1440 per inch. For example, 96 px at
            // 96 dpi gives 1440.
            return (int)((n / dpi) * 1440);
        }

        #endregion Declares

        /// <summary>
        /// After RTF-Resize oldStyleDrawRectangles
        /// </summary>
        public bool DrawRectangles
        {
            get { return oldStyleDrawRectangles; }
            set { oldStyleDrawRectangles = value; }
        }

        public _FTPreviewer() : this(true) { }
        /// <summary>
        /// Generated Links
        /// </summary>
        public List<Link> generatedLinks = new List<Link>();

        private bool oldStyleDrawRectangles = false;

        /// <summary>
        /// True = init transparent Textbox
        /// </summary>
        /// <param name="transparent"></param>
        public _FTPreviewer(bool transparent)
            : base(transparent)
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);  // make control transparent
            BackColor = Color.Transparent;                               // make control transparent
        }

        /// <summary>
        /// Draws the outlines after each paint message
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (oldStyleDrawRectangles && m.Msg == WM_PAINT)
            {
                using (Graphics g = this.CreateGraphics())
                {
                    try
                    {
                        OnPaint(new PaintEventArgs(g, this.ClientRectangle));  
                    }
                    catch
                    {
                    }
                }
            }
        }
        
        /// <summary>
        /// Draw the red link rectangles and the LightGreen and DarkGreen Outlines 
        /// </summary>
        /// <param name="pe"></param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            Graphics g = pe.Graphics;
            
            // Red boxes mark the link rectangles; light green marks the original text height and
            // dark green the zoomed text height.
            if (g == null) return ;
            using (Pen p = new Pen(Color.Red, 1f))
            {
                foreach (Link link in generatedLinks)
                {
                    Rectangle rec = link.getRectangle();
                    g.DrawRectangle(p, rec);
                }
            }
            using (Pen p = new Pen(Brushes.LightGreen, 1f))
            {
                g.DrawRectangle(p, new Rectangle(1, 1, this.ClientRectangle.Width - 2, textHeight));
            }
            using (Pen p = new Pen(Brushes.DarkGreen, 1f))
            {
                g.DrawRectangle(p, new Rectangle(1, 1, this.ClientRectangle.Width - 2, newTextHeight));
            }
            
        }

        /// <summary>
        /// Interne Methode zur Berechnung
        /// </summary>
        /// <param name="g"></param>
        /// <param name="width"></param>
        /// <param name="heigth"></param>
        /// <param name="recalculateOffset"></param>
        /// <returns></returns>
        public int print(Graphics g, int width, int heigth, bool recalculateOffset)
        {
            return print(g, width, heigth, 0, 0, false, recalculateOffset);
        }

        /// <summary>
        /// Methode zur Berechnung des Größe je nach Dpi und dem Positionsupdate
        /// </summary>
        /// <param name="g"></param>
        /// <param name="width"></param>
        /// <param name="heigth"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="recalculateOffset"></param>
        /// <returns></returns>
        public int print(Graphics g, int width, int heigth, int x, int y, bool printermode, bool recalculateOffset)
        {
            if (g == null) return -1;
            try
            {
                // EM_FORMATRANGE must be sent from the thread that owns the control, so
                // cross-thread calls return -1.
                if (this.InvokeRequired) { 
                    return -1;
                }
                
                float dpiX = g.DpiX;
                float dpiY = g.DpiY;

                if (recalculateOffset)
                {
                    using (Graphics g2 = this.CreateGraphics())
                    {
                        // x and y are given in screen units and are converted here to the target
                        // device's dpi.
                        x = (int)(x * g.DpiX / g2.DpiX);
                        y = (int)(y * g.DpiY / g2.DpiY);
                    }
                }

                IntPtr h1 = g.GetHdc();
                CHARRANGE oldrange ;
                oldrange.cpMin = 0;
                oldrange.cpMax = -1;

                RECT old = new RECT();
                old.top = convertFrom(y, dpiY);
                
                // The output rectangle is inset 1 px on the left and 2 px in width. The bottom
                // gets POSROLLBACKVS pixels of slack, so a last line that barely overflows is
                // still drawn. Printer mode subtracts a further 257 twips from the right edge.
                old.bottom = convertFrom(heigth + POSROLLBACKVS + y, dpiY);
                old.left = convertFrom(x + 1 , dpiX);                
                old.right = convertFrom(width - 2 + x , dpiX) - (printermode ? 257 : 0  );
                

                FORMATRANGE f = new FORMATRANGE();
                f.chrg = oldrange ;
                f.hdc = h1;
                // Measures and draws on the same device, so the line breaks match the output.
                f.hdcTarget = h1;
                f.rcPage = old;
                f.rc = old;
                

                // wParam 1 renders the text, where 0 would only measure it. cpMax −1 formats the
                // whole text.
                int wParam = 1;

                IntPtr lParam = Marshal.AllocCoTaskMem(Marshal.SizeOf(f));
                Marshal.StructureToPtr(f, lParam, false);
                               
                // The result is the index of the first character that did not fit, not a height in
                // pixels.
                int res = SendMessage(Handle, EM_FORMATRANGE, wParam, lParam);
                Marshal.FreeCoTaskMem(lParam);

                // The HDC must be released before g is used again or disposed.
                g.ReleaseHdc(h1);

                return res;
            }
            catch
            {
            }
            return -1;
        }

        /// <summary>
        /// Gibt die beim Formatieren zwischengespeicherten Daten des Controls wieder frei
        /// 
        /// Sollte nach jedem Rendern aufgerufen werden
        /// </summary>
        public void metaPrintMode()
        {
            try
            {
                if (this.InvokeRequired)
                {
                    return;
                }
                
                IntPtr h1 = new IntPtr(0);
                int wParam = 0;

                SendMessage(Handle, EM_FORMATRANGE, wParam, h1);
            }
            catch
            {
            }
        }
    }
}
