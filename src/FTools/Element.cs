/*
 * Builds a tree of drawable elements for a Windows Forms canvas. Each element sits at an offset
 * from its parent and holds child elements plus primitive shapes (lines, ellipses, rectangles,
 * text). The shapes draw themselves through GDI+ and write themselves as XML, and offsets add up
 * on the way down the tree. Mouse and key events go from the root to visible children, with
 * coordinates moved into each child's frame. Drag, mode and rubber-band state is static and shared
 * by every element, and pens, brushes, fonts and formats come from one shared cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using System.Xml;

namespace FTools
{
	/// <summary>
	/// Element is a node in a tree. Pre is its parent, m_succs holds its children, and X and Y are
	/// its offset from the parent, so every position in its shapes and children is local to it.
	/// </summary>
	public class Element
	{
		public enum Mode 
		{
			Default, RubberBanding, _e219_, _e21a_
		}

		/// <summary>
		/// Base for the primitive shapes an element holds. Both virtual methods do nothing here, so
		/// a subclass that overrides neither is never drawn or written.
		/// </summary>
		public class BaseElement
		{
			public int Margin 
			{
				get { int result = m_symbolLayer; return result; }
			}

			/// <summary>
			/// Writes the shape as one XML element. The offsets turn the shape's local coordinates
			/// into the coordinates of the document being written.
			/// </summary>
			public virtual void _f6591_( XmlWriter writer, double offsetX, double offsetY )
			{
			}

			public virtual void draw( Graphics dc, double offsetX, double offsetY, double zoom, int drawMode )
			{
			}

			/// <summary>
			/// Each shape subclass sets this from its constructor's layer argument; the base value
			/// is 1.
			/// </summary>
			protected int m_symbolLayer = 1;
		}

		public class LineElement: BaseElement
		{
			public LineElement( double x1, double y1, double x2, double y2, double penWidth, DashStyle style, Color color, int layer )
			{
				m_x1 = x1;
				m_y1 = y1;
				m_x2 = x2;
				m_y2 = y2;
				m_style = style;
				m_color = color;
				m_penWidth = penWidth;
				m_symbolLayer = layer;
			}

			/// <summary>
			/// Attributes equal to their defaults are left out: x2 and y2 when within 0.01 of x1
			/// and y1, a solid style, width 1 and black. For a line from (0, 5) to (40, 5) only x1,
			/// y1 and x2 are written, so a reader must take a missing y2 as y1.
			/// </summary>
			public override void _f6591_( XmlWriter writer, double offsetX, double offsetY )
			{
				writer.WriteStartElement("line");
				writer.WriteAttributeString("x1", Tools.Double2String(m_x1 + offsetX));
				writer.WriteAttributeString("y1", Tools.Double2String(m_y1 + offsetY));
				if(Math.Abs(m_x1 - m_x2) > 0.01) writer.WriteAttributeString("x2", Tools.Double2String(m_x2 + offsetX));
				if(Math.Abs(m_y1 - m_y2) > 0.01) writer.WriteAttributeString("y2", Tools.Double2String(m_y2 + offsetY));
				if(m_style != DashStyle.Solid) writer.WriteAttributeString("style", Tools.DashStyle2String(m_style));
				if(m_penWidth != 1.0) writer.WriteAttributeString("pen-width", Tools.Double2String(m_penWidth));
				if(m_color != Color.Black) writer.WriteAttributeString("color", Tools.Color2String(m_color));
				writer.WriteEndElement();
			}

			/// <summary>
			/// The pen comes from a cache shared by every shape with the same color and width, so
			/// its dash style is set on each call. Otherwise the pen would keep the style of the
			/// last shape that used it.
			/// </summary>
			public override void draw( Graphics dc, double offsetX, double offsetY, double zoom, int drawMode )
			{
				Pen pen = SHARED_RESOURCES._f65c5_(m_color, m_penWidth);
				pen.DashStyle = m_style;
				dc.DrawLine(pen, (float)(m_x1 + offsetX), (float)(m_y1 + offsetY), (float)(m_x2 + offsetX), (float)(m_y2 + offsetY));
			}

			double m_x1, m_y1, m_x2, m_y2;

			DashStyle m_style = DashStyle.Solid;
			Color m_color = Color.Black;
			double m_penWidth = 1;
		}

		public class EllipseElement: BaseElement
		{
			/// <summary>
			/// Stores the center and the two radii. Pen width is not among the arguments, so it
			/// stays 1.
			/// </summary>
			public EllipseElement( double cx, double cy, double rx, double ry, DashStyle style, Color color, Color fillColor, int layer )
			{
				m_cx = cx;
				m_cy = cy;
				m_rx = rx;
				m_ry = ry;
				m_color = color;
				m_fillColor = fillColor;
				m_style = style;
				m_symbolLayer = layer;
			}

			public override void _f6591_( XmlWriter writer, double offsetX, double offsetY )
			{
				writer.WriteStartElement("ellipse");
				writer.WriteAttributeString("cx", Tools.Double2String(m_cx + offsetX));
				writer.WriteAttributeString("cy", Tools.Double2String(m_cy + offsetY));
				writer.WriteAttributeString("rx", Tools.Double2String(m_rx));
				writer.WriteAttributeString("ry", Tools.Double2String(m_ry));
				if(m_color != Color.Black) writer.WriteAttributeString("color", Tools.Color2String(m_color));
				if(m_fillColor != Color.Transparent) writer.WriteAttributeString("fill-color", Tools.Color2String(m_fillColor));
				writer.WriteEndElement();
			}

			/// <summary>
			/// GDI+ takes a bounding box, so the center and radii become its corner and size: cx 10
			/// and rx 4 give a left edge of 6 and a width of 8. The fill is painted before the
			/// outline so the outline stays on top, and a transparent fill skips the brush.
			/// </summary>
			public override void draw( Graphics dc, double offsetX, double offsetY, double zoom, int drawMode )
			{
				if(m_fillColor != Color.Transparent)
				{
					SolidBrush brush = SHARED_RESOURCES._f65c6_(m_fillColor);
					dc.FillEllipse(brush, (float)(m_cx - m_rx + offsetX), (float)(m_cy - m_ry + offsetY), (float)(2.0 * m_rx), (float)(2.0 * m_ry));
				}

				Pen pen = SHARED_RESOURCES._f65c5_(m_color, m_penWidth);
				pen.DashStyle = m_style;
				dc.DrawEllipse(pen, (float)(m_cx - m_rx + offsetX), (float)(m_cy - m_ry + offsetY), (float)(2.0 * m_rx), (float)(2.0 * m_ry));
			}
			double m_cx, m_cy, m_rx, m_ry;

			DashStyle m_style = DashStyle.Solid;
			Color m_color = Color.Black;
			double m_penWidth = 1;

			Color m_fillColor = Color.Transparent;
		}

		public class RectangleElement: BaseElement
		{
			public RectangleElement( double x, double y, double width, double height, DashStyle style, Color color, Color fillColor, int layer )
			{
				m_x = x;
				m_y = y;
				m_width = width;
				m_height = height;
				m_color = color;
				m_fillColor = fillColor;
				m_style = style;
				m_symbolLayer = layer;
			}

			/// <summary>
			/// Unlike the line, the position is written as x1 and y1 next to width and height.
			/// Width and height get no offset, since only a position moves with the parent.
			/// </summary>
			public override void _f6591_( XmlWriter writer, double offsetX, double offsetY )
			{
				writer.WriteStartElement("rect");
				writer.WriteAttributeString("x1", Tools.Double2String(m_x + offsetX));
				writer.WriteAttributeString("y1", Tools.Double2String(m_y + offsetY));
				writer.WriteAttributeString("width", Tools.Double2String(m_width));
				writer.WriteAttributeString("height", Tools.Double2String(m_height));
				if(m_color != Color.Black) writer.WriteAttributeString("color", Tools.Color2String(m_color));
				if(m_fillColor != Color.Transparent) writer.WriteAttributeString("fill-color", Tools.Color2String(m_fillColor));
				writer.WriteEndElement();
			}

			/// <summary>
			/// Fill first, then outline, as for the ellipse; width and height go to GDI+ unchanged.
			/// </summary>
			public override void draw( Graphics dc, double offsetX, double offsetY, double zoom, int drawMode )
			{
				if(m_fillColor != Color.Transparent)
				{
					SolidBrush brush = SHARED_RESOURCES._f65c6_(m_fillColor);
					dc.FillRectangle(brush, (float)(m_x + offsetX), (float)(m_y + offsetY), (float)m_width, (float)m_height);
				}

				Pen pen = SHARED_RESOURCES._f65c5_(m_color, m_penWidth);
				pen.DashStyle = m_style;
				dc.DrawRectangle(pen, (float)(m_x + offsetX), (float)(m_y + offsetY), (float)m_width, (float)m_height);
			}

			double m_x, m_y, m_width, m_height;

			DashStyle m_style = DashStyle.Solid;
			Color m_color = Color.Black;
			double m_penWidth = 1;

			Color m_fillColor = Color.Transparent;
		}

		public class _c423_: BaseElement
		{
		}

		/// <summary>
		/// Position and size give the layout rectangle, and the alignment flags choose where the
		/// string sits inside it.
		/// </summary>
		public class TextElement : BaseElement
		{
			/// <summary>
			/// One horizontal bit (Left, CenterH, Right) and one vertical bit (Top, CenterV,
			/// Bottom) may be combined; None sets neither.
			/// </summary>
			[FlagsAttribute]
			public enum Alignment
			{
				None = 0,
				Left = 0x001,
				CenterH = 0x002,
				Right = 0x004,
				Top = 0x008,
				CenterV = 0x010,
				Bottom = 0x020,
				Center = CenterH | CenterV,
			};

			/// <summary>
			/// The shared cache falls back to the font name and height here when an element has no
			/// font name or a negative font height.
			/// </summary>
			static public string FONT_DEFAULT = "Arial"; 
			static public double FONT_HEIGHT_DEFAULT = 10.0;
			static public FontStyle FONT_STYLE_DEFAULT = FontStyle.Regular;
			static public Color COLOR_DEFAULT = Color.Black;
			static public Alignment ALIGNMENT_DEFAULT = Alignment.Left | Alignment.CenterV;
			static public bool AUTOWRAP_DEFAULT = false;
			static public Color FILL_COLOR_DEFAULT = Color.Transparent;
			static public bool AUTOSIZE_DEFAULT = false;

			public double X { get { return m_x; } set { m_x = value; } }
			public double Y { get { return m_y; } set { m_y = value; } }
			public double Width { get { return m_width; } set { m_width = value; } }
			public double Height { get { return m_height; } set { m_height = value; } }
			public string Text { get { return m_text; } set { m_text = value; } }
			public string FontName { get { return m_fontName; } set { m_fontName = value; } }
			public double FontHeight { get { return m_fontHeight; } set { m_fontHeight = value; } }
			public FontStyle FontStyle { get { return m_fontStyle; } set { m_fontStyle = value; } }
			public Alignment TextAlignment { get { return m_alignment; } set { m_alignment = value; } }
			public bool WordWrap { get { return m_wrap; } set { m_wrap = value; } }
			public Color FontColor { get { return m_fontColor; } set { m_fontColor = value; } }
			public Color FillColor { get { return m_fillColor; } set { m_fillColor = value; } }
			public bool ClipText { get { return m_autoSize; } set { m_autoSize = value; } }
			public bool IsLink { get { return m_option; } set { m_option = value; } }
			public string LinkTarget { get { return m_key; } set { m_key = value; } }
			public string DataField { get { return m_extra1; } set { m_extra1 = value; } }
			public string DataSource { get { return m_extra2; } set { m_extra2 = value; } }

			public TextElement( double x, double y, double width, double height, string txt, string fontName, double fontHeight, 
				FontStyle fontStyle, Alignment alignment, bool wrap, Color fontColor, Color fillColor, int layer, bool autoSize, bool option, string key, string tag,
				string extra1, string extra2 )
			{
				m_x = x; 
				m_y = y; 
				m_width = width; 
				m_height = height; 
				m_text = txt;
				m_fontName = fontName;
				m_fontHeight = fontHeight;
				m_fontStyle = fontStyle;
				m_alignment = alignment;
				m_wrap = wrap;
				m_fontColor = fontColor;
				m_fillColor = fillColor;
				m_symbolLayer = layer;
				m_autoSize = autoSize;
				m_option = option;
				m_key = key;
				// Format takes the tag; the shorter DrawText overload passes an empty string.
				Format = tag;
				m_extra1 = extra1;
				m_extra2 = extra2;
			}

			/// <summary>
			/// A font height below -0.5 counts as unset and is not written, the same threshold the
			/// cache uses before falling back to FONT_HEIGHT_DEFAULT. Alignment is written only for
			/// the non-default bits, so Left with CenterV gives no halign or valign. A text of a
			/// single NUL character is written as one space, since XML text cannot carry that
			/// character.
			/// </summary>
			public override void _f6591_( XmlWriter writer, double offsetX, double offsetY )
			{
				writer.WriteStartElement("text");
				writer.WriteAttributeString("x1", Tools.Double2String(m_x + offsetX));
				writer.WriteAttributeString("y1", Tools.Double2String(m_y + offsetY));
				if(m_fontName != null) writer.WriteAttributeString("font", m_fontName);
				if(m_fontHeight > -0.5) writer.WriteAttributeString("height", Tools.Double2String(m_fontHeight));
				if(m_fontStyle != FontStyle.Regular) writer.WriteAttributeString("style", Tools.FontStyle2String(m_fontStyle));
				if(m_fontColor != Color.Black) writer.WriteAttributeString("color", Tools.Color2String(m_fontColor));
				if((m_alignment & Alignment.CenterH) != 0) writer.WriteAttributeString("halign", "center");
				if((m_alignment & Alignment.Right) != 0) writer.WriteAttributeString("halign", "right");
				if((m_alignment & Alignment.Top) != 0) writer.WriteAttributeString("valign", "top");
				if((m_alignment & Alignment.Bottom) != 0) writer.WriteAttributeString("valign", "bottom");
				writer.WriteString(m_text == "\0" ? " " : m_text);
				writer.WriteEndElement();
			}
			/// <summary>
			/// Font, brush and format all come from the shared cache, keyed by their settings; a
			/// null font name or negative height falls back to the defaults above.
			/// </summary>
			public override void draw( Graphics dc, double offsetX, double offsetY, double zoom, int drawMode)
			{
				Font font = SHARED_RESOURCES._f65c7_(m_fontName, m_fontHeight, (m_fontStyle != 0 ? m_fontStyle : FontStyle.Regular));
				SolidBrush brush = SHARED_RESOURCES._f65c6_(m_fontColor);
				StringFormat format = SHARED_RESOURCES._f65c8_(m_alignment, m_wrap);

				dc.DrawString(m_text, font, brush, new RectangleF((float)(m_x + offsetX), (float)(m_y + offsetY), (float)m_width, (float)m_height), format);
			}

			double m_x, m_y, m_width, m_height;

			string m_text;
			string m_fontName;
			double m_fontHeight;
			FontStyle m_fontStyle;
			Color m_fontColor;
			Alignment m_alignment;
			bool m_wrap;
			Color m_fillColor;
			 
			bool m_autoSize;
			bool m_option;
			string m_key;
			public string Format = "";
			string m_extra1;
			string m_extra2;
		}

		/// <summary>
		/// Caches GDI+ pens, brushes, fonts and string formats so that drawing many shapes reuses
		/// one object per distinct setting. Each kind has a hashtable plus a one-entry last-used
		/// slot, checked first, which skips the lookup when consecutive shapes share a setting. The
		/// cache owns every object it hands out, so callers must not dispose them.
		/// </summary>
		public class SharedResources
		{
			/// <summary>
			/// Key for the pen table. As a struct, its Equals and GetHashCode compare field values,
			/// so two keys with the same color and width find the same pen.
			/// </summary>
			public struct _s26_
			{
				public _s26_( Color c, double w )
				{
					color = c;
					width = w;
				}
				Color color;
				double width;
			}

			/// <summary>
			/// Key for the font table, compared by name, height and style in the same way.
			/// </summary>
			public struct _s25_
			{
				public _s25_( string f, double h, FontStyle s )
				{
					font = f;
					height = h;
					style = s;
				}
				string font;
				double height;
				FontStyle style;
			}

			/// <summary>
			/// Key for the string-format table, compared by alignment flags and wrap.
			/// </summary>
			public struct _s68_
			{
				public _s68_( TextElement.Alignment a, bool w )
				{
					allignment = a;
					wrap = w;
				}
				TextElement.Alignment allignment;
				bool wrap;
			}

			Hashtable m_pens = new Hashtable();
			Hashtable m_brushes = new Hashtable();
			Hashtable m_fonts = new Hashtable();
			Hashtable m_formats = new Hashtable();

			/// <summary>
			/// The last-used keys start with NaN widths or a null name. Each lookup also checks
			/// that the last object is not null, so the first call always goes to the table.
			/// </summary>
			Pen m_lastPen = null; _s26_ m_lastPenKey = new _s26_(Color.Black, double.NaN);
			SolidBrush m_lastBrush = null; Color m_lastBrushColor = Color.Black;
			Font m_lastFont = null; _s25_ m_lastFontKey = new _s25_(null, double.NaN, FontStyle.Regular);
			StringFormat m_lastFormat = null; _s68_ m_lastFormatKey = new _s68_(0, false);

			public SharedResources()
			{
			}

			/// <summary>
			/// Disposes every cached object but keeps the table entries. Element._f65cd_ calls this
			/// and then discards the instance, so the next access builds a new cache.
			/// </summary>
			public void _f65c4_()
			{
				foreach(DictionaryEntry pen in m_pens) ((Pen)pen.Value).Dispose();
				foreach(DictionaryEntry brush in m_brushes) ((SolidBrush)brush.Value).Dispose();
				foreach(DictionaryEntry font in m_fonts) ((Font)font.Value).Dispose();
				foreach(DictionaryEntry format in m_formats) ((StringFormat)format.Value).Dispose();
			}
			~SharedResources()
			{
				_f65c4_();
			}

			/// <summary>
			/// Checks the last-used slot first, then the table, and creates a new pen only on a
			/// miss, storing it under its key. Example: three black lines of width 1 create one pen
			/// on the first call, and the other two get it back from the last-used slot.
			/// </summary>
			public Pen _f65c5_( Color color, double width )
			{
				_s26_ s = new _s26_(color, width);
				if(m_lastPen != null && s.Equals(m_lastPenKey))
					return m_lastPen;
				else
				{
					m_lastPenKey = s;
					m_lastPen = (Pen)m_pens[s];
					if(m_lastPen == null)
					{
						m_lastPen = new Pen(color, (float)width);
						m_pens.Add(s, m_lastPen);
					}
					return m_lastPen;
				}
			}

			/// <summary>
			/// Same scheme for brushes, keyed by the color itself.
			/// </summary>
			public SolidBrush _f65c6_( Color fillColor )
			{
				if(m_lastBrush != null && fillColor == m_lastBrushColor)
					return m_lastBrush;
				else
				{
					m_lastBrushColor = fillColor; 
					m_lastBrush = (SolidBrush)m_brushes[fillColor];
					if(m_lastBrush == null)
					{
						m_lastBrush = new SolidBrush(fillColor);
						m_brushes.Add(fillColor, m_lastBrush);
					}
					return m_lastBrush;
				}
			}

			/// <summary>
			/// Defaults are applied before the key is built, so a null name and "Arial" share one
			/// font, as do height -1 and 10. The height reaches Font as a float in points.
			/// </summary>
			public Font _f65c7_( string font, double height, FontStyle style )
			{
				if(font == null) font = TextElement.FONT_DEFAULT;
				height = height > -0.5 ? height : TextElement.FONT_HEIGHT_DEFAULT;

				_s25_ s = new _s25_(font, height, style);
				if(m_lastFont != null && s.Equals(m_lastFontKey))
					return m_lastFont;
				else
				{
					m_lastFontKey = s;
					m_lastFont = (Font)m_fonts[s];
					if(m_lastFont == null)
					{
						m_lastFont = new Font(font, (float)height, style);
						m_fonts.Add(s, m_lastFont);
					}
					return m_lastFont;
				}
			}

			/// <summary>
			/// A new format gets NoWrap unless wrap is asked for, then the flags are mapped in
			/// order, so a later flag overwrites an earlier one: Left | Right gives Far, and so
			/// does Top | Bottom. With no horizontal or vertical flag, StringFormat keeps its
			/// default of Near. Trimming adds an ellipsis where the text does not fit.
			/// </summary>
			public StringFormat _f65c8_( TextElement.Alignment allignment, bool wrap )
			{
				_s68_ s = new _s68_(allignment, wrap);
				if(m_lastFormat != null && s.Equals(m_lastFormatKey))
					return m_lastFormat;
				else
				{
					m_lastFormatKey = s;
					m_lastFormat = (StringFormat)m_formats[s];
					if(m_lastFormat == null)
					{
						m_lastFormat = new StringFormat();
						
						if(!wrap) m_lastFormat.FormatFlags |= StringFormatFlags.NoWrap;

						if((allignment & TextElement.Alignment.Left) != 0) m_lastFormat.Alignment = StringAlignment.Near;
						if((allignment & TextElement.Alignment.CenterH) != 0) m_lastFormat.Alignment = StringAlignment.Center;
						if((allignment & TextElement.Alignment.Right) != 0) m_lastFormat.Alignment = StringAlignment.Far;
						if((allignment & TextElement.Alignment.Top) != 0) m_lastFormat.LineAlignment = StringAlignment.Near;
						if((allignment & TextElement.Alignment.CenterV) != 0) m_lastFormat.LineAlignment = StringAlignment.Center;
						if((allignment & TextElement.Alignment.Bottom) != 0) m_lastFormat.LineAlignment = StringAlignment.Far;

						m_lastFormat.Trimming |= StringTrimming.EllipsisCharacter;

						m_formats.Add(s, m_lastFormat);
					}

					return m_lastFormat;
				}
			}
		}

		/// <summary>
		/// Current interaction mode, shared by all elements and set through CurrentMode.
		/// </summary>
		protected static Mode _f6583_;
		/// <summary>
		/// Element being dragged, or null when there is none. StartDrag sets it along with the next
		/// two lines, and ResetDragState clears all three.
		/// </summary>
		protected static Element _f56a1_;
		/// <summary>
		/// Start point of a drag or rubber band. StartDrag stores it in absolute coordinates, after
		/// adding the offsets of the element and all its ancestors; StartRubberBand stores it as
		/// given.
		/// </summary>
		protected static double _f56a2_, _f56a3_;
		/// <summary>
		/// Which border parts the drag grabbed, in the form getPositions returns.
		/// </summary>
		protected static Positions _f6584_;
		/// <summary>
		/// Rubber-band rectangle as left, top, width and height; updateRubberBand keeps the width
		/// and height non-negative.
		/// </summary>
		protected static double _f6585_, _f6586_, _f6587_, _f6588_;

		/// <summary>
		/// Offset of this element from its parent, backing X and Y.
		/// </summary>
		protected Double _f625_, _f342_;
		/// <summary>
		/// Size in the element's own coordinates, used by getPositions and by the rubber-band
		/// overlap test.
		/// </summary>
		public Double m_width, m_height;

		/// <summary>
		/// Where a point lies relative to the element, as computed by getPositions; a corner is the
		/// union of two edge bits.
		/// </summary>
		[FlagsAttribute]
		public enum Positions
		{
			Left = 0x001,
			Right = 0x002,

			Top = 0x004,

			Bottom = 0x008,

			Inside = 0x010,

			TopLeft = Top | Left,
			TopRight = Top | Right,
			BottomLeft = Bottom | Left,
			BottomRight = Bottom | Right,
		}

		/// <summary>
		/// Each change of mode clears the drag delta. The rubber-band rectangle is kept only when
		/// switching into RubberBanding and is zeroed for every other mode.
		/// </summary>
		public static Mode CurrentMode { 
			get 
			{
				Mode result = _f6583_;
				return result;
			} 
			set 
			{ 
				_f569f_ = 0.0; 
				_f56a0_ = 0.0; 

				_f6583_ = value;
				if(_f6583_ != Mode.RubberBanding)
				{
					_f6585_ = 0.0; _f6586_ = 0.0; _f6587_ = 0.0; _f6588_ = 0.0;
				}
			} 
		}

		/// <summary>
		/// True while a rubber band is being dragged; cells then shade by the XOR of Selected and
		/// RubberMarked.
		/// </summary>
		public static bool RubberBandActive { get { return CurrentMode == Mode.RubberBanding; } }

		/// <summary>
		/// Parent element; null marks the root of the tree.
		/// </summary>
		Element m_pre = null;

		protected Element Pre 
		{ 
			get { 
				Element result = m_pre;
				return result;
			} 

			set { m_pre = value; } 
		}

		/// <summary>
		/// Children, in the order events are routed and children are drawn. Add them through
		/// _f6598_ or _f6599_ so that Pre gets set.
		/// </summary>
		protected List<Element> m_succs = new List<Element>();
		public List<Element> _f658c_ 
		{ 
			get 
			{ 
				List<Element> result = m_succs;
				return result;
			} 
		}

		/// <summary>
		/// Primitive shapes in element coordinates, filled by the Draw methods and emptied by
		/// ClearRenderings.
		/// </summary>
		protected List<BaseElement> m_shapes = new List<BaseElement>();
		public List<BaseElement> _f658d_ 
		{ 
			get 
			{ 
				List<BaseElement> result = m_shapes;
				return result;
			} 
		}


		public Double X { 
			get 
			{ 
				double result = _f625_;
				return result;
			} 
			set { _f625_ = value; } 
		}
		public Double Y { 
			get 
			{ 
				double result = _f342_;
				return result;
			} 
			set { _f342_ = value; } 
		}
		public virtual Double Width 
		{ 
			get 
			{ 
				double result = m_width;
				return result;
			} 
			set { m_width = value; }
		}

		public virtual Double Height 
		{ 
			get 
			{ 
				double result = m_height;
				return result;
			} 
			set { m_height = value; } 
		}

		protected double m_boundingBoxTolerance = 3;

		protected bool m_hidden = false;
		public bool Hidden { get { bool result = m_hidden; return result; } set { m_hidden = value; } }
		protected bool m_marked = false;
		public bool Selected { get { bool result = m_marked; return result; } set { m_marked = value; } }
		protected bool RubberMarked { get { bool result = m_rubberMarked; return result; } set{ m_rubberMarked = value; } }
		
		/// <summary>
		/// Static, so it describes a single drag for the whole process.
		/// </summary>
		protected static bool _f658a_; public static bool DragActive { get { bool result = _f658a_; return result; } set { _f658a_ = value; } }
		/// <summary>
		/// Drag delta: how far the dragged element has moved since StartDrag, in its own
		/// coordinates. draw applies it to selected elements, and it is reset on every mode change
		/// and on mouse up.
		/// </summary>
		protected static double _f569f_, _f56a0_;

		protected bool m_rubberMarked = false;

		public static bool ControlPressed = false;
		public static ToolStripStatusLabel _f65ca_ = null;

		/// <summary>
		/// Writes the subtree in absolute coordinates. The element's offset is added before its
		/// shapes and passed on to the children, so the XML holds only shapes, with no element
		/// nesting. Shapes come before children here, the reverse of draw. Always returns 0.
		/// </summary>
		public int _f6591_( XmlWriter writer, double offsetX, double offsetY )
		{
			offsetX += X;
			offsetY += Y;

			foreach(Element.BaseElement shape in m_shapes)
			{
				shape._f6591_(writer, offsetX, offsetY);
			}

			foreach(Element symbol in _f658c_)
			{
				symbol._f6591_(writer, offsetX, offsetY);
			}

			return 0;
		}

		/// <summary>
		/// Created on first access and shared by all elements.
		/// </summary>
		static SharedResources SHARED_RESOURCES_ = null;
		static public SharedResources SHARED_RESOURCES { get { if(SHARED_RESOURCES_ == null) SHARED_RESOURCES_ = new SharedResources(); return SHARED_RESOURCES_; } }

		/// <summary>
		/// Disposes all cached GDI+ objects and drops the cache; the next SHARED_RESOURCES access
		/// builds a fresh one.
		/// </summary>
		public void _f65cd_()
		{
			if(SHARED_RESOURCES_ != null)
			{
				SHARED_RESOURCES_._f65c4_();
				SHARED_RESOURCES_ = null;
			}
		}

		public CanvasBase _f65cb_ = null;
		/// <summary>
		/// The getter reads the root's field, while the setter writes this element's own field, so
		/// the getter sees only a value set on the root.
		/// </summary>
		public CanvasBase Canvas { get { CanvasBase result = GetFirstMember()._f65cb_; return result; } set { _f65cb_ = value; } }

		/// <summary>
		/// Turns a point local to this element into the frame the root sits in, by adding X and Y
		/// of this element and of each ancestor. Example: for a child at (10, 0) under a root at
		/// (5, 0), local x 2 maps to 17.
		/// </summary>
		public void _f6592_( ref double x, ref double y )
		{
			Element istep = this;
			do
			{
				x += istep.X;
				y += istep.Y;
				istep = istep.Pre;
			}
			while(istep != null);
		}
		/// <summary>
		/// Inverse of _f6592_: subtracts the same chain of offsets, so 17 maps back to 2 in that
		/// example.
		/// </summary>
		public void _f6593_( ref double x, ref double y )
		{
			Element istep = this;
			do
			{
				x -= istep.X;
				y -= istep.Y;
				istep = istep.Pre;
			}
			while(istep != null);
		}
		/// <summary>
		/// Converts a point from this element's coordinates to obj2's. Both absolute offsets come
		/// from mapping the point through each chain, and the difference between them is added.
		/// Example: with offsets 15 for this and 5 for obj2, x 2 becomes 2 - 7 + 17 = 12.
		/// </summary>
		public void _f6594_( ref double x, ref double y, Element obj2 )
		{
			double ax = x, ay = y;
			double bx = x, by = y;
			_f6592_(ref ax, ref ay);
			obj2._f6592_(ref bx, ref by);

			x += - bx + ax;
			y += - by + ay;
		}

		/// <summary>
		/// Returns the dragged element and the drag start, converted from absolute coordinates into
		/// those of this element (the caller), not those of the dragged one. With no dragged
		/// element, the stored values are returned unconverted together with null.
		/// </summary>
		protected Element getDraggedObject( out double x, out double y, out Positions pos )
		{
			x = _f56a2_;
			y = _f56a3_;
			pos = _f6584_;
			if(_f56a1_ != null)
			{
				double absX = 0, absY = 0;
				_f6592_(ref absX, ref absY);

				x -= absX;
				y -= absY;
			}
			Element result = _f56a1_;
			return result;
		}

		public static bool DragExists()
		{
			bool result = _f56a1_ != null;
			return result;
		}

		public static void ResetDragState()
		{
			_f56a1_ = null;
			_f56a2_ = 0;
			_f56a3_ = 0;
			_f6584_ = 0;
		}

		/// <summary>
		/// Starts a rubber band at a point in root coordinates with no dragged object: the root
		/// then stretches the band from this point as the mouse moves (updateRubberBand).
		/// </summary>
		public static void StartRubberBand( double x, double y )
		{
			CurrentMode = Mode.RubberBanding;
			_f56a2_ = x;
			_f56a3_ = y;
		}

		/// <summary>
		/// Marks this element as dragged and stores the grab point in absolute coordinates, so any
		/// element can later convert it back with getDraggedObject.
		/// </summary>
		public void StartDrag( double x, double y, Positions pos )
		{
			_f56a1_ = this;
			_f6592_(ref x, ref y);

			_f56a2_ = x;
			_f56a3_ = y;
			_f6584_ = pos;
		}

		/// <summary>
		/// Adds a child at the end and makes this element its parent.
		/// </summary>
		public void _f6598_( Element obj )
		{
			m_succs.Add(obj);
			obj.Pre = this;
		}

		/// <summary>
		/// Same as _f6598_ but at a given index; List.Insert throws if the index is out of range.
		/// </summary>
		public void _f6599_( int index, Element obj )
		{
			m_succs.Insert(index, obj);
			obj.Pre = this;
		}

		/// <summary>
		/// Only the list entry is removed; the removed element's Pre still points here.
		/// </summary>
		public void _f659a_( int index )
		{
			m_succs.RemoveAt(index);
		}

		/// <summary>
		/// Hit test in element coordinates, with a tolerance band on every side. Example with Width
		/// 100 and borderTol 3: x -2 is Inside and Left, x 50 is only Inside, and x 104 is outside
		/// with no flags at all. An element narrower than twice the tolerance can get Left and
		/// Right together.
		/// </summary>
		protected Positions getPositions( double x, double y, double borderTol )
		{
			Positions poss = 0;

			bool inside = x >= -borderTol && x <= Width + borderTol && y >= -borderTol && y <= Height + borderTol;
			if(inside) poss |= Positions.Inside;

			if(inside)
			{
				if(x <= borderTol) poss |= Positions.Left;
				if(x >= Width - borderTol) poss |= Positions.Right;
				if(y <= borderTol) poss |= Positions.Top;
				if(y >= Height - borderTol) poss |= Positions.Bottom;
			}

			return poss;
		}

		/// <summary>
		/// Recurses into every child. Subclasses override it to rebuild their shapes, and
		/// UpdateRubberMark calls it whenever the mark changes.
		/// </summary>
		public virtual void UpdateRenderings()
		{
			foreach(Element symbol in _f658c_)
			{
				symbol.UpdateRenderings();
			}
		}

		/// <summary>
		/// Tests whether the band overlaps the element's rectangle in absolute coordinates. It
		/// flips RubberMarked only on a change and returns 1 then, else 0, so callers can tell
		/// whether to repaint. A band of zero width or height gives an empty intersection, so a
		/// click without movement marks nothing.
		/// </summary>
		public int UpdateRubberMark()
		{
			double x = 0, y = 0;
			_f6592_(ref x, ref y);
			RectangleF r = RectangleF.Intersect(new RectangleF((float)_f6585_, (float)_f6586_, (float)_f6587_, (float)_f6588_), new RectangleF((float)x, (float)y, (float)this.Width, (float)this.Height));
			if(r.IsEmpty)
			{
				if(RubberMarked)
				{
					RubberMarked = false;
					UpdateRenderings();
					return 1;
				}
			}
			else
			{
				if(!RubberMarked)
				{
					RubberMarked = true;
					UpdateRenderings();
					return 1;
				}
			}

			return 0;
		}

		/// <summary>
		/// Drops this element's shapes only; children are kept.
		/// </summary>
		public void ClearRenderings()
		{
			m_shapes.Clear();
		}

		/// <summary>
		/// The Draw methods only record shapes in element coordinates; painting happens later in
		/// draw.
		/// </summary>
		public void DrawLine( double x1, double y1, double x2, double y2, double penWidth, DashStyle style, Color color, int layer )
		{
			m_shapes.Add(new LineElement(x1, y1, x2, y2, penWidth, style, color, layer));
		}

		public void DrawRectangle( double x, double y, double width, double height, DashStyle style, Color color, Color fillColor, int layer )
		{
			m_shapes.Add(new RectangleElement(x, y, width, height, style, color, fillColor, layer));
		}

		public void DrawCircle( double cx, double cy, double rx, double ry, DashStyle style, Color color, Color fillingColor, int layer )
		{
			m_shapes.Add(new EllipseElement(cx, cy, rx, ry, style, color, fillingColor, layer));
		}

		public void DrawText( TextElement box )
		{
			m_shapes.Add(box);
		}

		public void DrawText( double x, double y, double width, double height, string txt, string fontName, double fontHeight, 
			FontStyle style, TextElement.Alignment alignment, bool wrap, Color fontColor, Color fillColor, int layer, bool autoSize, bool option, string key, 
			string tag, string extra1, string extra2 )
		{
			m_shapes.Add(new TextElement(x, y, width, height, txt, fontName, fontHeight, style, alignment, wrap, fontColor, fillColor, layer, autoSize, option, key, tag, extra1, extra2));
		}

		/// <summary>
		/// Shorter overload: the tag becomes an empty string and both extra strings null.
		/// </summary>
		public void DrawText( double x, double y, double width, double height, string txt, string fontName, double fontHeight, 
			FontStyle style, TextElement.Alignment alignment, bool wrap, Color fontColor, Color fillColor, int layer, bool autoSize, bool option, string key )
		{
			m_shapes.Add(new TextElement(x, y, width, height, txt, fontName, fontHeight, style, alignment, wrap, fontColor, fillColor, layer, autoSize, option, key, "", null, null));
		}

		/// <summary>
		/// Follows Pre up to the element that has no parent.
		/// </summary>
		public Element GetFirstMember()
		{
			Element obj = this;
			while(obj.Pre != null)
			{
				obj = obj.Pre;
			}

			Element result = obj;
			return result;
		}

		/// <summary>
		/// Clears Selected across the whole tree, starting at the root, and returns 1 if any
		/// element was selected.
		/// </summary>
		public int UnselectAll() { int result = GetFirstMember()._f65a3_(); return result; }

		/// <summary>
		/// Clears Selected here and in every descendant. Every child is visited even after one
		/// reports a change, since the result only records whether anything changed.
		/// </summary>
		public int _f65a3_()
		{
			int result = 0;
			if(Selected) 
			{
				Selected = false;
				result = 1;
			}

			foreach(Element symbol in _f658c_)
			{
				if(symbol._f65a3_() != 0)
					result = 1;
			}

			return result;
		}

		/// <summary>
		/// Deferred action: _f65cf_ stores one delegate and argument for the whole process, and
		/// runPostAction runs it once.
		/// </summary>
		public delegate int _f65ce_( object args );
		protected static Element._f65ce_ POST_ACTION = null;
		protected static object POST_ACTION_ARGS = null;

		/// <summary>
		/// Storing replaces any action that has not run yet.
		/// </summary>
		public void _f65cf_( _f65ce_ action, object args )
		{
			POST_ACTION = action;
			POST_ACTION_ARGS = args;
		}

		/// <summary>
		/// Passes the event to visible children in list order, moving coordinates into the child's
		/// frame and rounding by adding 0.5 before the integer cast: X 13 with a child at 2.6 gives
		/// 10. Routing stops at the first child that sets handled, and the last non-zero child
		/// result is returned. A hidden element passes nothing on.
		/// </summary>
		protected int OnMouseDownSuccs( MouseEventArgs args, ref bool handled )
		{
			int result = 0;

			if(Hidden) return result;

			foreach(Element child in _f658c_)
			{
				if(child.Hidden) continue;

				MouseEventArgs args_ = new MouseEventArgs(args.Button, args.Clicks, (int)(args.X - child.X + 0.5), (int)(args.Y - child.Y + 0.5), args.Delta);
				int childResult = child.OnMouseDown_(args_, ref handled); if(childResult != 0) result = childResult;
				if(handled) break;
			}

			return result;
		}

		public virtual int OnMouseDown_( MouseEventArgs args, ref bool handled ) 
		{
			int result = OnMouseDownSuccs(args, ref handled);
			return result;
		}

		/// <summary>
		/// Runs the stored action once, clears it and returns its result; the argument object stays
		/// until the next _f65cf_.
		/// </summary>
		protected int runPostAction()
		{
			if(POST_ACTION == null) return 0;
			int result = POST_ACTION(POST_ACTION_ARGS);
			POST_ACTION = null;
			return result;
		}

		/// <summary>
		/// Resets the drag delta before routing, so nothing is drawn shifted once the button is
		/// released; otherwise routes like OnMouseDownSuccs.
		/// </summary>
		protected int OnMouseUpSuccs( MouseEventArgs args, ref bool handled )
		{
			_f569f_ = 0; _f56a0_ = 0;

			int result = 0;
			if(Hidden) return result;

			foreach(Element child in _f658c_)
			{
				if(child.Hidden) continue;

				MouseEventArgs args_ = new MouseEventArgs(args.Button, args.Clicks, (int)(args.X - child.X + 0.5), (int)(args.Y - child.Y + 0.5), args.Delta);
				int childResult = child.OnMouseUp_(args_, ref handled); if(childResult != 0) result = childResult;
				if(handled) break;
			}
			return result;
		}

		public virtual int OnMouseUp_( MouseEventArgs args, ref bool handled ) 
		{
			int result = OnMouseUpSuccs(args, ref handled);
			return result;
		}

		/// <summary>
		/// Only the dragged element updates the delta. Here x and y are in this element's
		/// coordinates, as is the start point from getDraggedObject, so their difference is the
		/// move so far: grabbed at local 2 with the mouse now at local 6 gives a delta of 4.
		/// Returns 1 when this element is the dragged one.
		/// </summary>
		protected int OnMoveDraggedObject( double x, double y ) 
		{
			double dragX, dragY; Positions dragPos;
			Element dragged = getDraggedObject(out dragX, out dragY, out dragPos);
			if(dragged == this)
			{
				_f569f_ = x - dragX;
				_f56a0_ = y - dragY;

				return 1;
			}
			return 0;
		}

		/// <summary>
		/// At the root, a rubber band in progress is first stretched to the mouse. Coordinates pass
		/// on as doubles, without the rounding the button events use.
		/// </summary>
		protected int OnMouseMoveSuccs( double x, double y, ref bool handled )
		{
			int result = 0;

			if(Hidden) return result;

			if(Pre == null && CurrentMode == Mode.RubberBanding)
			{
				updateRubberBand(x, y);
				result = 1;
			}

			foreach(Element child in _f658c_)
			{
				if(child.Hidden) continue;

				int childResult = child.OnMouseMove_(x - child.X, y - child.Y, ref handled); if(childResult != 0) result = childResult;
				if(handled) break;
			}
			return result;
		}

		public virtual int OnMouseMove_( double x, double y, ref bool handled ) 
		{ 
			int result = OnMouseMoveSuccs(x, y, ref handled);
			return result; 
		}

		/// <summary>
		/// Double clicks are routed like mouse moves, with double coordinates.
		/// </summary>
		protected int OnMouseDoubleClickSuccs( double x, double y, ref bool handled )
		{
			int result = 0;

			if(Hidden) return result;

			foreach(Element child in _f658c_)
			{
				if(child.Hidden) continue;

				int childResult = child.OnMouseDoubleClick_(x - child.X, y - child.Y, ref handled); if(childResult != 0) result = childResult;
				if(handled) break;
			}
			return result;
		}
		public virtual int OnMouseDoubleClick_( double x, double y, ref bool handled ) 
		{ 
			int result = OnMouseDoubleClickSuccs(x, y, ref handled);
			return result; 
		}

		/// <summary>
		/// Key presses go to visible children in order, with no coordinates, until one sets
		/// handled.
		/// </summary>
		protected int OnKeyPressSuccs( KeyPressEventArgs e, ref bool handled )
		{
			int result = 0;

			if(Hidden) return result;

			foreach(Element child in _f658c_)
			{
				if(child.Hidden) continue;

				int childResult = child.OnKeyPress_(e, ref handled); if(childResult != 0) result = childResult;
				if(handled) break;
			}
			return result;
		}

		public virtual int OnKeyPress_( KeyPressEventArgs e, ref bool handled ) 
		{ 
			int result = OnKeyPressSuccs(e, ref handled);
			return result; 
		}

		/// <summary>
		/// Every visible child gets OnAbort; there is no handled flag to stop the walk.
		/// </summary>
		protected void OnAbortSuccs()
		{
			if(Hidden) return;

			foreach(Element child in _f658c_)
			{
				if(child.Hidden) continue;

				child.OnAbort();
			}
		}

		public virtual void OnAbort()
		{
			OnAbortSuccs();
		}

		/// <summary>
		/// Compares the modifier state for equality, so Control held together with Shift or Alt
		/// gives false.
		/// </summary>
		public static bool IsToggleSelection()
		{
			bool result = (Control.ModifierKeys == (Keys.Control)) ? true : false;
			return result;
		}

		/// <summary>
		/// Same exact test, for Shift alone.
		/// </summary>
		public static bool _f65d4_()
		{
			bool result = (Control.ModifierKeys == (Keys.Shift)) ? true : false;
			return result;
		}

		/// <summary>
		/// Normalises the band from the start point to (x, y) so the width and height are never
		/// negative. Example: start (10, 20) and mouse (4, 25) give left 4, top 20, width 6 and
		/// height 5. The values pass through float, the type they are later drawn with.
		/// </summary>
		private void updateRubberBand( double x, double y )
		{
			_f6585_ = (float)(x < _f56a2_ ? x : _f56a2_);
			_f6586_ = (float)(y < _f56a3_ ? y : _f56a3_);
			_f6587_ = (float)Math.Abs(x - _f56a2_);
			_f6588_ = (float)Math.Abs(y - _f56a3_);
		}

		/// <summary>
		/// Draws the subtree, first adding this element's offset. While a drag exists in Default
		/// mode, selected elements shift by the drag delta, and that shift carries into their
		/// children. Children are painted before this element's own shapes, so the shapes end up on
		/// top. Always returns 0.
		/// </summary>
		public int draw( Graphics dc, double offsetX, double offsetY, double zoom, int drawMode)
		{
			if(Hidden) return 0;

			offsetX += X; offsetY += Y;

			double dragX, dragY; Positions dragPos;
			Element draggedObj = getDraggedObject(out dragX, out dragY, out dragPos);

			if(draggedObj != null && CurrentMode == Mode.Default && Selected)
			{
				offsetX += _f569f_;
				offsetY += _f56a0_;
			}

			foreach(Element child in _f658c_)
			{
				child.draw(dc, offsetX, offsetY, zoom, drawMode);
			}

			foreach(BaseElement shape in m_shapes)
			{
				shape.draw(dc, offsetX, offsetY, zoom, drawMode);
			}

			// The rubber band is drawn last, at the root only, as a dotted outline on top of
			// everything. It is held in the coordinates the root is placed in, not the root's own.
			if(Pre == null && CurrentMode == Mode.RubberBanding)
			{
				RectangleElement shape2 = new RectangleElement(_f6585_, _f6586_, _f6587_, _f6588_, DashStyle.Dot, Color.Black, Color.Transparent, 1);
				shape2.draw(dc, offsetX - X, offsetY - Y, zoom, drawMode);
			}

			return 0;
		}
	}
}
