/*
 * Serializes a text box's frame style as XML attributes, turning the enum into a string through a
 * fixed mapping.
 */
using static FTLib.FTComponent.ComponentGraphics.FTTextBox;

namespace FTLib
{
	public partial class XMLInOut
	{
		public static string _f4943_(TextFrameStyle style)
		{
			bool isRect = style == TextFrameStyle.Rect;
			string result;
			if (isRect) {
				result = XMLInOut._f4553_;
			} else {
				bool isEllipse = style == TextFrameStyle.Ellipse;
				if (isEllipse) {
					result = XMLInOut._f4561_;
				} else {
					bool isRoundedRect = style == TextFrameStyle._e18a_;
					if (isRoundedRect) {
						result = XMLInOut._f472e_;
					} else {
						bool isStadium = style == TextFrameStyle.StadiumShape;
						if (isStadium) {
							result = XMLInOut._f472f_;
						} else {
							bool isDefault = style == TextFrameStyle.Default;
							if (isDefault) {
								result = XMLInOut._f4585_;
							} else {
								// Any style not matched by the checks above falls back to this
								// string.
								result = XMLInOut._f4537_;
							}
						}
					}
				}
			}
			return result;
		}

		private void WriteTextFrameStyle(TextFrameStyle style)
		{
			// A style whose value is zero writes no attributes at all.
			bool hasFrame = style != 0;
			if (hasFrame) {
				this.XMLWriteAttribute(XMLInOut._f4623_, true);
				// Rect is left implicit: only the flag is written, with no frame-type.
				bool isNotRect = style != TextFrameStyle.Rect;
				if (isNotRect) {
					this.WriteStringAttribute("frame-type", XMLInOut._f4943_(style));
				}
			}
		}
	}
}
