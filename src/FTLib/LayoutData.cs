/*
 * Keeps a frame's file reference and its layout option XML, and derives the left and right border
 * margins in pixels from those options. BaseFileName strips any '|' suffix from the stored name,
 * HasNoMarginOptions tests the raw option text, and CalcBorderMargin parses it as XML.
 */
namespace FTLib
{
	public class LayoutData
	{
		private string fileName = null;

		public string file_name
		{
			get
			{
				return fileName;
			}
			set
			{
				fileName = value;
			}
		}

		/// <summary>
		/// Returns the text before the first '|', e.g. "frame.xml|2" gives "frame.xml"; null or a
		/// name without '|' comes back unchanged.
		/// </summary>
		public string BaseFileName
		{
			get
			{
				try
				{
					if (fileName != null && fileName.Contains("|"))
					{
						return fileName.Split('|')[0];
					}
				}
				catch { }
				return fileName;
			}
		}

		public string layout_options = null;

		public string LayoutOptions
		{
			get { return layout_options; }
			set { layout_options = value; }
		}

		public bool use_border_margin = false;

		public bool is_inherited = false;   // taken from the parent node (read with the inherit attribute)

		public string xml_content = null;   // the frame's raw section XML as read (XMLInOut.CircuitReader) and written back (XMLInOut.CircuitWriter)

		/// <summary>
		/// A plain substring test on the raw options, so the attributes count only when written
		/// exactly as name="true" with double quotes; null options give false.
		/// </summary>
		public bool HasNoMarginOptions
		{
			get
			{
				return LayoutOptions != null && !LayoutOptions.Contains("add-outer-margin-to-drawingarea=\"true\"") && !LayoutOptions.Contains("show-folding-marks=\"true\"");
			}
		}

		public LayoutData()
		{
		}

		/// <summary>
		/// Returns (left, right) in pixels; empty options, a missing outer-margin or inner-margin
		/// element or attribute, or an unparsable number all end in (0, 0).
		/// </summary>
		public (double,double) CalcBorderMargin()
		{
			try
			{
				if(string.IsNullOrEmpty(LayoutOptions))
				{
					return (0, 0);
				}

				// The options are a fragment that may hold several sibling elements, so they are
				// wrapped in one root element to form a loadable document.
				string str = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<fluidtools2>\n" + LayoutOptions + "</fluidtools2>";
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				// A null resolver keeps LoadXml from fetching any external resource referenced by
				// the text.
				doc.XmlResolver = null;
				doc.LoadXml(str);

				var outer = doc.GetElementsByTagName("outer-margin");
				string outerLeft = outer[0].Attributes["left"].Value;
				string outerRight = outer[0].Attributes["right"].Value;
				string outerUnit = outer[0].Attributes["unit"].Value;
				var inner = doc.GetElementsByTagName("inner-margin");
				string innerLeft = inner[0].Attributes["left"].Value;
				string innerRight = inner[0].Attributes["right"].Value;
				string innerUnit = inner[0].Attributes["unit"].Value;

				var isf = FTCircuit.ShowFoldingMarks(doc);

				// The left margin is the inner left, with the outer left added only when folding
				// marks are shown; the right margin below always adds inner and outer right.
				double ml_px = FTConvert.Value2PX(double.Parse(innerLeft, SharedResources.NumberFormat), FTConvert.GetFTUnitLength(innerUnit));
				if(isf)
				{
					ml_px += FTConvert.Value2PX(double.Parse(outerLeft, SharedResources.NumberFormat), FTConvert.GetFTUnitLength(outerUnit));
				}

				double mr_px = FTConvert.Value2PX(double.Parse(innerRight, SharedResources.NumberFormat), FTConvert.GetFTUnitLength(innerUnit));
				mr_px += FTConvert.Value2PX(double.Parse(outerRight, SharedResources.NumberFormat), FTConvert.GetFTUnitLength(outerUnit));

				return (ml_px, mr_px);
			}
			catch { }

			return (0,0);
		}
	}
}
