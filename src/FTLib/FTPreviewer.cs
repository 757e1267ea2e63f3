using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Link = FTLib.TextLink;


namespace FTLib {
    /// <summary>
    /// A FastTrack Preview Control
    /// 
    /// Printing and previewing is possible with the print()-Function
    /// 
    /// LinkClicked is available
    /// </summary>
    public class FTPreviewer : UserControl {

        private _FTPreviewer _richTextBox;
        public bool DrawRectangles {
            get {
                return _richTextBox.DrawRectangles;
            }
            set {                
                _richTextBox.DrawRectangles = renderBox.DrawRectangles = value;
                
            }
        }

        private List<Link> _generatedLinks = null ;

        private string _Rtf = "";
        private Size originalSize = new Size(0 , 0);
        private Point originalPosition = new Point(0 , 0);
        private Boolean _editMode = false;
        private bool _useRtfDll = false;
        private bool drawFrames = false;
        private bool dPIaware = true;

        public Boolean EditMode
        {
            get { return _editMode; }
            set { 
                _editMode  = value;
                this.Visible = _editMode;
                
                addLinks(); 
            }
        }

        /// <summary>
        /// Generated Links
        /// </summary>
        public List<Link> GeneratedLinks
        {
            get { return _generatedLinks; }
            set { _generatedLinks = value; }
        }

        /// <summary>
        /// Draw a black frame around the box when printing
        /// </summary>
        public bool DrawFrames
        {
            get { return drawFrames; }
            set { drawFrames = value; }
        }

        List<string> formats = new List<string>() { "\\fs", "\\tx-", "\\tx", "\\li", "\\sa", "\\sb", "\\sl", "\\fi", "\\fi-", "\\cellx" };

        /// <summary>
        /// render the RTF in a box
        /// </summary>
        /// <param name="width">The width of the Box</param>
        /// <param name="height">The height of the content Box</param>
        public FTPreviewer(int width, int height,bool _useRtfDll) : this(_useRtfDll)
        {
            if (height == 0) height++;
            Height = height;
            if (width == 0) width++;
            Width = width;
            originalSize = new Size(Size.Width, Size.Height);
        }

        /// <summary>
        /// Creates a box at (x, y) on the parent and stores that point as originalPosition, so that
        /// zoom() can restore it before scaling. EditMode = false hides the box until the caller
        /// shows it.
        /// </summary>
        public static FTPreviewer renderRtf(Control parent, int x, int y, int width, int height,bool _useRtfDll)
        {
            FTPreviewer box = new FTPreviewer(width, height,_useRtfDll);
            box.Parent = parent;
            box.Location = new Point(x, y);
            box.originalPosition = new Point(x, y);
            box.EditMode = false;
            box.DrawRectangles = false;
            return box;
        }
        
        /// <summary>
        /// renders the richtextbox contend
        /// </summary>
        /// <param name="content">The Rtf Content</param>
        public void renderString(string content)
        {
            using (Graphics e = CreateGraphics())
            {
                try
                {
                    _Rtf = content;
                    // The scaling factor turns 96-dpi RTF units into screen units. For example, at
                    // 144 dpi the factor is 96 / 144 ≈ 0.667, so \fs24 becomes \fs16. The resized
                    // string is stored back in _Rtf, so later zooms scale this result and not the
                    // raw input.
                    _richTextBox.Rtf = _Rtf = renderBox.Rtf = resize(96 / e.DpiY);
                    addLinks();
                }
                catch
                {
                    // On any failure, both boxes and _Rtf are set to empty. This way a
                    // half-applied state never stays behind.
                    _richTextBox.Rtf = _Rtf = renderBox.Rtf = "";
                }
            }
        }
        
        /// <summary>
        /// renders the richtextbox contend
        /// </summary>
        /// <param name="filename">File containing the Rtf Content</param>
        public void render(string filename)
        {
            // if file exist 
            if (File.Exists(filename)) {
                using (Graphics e = CreateGraphics())
                {
                    try
                    {
                        string text = File.ReadAllText(filename);
                        _Rtf = text;
                        // This does the same DPI scaling as renderString. A file that does not
                        // exist is ignored silently, and the current content is kept.
                        _richTextBox.Rtf = renderBox.Rtf = _Rtf = resize(96 / e.DpiY);
                        addLinks();
                    }
                    catch
                    {
                        _richTextBox.Rtf = renderBox.Rtf = _Rtf = "";
                    }
                }
            }
        }

        /// <summary>
        /// This rebuilds the link list from the current text and gives the same list instance to
        /// both inner boxes. It then recomputes originalTextHeight and realLines, which zoom()
        /// depends on.
        /// </summary>
        public void addLinks()
        {
            _generatedLinks =  Link.GetLinks(_richTextBox);
            _richTextBox.generatedLinks = renderBox.generatedLinks = _generatedLinks ;
            calculateTextHeight();
        }

        /// <summary>
        /// Zoom in or out 
        /// </summary>
        /// <param name="factor">To zoom in factor should be greater then 1 else the content will be zoomed out</param>
        /// <returns>Factor to resize coordinates and fonts to match the settings in resize</returns>
        public double zoom(double factor)
        {
            return zoom(factor, false);
        }

        /// <summary>
        /// Zoom in or out 
        /// </summary>
        /// <param name="factor">To zoom in factor should be greater then 1 else the content will be zoomed out</param>
        /// <param name="print">True for previewing in print mode (wysiwyg)</param>
        /// <returns>Factor to resize coordinates and fonts to match the settings in resize</returns>
        public double zoom(double factor, bool print)
        {
            try
            {
                // not on the UI thread
                if (InvokeRequired)
                {
                    return factor;
                }

                // Repeating the same factor and mode is a no-op. The first call always runs
                // because lastPrint starts as true and lastZoomFactor starts at 0.
                if (Math.Abs(lastZoomFactor - factor) < 0.00001 && print == lastPrint)
                {
                    return factor;
                }

                // clean objects
                if (cachedPrintImage != null) { 
                    cachedPrintImage.Dispose(); 
                }
                cachedPrintImage = null ;

                lastZoomFactor = factor;
                lastPrint = print;
                counter = 0;

                // negative factors are used as positive ones
                factor = Math.Abs(factor);

                // remember visibility
                bool oldVisible = Visible;
                // The box is hidden while it is resized many times, so the intermediate sizes are
                // not painted. Every return path below restores oldVisible.
                if (Visible) Visible = false;
                
                zoomFactor = factor;
                // init() restores the original size, position and RTF, so every zoom scales from
                // the unzoomed state and not from the previous zoom.
                init();
                int lines = realLines;
                Graphics g = null;
                if (dPIaware)
                {
                    g = this.CreateGraphics();
                }
                else
                {
                    // Without DPI awareness g stays null, so print must be forced to false before
                    // the g.DpiX expressions below read g.
                    print = false;
                }

                // This is the target text height. For example, originalTextHeight 200, factor 1.5
                // and print off give 300; with print at 192 dpi the result is 600.
                newTextHeight = _richTextBox.newTextHeight = renderBox.newTextHeight = (int)(originalTextHeight * (print ? g.DpiX / 96 : 1) * factor);

                Size = new Size((int)(originalSize.Width * (print ? g.DpiX / 96 : 1) * factor), (int)(originalSize.Height * (print ? g.DpiY / 96 : 1) * factor));
                
                // Keeps the size within 1..32232 pixels wide and at least 1 pixel high.
                if (Size.Width == 0) Size = new Size(1, Size.Height);
                else if (Size.Width > 32232) Size = new Size(32232, Size.Height);
                if (Size.Height == 0) Size = new Size(Size.Width, 1);
                Location = new Point((int)(Location.X * factor), (int)(Location.Y * factor));
                            
                if (dPIaware && g != null) g.Dispose();
                                
                // On the RichEdit50W path the content is scaled linearly by the factor, with no
                // height search.
                if (_useRtfDll)
                {
                    resize(zoomFactor);

                    Visible = true;
                    Visible = oldVisible;
                    return zoomFactor;
                }

                // With no line breaks there is no height to fit, so a linear scale is used
                // instead.
                if (realLines == 0 || lines == 0)
                {
                    resize(zoomFactor);

                    Visible = true;
                    Visible = oldVisible;
                    return zoomFactor;
                }

                if (newTextHeight == 0)
                {            
                    Visible = true;
                    Visible = oldVisible;
                    return 0;
                }
                if (factor <= 0.1)
                {
                    resize(0.1);

                    Visible = true;
                    Visible = oldVisible;
                    return 0.1;
                }

                double step1 = 1;
                // This is the sign of the fit error: positive when the scaled text is still
                // shorter than the target. Zero means the factor 1 already fits.
                int calcLines = originalTextHeight - newTextHeight;
                if (calcLines == 0)
                {
                    Visible = true;
                    Visible = oldVisible;
                    return 1.0;
                }

                int fontSize1 = getMaxFontsize();
                double fac2 = factor;
                int calcLines2;
                int fontSize2;
                do
                {
                    // Steps by 1.3 until the error changes sign, the largest font collapses to 1,
                    // or the factor reaches 0.1. This gives a bracket for the secant step below.
                    fac2 = calcLines > 0 ? fac2 / 1.3 : fac2 * 1.3;
                    resize(fac2);
                    calcLines2 = originalTextHeight - newTextHeight;
                    fontSize2 = getMaxFontsize();
                }
                while (calcLines2 * calcLines > 0 && fontSize2 != 1 && fac2 > 0.1);
                if (calcLines2 == 0 || fontSize2 == 1)
                {
                    Visible = true;
                    Visible = oldVisible;
                    return fac2;
                }
                // The variables are ordered so that (step1, calcLines) holds the side with the
                // smaller error and (fac2, calcLines2) the larger. The font sizes are swapped
                // along with them.
                if (calcLines > calcLines2)
                {
                    var h = calcLines;
                    calcLines = calcLines2;
                    calcLines2 = h;
                    var f = step1;
                    step1 = fac2;
                    fac2 = f;
                    var r = fontSize1;
                    fontSize1 = fontSize2;
                    fontSize2 = r;
                }
                int textHeight;
                do
                {
                    // Secant step: the factor at which the straight line through the two bracket
                    // points predicts zero error. For example, (1, −40) and (0.77, 20) give (1·20
                    // − 0.77·(−40)) / 60 ≈ 0.847.
                    var ff = (step1 * calcLines2 - fac2 * calcLines) / (calcLines2 - calcLines);
                    if (ff <= 0.1)
                    {
                        resize(0.1);

                        Visible = true;
                        Visible = oldVisible;
                        return 0.1;
                    }
                    resize(ff);
                    var fontSize = getMaxFontsize();
                    textHeight = originalTextHeight - newTextHeight;
                    if (textHeight == 0)
                    {
                        step1 = ff;
                        break;
                    }
                    else if (textHeight < 0)
                    {
                        step1 = ff;
                        calcLines = textHeight;
                        fontSize1 = fontSize;
                    }
                    else if (textHeight > 0)
                    {
                        fac2 = ff;
                        calcLines2 = textHeight;
                        fontSize2 = fontSize;
                    }
                    // Stops once the largest font sizes on the two sides differ by at most 1 while
                    // the errors still differ in sign, because font sizes are whole numbers. Also
                    // stops when both errors are equal, which would divide by zero.
                    if ((Math.Abs(Math.Abs(fontSize1) - Math.Abs(fontSize2))) <= 1 && calcLines < 0 && calcLines2 > 0) break;
                    else if ((calcLines2 - calcLines) == 0) break;
                }
                while (true);
                // Reapplies step1 when the last resize landed on the fac2 side.
                if (calcLines2 == textHeight)
                {
                    resize(step1);
                }

                Visible = true;
                Visible = oldVisible;
                return step1;
            }
            catch
            {
            }
            return factor;
        }


        /// <summary>
        /// Rolls back to the unzoomed size, position and RTF before a new zoom pass.
        /// </summary>
        private void init()
        {
            Size = renderBox.Size = originalSize;
            Location = originalPosition;            
            _richTextBox.Rtf = renderBox.Rtf = _Rtf;
        }

        /// <summary>
        /// get the link URL of the Coordinate (Screencoordinate?)
        /// </summary>
        /// <param name="x">X</param>
        /// <param name="y">Y</param>
        /// <returns>URL at Coordinate or null</returns>
        public string getLink(int x, int y)
        {
            return getLink(new Point(x, y));
        }

        /// <summary>
        /// get the link URL of the Coordinate (Screencoordinate?)
        /// </summary>
        /// <param name="p">Point</param>
        /// <returns>URL at Coordinate or null</returns>
        public string getLink(Point p)
        {
            foreach (Link l in _generatedLinks)
            {
                if (l.inRectangle(p))
                {
                    return l.target;
                }
            }
            return null;
        }

        /// <summary>
        /// The link was clicked
        /// </summary>
        public event EventHandler<LinkClickedEventArgs> LinkClicked;

        protected virtual void OnLinkClicked(LinkClickedEventArgs e)
        {
            EventHandler<LinkClickedEventArgs> handler = LinkClicked;
            // This tests the field and not the local copy, but the delegate that is invoked is
            // always the local copy taken above.
            if (LinkClicked != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// The Cursor will enter a link mouseover like link activated
        /// </summary>
        public event EventHandler<LinkEnterEventArgs> LinkEnter;

        protected virtual void OnLinkEnter(LinkEnterEventArgs e)
        {
            EventHandler<LinkEnterEventArgs> handler = LinkEnter;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// The Cursor will leave a link mouseover like link deactivated
        /// </summary>
        public event EventHandler LinkLeave;

        protected virtual void OnLinkLeave()
        {
            EventHandler handler = LinkLeave;
            if (handler != null)
            {
                handler(this, null);
            }
        }

        /// <summary>
        /// Only the first link containing the point raises LinkClicked.
        /// </summary>
        private void onMouseClicked(object sender, MouseEventArgs e)
        {
            foreach (Link l in _generatedLinks)
            {
                if (l.inRectangle(e.Location))
                {
                    OnLinkClicked(new LinkClickedEventArgs(l.target));
                    break;
                }
            }         
        }

        /// <summary>
        /// LinkLeave is raised on every move outside all links, not only on the transition out of a
        /// link.
        /// </summary>
        private void onMouseMove(object sender, MouseEventArgs e)
        {
            foreach (Link l in _generatedLinks)
            {
                if (l.inRectangle(e.Location))
                {
                    OnLinkEnter(new LinkEnterEventArgs(l.target));
                    return;
                }
            }
            OnLinkLeave();
        }

        private void textChanged(object sender, EventArgs e)
        {
            addLinks();
        }

        /// <summary>
        /// The link rectangles depend on the layout, so they are rebuilt after every size change.
        /// renderBox is kept the same size so that off-screen rendering matches.
        /// </summary>
        private void onSizeChanged(object sender, EventArgs e)
        {
            addLinks();
            _richTextBox.Refresh();
            renderBox.Size = Size;
            renderBox.Refresh();
        }

        /// <summary>
        /// Resize the Rtf Content and inner Rectangles 
        /// </summary>
        /// <param name="facNew">factor to zoom / resize</param>
        /// <returns>resized rtf string</returns>
        private string resize(double facNew)
        {
            counter++;                    
            string pattern = "{0}(?<number>\\d+)";
            string number = "";
            int resizeNumber = 0;
            string rtf = _Rtf;
            foreach ( string format  in formats )
            {                
                // The "\\" prefix plus the escaped format matches a literal backslash before the
                // keyword. Negative values written as "\tx-" carry their own entry.
                rtf = Regex.Replace(rtf, String.Format(pattern, "\\" + format), delegate(Match m) { number = m.Groups["number"].Value; resizeNumber =  (int)(Double.Parse(number) * facNew  + 0.5);if (resizeNumber == 0) resizeNumber = 1; return format + resizeNumber; });                 
            }        
            _richTextBox.Rtf = renderBox.Rtf = rtf;
            _richTextBox.Refresh();
            renderBox.Refresh();
            
            return rtf;
        }

        /// <summary>
        /// Get the highest fontsize in the richTextBox
        /// </summary>
        /// <returns></returns>
        private int getMaxFontsize()
        {
            // Returns the largest \fs value in the current RTF, and 1 when there is none. zoom()
            // uses 1 as its signal that the fonts have collapsed.
            string pattern = "\\\\fs(?<number>\\d+)";
            int fontsize = 1;            
            foreach (Match m in Regex.Matches(_richTextBox.Rtf, pattern))
            {
                int number;
                Int32.TryParse(m.Groups["number"].Value, out number);
                if (number > fontsize) fontsize = number;
            }
            return fontsize;
        }

        /// <summary>
        /// create a image with the screen resolution from the Rtf Content and links
        /// </summary>
        /// <returns>Bitmap from current Rtf Content</returns>
        public Bitmap getBitmap()
        {
            using (Graphics e = CreateGraphics())
            {
                try
                {
                    return getBitmap(e.DpiX, e.DpiY);
                }
                catch
                {
                    return null;
                }
            }                        
        }

        /// <summary>
        /// create a image with the given dpi from the Rtf Content and links
        /// </summary>
        /// <param name="dpiX">x-resolution in dpi</param>
        /// <param name="dpiY">y-resolution in dpi</param>
        /// <returns>Bitmap from current Rtf Content</returns>
        public Bitmap getBitmap(float dpiX, float dpiY)
        {                        
            using (Graphics e = CreateGraphics())
            {
                try
                {
                    // The screen size of renderBox is scaled to the requested dpi. For example, a
                    // 200 px box at 96 dpi rendered for 300 dpi gives 625 px.
                    Bitmap b = new Bitmap((int)(renderBox.Size.Width * (dpiX / e.DpiX)), (int)(renderBox.Size.Height * (dpiY / e.DpiY)));
                    
                    b.SetResolution(dpiX, dpiY);
                    print(b);

                    // Releases the cached formatting data after rendering. The argument true
                    // selects renderBox, which print(Bitmap) drew with.
                    metaPrintMode(true);

                    return b;
                }
                catch
                {
                    return null;
                }
            }
        }
        
        /// <summary>
        /// prints the FTContainer by drawing it on the Graphics
        /// </summary>
        /// <param name="g">Graphics object to render in; null ist not ok</param>
        /// <param name="x">X coordinate in inch 1/96</param>
        /// <param name="y">Y coordinate in inch 1/96</param>
        /// <param name="printerMode">True for printing on a printer</param>
        /// <param name="recalculateOffset">True for recalculation of the position</param>
        /// <returns>-1 if sth went wrong else the rendered height of the box</returns>
        public int print(Graphics g, int x, int y, bool printerMode, bool recalculateOffset)
        {
            if (g == null) return -1;
            using (Graphics e = CreateGraphics())
            {
                try
                {
                    // The client size is converted from screen dpi to target dpi. The drawing uses
                    // _richTextBox, so its cache is released afterwards with metaPrintMode(false).
                    int height = print(g, (int)(_richTextBox.ClientRectangle.Width * g.DpiX / e.DpiX), (int)(_richTextBox.ClientRectangle.Height * g.DpiY / e.DpiY), x, y, printerMode, recalculateOffset , false);

                    metaPrintMode(false);
                    return height;
                }
                catch
                {
                    return -1;
                }
            }
        }


        /// <summary>
        /// resizes the overall box without resizing the rtf content and links
        /// </summary>
        /// <param name="width">width in dpi 96 => 1/96 = 1 inch</param>
        /// <param name="height">height in dpi 96 => 1/96 = 1 inch</param>
        public void resizeBox(int width, int height)
        {
            try
            {                
                // Becomes the new baseline for zoom(); the RTF content is not rescaled here.
                Size = renderBox.Size = new Size(width, height);
                originalSize = new Size(width, height);
            }
            catch
            {
                Size = renderBox.Size = originalSize;
            }
        }

        /// <summary>
        /// moves the overall box without resizing the rtf content and links
        /// </summary>
        /// <param name="x">x-coordinate</param>
        /// <param name="y">y-coordinate</param>
        public void move(int x, int y)
        {
            try
            {                
                Location = new Point(x, y);                
            }
            catch
            {
                Location = new Point(0, 0);
            }
        }


        /// <summary>
        /// Adds up the vertical distance between the starts of consecutive lines, so the last
        /// line's own height is never counted. With a single line the result is 0.
        /// </summary>
        private void calculateTextHeight()
        {
            realLines = _richTextBox.GetLineFromCharIndex(_richTextBox.TextLength);
            originalTextHeight = 0; 
            for (int i = 0; i < realLines; i++)
            {
                originalTextHeight += _richTextBox.GetPositionFromCharIndex(_richTextBox.GetFirstCharIndexFromLine(i + 1)).Y - _richTextBox.GetPositionFromCharIndex(_richTextBox.GetFirstCharIndexFromLine(i)).Y;
            }
            _richTextBox.textHeight = renderBox.textHeight = originalTextHeight;            
        }

        private int print(Bitmap bmp)
        {
            using (Graphics g = System.Drawing.Graphics.FromImage(bmp))
            {
                try
                {
                    // Uses renderBox, the non-transparent instance, for bitmap output.
                    int height = print(g, bmp.Width, bmp.Height, false, false,true);                
                    return height;
                }
                catch
                {
                    return -1;
                }
            }
        }


        private int print(Graphics g, int width, int height, bool printerMode, bool recalculateOffset , bool renderBoxPrint)
        {
            if (g == null) return -1;
            return print(g, width, height, 0, 0, printerMode, recalculateOffset , renderBoxPrint);
        }



        /// <summary>
        /// Renders the FTBox 
        /// </summary>
        /// <param name="g">Graphics to render in</param>
        /// <param name="width">width in dpi 96 => 1/96 = 1 inch</param>
        /// <param name="height">height in dpi 96 => 1/96 = 1 inch</param>
        /// <param name="x">x-coordinate in dpi 96 => 1/96 = 1 inch</param>
        /// <param name="y">y-coordinate in dpi 96 => 1/96 = 1 inch</param>
        /// <param name="printerMode">True for printing on a printer</param>
        /// <param name="recalculateOffset">True for recalculation of the position</param>
        /// <returns>-1 if sth went wrong else the rendered height of the box</returns>
        private int print(Graphics g, int width, int height, int x, int y, bool printerMode, bool recalculateOffset,bool renderBoxPrint)
        {
            if (g == null) return -1;

            int height2 ;
            if (renderBoxPrint)
            {
                height2 = renderBox.print(g, width, height, x, y, printerMode, recalculateOffset);
            }
            else {
                height2 = _richTextBox.print(g, width, height, x, y, printerMode, recalculateOffset);
            }

            if (drawFrames)
            {
                var r = new Rectangle();
                r.X = x;
                r.Y = y;
                // In printer mode the frame is taken from the zoomed logical size, because
                // ClientRectangle is measured in screen pixels.
                r.Width = (printerMode ? (int)(originalSize.Width * zoomFactor) : ClientRectangle.Width) - 1;
                r.Height = (printerMode ? (int)(originalSize.Height * zoomFactor) : ClientRectangle.Height) - 1;
                g.DrawRectangle(Pens.Black, r);
            }
                        
            return height2;
        }

        private void metaPrintMode(bool renderBoxPrint)
        {
            if (renderBoxPrint)
            {
                renderBox.metaPrintMode();
            }
            else
            {
                _richTextBox.metaPrintMode();
            }
        }


        public Bitmap cachedPrintImage = null;
        private double lastZoomFactor = 0;
        private bool lastPrint = true;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// UserControl Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._richTextBox = new _FTPreviewer();
            this.SuspendLayout();
            // 
            // _richTextBox
            // 
            this._richTextBox.BackColor = System.Drawing.Color.White;
            this._richTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._richTextBox.Cursor = System.Windows.Forms.Cursors.Arrow;
            this._richTextBox.DetectUrls = false;
            this._richTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._richTextBox.DrawRectangles = true;
            this._richTextBox.Location = new System.Drawing.Point(0, 0);
            this._richTextBox.Name = "_richTextBox";
            this._richTextBox.Size = new System.Drawing.Size(150, 150);
            this._richTextBox.TabIndex = 0;
            this._richTextBox.Text = "";
            this._richTextBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.onMouseClicked);
            this._richTextBox.TextChanged += new System.EventHandler(this.textChanged);
            this._richTextBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.onMouseMove);
            // 
            // FTPreviewer
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this._richTextBox);
            this.Name = "FTPreviewer";
            this.SizeChanged += new System.EventHandler(this.onSizeChanged);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Static, because FTRichTextBox.UseRtfDll is a static that CreateParams reads while the
        /// control is being created.
        /// </summary>
        private static object lockingObject = new object();

        /// <summary>
        /// if another Height should be used calculated from Lines in Rtf-File
        /// </summary>
        private int newTextHeight = 0;
        /// <summary>
        /// if another Height should be used calculated from Lines in Rtf-File
        /// </summary>
        private int originalTextHeight = 0;
        
        public int counter = 0;

        /// <summary>
        /// factor for Rectangles
        /// </summary>
        public double zoomFactor = 1;

        private _FTPreviewer renderBox = null;

        private int realLines = 0;

        /// <summary>
        /// initializes component
        /// </summary>
        public FTPreviewer(bool _useRtfDll)
        {
            renderBox = new _FTPreviewer(false);
            lock (lockingObject)
            {
                // This must be set before InitializeComponent, because the window class is chosen
                // when the handle is created. The lock keeps another instance from changing it in
                // between.
                FTRichTextBox.UseRtfDll = _useRtfDll;
                // initializes the toplevel control the intern rtb is in this
                InitializeComponent();
            }
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);  // make control transparent
            BackColor = Color.Transparent;                               // make control transparent
            addLinks();
            _richTextBox.ScrollBars = RichTextBoxScrollBars.None;
            originalSize = new Size(Size.Width, Size.Height);
            EditMode = false;
            this._useRtfDll = _useRtfDll;
        }

        /// <summary>
        /// gives back the text
        /// </summary>
        /// <returns>text as string</returns>
        public override string ToString()
        {
            return _richTextBox.Text;
        }
    }
}
