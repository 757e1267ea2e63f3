namespace FTPDFlib
{
	/// <summary>Contains all information about a pdf document and provides methods to add pages and content to the pdf.</summary>
	public class FTPdfDoc
	{
		/// <summary>Returns or sets the current transformation matrix.</summary>
		public PdfSharp.Drawing.XMatrix CurrentMatrix
		{
			get { return m_CurrentMatrix; }
			set { m_CurrentMatrix = value; }
		}

		public PdfSharp.Drawing.XFont CurrentFont
		{
			get
			{
				if (currentFont == null)
				{
					currentFont = MakeDefaultFont();
				}
				return currentFont;
			}
			set { currentFont = value; }
		}


		public PdfSharp.Drawing.XFont CurrentLinkFont
		{
			get
			{
				if (currentLinkFont == null)
				{
					currentLinkFont = MakeDefaultFont();
				}
				return currentLinkFont;
			}
			set { currentLinkFont = value; }
		}

		public PdfSharp.Drawing.XSolidBrush CurrentBrush
		{
			get
			{
				if (currentBrush == null)
				{
					currentBrush = new PdfSharp.Drawing.XSolidBrush(PdfSharp.Drawing.XColors.White);
				}
				// A transparent fill returns null, and drawing calls then fill nothing.
				return currentBrush.Color == PdfSharp.Drawing.XColors.Transparent ? null : currentBrush;
			}
			set { currentBrush = value; }
		}

		public PdfSharp.Drawing.XSolidBrush CurrentLinkBrush
		{
			get
			{
				if (currentLinkBrush == null)
				{
					// The link brush starts as a copy of the current fill colour.
					currentLinkBrush = new PdfSharp.Drawing.XSolidBrush(CurrentBrush.Color);
				}
				return currentLinkBrush.Color == PdfSharp.Drawing.XColors.Transparent ? null : currentLinkBrush;
			}
			set { currentLinkBrush = value; }
		}

		public PdfSharp.Drawing.XPen CurrentPen
		{
			get
			{
				if (currentPen == null)
				{
					currentPen = new PdfSharp.Drawing.XPen(PdfSharp.Drawing.XColors.Black);
				}
				return currentPen;
			}
			set { currentPen = value; }
		}

		/// <summary>Returns the number of pages.</summary>
		public int PageCount
		{
			// Without an inner document this reports 0 pages.
			get { return pdfSharpDoc?.PageCount ?? 0; }
		}
		

		/// <summary>Returns the width of the current page in points.</summary>
		public double CurrentPageWidth
		{
			// -1 means no page has been added yet.
			get { return currentPage?.Width.Point ?? -1; }
		}

		/// <summary>Returns the height of the current page in points.</summary>
		public double CurrentPageHeight
		{
			// -1 means no page has been added yet.
			get { return currentPage?.Height.Point ?? -1; }
		}

		/// <summary>Gets or sets the dpi of the pdf document.</summary>
		public double OldDPI
		{
			get { return oldDPI; }
			set
            {
				// A DPI of zero falls back to 1. The DPI divides every coordinate conversion, so 1
				// means 72 pt per unit.
				if (value != 0.0 && System.Math.Abs(value) >= double.Epsilon)
                {
					oldDPI = value;
                }
				else
                {
					oldDPI = 1.0;
                }
            }
		}


		/** \brief The inner pdf document object. */
		private PdfSharp.Pdf.PdfDocument pdfSharpDoc = null;

		/** \brief The page which objects are currently drawn on. */
		private PdfSharp.Pdf.PdfPage currentPage = null;

		/** \brief The dpi of the document*/
		private double oldDPI = 300.0;
		
		/** \brief Whether added pages get bookmarks */
		private bool createBookmarks = true;
		
		/** \brief Use link font name instead of general font name in documents */
		private bool useLinkFontName = false;

		/** \brief Use link font size instead of general font size in documents */
		private bool useLinkFontSize = false;

		/** \brief Use link bold instead of general bold in documents */
		private bool useLinkFontBold = false;
		
		/** \brief Use link italic instead of general italic in documents*/
		private bool useLinkFontItalic = false;

		/** \brief Use link underline instead of general underline in documents*/
		private bool useLinkFontUnderline = false;

		/** \brief Use link strikeout instead of general strikeout in documents*/
		private bool useLinkFontStrikeout = false;
		
		/** \brief Use link fill color instead of general fill color in documents */
		private bool useLinkFillColor = false;

		/** \brief Currently used pen for path alterations. */
		private PdfSharp.Drawing.XPen currentPen;

		/** \brief Currently used brush for fill color alterations */
		private PdfSharp.Drawing.XSolidBrush currentBrush;

		/** \brief Currently used brush for link fill color alterations */
		private PdfSharp.Drawing.XSolidBrush currentLinkBrush;

		/** \brief Currently used font for text alterations. */
		private PdfSharp.Drawing.XFont currentFont;

		/** \brief Currently used font for link text alterations */
		private PdfSharp.Drawing.XFont currentLinkFont;

		/** \brief Bookmarks by their title */
		private System.Collections.Generic.Dictionary<string, PdfSharp.Pdf.PdfOutline> pages = new System.Collections.Generic.Dictionary<string, PdfSharp.Pdf.PdfOutline>();

		/// <summary>A collection that holds all graphic contexts (one for each pdf page).
		/// We have to do this because PDFSharp always dispose the affected graphics during DrawXXX.</summary>
		private readonly System.Collections.Generic.Dictionary<PdfSharp.Pdf.PdfPage, PdfSharp.Drawing.XGraphics> graphicsContexts =
		  new System.Collections.Generic.Dictionary<PdfSharp.Pdf.PdfPage, PdfSharp.Drawing.XGraphics>();

		/// <summary>Currently used transformation matrix.</summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private PdfSharp.Drawing.XMatrix m_CurrentMatrix = new PdfSharp.Drawing.XMatrix();

		private readonly double defaultHeight;

		private readonly double defaultWidth;


		/// <summary>Create a new instance of an FTPdfDoc object.</summary>
		/// <param name="heightInCm">The height in centimeters.</param>
		/// <param name="widthInCm">The width in centimeters.</param>
		/// <param name="creator">Name of the application that is creating the pdf.</param>
		/// <param name="title">The documents title.</param>
		/// <param name="create_bookmarks">Whether added pages get bookmarks.</param>
		public FTPdfDoc(double widthInCm, double heightInCm, bool create_bookmarks, string creator, string title, string font_dir=null)
		{
			// The font resolver is global to PDFsharp and is set only once per process. font_dir
			// from later instances is ignored.
			if (!isFontResolverSet)
			{
				// This runs before any check, so the global resolver is set even when the page
				// size below throws.
				PdfSharp.Fonts.GlobalFontSettings.FontResolver = new FontResolver(font_dir);
				isFontResolverSet = true;
			}

			if (heightInCm <= 0.0)
			{
				throw new System.ArgumentOutOfRangeException("heightInCm", "Value must be greater than 0.");
			}

			if (widthInCm <= 0.0)
			{
				throw new System.ArgumentOutOfRangeException("widthInCm", "Value must be greater than 0.");
			}

			pdfSharpDoc = new PdfSharp.Pdf.PdfDocument();
			// Content streams are compressed, which makes the saved file smaller.
			pdfSharpDoc.Options.CompressContentStreams = true;

			if (!string.IsNullOrEmpty(title))
			{
				SetTitle(title);
			}

			if (!string.IsNullOrEmpty(creator))
			{
				SetCreator(creator);
			}

			defaultHeight = heightInCm;
			defaultWidth = widthInCm;

			createBookmarks = create_bookmarks;
		}


		/// <summary>Save current document to given path.</summary>
		/// <param name="filename">The name of the pdf file.</param>
		/// <param name="openAfterSave">Whether or not to open pdf file after saving.</param>
		public bool Save(string filename, bool openAfterSave)
		{
			// A missing inner document throws here, while the other setters return false.
			if (pdfSharpDoc == null)
			{
				throw new System.NullReferenceException("No inner pdf sharp pdfDocument.");
			}

			try
			{
				pdfSharpDoc.Save(filename);
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.Trace.TraceError("Method: Save() - Exception thrown on pdfSharpDoc.Save(filename); Exception: " + ex.ToString());
				return false;
			}

			if (openAfterSave)
			{
				// The saved file is opened with its default shell handler.
				System.Diagnostics.Process.Start(filename);
			}

			return true;
		}

		/// <summary>Add a new page to the pdf document.</summary>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool AddPage(string[] title_tree = null)
		{
			// Pages without a size use the size given to the constructor.
			return AddPage(defaultWidth, defaultHeight, title_tree);
		}
		
		/// <summary>Add a new page to the pdf document.</summary>
		/// <param name="widthInCm">The width in centimeters.</param>
		/// <param name="heightInCm">The height in centimeters.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool AddPage(double widthInCm, double heightInCm, string[] title_tree = null)
		{
			if (pdfSharpDoc == null)
			{
				return false;
			}
			if (heightInCm <= 0.0)
			{
				throw new System.ArgumentOutOfRangeException("heightInCm", "Value must be greater than 0.");
			}

			if (widthInCm <= 0.0)
			{
				throw new System.ArgumentOutOfRangeException("widthInCm", "Value must be greater than 0.");
			}

			// The new page becomes the target of all later drawing. Pages added before it can no
			// longer be drawn on.
			currentPage = pdfSharpDoc.AddPage();
			currentPage.Height = new PdfSharp.Drawing.XUnit(heightInCm, PdfSharp.Drawing.XGraphicsUnit.Centimeter);
			currentPage.Width = new PdfSharp.Drawing.XUnit(widthInCm, PdfSharp.Drawing.XGraphicsUnit.Centimeter);

			// The bookmark points to the page just added.
			if(createBookmarks)
				AddBookmark(title_tree);

			return true;
		}

		/// <summary>Set the author of the pdf.</summary>
		/// <param name="author">Documents author name.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool SetAuthor(string author)
		{
			if (pdfSharpDoc == null)
			{
				return false;
			}

			pdfSharpDoc.Info.Author = author;

			return true;
		}


		/// <summary>Set the creator of the pdf. This method will be called in the simple constructor.</summary>
		/// <param name="creator">Creator of the pdf.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool SetCreator(string creator)
		{
			if (pdfSharpDoc == null)
			{
				return false;
			}

			pdfSharpDoc.Info.Creator = creator;

			return true;
		}


		/// <summary>Set the keywords of the pdf.</summary>
		/// <param name="keywords">Documents keywords.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool SetKeywords(string keywords)
		{
			if (pdfSharpDoc == null)
			{
				return false;
			}

			pdfSharpDoc.Info.Keywords = keywords;

			return true;
		}

		
		/// <summary>Set the subject of the pdf.</summary>
		/// <param name="subject">The documents subject.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool SetSubject(string subject)
		{
			if (pdfSharpDoc == null)
			{
				return false;
			}

			pdfSharpDoc.Info.Subject = subject;

			return true;
		}


		/// <summary>Set the title of the pdf. This method will be called in the simple constructor.</summary>
		/// <param name="title">The documents title.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool SetTitle(string title)
		{
			if (pdfSharpDoc == null)
			{
				return false;
			}

			pdfSharpDoc.Info.Title = title;

			return true;
		}


		/// <summary>Set the creationdate of the pdf.</summary>
		/// <param name="date">The documents creationdate.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool SetCreationDate(System.DateTime date)
		{
			if (pdfSharpDoc == null)
			{
				return false;
			}

			pdfSharpDoc.Info.CreationDate = date;

			return true;
		}


		/// <summary>Set the creationdate of the pdf.</summary>
		/// <param name="date">The documents creationdate.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool SetCreationDate(double date)
		{
			if (pdfSharpDoc == null)
			{
				return false;
			}
			try
			{
				// The double is read as an OLE Automation date. Values outside its range give
				// false.
				pdfSharpDoc.Info.CreationDate = System.DateTime.FromOADate(date);
			}
			catch
			{
				return false;
			}

			return true;
		}


		/// <summary>
		/// Set the stroke color
		/// </summary>
		/// <param name="r">red value byte</param>
		/// <param name="g">green value byte</param>
		/// <param name="b">blue value byte</param>
		/// <param name="a">alpha value double</param>
		public void SetStrokeColor(byte r, byte g, byte b, double a)
		{
			try
			{
				var color = CreateColor(r, g, b, a);
				CurrentPen.Color = color;
			}
			catch
			{
				throw;
			}
		}


		/// <summary>
		/// Set the stroke color
		/// </summary>
		/// <param name="r">red value double</param>
		/// <param name="g">green value double</param>
		/// <param name="b">blue value double</param>
		/// <param name="a">alpha value double</param>
		public void SetStrokeColor(double r, double g, double b, double a)
		{
			try
			{ 
				var color = CreateColor(r, g, b, a);
				CurrentPen.Color = color;
			}
			catch
			{
				throw;
			}
		}


		/// <summary>
		/// Set the stroke color
		/// </summary>
		/// <param name="color">System.Drawing.Color</param>
		public void SetStrokeColor(System.Drawing.Color color)
		{
			CurrentPen.Color = PdfSharp.Drawing.XColor.FromArgb(color.ToArgb());
		}

		
		/// <summary>
		/// Set the fill color
		/// </summary>
		/// <param name="r">red value byte</param>
		/// <param name="g">green value byte</param>
		/// <param name="b">blue value byte</param>
		/// <param name="a">alpha value double</param>
		public void SetFillColor(byte r, byte g, byte b, double a)
		{
			SetFillColor(r, g, b, a, false);
		}


		/// <summary>
		/// Set the fill color
		/// </summary>
		/// <param name="r">red value byte</param>
		/// <param name="g">green value byte</param>
		/// <param name="b">blue value byte</param>
		/// <param name="a">alpha value double</param>
		/// <param name="useForLink">set fill color for links</param>
		public void SetFillColor(byte r, byte g, byte b, double a, bool useForLink)
		{
			// For links, a negative alpha turns the link fill colour off, so link text goes back
			// to the general brush.
			if (useForLink && a < 0.0)
			{
				useLinkFillColor = false;
				return;
			}
			try
			{
				var color = CreateColor(r, g, b, a);
				SetFillColor(System.Drawing.Color.FromArgb((int)(color.A * 255), color.R, color.G, color.B), useForLink);
			}
			catch
			{
				throw;
			}
		}


		/// <summary>
		/// Set the fill color
		/// </summary>
		/// <param name="r">red value double</param>
		/// <param name="g">green value double</param>
		/// <param name="b">blue value double</param>
		/// <param name="a">alpha value double</param>
		public void SetFillColor(double r, double g, double b, double a)
		{
			SetFillColor(r, g, b, a, false);
		}


		/// <summary>
		/// Set the fill color
		/// </summary>
		/// <param name="r">red value double</param>
		/// <param name="g">green value double</param>
		/// <param name="b">blue value double</param>
		/// <param name="a">alpha value double</param>
		/// <param name="useForLink">sets fill color for links</param>
		public void SetFillColor(double r, double g, double b, double a, bool useForLink)
		{
			// Any negative part turns the link fill colour off in the same way, before the range
			// checks run.
			if (useForLink && (r < 0.0 || g < 0.0 || b < 0.0 || a < 0.0))
			{
				useLinkFillColor = false;
				return;
			}

			try
			{
				var color = CreateColor(r, g, b, a);
				SetFillColor(System.Drawing.Color.FromArgb((int)(color.A * 255), color.R, color.G, color.B), useForLink);
			}
			catch
			{
				throw;
			}
		}


		/// <summary>
		/// Set the fill color
		/// </summary>
		/// <param name="color">System.Drawing.Color</param>
		public void SetFillColor(System.Drawing.Color color)
		{
			SetFillColor(color, false);
		}


		/// <summary>
		/// Set the fill color
		/// </summary>
		/// <param name="color">System.Drawing.Color</param>
		/// <param name="useForLink">Sets fill color for links</param>
		public void SetFillColor(System.Drawing.Color color, bool useForLink)
		{
			SetCurrentBrushColor(color, useForLink);
		}


		/// <summary>
		/// Sets the current brush for links or geometries
		/// </summary>
		/// <param name="color">Color to set</param>
		/// <param name="useForLink">Set for links</param>
		private void SetCurrentBrushColor(System.Drawing.Color color, bool useForLink)
		{
			if (useForLink)
			{
				if (CurrentLinkBrush == null)
				{
					CurrentLinkBrush = null;
				}
				CurrentLinkBrush.Color = PdfSharp.Drawing.XColor.FromArgb(color.ToArgb());
				useLinkFillColor = true;
			}
			else
			{
				if (CurrentBrush == null)
				{
					CurrentBrush = null;
				}
				CurrentBrush.Color = PdfSharp.Drawing.XColor.FromArgb(color.ToArgb());
			}
		}


		/// <summary>
		/// Creates a new XColor object from byte r,g,b amd double a
		/// </summary>
		/// <param name="r">byte red value</param>
		/// <param name="g">byte green value</param>
		/// <param name="b">byte blue value</param>
		/// <param name="a">double alpha value</param>
		/// <returns>XColor</returns>
		private PdfSharp.Drawing.XColor CreateColor(byte r, byte g, byte b, double a)
		{
			if (a < 0.0 || a > 1.0)
			{
				throw new System.ArgumentOutOfRangeException("a", "The value can only be between 0 and 1.");
			}

			// Alpha from 0 to 1 is scaled to a byte and cut toward zero. For example, 0.5 becomes
			// 127.
			PdfSharp.Drawing.XColor color = PdfSharp.Drawing.XColor.FromArgb((int)(a * 255.0), r, g, b);
			return color;
		}


		/// <summary>
		/// Creates a new XColor object from double r,g,b amd double a
		/// </summary>
		/// <param name="r">double red value</param>
		/// <param name="g">double green value</param>
		/// <param name="b">double blue value</param>
		/// <param name="a">double alpha value</param>
		/// <returns>XColor</returns>
		private PdfSharp.Drawing.XColor CreateColor(double r, double g, double b, double a)
		{
			if (a < 0.0 || a > 1.0)
			{
				throw new System.ArgumentOutOfRangeException("a", "The value can only be between 0 and 1.");
			}

			if (r < 0.0 || r > 1.0)
			{
				throw new System.ArgumentOutOfRangeException("r", "The value can only be between 0 and 1.");
			}

			if (g < 0.0 || g > 1.0)
			{
				throw new System.ArgumentOutOfRangeException("g", "The value can only be between 0 and 1.");
			}

			if (b < 0.0 || b > 1.0)
			{
				throw new System.ArgumentOutOfRangeException("b", "The value can only be between 0 and 1.");
			}

			// Each part is scaled from 0–1 to 0–255 and cut toward zero. For example, 0.999
			// becomes 254.
			PdfSharp.Drawing.XColor color = PdfSharp.Drawing.XColor.FromArgb((int)(a * 255.0), (int)(r * 255.0), (int)(g * 255.0), (int)(b * 255.0));
			return color;
		}


		/// <summary>Sets the line dash pattern for use with subsequent method calls for plots.</summary>
		/// <param name="dashStyle">Dash pattern.</param>
		public void SetLineDash(System.Drawing.Drawing2D.DashStyle dashStyle)
		{
			System.Drawing.Drawing2D.DashStyle num = dashStyle;
			switch (num)
			{
				case System.Drawing.Drawing2D.DashStyle.Dash:
					CurrentPen.DashStyle = PdfSharp.Drawing.XDashStyle.Dash;
					break;

				case System.Drawing.Drawing2D.DashStyle.DashDot:
					CurrentPen.DashStyle = PdfSharp.Drawing.XDashStyle.DashDot;
					break;

				case System.Drawing.Drawing2D.DashStyle.DashDotDot:
					CurrentPen.DashStyle = PdfSharp.Drawing.XDashStyle.DashDotDot;
					break;

				case System.Drawing.Drawing2D.DashStyle.Dot:
					CurrentPen.DashStyle = PdfSharp.Drawing.XDashStyle.Dot;
					break;

				case System.Drawing.Drawing2D.DashStyle.Solid:
					CurrentPen.DashStyle = PdfSharp.Drawing.XDashStyle.Solid;
					break;

				// Custom and unknown styles fall back to solid.
				default:
					CurrentPen.DashStyle = PdfSharp.Drawing.XDashStyle.Solid;
					break;

			}
			// Preset styles always start at the beginning of the line.
			CurrentPen.DashOffset = 0.0;
		}


		/// <summary>Sets the line cap for use with subsequent method calls for plots.</summary>
		/// <param name="cap">Line cap.</param>
		public void SetLineCap(System.Drawing.Drawing2D.LineCap cap)
		{
			System.Drawing.Drawing2D.LineCap num = cap;
			switch (num)
			{
				case System.Drawing.Drawing2D.LineCap.Flat:
					CurrentPen.LineCap = PdfSharp.Drawing.XLineCap.Flat;
					break;

				case System.Drawing.Drawing2D.LineCap.Round:
					CurrentPen.LineCap = PdfSharp.Drawing.XLineCap.Round;
					break;

				case System.Drawing.Drawing2D.LineCap.Square:
					CurrentPen.LineCap = PdfSharp.Drawing.XLineCap.Square;
					break;

				default:
					CurrentPen.LineCap = PdfSharp.Drawing.XLineCap.Flat;
					break;

			}
		}


		/// <summary>Sets the line join style for use with subsequent method calls for plots.</summary>
		/// <param name="join">Line join.</param>
		public void SetLineJoin(System.Drawing.Drawing2D.LineJoin join)
		{
			System.Drawing.Drawing2D.LineJoin num = join;
			switch (num)
			{
				case System.Drawing.Drawing2D.LineJoin.Miter:
				case System.Drawing.Drawing2D.LineJoin.MiterClipped:
					CurrentPen.LineJoin = PdfSharp.Drawing.XLineJoin.Miter;
					break;

				case System.Drawing.Drawing2D.LineJoin.Round:
					CurrentPen.LineJoin = PdfSharp.Drawing.XLineJoin.Round;
					break;

				case System.Drawing.Drawing2D.LineJoin.Bevel:
					CurrentPen.LineJoin = PdfSharp.Drawing.XLineJoin.Bevel;
					break;

				// Other join values leave the pen's join unchanged.
				default:
					break;

			}
		}


		/// <summary>Sets the custom dash pattern for use with subsequent method calls for plots.</summary>
		/// <param name="dash">Dash values.</param>
		/// <param name="offset">Offset from start of line where to start the dash pattern.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool SetCustomLineDash(double[] dash, double offset)
		{
			// A zero pen width would make the division below infinite, so the custom dash is
			// refused and the pen is left unchanged.
			if (CurrentPen.Width == 0.0)
			{
				return false;
			}

			CurrentPen.DashStyle = PdfSharp.Drawing.XDashStyle.Custom;
			double[] pattern = new double[dash.Length];

			int i = 0;
			foreach (double d in dash)
			{
				// PDFsharp reads dash lengths as multiples of the pen width, so each length is
				// divided by it. For example, at width 2 a dash of 6 becomes 3.
				pattern[i] = d / CurrentPen.Width;
				i++;
			}

			CurrentPen.DashPattern = pattern;
			CurrentPen.DashOffset = offset;

			return true;
		}


		/// <summary>Sets a custom line dash pattern for the drawing of lines.</summary>
		/// <param name="dashStyle">Pattern like [28 7 7 7 7 7 7 7] 63.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool SetCustomLineDash(string dashStyle)
		{
			if (CurrentPen.Width == 0.0)
			{
				return false;
			}

			CurrentPen.DashStyle = PdfSharp.Drawing.XDashStyle.Custom;

			// Only the text between the brackets and the text after "] " are read. Anything before
			// the opening bracket is ignored.
			System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("\\[(?<pat>.*)\\] (?<offset>.*)", System.Text.RegularExpressions.RegexOptions.Singleline);

			System.Text.RegularExpressions.Match m = regex.Match(dashStyle);

			string pattern = m.Success ? m.Groups["pat"].Value : "";
			if (!m.Success)
			{
				return false;
			}
			else if (pattern == "")
			{
				SetLineDash(System.Drawing.Drawing2D.DashStyle.Solid);
			}
			else
			{
				string[] splits = pattern.Split(new char[] { ' ' });
				double[] strlens = new double[splits.Length];

				for (int i = 0; i < strlens.Length; i++)
				{
					// The same rule applies here: parts are parsed with the invariant culture and
					// divided by the pen width. For "[28 7] 63" at width 7, the pattern becomes 4,
					// 1.
					strlens[i] = System.Double.Parse(splits[i], System.Globalization.CultureInfo.InvariantCulture) / CurrentPen.Width;
				}

				CurrentPen.DashPattern = strlens;
				// The offset is taken as given and is not scaled by the pen width.
				CurrentPen.DashOffset = System.Double.Parse(m.Groups["offset"].Value, System.Globalization.CultureInfo.InvariantCulture);
			}

			return true;
		}


		/// <summary>Sets the line width for use with subsequent method calls for plots.</summary>
		/// <param name="width">Line width.</param>
		public void SetLineWidth(double width)
		{
			// Convert from units of 1/OldDPI inch to the unit of pdf files, which is 1/72 inch.
			width = width * 72.0 / OldDPI;
			// Widths that are close to zero are set to exactly 0.
			if (System.Math.Abs(width) < double.Epsilon)
			{
				CurrentPen.Width = 0.0;
			}
			else
			{
				CurrentPen.Width = width;
			}
		}

		/// <summary>Returns a graphic context for currently active pdf page.</summary>
		/// <param name="gs">State to be saved in order to allow PDFSharp to dispose the returned graphics.</param>
		/// <returns>Handle to the newly create or the already existing XGraphics object for the current pdf page.</returns>
		private PdfSharp.Drawing.XGraphics getXGraphics(out PdfSharp.Drawing.XGraphicsState gs)
		{
			PdfSharp.Drawing.XGraphics result;
			// Each page keeps one XGraphics for its whole life, so later calls keep drawing into
			// the same content stream instead of opening a new one.
			if (!graphicsContexts.TryGetValue(currentPage, out result))
			{
				result = PdfSharp.Drawing.XGraphics.FromPdfPage(currentPage);
				graphicsContexts.Add(currentPage, result);
			}

			// The state is saved before CurrentMatrix is applied. The caller must pass gs to
			// Restore, or the matrix would pile up on every later call.
			gs = result.Save();
			result.MultiplyTransform(CurrentMatrix);

			return result;
		}

		/// <summary>Draw a line.</summary>
		/// <param name="x1">Starting x value.</param>
		/// <param name="y1">Starting y value.</param>
		/// <param name="x2">End x value.</param>
		/// <param name="y2">End y value.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool DrawLine(double x1, double y1, double x2, double y2)
		{
			if (currentPage == null)
			{
				return false;
			}

			// At 300 DPI, 600 units become 144 pt.
			x1 *= 72.0 / OldDPI;
			x2 *= 72.0 / OldDPI;
			y1 *= 72.0 / OldDPI;
			y2 *= 72.0 / OldDPI;

			PdfSharp.Drawing.XGraphicsState gs;
			PdfSharp.Drawing.XGraphics gr = getXGraphics(out gs);
			try
			{
				gr.DrawLine(CurrentPen, x1, y1, x2, y2);
			}
			finally
			{
				gr.Restore(gs);
			}

			return true;
		}


		/// <summary>Draws a polyline.</summary>
		/// <param name="points">Points to be connected by lines.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool DrawPolyline(double[] points)
		{
			if (currentPage == null)
			{
				return false;
			}

			if (points == null)
			{
				throw new System.ArgumentNullException("points");
			}

			// At least two points are needed. An odd count would leave an x with no matching y.
			if (points.Length % 2 != 0 || points.Length < 4)
			{
				throw new System.ArgumentException("The number of elements has to be even and greater or equals 4", "points");
			}

			double[] points2 = new double[points.Length - 2];
			// The DrawLines overload used here takes the first point separately and the rest as a
			// flat x, y array, so the first pair is kept out of points2.
			double left = points[0] * 72.0 / OldDPI, top = points[1] * 72.0 / OldDPI;
			for (int i = 2; i < points.Length; i++)
			{
				points2[i - 2] = points[i] * 72.0 / OldDPI;
			}

			PdfSharp.Drawing.XGraphicsState gs;
			PdfSharp.Drawing.XGraphics graph = getXGraphics(out gs);
			try
			{
				graph.DrawLines(CurrentPen, left, top, points2);
			}
			finally
			{
				graph.Restore(gs);
			}

			return true;
		}


		/// <summary>Draws a polygon.</summary>
		/// <param name="points">Points to be connected by lines.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool DrawPolygon(double[] points)
		{
			if (currentPage == null)
			{
				return false;
			}

			if (points == null)
			{
				throw new System.ArgumentNullException("points");
			}

			if (points.Length % 2 != 0 || points.Length < 4)
			{
				throw new System.ArgumentException("The number of elements has to be even and greater or equals 4", "points");
			}

			// Pairs are turned into points after the same 72 / OldDPI scaling. Alternate fill
			// means areas where the polygon overlaps itself are left unfilled.
			PdfSharp.Drawing.XPoint[] points2 = new PdfSharp.Drawing.XPoint[points.Length / 2];
			int j = 0;
			for (int i = 0; i < points.Length; i += 2)
			{
				points2[j] = new PdfSharp.Drawing.XPoint(points[i] * 72.0 / OldDPI, points[i + 1] * 72.0 / OldDPI);
				j++;
			}

			PdfSharp.Drawing.XGraphicsState gs;
			PdfSharp.Drawing.XGraphics graph = getXGraphics(out gs);
			try
			{
				// CurrentBrush is null when the fill colour is transparent, and then the polygon
				// is only outlined.
				graph.DrawPolygon(CurrentPen, CurrentBrush, points2, PdfSharp.Drawing.XFillMode.Alternate);
			}
			finally
			{
				graph.Restore(gs);
			}

			return true;
		}


		/// <summary>Draws a circle.</summary>
		/// <param name="centerX">Center of circle at x-axis.</param>
		/// <param name="centerY">Center of circle at y-axis.</param>
		/// <param name="radius">Radius of circle.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool DrawCircle(double centerX, double centerY, double radius)
		{
			if (currentPage == null)
			{
				return false;
			}

			PdfSharp.Drawing.XGraphicsState gs;
			PdfSharp.Drawing.XGraphics gxf = getXGraphics(out gs);
			try
			{
				// The bounding box is the centre minus the radius, with width and height twice the
				// radius. At 300 DPI, radius 150 around (300, 300) gives a box at (36, 36) that is
				// 72 pt wide.
				gxf.DrawEllipse(CurrentPen, CurrentBrush,
					(centerX - radius) * 72.0 / OldDPI,
					(centerY - radius) * 72.0 / OldDPI,
					radius * 2 * 72.0 / OldDPI,
					radius * 2 * 72.0 / OldDPI);
			}
			finally
			{
				gxf.Restore(gs);
			}

			return true;
		}


		/// <summary>Draws an ellipse.</summary>
		/// <param name="x">First corner at x-axis.</param>
		/// <param name="y">First corner at y-axis.</param>
		/// <param name="right">Second corner at x-axis.</param>
		/// <param name="bottom">Second corner at y-axis.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool DrawEllipse(double x, double y, double right, double bottom)
		{
			if (currentPage == null)
			{
				return false;
			}

			PdfSharp.Drawing.XGraphicsState gs;
			PdfSharp.Drawing.XGraphics gxf = getXGraphics(out gs);
			try
			{
				// The width and height are right minus x and bottom minus y, so a corner given
				// left of or above the first one gives a negative size.
				gxf.DrawEllipse(CurrentPen, CurrentBrush,
					x * 72.0 / OldDPI,
					y * 72.0 / OldDPI,
					(right - x) * 72.0 / OldDPI,
					(bottom - y) * 72.0 / OldDPI);
			}
			finally
			{
				gxf.Restore(gs);
			}

			return true;
		}


		/// <summary>Draws an arc.</summary>
		/// <param name="x">First corner at x-axis.</param>
		/// <param name="y">First corner at y-axis.</param>
		/// <param name="right">Second corner at x-axis.</param>
		/// <param name="bottom">Second corner at y-axis.</param>
		/// <param name="start_ang">Starting angle in degree.</param>
		/// <param name="end_ang">Ending angle in degree.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool DrawArc(double x, double y, double right, double bottom, double start_ang, double end_ang)
		{
			if (currentPage == null)
			{
				return false;
			}

			PdfSharp.Drawing.XGraphicsState gs;
			PdfSharp.Drawing.XGraphics gxf = getXGraphics(out gs);
			try
			{
				// The rectangle is narrowed to float. Angles are passed as given, as start and end,
				// to a call that takes a start and a sweep.
				gxf.DrawArc(CurrentPen,
					new PdfSharp.Drawing.XRect(
					(float)(x * 72.0 / OldDPI),
					(float)(y * 72.0 / OldDPI),
					(float)((right - x) * 72.0 / OldDPI),
					(float)((bottom - y) * 72.0 / OldDPI)),
					start_ang, end_ang);
			}
			finally
			{
				gxf.Restore(gs);
			}

			return true;
		}

		/// <summary>Draws the given text.</summary>
		/// <param name="x">Text position x.</param>
		/// <param name="y">Text position y.</param>
		/// <param name="text">Text to draw.</param>
		/// <param name="vAlign">Vertical alignment of the text, 0=top, 1=center, 2=bottom.</param>
		/// <param name="hAlign">Horizontal alignment of the text, 0=left, 1=center, 2=right.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool DrawText(double x, double y, string text, int vAlign, int hAlign)
		{
			// The int values are cast to the enums unchecked. Unknown values reach the default
			// case and get no offset.
			return DrawText(x, y, text, (VerticalAlignment)vAlign, (HorizontalAlignment)hAlign, false, -1, null);
		}

		/// <summary>Draws the given text and uses it as link. Only pdf viewers which support links can handle this.</summary>
		/// <param name="x">Text position x.</param>
		/// <param name="y">Text position y.</param>
		/// <param name="text">Text to draw.</param>
		/// <param name="vAlign">Vertical alignment of the text, 0=top, 1=center, 2=bottom.</param>
		/// <param name="hAlign">Horizontal alignment of the text, 0=left, 1=center, 2=right.</param>
		/// <param name="useAsLink">True if should be used as a link.</param>
		/// <param name="destinationPage">Target page number, 1 based.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool DrawText(double x, double y, string text, int vAlign, int hAlign, bool useAsLink, int destinationPage)
		{
			return DrawText(x, y, text, (VerticalAlignment)vAlign, (HorizontalAlignment)hAlign, useAsLink, destinationPage, null);
		}

		/// <summary>Draws the given text.</summary>
		/// <param name="x">Text position x.</param>
		/// <param name="y">Text position y.</param>
		/// <param name="text">Text to draw.</param>
		/// <param name="vAlign">Vertical alignment of the text.</param>
		/// <param name="hAlign">Horizontal alignment of the text.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool DrawText(double x, double y, string text, VerticalAlignment vAlign, HorizontalAlignment hAlign)
		{
			return DrawText(x, y, text, vAlign, hAlign, false, -1, null);
		}
		
		/// <summary>Draws the given text.</summary>
		/// <param name="x">Text position x.</param>
		/// <param name="y">Text position y.</param>
		/// <param name="text">Text to draw.</param>
		/// <param name="vAlign">Vertical alignment of the text.</param>
		/// <param name="hAlign">Horizontal alignment of the text.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool DrawText(double x, double y, string text, VerticalAlignment vAlign, HorizontalAlignment hAlign, bool useAsLink, int destinationPage, string external_link = null)
		{
			x *= 72.0 / OldDPI;
			y *= 72.0 / OldDPI;

			PdfSharp.Drawing.XFont font = useAsLink ? CurrentLinkFont : CurrentFont;
			PdfSharp.Drawing.XRect rect = new PdfSharp.Drawing.XRect();
			double origY = y;
			double maxWidth = 0;

			{
				var xfontStyle = font.Style;
				// This cast relies on XFontStyleEx and System.Drawing.FontStyle using the same bit
				// values for bold, italic, underline and strikeout.
				var gdistyle = (System.Drawing.FontStyle)xfontStyle;
				var system_font = new System.Drawing.Font(font.FontFamily.Name, (float)font.Size, gdistyle);
				// The GDI font handle from ToHfont is an unmanaged object. The guard deletes it
				// when the block ends, even if the glyph check throws.
				using (var raii_guard = new RaiiGuard<nint>(
					system_font.ToHfont(),
					handle =>
					{
						Interop.DeleteObject(handle);
					}
					))
				{
					// This is a trick to display characters that are missing in the font we want that would usually be shown as an empty square
					if (!Interop.FontHasAllGlyphs(text, raii_guard.Value))
					{
						// The fallback keeps the size and style of the wanted font, so the layout
						// changes only by glyph widths.
						var fallback_font = GetFallbackFont(text, font);
						if (fallback_font != null)
						{
							font = fallback_font;
						}
					}
				}
			}

			PdfSharp.Drawing.XGraphics gr;
			if (currentPage == null)
			{
				return false;
			}

			if (!graphicsContexts.TryGetValue(currentPage, out gr))
			{
				gr = PdfSharp.Drawing.XGraphics.FromPdfPage(currentPage);
				graphicsContexts.Add(currentPage, gr);
			}

			try
			{
				// Lines are split only on "\r\n". A single "\n" stays inside the line and is
				// passed on to DrawString.
				var lines = text.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);
				foreach (var line in lines)
				{
					// Each line is moved down by the height of the line drawn before it. rect
					// starts empty, so the first line sits at the given y.
					y += rect.Height;
					// destinationPage is passed as -1 so single lines never make their own links.
					// The one link area is built after the loop.
					if (!DrawTextSingleLine(gr, x, y, line, font, vAlign, hAlign, useAsLink, -1, out rect))
					{
						return false;
					}

					if (rect.Width > maxWidth) { maxWidth = rect.Width; }
				}

				if (useAsLink)
				{
					// The link area takes its X, Y and height from the last line and its width
					// from the widest line.
					rect = new PdfSharp.Drawing.XRect(rect.X, rect.Y, maxWidth, rect.Height);
					// Annotation rectangles are in default page space, so the world rectangle is
					// mapped through the page transform first.
					rect = gr.Transformer.WorldToDefaultPage(rect);
					if (external_link != null)
					{
						try
						{
							var upper = external_link.ToUpper();
							// Only these prefixes, in any letter case, become web links. Any other
							// text is tried as a file path.
							if (upper.StartsWith("HTTP:") || upper.StartsWith("HTTPS:") || upper.StartsWith("WWW:"))
							{
								currentPage.AddWebLink(new PdfSharp.Pdf.PdfRectangle(rect), external_link);
								return true;
							}

							try
							{
								// GetFullPath throws on a malformed path, and that exception is
								// swallowed below. Such a link is then dropped and the method
								// returns false, even though the text is already drawn.
								if (System.IO.Path.GetFullPath(external_link) != null)
								{
									currentPage.AddFileLink(new PdfSharp.Pdf.PdfRectangle(rect), external_link);
									return true;
								}
							}
							catch
							{

							}

							return false;
						}
						catch { }
					}

					// Page links are added only for a page number of 1 or more, so 0 and -1 mean
					// no page target.
					if (destinationPage > 0)
					{
						currentPage.AddDocumentLink(new PdfSharp.Pdf.PdfRectangle(rect), destinationPage);
					}
				}
			}
			catch
			{
			}

			return true;
		}

		/// <summary>Draws the given text to the given XGraphics.</summary>
		/// <param name="xGr">XGraphics to draw to.</param>
		/// <param name="x">Text position x.</param>
		/// <param name="y">Text position y.</param>
		/// <param name="text">Text to draw.</param>
		/// <param name="font">Font to draw text with,.</param>
		/// <param name="vAlign">Vertical alignment of the text.</param>
		/// <param name="hAlign">Horizontal alignment of the text.</param>
		/// <param name="useAsLink">True if should be used as a link.</param>
		/// <param name="destinationPage">Target page number, 1 based.</param>
		/// <param name="rect">Rectangle retrieved via MeasureString.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool DrawTextSingleLine(PdfSharp.Drawing.XGraphics xGr, double x, double y, string text, PdfSharp.Drawing.XFont font, VerticalAlignment vAlign, HorizontalAlignment hAlign, bool useAsLink, int destinationPage, out PdfSharp.Drawing.XRect rect)
		{
			rect = new PdfSharp.Drawing.XRect();

			if (currentPage == null)
			{
				return false;
			}

			// The text is measured before CurrentMatrix is applied, so the size is in the font's
			// own units.
			PdfSharp.Drawing.XSize size = xGr.MeasureString(text, font);

			PdfSharp.Drawing.XGraphicsState gs = xGr.Save();

			xGr.MultiplyTransform(CurrentMatrix);

			switch (hAlign)
			{
				case HorizontalAlignment.Left:
					// The alignment offsets are fixed fractions of the measured line height. For a
					// 20 pt line, left-aligned text moves right by 2.4 pt.
					x += size.Height * 0.12;
					break;

				case HorizontalAlignment.Center:
					x -= (size.Width / 2.0);
					break;

				case HorizontalAlignment.Right:
					x -= size.Width;
					x -= size.Height * 0.11;
					break;

				default:
					break;
			}

			switch (vAlign)
			{
				case VerticalAlignment.Top:
					// Top alignment lifts the text by 3.4% of its height. For a 20 pt line, that
					// is 0.68 pt.
					y -= 0.034 * size.Height;
					break;

				case VerticalAlignment.Center:
					y -= (size.Height / 2.0);
					// Center alignment moves up by half the height plus 6%. For a 20 pt line, that
					// is 10 + 1.2 = 11.2 pt.
					y -= size.Height * 0.06;
					break;

				case VerticalAlignment.Bottom:
					y -= size.Height;
					y -= size.Height * 0.11;
					break;

				default:
					break;
			}

			rect = new PdfSharp.Drawing.XRect(x, y, size.Width, size.Height);
			// The link brush is used only after a link fill colour was set. Until then links use
			// the general brush.
			if (useAsLink && useLinkFillColor)
			{
				xGr.DrawString(text, font, CurrentLinkBrush, rect, PdfSharp.Drawing.XStringFormats.TopLeft);
			}
			else
			{
				xGr.DrawString(text, font, CurrentBrush, rect, PdfSharp.Drawing.XStringFormats.TopLeft);
			}

			xGr.Restore(gs);

			return true;
		}

		/// <summary>Draws the image represented by the given Image object.</summary>
		/// <param name="image">Image to draw.</param>
		/// <param name="x">Image position x.</param>
		/// <param name="y">Image position y.</param>
		/// <param name="width">Desired image width.</param>
		/// <param name="height">Desired image height.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool DrawImage(System.Drawing.Image image, double x, double y, double width, double height)
		{
			if (currentPage == null || image == null)
			{
				return false;
			}

			try
			{
				// The Image is cloned so the XImage, which is disposed below, works on its own
				// copy rather than the caller's image.
				image = (System.Drawing.Image)image.Clone();
				using (PdfSharp.Drawing.XImage xImage = FromGdiPlusImage(image))
				{
					return DrawImage(xImage, x, y, width, height);
				}
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.Trace.TraceError("Exception thrown on DrawImage(Image image, double x, double y, double width, double height) using XImage.FromGdiPlusImage. Exception: " + ex.ToString());
			}

			// If the GDI+ conversion fails, the image is encoded into a stream in its own format
			// and loaded again.
			try
			{
				using (var ms = new System.IO.MemoryStream())
				{
					image.Save(ms, image.RawFormat);
					ms.Position = 0;
					using (PdfSharp.Drawing.XImage xImage = PdfSharp.Drawing.XImage.FromStream(ms))
					{
						return DrawImage(xImage, x, y, width, height);
					}
				}
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.Trace.TraceError("Exception thrown on DrawImage(Image image, double x, double y, double width, double height) using XImage.FromStream. Exception: " + ex.ToString());
			}

			return false;
		}


		/// <summary>Draws an image from the given filename.</summary>
		/// <param name="filename">Path of the image.</param>
		/// <param name="x">Image position x.</param>
		/// <param name="y">Image position y.</param>
		/// <param name="width">Desired image width.</param>
		/// <param name="height">Desired image height.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool DrawImage(string filename, double x, double y, double width, double height)
		{
			return DrawImage(filename, x, y, width, height, false);
		}


		/// <summary>Draws an image from the given filename.</summary>
		/// <param name="filename">Path of the image.</param>
		/// <param name="x">Image position x.</param>
		/// <param name="y">Image position y.</param>
		/// <param name="width">Desired image width.</param>
		/// <param name="height">Desired image height.</param>
		/// <param name="useStream">True draws the image from stream (otherwise from file using Image).</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool DrawImage(string filename, double x, double y, double width, double height, bool useStream)
		{
			if (!System.IO.File.Exists(filename))
			{
				return false;
			}

			try
			{
				if (useStream)
				{
					using (var fs = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read))
					{
						using (PdfSharp.Drawing.XImage image = PdfSharp.Drawing.XImage.FromStream(fs))
						{
							return DrawImage(image, x, y, width, height);
						}
					}
				}
				else
				{
					using (PdfSharp.Drawing.XImage image = PdfSharp.Drawing.XImage.FromFile(filename))
					{
						return DrawImage(image, x, y, width, height);
					}
				}
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.Trace.TraceError("Exception thrown on DrawImage(string filename, double x, double y, double width, double height, bool useStream). Exception: " + ex.ToString());
				return false;
			}
		}


		/// <summary>Draws the given XImage.</summary>
		/// <param name="image">Image to be drawn.</param>
		/// <param name="x">Image position x.</param>
		/// <param name="y">Image position y.</param>
		/// <param name="width">Desired image width.</param>
		/// <param name="height">Desired image height.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		private bool DrawImage(PdfSharp.Drawing.XImage image, double x, double y, double width, double height)
		{
			if (currentPage == null || image == null)
			{
				return false;
			}

			try
			{
				PdfSharp.Drawing.XGraphicsState gs;
				PdfSharp.Drawing.XGraphics gr = getXGraphics(out gs);
				try
				{
					// A target size of 1 or less in either direction means the image is drawn at
					// its pixel size. At 300 DPI, 600 pixels become 144 pt, which is 2 inches.
					if (width > 1 && height > 1)
					{
						gr.DrawImage(image, x * 72.0 / OldDPI, y * 72.0 / OldDPI, width * 72.0 / OldDPI, height * 72.0 / OldDPI);
					}
					else
					{
						gr.DrawImage(image, x * 72.0 / OldDPI, y * 72.0 / OldDPI, image.PixelWidth * 72 / OldDPI, image.PixelHeight * 72 / OldDPI);
					}
				}
				finally
				{
					gr.Restore(gs);
				}
			}
			catch (System.Exception ex)
			{
				System.Diagnostics.Trace.TraceError("Exception thrown on DrawImage(XImage image, double x, double y, double width, double height). Exception: " + ex.ToString());
				return false;
			}

			return true;
		}


		/// <summary>Draws a metafile from the given path.</summary>
		/// <param name="filename">Full path of the file to draw.</param>
		/// <param name="x">Position x.</param>
		/// <param name="y">Position y.</param>
		/// <param name="scaleX">Horizontal scale factor.</param>
		/// <param name="scaleY">Vertical scale factor.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool DrawMetafile(string filename, double x, double y, double scaleX, double scaleY)
		{
			if (currentPage == null)
			{
				return false;
			}

			if (!System.IO.File.Exists(filename))
			{
				throw new System.IO.FileNotFoundException("A file with the given name does not exist.", filename);
			}

			System.Drawing.Bitmap metafile;
			using (System.Drawing.Image m = System.Drawing.Image.FromFile(filename))
			{
				metafile = new System.Drawing.Bitmap(m);
			}
			// The size comes from the pixel count of the rendered bitmap, scaled to points and
			// then by scaleX and scaleY. At 300 DPI with scale 1, 300 pixels become 72 pt.
			double wmfWidth = metafile.Width * 72 / OldDPI * scaleX;
			double wmfHeight = metafile.Height * 72 / OldDPI * scaleY;
			metafile.SetResolution((float)OldDPI, (float)OldDPI);
			PdfSharp.Drawing.XGraphicsState gs;
			PdfSharp.Drawing.XGraphics gxf = getXGraphics(out gs);
			try
			{
				using (PdfSharp.Drawing.XImage image = FromGdiPlusImage(metafile))
				{
					// x and y are converted by 72 / OldDPI like in the other drawing methods.
					gxf.DrawImage(image, x * 72.0 / OldDPI, y * 72.0 / OldDPI, wmfWidth, wmfHeight);
				}
			}
			finally
			{
				gxf.Restore(gs);
				metafile.Dispose();
			}

			return true;
		}


		/// <summary>Sets the transformation matrix.</summary>
		/// <param name="matrix">
		/// A double array with the 9 elements of translation, scaling, shearing and rotation.
		/// <list type="table">
		/// <item>
		/// <term>[0]</term><description><em>m</em><sub>0<sub/>0<sub/></description>
		/// </item>
		/// <item>
		/// <term>[1]</term><description><em>m</em><sub>0<sub/>1<sub/></description>
		/// </item>
		/// <item>
		/// <term>[2]</term><description>Not used.</description>
		/// </item>
		/// <item>
		/// <term>[3]</term><description><em>m</em><sub>1<sub/>0<sub/></description>
		/// </item>
		/// <item>
		/// <term>[4]</term><description><em>m</em><sub>1<sub/>1<sub/></description>
		/// </item>
		/// <item>
		/// <term>[5]</term><description>Not used.</description>
		/// </item>
		/// <item>
		/// <term>[6]</term><description>Translate in x-direction.</description>
		/// </item>
		/// <item>
		/// <term>[7]</term><description>Translate in y-direction.</description>
		/// </item>
		/// <item>
		/// <term>[8]</term><description>Not used.</description>
		/// </item>
		/// </list>
		/// </param>
		public void SetTransformationMatrix(double[] matrix)
		{
			if (matrix == null)
			{
				throw new System.ArgumentNullException("matrix");
			}

			if (matrix.Length != 9)
			{
				throw new System.ArgumentException("The array has to have a length of 9.");
			}

			// Only the translation is converted from 1/OldDPI inch to points, because the scale,
			// shear and rotation parts have no unit. Entries 2, 5 and 8 are ignored. At 300 DPI, a
			// shift of 300 becomes 72 pt.
			PdfSharp.Drawing.XMatrix newMatrix = new PdfSharp.Drawing.XMatrix(matrix[0], matrix[1], matrix[3], matrix[4], matrix[6] * 72.0 / OldDPI, matrix[7] * 72.0 / OldDPI);
			CurrentMatrix = newMatrix;
		}


		/// <summary>Resets the transformation matrix to the default.</summary>
		/// <remarks>The default transformation matrix is a identity matrix.</remarks>
		public void ResetTransformationMatrix()
		{
			CurrentMatrix = new PdfSharp.Drawing.XMatrix();
		}


		/// <summary>Translate this matrix by the specified vector.</summary>
		/// <param name="x">X value of translation.</param>
		/// <param name="y">Y value of translation.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool Translate(double x, double y)
		{
			if (currentPage == null)
			{
				return false;
			}

			PdfSharp.Drawing.XGraphicsState gs;
			PdfSharp.Drawing.XGraphics gr = getXGraphics(out gs);
			try
			{
				// The translation is applied to a context that already holds CurrentMatrix, so the
				// captured Transform is the old matrix followed by this step. x and y are converted
				// from 1/OldDPI inch to points, like the translation of SetTransformationMatrix.
				gr.TranslateTransform(x * 72.0 / OldDPI, y * 72.0 / OldDPI);
				CurrentMatrix = gr.Transform;
			}
			finally
			{
				// Restore puts the page context back, so only CurrentMatrix keeps the change.
				gr.Restore(gs);
			}

			return true;
		}


		/// <summary>Scale this matrix by the specified vector.</summary>
		/// <param name="scaleX">X value of scale.</param>
		/// <param name="scaleY">Y value of scale.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool Scale(double scaleX, double scaleY)
		{
			if (currentPage == null)
			{
				return false;
			}

			PdfSharp.Drawing.XGraphicsState gs;
			PdfSharp.Drawing.XGraphics gr = getXGraphics(out gs);
			try
			{
				// Like Translate, this combines with the existing CurrentMatrix and is kept only
				// in CurrentMatrix.
				gr.ScaleTransform(scaleX, scaleY);
				CurrentMatrix = gr.Transform;
			}
			finally
			{
				gr.Restore(gs);
			}

			return true;
		}


		/// <summary>Rotate matrix clockwise.</summary>
		/// <param name="angleDegree">Rotation angle, 1 equals 1°.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool Rotate(double angleDegree)
		{
			if (currentPage == null)
			{
				return false;
			}

			PdfSharp.Drawing.XGraphicsState gs;
			PdfSharp.Drawing.XGraphics gr = getXGraphics(out gs);
			try
			{
				// Like Translate, this combines with the existing CurrentMatrix and is kept only
				// in CurrentMatrix.
				gr.RotateTransform(angleDegree);
				CurrentMatrix = gr.Transform;
			}
			finally
			{
				gr.Restore(gs);
			}

			return true;
		}

		/// <summary>Draws the given text as link, target is given page.</summary>
		/// <param name="x">Text position x.</param>
		/// <param name="y">Text position y.</param>
		/// <param name="text">Text to draw.</param>
		/// <param name="vAlign">Vertical alignment of the text, 0=top, 1=center, 2=bottom.</param>
		/// <param name="hAlign">Horizontal alignment of the text, 0=left, 1=center, 2=right.</param>
		/// <param name="destinationPage">Target page number, 1 based.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool DrawTextLink(double x, double y, string text, VerticalAlignment vAlign, HorizontalAlignment hAlign, int destinationPage, string external_link = null)
		{
			return DrawText(x, y, text, vAlign, hAlign, true, destinationPage, external_link);
		}

		/// <summary>Draws the given text as link, target is given page.</summary>
		/// <param name="x">Text position x.</param>
		/// <param name="y">Text position y.</param>
		/// <param name="text">Text to draw.</param>
		/// <param name="vAlign">Vertical alignment of the text, 0=top, 1=center, 2=bottom.</param>
		/// <param name="hAlign">Horizontal alignment of the text, 0=left, 1=center, 2=right.</param>
		/// <param name="destinationPage">Target page number, 1 based.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool DrawTextLink(double x, double y, string text, int vAlign, int hAlign, int destinationPage)
		{
			return DrawTextLink(x, y, text, (VerticalAlignment)vAlign, (HorizontalAlignment)hAlign, destinationPage, null);
		}

		/// <summary>Draws the given text as external link.</summary>
		/// <param name="x">Text position x.</param>
		/// <param name="y">Text position y.</param>
		/// <param name="text">Text to draw.</param>
		/// <param name="vAlign">Vertical alignment of the text, 0=top, 1=center, 2=bottom.</param>
		/// <param name="hAlign">Horizontal alignment of the text, 0=left, 1=center, 2=right.</param>
		/// <param name="external_link">External link.</param>
		/// <returns>True if succeeds, false otherwise.</returns>
		public bool DrawTextExternalLink(double x, double y, string text, int vAlign, int hAlign, string external_link)
		{
			// Page 0 means the link has no page target, only the external one.
			return DrawTextLink(x, y, text, (VerticalAlignment)vAlign, (HorizontalAlignment)hAlign, 0, external_link);
		}


		/// <summary>Sets the font style for use with subsequent text operations.</summary>
		/// <param name="fontname">The name of the font to use.</param>
		/// <param name="fontsize">The size of the font to use.</param>
		/// <param name="bold">Whether or not font is bold, 1 for true, 0 for false and -1 for keeping old value.</param>
		/// <param name="italic">Whether or not font is italic, 1 for true, 0 for false and -1 for keeping old value.</param>
		/// <param name="underline">Whether or not font is underlined, 1 for true, 0 for false and -1 for keeping old value.</param>
		/// <param name="strikeout">Whether or not font is striked out, 1 for true, 0 for false and -1 for keeping old value.</param>
		/// <remarks>This font is used for link text</remarks>
		public void UseLinkFont(string fontname, double fontsize, int bold, int italic, int underline, int strikeout)
		{
			UseFont(fontname, fontsize, bold, italic, underline, strikeout, true);
		}

		

		/// <summary>Add a new bookmark for each title of the given tree.</summary>
		/// <remarks>Each title becomes an outline entry nested below the previous one.</remarks>
		/// <param name="title_tree">Titles of the bookmarks, outermost first.</param>
		public void AddBookmark(string[] title_tree)
		{
			try
			{
				if (title_tree != null)
				{
					PdfSharp.Pdf.PdfOutline current = null;
					foreach (string title in title_tree)
					{
						// Entries are keyed by the full title across the whole document. A title
						// seen before reuses its bookmark, even from a later page, so the bookmark
						// keeps pointing to the first page.
						if (!pages.ContainsKey(title))
						{
							// The text after the last colon is removed from the shown name. For
							// example, "Intro:2" is shown as "Intro". A colon at position 0 keeps
							// the whole title.
							var split_index = title.LastIndexOf(':');
							var node = split_index <= 0 ? title : title.Substring(0, split_index);
							if (current == null)
								pages[title] = pdfSharpDoc.Outlines.Add(node, currentPage, true, PdfSharp.Pdf.PdfOutlineStyle.Bold, PdfSharp.Drawing.XColors.Black);
							else
								pages[title] = current.Outlines.Add(node, currentPage, true);
						}
						// The next title in the tree is nested under this one.
						current = pages[title];
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>Sets the font style for use with subsequent text operations.</summary>
		/// <param name="fontname">The name of the font to use.</param>
		/// <param name="fontsize">The size of the font to use.</param>
		/// <param name="bold">Whether or not font is bold, 1 for true, 0 for false and -1 for keeping old value.</param>
		/// <param name="italic">Whether or not font is italic, 1 for true, 0 for false and -1 for keeping old value.</param>
		/// <param name="underline">Whether or not font is underlined, 1 for true, 0 for false and -1 for keeping old value.</param>
		/// <param name="strikeout">Whether or not font is striked out, 1 for true, 0 for false and -1 for keeping old value.</param>
		public void UseFont(string fontname, double fontsize, int bold, int italic, int underline, int strikeout)
		{
			UseFont(fontname, fontsize, bold, italic, underline, strikeout, false);
		}


		/// <summary>Sets the font style for use with subsequent text operations.</summary>
		/// <param name="fontname">The name of the font to use.</param>
		/// <param name="fontsize">The size of the font to use.</param>
		/// <param name="bold">Whether or not font is bold, 1 for true, 0 for false and -1 for keeping old value.</param>
		/// <param name="italic">Whether or not font is italic, 1 for true, 0 for false and -1 for keeping old value.</param>
		/// <param name="underline">Whether or not font is underlined, 1 for true, 0 for false and -1 for keeping old value.</param>
		/// <param name="strikeout">Whether or not font is striked out, 1 for true, 0 for false and -1 for keeping old value.</param>
		/// <param name="useForLink">Sets font style to be used as link.</param>
		public void UseFont(string fontname, double fontsize, int bold, int italic, int underline, int strikeout, bool useForLink)
		{
			var useAsLink = useForLink;


			if (useAsLink)
			{
				// Every link font attribute starts as its own setting. Each -1, null or empty
				// argument then falls back to the current general font and clears its flag.
				useLinkFontName = useLinkFontSize = useLinkFontBold = useLinkFontItalic = useLinkFontUnderline = useLinkFontStrikeout = true;
				if (string.IsNullOrEmpty(fontname))
				{
					useLinkFontName = false;
					fontname = CurrentFont.FontFamily.Name;
				}
				if (fontsize < 0)
				{
					useLinkFontSize = false;
					fontsize = CurrentFont.Size;
				}
				if (bold < 0)
				{
					useLinkFontBold = false;
					bold = CurrentFont.Bold ? 1 : 0;
				}
				if (italic < 0)
				{
					useLinkFontItalic = false;
					italic = CurrentFont.Italic ? 1 : 0;
				}
				if (underline < 0)
				{
					useLinkFontUnderline = false;
					underline = CurrentFont.Underline ? 1 : 0;
				}
				if (strikeout < 0)
				{
					useLinkFontStrikeout = false;
					strikeout = CurrentFont.Strikeout ? 1 : 0;
				}
			}
			else
			{
				// For the general font, each -1 keeps the style of the current general font.
				if (bold < 0)
				{
					bold = CurrentFont.Bold ? 1 : 0;
				}
				if (italic < 0)
				{
					italic = CurrentFont.Italic ? 1 : 0;
				}
				if (underline < 0)
				{
					underline = CurrentFont.Underline ? 1 : 0;
				}
				if (strikeout < 0)
				{
					strikeout = CurrentFont.Strikeout ? 1 : 0;
				}
			}

			// Only the value 1 turns a style on; -1 has already been replaced by the old value.
			var style = PdfSharp.Drawing.XFontStyleEx.Regular;
			if (bold == 1)
			{
				style |= PdfSharp.Drawing.XFontStyleEx.Bold;
			}
			if (italic == 1)
			{
				style |= PdfSharp.Drawing.XFontStyleEx.Italic;
			}
			if (underline == 1)
			{
				style |= PdfSharp.Drawing.XFontStyleEx.Underline;
			}
			if (strikeout == 1)
			{
				style |= PdfSharp.Drawing.XFontStyleEx.Strikeout;
			}

			if (useAsLink)
			{
				CurrentLinkFont = new PdfSharp.Drawing.XFont(fontname, (float)fontsize, style, new PdfSharp.Drawing.XPdfFontOptions(PdfSharp.Pdf.PdfFontEncoding.Unicode));
			}
			else
			{
				CurrentFont = new PdfSharp.Drawing.XFont(fontname, (float)fontsize, style, new PdfSharp.Drawing.XPdfFontOptions(PdfSharp.Pdf.PdfFontEncoding.Unicode));
				// When the general font changes, the link font is rebuilt. Attributes whose flag
				// is cleared follow the new general font. For style flags, the link value is kept
				// only if it was set; otherwise the general value is used.
				var linkFontName = useLinkFontName ? currentLinkFont.FontFamily.Name : fontname;
				var linkFontSize = useLinkFontSize ? CurrentLinkFont.Size : fontsize;
				var linkStyle = PdfSharp.Drawing.XFontStyleEx.Regular;
				if (useLinkFontBold && CurrentLinkFont.Bold)
				{
					linkStyle |= PdfSharp.Drawing.XFontStyleEx.Bold;
				}
				else if (bold == 1)
				{
					linkStyle |= PdfSharp.Drawing.XFontStyleEx.Bold;
				}
				if (useLinkFontItalic && CurrentLinkFont.Italic)
				{
					linkStyle |= PdfSharp.Drawing.XFontStyleEx.Italic;
				}
				else if (italic == 1)
				{
					linkStyle |= PdfSharp.Drawing.XFontStyleEx.Italic;
				}
				if (useLinkFontUnderline && CurrentLinkFont.Underline)
				{
					linkStyle |= PdfSharp.Drawing.XFontStyleEx.Underline;
				}
				else if (underline == 1)
				{
					linkStyle |= PdfSharp.Drawing.XFontStyleEx.Underline;
				}
				if (useLinkFontStrikeout && CurrentLinkFont.Strikeout)
				{
					linkStyle |= PdfSharp.Drawing.XFontStyleEx.Strikeout;
				}
				else if (strikeout == 1)
				{
					linkStyle |= PdfSharp.Drawing.XFontStyleEx.Strikeout;
				}
				CurrentLinkFont = new PdfSharp.Drawing.XFont(linkFontName, (float)linkFontSize, linkStyle, new PdfSharp.Drawing.XPdfFontOptions(PdfSharp.Pdf.PdfFontEncoding.Unicode));
			}
		}
		

		/// <summary>Resets the graphics to default values.</summary>
		public void ResetGraphics()
		{
			SetLineDash(System.Drawing.Drawing2D.DashStyle.Solid);
			SetFillColor(System.Drawing.Color.Black);
			SetStrokeColor(System.Drawing.Color.Black);
			SetLineWidth(1.0);
			ResetTransformationMatrix();
		}


		private static PdfSharp.Drawing.XFont MakeDefaultFont()
		{
			// The default font is the system UI font, with its style flags cast into XFontStyleEx.
			var default_font = System.Drawing.SystemFonts.DefaultFont;
			var style = (PdfSharp.Drawing.XFontStyleEx)default_font.Style;
			var font = new PdfSharp.Drawing.XFont(default_font.FontFamily.Name, default_font.Size, style, new PdfSharp.Drawing.XPdfFontOptions(PdfSharp.Pdf.PdfFontEncoding.Unicode));
			return font;
		}

		/// <summary>Makes an XImage of a GDI+ image through a PNG stream, as the PDFsharp core build reads
		/// images from streams only.</summary>
		private static PdfSharp.Drawing.XImage FromGdiPlusImage(System.Drawing.Image image)
		{
			var ms = new System.IO.MemoryStream();
			image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
			ms.Position = 0;
			return PdfSharp.Drawing.XImage.FromStream(ms);
		}

		private static bool isFontResolverSet = false;
		/// <summary>
		/// This maps a font family name to the fonts Windows links to it for missing glyphs. It is
		/// filled once by the static constructor.
		/// </summary>
		private static System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> fontFallbackMap = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();
		private static System.Collections.Generic.List<string> lastResortFontFallbacks = new System.Collections.Generic.List<string>();
		static FTPdfDoc()
		{
			UpdateFontFallbackMap();
		}
		private static void UpdateFontFallbackMap()
		{
			var sub_key = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\FontLink\SystemLink";
			var fallback_map = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>();
			try
			{
				// If the key is missing or cannot be read, the exception is swallowed and the map
				// stays empty.
				using (Microsoft.Win32.RegistryKey system_link_key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sub_key))
				{
					foreach (var value_name in system_link_key.GetValueNames())
					{
						var list = new System.Collections.Generic.List<string>(system_link_key.ValueCount);
						// Values that are not multi-string still get an entry, but with an empty
						// list.
						if (system_link_key.GetValueKind(value_name) == Microsoft.Win32.RegistryValueKind.MultiString)
						{
							foreach (var font in ((string[])system_link_key.GetValue(value_name)))
							{
								// Each entry is split on commas and its second part is kept, which
								// is the linked font name.
								list.Add(font.Split(new char[] { ',' })[1]);
							}
						}
						fallback_map.Add(value_name, list);
					}
					// The map is replaced only after every value has been read, so a failure
					// part-way leaves it empty.
					fontFallbackMap = fallback_map;
				}
			}
			catch
			{

			}

			// "Arial" always exists after this. It starts with "Arial Unicode MS" and adds the
			// links of the first default UI font found.
			if (!fontFallbackMap.ContainsKey("Arial"))
			{
				var default_fallbacks = new System.Collections.Generic.List<string> { "Arial Unicode MS" };
				var default_fonts = new string[]
				{
					System.Drawing.FontFamily.GenericSansSerif.GetName(0),
					"Segoe UI",
					"Microsoft Sans Serif",
					"Tahoma",
				};
				foreach (var def_font_name in default_fonts)
				{
					if (fontFallbackMap.ContainsKey(def_font_name))
					{
						default_fallbacks.AddRange(fontFallbackMap[def_font_name]);
						break;
					}
				}
				fontFallbackMap.Add("Arial", default_fallbacks);
			}
			// These fonts are tried for any family that has no entry of its own.
			lastResortFontFallbacks = fontFallbackMap["Arial"];
		}
		private static PdfSharp.Drawing.XFont GetFallbackFont(in string text, in PdfSharp.Drawing.XFont wanted_font, in System.Collections.Generic.List<string> fallbacks)
		{
			foreach (var fallback_font_name in fallbacks)
			{
				var style = (System.Drawing.FontStyle)wanted_font.Style;
				var gdi_font = new System.Drawing.Font(fallback_font_name, (float)wanted_font.Size, style);
				using (var raii_guard = new RaiiGuard<System.IntPtr>(
					gdi_font.ToHfont(),
					handle =>
					{
						Interop.DeleteObject(handle);
					}))
				{
					// A font is accepted only if it has every glyph of the text. The first such
					// font wins, so the order of the list sets the priority.
					if (Interop.FontHasAllGlyphs(text, raii_guard.Value))
					{
						try
						{
							return new PdfSharp.Drawing.XFont(
							fallback_font_name,
							wanted_font.Size,
							wanted_font.Style);
						}
						catch
						{
							// If the wanted style cannot be built for this font, regular style is
							// used so the text still draws.
							return new PdfSharp.Drawing.XFont(
							fallback_font_name,
							wanted_font.Size,
							PdfSharp.Drawing.XFontStyleEx.Regular);
						}
					}
				}
			}
			return null;
		}

		private PdfSharp.Drawing.XFont GetFallbackFont(string text, PdfSharp.Drawing.XFont wanted_font)
		{
			try
			{
				foreach (var kvp in fontFallbackMap)
				{
					// Names must match exactly, including letter case.
					if (wanted_font.FontFamily.Name == kvp.Key)
					{
						var fallbacks = kvp.Value;
						// A family with an entry returns here even when none of its fonts fit, so
						// the last-resort list is not tried.
						return GetFallbackFont(in text, in wanted_font, in fallbacks);
					}
				}
			}
			catch
			{

			}
			try
			{
				return GetFallbackFont(in text, in wanted_font, in lastResortFontFallbacks);
			}
			catch
			{
				
			}
			return null;
		}
	}
}
