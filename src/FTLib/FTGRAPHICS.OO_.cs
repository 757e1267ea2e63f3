using System;
using System.Collections.Generic;
using System.Drawing;

namespace FTLib
{
	public partial class FTComponent: FTObject
    {
        #region Properties
        #endregion

        #region Classes

		/// <summary>
    /// Flowdraw graphics context for printing
    /// </summary>
    /// <remarks>
    /// This class provides data storage for all flowdraw drawing parameters.  The parameters are stored on a
    /// stack in the Graphics class and when the stack is ''pushed'' the current drawing parameters are saved
    /// here and when the stack is ''poped'' the last saved parameters in this object are restored to the 
    /// Graphics class.  This facility allows the flowdraw components to draw themselves with menu modified
    /// default settings.
    /// </remarks>
		public partial class ComponentGraphics	// component context for printing
		{
			public partial class GraphicsLayer // drawing context for custom symbol editor
			{
				/// <summary>
				/// Option set for one drawing pass. Fields left out of the constructor keep the
				/// defaults declared here.
				/// </summary>
				public class DrawOptions // drawing context for designer 
				{
					//	If set to true graphics are clipped to the current rectangle.
					public bool _f36dc_ = false;
					//	If set to true then fills will be drawn in the current normal fill color.
					public bool _f36dd_ = true;
					//	If set to true a colored background will be drawn for all objects.
					public bool _f36de_ = false;
					//	If set to true the object's color will be modified such that it has 
					//	a 50% luminance and a 50% alpha.
					public bool _f36df_ = false;
					//	If set to true lines, text, and connections will be drawn using their current colors and fonts.
					public bool _f36e0_ = false;
					//	If set to true then lines will be drawn in the current line color;
					public bool _f36e1_ = true;
					//	If set to true then text will be drawn in the current font.
					public bool _f14dc_ = true;
					//	Set to true to include the termiation style of the lines in the context
					public bool _f36e2_ = true;
					//	If set to true then artwork windows will be scaled by the 'Printscale'
					public bool ApplyScale = true;
					//	If set to true artwork designer ports will be drawn according to the current
					//	tab sheet rotation direction setting (CW/CCW)
					public bool ApplyRotation = true;
					//	If set to true then printing will be done with the current views offset
					public bool ApplyOffset = true;
					//	If set to true lines will ''bound'' to terminals that are colinear.
					public bool _f36e6_ = false;
					//	If set to true then connections are drawn.
					public bool _f36e7_ = true;
					//	Set true when the context is an offscreen context
					public bool _f36e8_ = false;
					//	Set true when we need to output the line terminal markings
					public bool _f36e9_ = false;

					/// <summary>
					/// Both mapping fields are null by default; code that reads them must check for
					/// null.
					/// </summary>
					public Dictionary<string, string> TextMapping = null;
					public Dictionary<string, Dictionary<string, string>> TextMappings = null;

					//	Set to true when the context is 'recording' a tell command.  When recording the
					//	graphic object code that is generated needs to be configured in a special way.
					public bool _f36ea_ = false;
					//	Set to true to include the end line caps in the context
					public bool _fea9_ = false;
					//	The shade multiplier used to modifie the color
					public double _fea7_ = 1;
					//	Determines if a symnbol will draw pin labels. -1 indicates that the setting applies
					//	to all objects 
					public double LineThicknessOverride = -1;
					//	The color to use when drawing all objects
					public Color _f2268_ = Color.Transparent;
					/// <summary>
					/// STY_NO_VALUE is the default and marks that no override line style is set.
					/// </summary>
					public LineStyle LineStyleOverride = LineStyle.STY_NO_VALUE;
					//	If set to true and the text mapping is not empty then map text to locale 1.
					public bool _f36ec_ = true;
					//	Flag determines if we want to render menu headers
					public bool _f36ed_ = false;
					//	If set to true and the text mapping specifies
					//	original and locale text create a tell line 
					//	where original_text = 'locale1_text'
					//	to set the SND locale text to the original FT text
					public bool _f36ee_ = false;
					//	Output to GDIPlus.config?
					public bool _f36ef_ = true;
					public double _f2d22_ = 0;// rotation of the contenxt 
					public bool _f36f0_ = true;
					// Extent options (ComponentGraphics.GetRealExtent, FTComponent.RealExtent): shrink a text box to its
					// measured text, count the "CAM" layer, add the ident's 25 units below the part, add the
					// part's margins. Off unless a caller sets them (GetRealExtentWithMargins sets IncludeMargins).
					public bool FitText = false;
					public bool IncludeCam = false;
					public bool IncludeIdent = false;
					public bool IncludeMargins = false;

				
					/// <summary>
					/// The scale, rotation and offset arguments set ApplyScale, ApplyRotation and ApplyOffset
					/// respectively.
					/// </summary>
					public DrawOptions(bool use_line_color, bool use_font,bool line_caps, bool scale, 
            bool rotation, bool offset, bool offscreen_context)
					{
						_f36e1_ = use_line_color;
						_f14dc_ = use_font;
						this._f36e2_ = line_caps;
						this.ApplyScale = scale;
						this.ApplyRotation = rotation;
						this.ApplyOffset = offset;
						this._f36e8_ = offscreen_context;
					}
				}
				public struct _s2c_
				{
					public string _f35e8_;
					public double Multiplier;
				}
			}

			//---- ENUMS ----------------------------------------------------------------------------
			public enum TriConStyle
			{
				// flowDraw styles --------------------------------------------
				Normal		= 0,	// normal terminal
				/// <summary>
				/// The explicit values 0 to 4 fix these members; the members after Circle continue
				/// numbering from 5 in declaration order. Inserting a member anywhere shifts the
				/// values of all the members after it.
				/// </summary>
				Undefined	= 1,	// undefined style
				Small		= 2,	// small terminal
				None		= 3,	// no terminal
				Circle		= 4,	// circle terminal
				// interface module styles ------------------------------------
				INTL,			// module interface:  left
				INTR,			// module interface:  right
				INTT,			// module interface:  top
				INTB,		// module interface:  bottom
				// FlowDraw Branch Styles -----------------------------------
				BRS,// |<-
				BRN,// <-|
				BRE,// <-- 
				BRW,// -->
				// FlowDraw Slot Pressure Styles ----------------------------
				SNW,// South/North/West
				SNE,// South/North/East
				SWE,// South/West/East
				SEW,// South/East/West
				NSW,// North/South/West
				NSE,// North/South/East
				NWE,// North/West/East
				NEW,// North/East/West
				WES,// West/East/South
				WEN,// West/East/North
				WSN,// West/South/North
				WNS,// West/North/South
				EWS,// East/West/South
				EWN,// East/West/North
				ESN,// East/South/North
				ENS,// East/North/South
			}      // terminal styles 

			public enum ZLocation
			{
				Background, 
				Symbols,
				Foreground,
				/// <summary>
				/// The values are implicit, so reordering the members changes the stored numbers.
				/// </summary>
				_e182_
			}

			#region This is a FlowDraw specific flag enumeration

			/// <summary>
			/// Object state flags 
			/// </summary>
			/// <remarks>The flags are used in FTObject ''state'' properties
			/// </remarks>
			[Flags]
			public enum StateFlags	// 2^n
			{
				None						= 0x00000,									//0
				Intersect					= 0x00001,  					// 2^0 = 1
				DoubleIds					= 0x00002,  					// 2^1 = 2
				LostLink					= 0x00004,  					// 2^2 = 4
				AnimatedHighlighted			= 0x00008,  					// 2^3 = 8
				DoubleReferenceLabels		= 0x00010,  					// 2^4 = 16
				Flagged						= 0x00020,  					// 2^5 = 32 this object is flagged to be traced
				Outside						= 0x00040,  					// 2^6 = 64 is outside a specified boundary
				UnassignedTerminal			= 0x00080,  					// 2^7 = 128
				DoubleTerminalReferences	= 0x00100,  					// 2^8 = 256
				CyclicObjectReferences		= 0x00200,  					// 2^9 = 512
				UnassignedCable				= 0x00400,  					// 2^10 = 1024
				MissingTranslation			= 0x000800, // locale specific objects' translation info is missing
				DigitalOutputsConnected		= 0x001000,
				DigitalLoop					= 0x002000, // there are digital loops from digital outputs
				GrafcetFalseTransitionAction = 0x004000,
				UnlicensedDomainComponent	= 0x008000,
				_ec1_	        = 0x10000,
				UnsupportedComponent		= 0x20000, // output type currently not supported 
				InvalidParameterSet			= 0x40000,
				CorrectedParameterSet		= 0x80000,
				GrafcetSyntaxError          = 0x100000,
				TranslatedNumbers			= 0x200000, // for localized KB or amsl
				Repaired					= 0x400000,
				IncorrectDefect				= 0x800000,
				HighlightTableLine			= 0x1000000,
				DoubleObjectReferences		= 0x2000000,
				SelectedTableLine			= 0x4000000,
			}

			/// <summary>
			/// Graphic highlight state
			/// </summary>
			/// <remarks>The specified values are in order of priority highest to lowest
			/// </remarks>
			public enum HighlightState
			{
				Normal,						// object is drawn normal
				Selected,					// object is drawn internally highlighted
				_f12ac_,					// object is drawn 'externaly' highlighted
				_f12ab_		// object is drawn 'externaly' highlighted and interally highlighted
			}

			/// <summary>
			/// Internal highlight state
			/// </summary>
			/// <remarks>The specified values are in order of priority highest to lowest
			/// </remarks>
			public enum SignalHighlight
			{
				Normal,				// object is drawn normal
				BinaryInput,			// object is drawn highlighted as a binary input
				BinaryOutput			// object is drawn highlighted as a binary output
			}

			/// <summary>
			/// Text alignment flags on the horizontal axis
			/// </summary>
			public enum _f354f_ : int
			{
				None,
				Left,
				Right,
				Center
			}

			/// <summary>
			/// Text alignment flags on the vertical axis
			/// </summary>
			public enum _f3550_
			{
				None,
				Top,
				Bottom,
				Center,
				Baseline,
			}

			[Flags]
			public enum _f3551_ : int
			{
				None = 0x0,
				Static = 0x1,
				NoZoom = 0x2,
				NoScroll = 0x4,
			}
			#endregion

           
		}    // graphics context

		/// <summary>
		/// A span from begin to end with a width, colour and line style.
		/// </summary>
		private class LineSpan
		{
			public long _f2eef_;
			public long end;
			public long _f3811_;
			public Color color;
			public LineStyle style;

			public LineSpan(long begin, long end, long width, Color color, LineStyle style)
			{
				this._f2eef_ = begin;
				this.end = end;
				this._f3811_ = width;
				this.color = color;
				this.style = style;
			}
		}
			#endregion	//Classes
	}    
}
