/*
 * Converts points to "x,y" text and back, for both float and integer points. The writers format
 * each coordinate with SharedResources.NumberFormat. The readers split the text on the comma and
 * parse each half with that same format. Anything that does not give exactly two parsable halves
 * falls back.
 */
using System.Drawing;
using System.Globalization;

namespace FTLib
{
    public partial class XMLInOut
    {
        // Points as text for FTCircuitLayersConverter: "x,y" in the invariant number format.
        // A text that does not parse gives back the fallback value.

        public static string PointFToString(PointF p)
        {
            // The "R" format writes enough digits for the float to parse back to the same value.
            return p.X.ToString("R", SharedResources.NumberFormat) + "," + p.Y.ToString("R", SharedResources.NumberFormat);
        }

        public static string PointToString(Point p)
        {
            return p.X.ToString(SharedResources.NumberFormat) + "," + p.Y.ToString(SharedResources.NumberFormat);
        }

        public static PointF StringToPointF(string s, PointF fallback)
        {
            string[] parts = s == null ? null : s.Split(',');
            float x, y;
            // Only exactly two parts are accepted. A null text, "3", "3,4,5" and a half that fails
            // to parse, such as "3,x", all return the fallback. NumberStyles.Float also accepts
            // surrounding blanks, a sign and an exponent, so " 3 , 4e1 " parses to (3, 40).
            if (parts != null && parts.Length == 2
                && float.TryParse(parts[0], NumberStyles.Float, SharedResources.NumberFormat, out x)
                && float.TryParse(parts[1], NumberStyles.Float, SharedResources.NumberFormat, out y))
                return new PointF(x, y);
            return fallback;
        }

        public static Point StringToPoint(string s, Point fallback)
        {
            string[] parts = s == null ? null : s.Split(',');
            int x, y;
            // NumberStyles.Integer accepts blanks and a sign but no decimal point, so "3.5,4"
            // returns the fallback.
            if (parts != null && parts.Length == 2
                && int.TryParse(parts[0], NumberStyles.Integer, SharedResources.NumberFormat, out x)
                && int.TryParse(parts[1], NumberStyles.Integer, SharedResources.NumberFormat, out y))
                return new Point(x, y);
            return fallback;
        }
    }
}
