using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace FTools
{
  // Misc. conversions etc.

  public class Tools
  {
    public static char[] STRING_DELIMITERS = { ';', ' ' };
    /// <summary>
    /// The en-US format keeps '.' as the decimal separator whatever the machine culture, so stored
    /// numbers read back the same.
    /// </summary>
    public static NumberFormatInfo numFormat = new CultureInfo("en-US", false).NumberFormat;

    public static double String2Double(string str)
    {
      // NaN is returned for null, empty or unparsable text; callers must test with double.IsNaN,
      // not ==.
      double res = Double.NaN;
      if (str != null && str != "")
        try
        {
          res = Double.Parse(str, numFormat);
        }
        catch { }
      return res;
    }

    public static string Double2String(double d)
    {
      String res = d.ToString(numFormat);
      return res;
    }

    public static int String2Int(string str)  // Int is saved the sme way as double, so this is similar
    {
      int res;
      // int.MinValue marks text that is null or unparsable; this parse uses the current culture,
      // unlike String2Double.
      if (!int.TryParse(str, out res))
        res = int.MinValue;
      return res;
    }

    public static char[] STRING2FONTSTYLE_DELIMITERS = { '.', ',', ' ' };

    /// <summary>
    /// Only lowercase names are recognised; unknown words are skipped and empty text gives Regular.
    /// A null string throws.
    /// </summary>
    public static FontStyle String2FontStyle(string str)
    {
      FontStyle res = FontStyle.Regular; // No attributes
      String[] fontStyles = str.Split(STRING2FONTSTYLE_DELIMITERS, System.StringSplitOptions.RemoveEmptyEntries);

      foreach (String f in fontStyles)
      {
        if (f == "bold")
          res |= FontStyle.Bold;
        else if (f == "italic")
          res |= FontStyle.Italic;
        else if (f == "underline")
          res |= FontStyle.Underline;
        else if (f == "strikeout")
          res |= FontStyle.Strikeout;
      }
      return res;
    }

    public static string FontStyle2String(FontStyle style)
    {
      // b is true until the first name is written, so commas go only between names, e.g.
      // Bold|Italic gives "bold,italic".
      Boolean b = true;  // first    
      String res = null;

      if ((FontStyle.Bold & style) != 0)
      {
        if (b)
        {
          b = false;
          res = "bold";
        }
        else res += ",bold";
      }
      if ((FontStyle.Italic & style) != 0)
      {
        if (b)
        {
          b = false;
          res = "italic";
        }
        else res += ",italic";
      }
      if ((FontStyle.Underline & style) != 0)
      {
        if (b)
        {
          b = false;
          res = "underline";
        }
        else res += ",underline";
      }
      if ((FontStyle.Strikeout & style) != 0)
      {
        if (b)
        {
          b = false;
          res = "strikeout";
        }
        else
          res += ",strikeout";
      }
      // Regular gives null, not an empty string.
      return res;
    }

    public static char[] STRING2COLOR_DELIMITERS = { '#', ' ' };

    public static Color String2Color(string str) // Color from string, saved from color via Color2String
    {
      // Leading or trailing '#' and spaces are trimmed, so "#FF00FF00" parses; a value with the
      // top bit set, like FF..., still fits since HexNumber reads it as two's complement.
      int num = Int32.Parse(str.Trim(STRING2COLOR_DELIMITERS), System.Globalization.NumberStyles.HexNumber);
      Color res = Color.FromArgb(num);
      return res;
    }

    public static string Color2String(Color color) // String from color
    {
      // X8 always writes all eight ARGB digits, alpha included, so String2Color can restore
      // transparency.
      string res = String.Format("#{0:X8}", color.ToArgb());
      return res;
    }

    public static string DashStyle2String(DashStyle style)  // Dashstyle -> string
    {
      String res;
      // Every DashStyle not listed, Custom included, is saved as "solid".
      if (style == DashStyle.Dash)
        res = "dash";
      else if (style == DashStyle.Dot)
        res = "dot";
      else if (style == DashStyle.DashDot)
        res = "dashdot";
      else
        res = "solid";
      return res;
    }

    // ********************************************************************
    // 2 lines
    // ********************************************************************

    public static int IntersectLines(double a1x, double a1y, double b1x, double b1y,  // 1st point, direction of 1st line
                     double a2x, double a2y, double b2x, double b2y, // 2nd point, direction of 2nd line
                     out double resultX, out double resultY) // result: intersection of the lines
    {
      int res = 1;
      // The outputs start at the first point so they hold a defined value when no single
      // intersection is found.
      resultX = a1x;
      resultY = a1y;
      // This is the 2D cross product of the two directions; zero means they are parallel.
      double parallel = b1y * b2x - b1x * b2y;
      if (Math.Abs(parallel) < 1e-10)  // too small, avoid div by 0
      {
        res = 0; // Lines are parallel, arguments unchanged
      }
      else
      {
        // Cross product of the first direction with the offset between the start points; zero
        // means the second start point lies on the first line.
        double z = b1x * (a2y - a1y) + b1y * (a1x - a2x);
        if (Math.Abs(z) < 1e-06)  // 2nd point lies on 1st line
        {
          // The second start point is then the intersection of the lines.
          resultX = a2x;
          resultY = a2y;
        }
        else
        {
          // t is the parameter on the second line; the result is not limited to either segment.
          double t = z / parallel;
          resultX = a2x + t * b2x;
          resultY = a2y + t * b2y;
        }
      }
      return res;
    }

    // 2 lines from start point and end point

    public static int IntersectLineSegments(double x11, double y11, double x12, double y12,
                     double x21, double y21, double x22, double y22,
                     out double resultX, out double resultY)
    {
      // Returns 0 for parallel, 2 for collinear, 1 otherwise, even when the crossing lies beyond
      // the segment ends; callers check the range themselves.
      int res =
        IntersectLines(x11, y11, x12 - x11, y12 - y11,
           x21, y21, x22 - x21, y22 - y21,
           out resultX, out resultY);
      return res;
    }

    // ********************************************************************
    // Polyline/Rectangle intersection
    // ********************************************************************

    // returns intersection

    public static bool LineIntersectsRect(double xL1, double yL1, double xL2, double yL2, ref RectangleF rect)
    {
      // An end point inside the rectangle counts as a hit without testing the sides.
      if (rect.Contains((float)xL1, (float)yL1) ||  // 1st point within rectangle
         rect.Contains((float)xL2, (float)yL2))
        return true;

      // Rectangle sides:
      double xR = rect.Left + 0.5;
      // The sides are moved half a pixel inward so float rounding keeps the crossing inside
      // rect.Contains.
      double yR = rect.Top + 0.5;
      double wR = xR + rect.Width - 1;
      double hR = yR + rect.Height - 1;

      double resultX, resultY;

      // Test for intersection with each of the 4 sides of the rect
      if (IntersectLineSegments(xL1, yL1, xL2, yL2, xR, yR, wR, yR, out resultX, out resultY) != 0 && // top side
        rect.Contains((float)resultX, (float)resultY) && // lies on side
        (xL1 - resultX) * (xL2 - resultX) <= 1e-03 && // lies in polyline range
        (yL1 - resultY) * (yL2 - resultY) <= 1e-03) // lies in polyline range
        return true;

      if (IntersectLineSegments(xL1, yL1, xL2, yL2, xR, yR, xR, hR, out resultX, out resultY) != 0 && // left side
        rect.Contains((float)resultX, (float)resultY) &&
        (xL1 - resultX) * (xL2 - resultX) <= 1e-03 &&
        (yL1 - resultY) * (yL2 - resultY) <= 1e-03)
        return true;

      if (IntersectLineSegments(xL1, yL1, xL2, yL2, wR, yR, wR, hR, out resultX, out resultY) != 0 && // right side
        rect.Contains((float)resultX, (float)resultY) &&
        (xL1 - resultX) * (xL2 - resultX) <= 1e-03 &&
        (yL1 - resultY) * (yL2 - resultY) <= 1e-03)
        return true;

      if (IntersectLineSegments(xL1, yL1, xL2, yL2, xR, hR, wR, hR, out resultX, out resultY) != 0 && // bottom side
        rect.Contains((float)resultX, (float)resultY) &&
        (xL1 - resultX) * (xL2 - resultX) <= 1e-03 &&
        (yL1 - resultY) * (yL2 - resultY) <= 1e-03)
        return true;

      return false;
    }

    // Polyline/Rect

    public static bool PolylineIntersectsRect(List<double> points, double xR, double yR, double wR, double hR)
    {
      int N = points.Count;
      // At least two points, that is four coordinates, are needed; the list holds x,y pairs in
      // order.
      if (N < 4)
        return false;   // no point or less

      RectangleF rect = new RectangleF((float)xR, (float)yR, (float)wR, (float)hR);

      // Intersection if at least 1 line crosses rectangle,
      // that's sufficient!
      int i = 2;
      double x1 = points[0], y1 = points[1];
      while (i < N)
      {
        double x0 = x1, y0 = y1;
        // An odd coordinate count reads past the end of the list and throws.
        x1 = points[i++]; y1 = points[i++];

        if (Tools.LineIntersectsRect(x0, y0, x1, y1, ref rect))
          return true;
      }
      return false;
    }

    // check if point is inside distance-circle around a polyline-point; return intersection point
    // If circle intersects the polyline in 2 points, the one with the lower index is returned (!)

    public static double distance(double x1, double y1, double x2, double y2)
    {
      return Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
    }

    /// <summary>
    /// On success x and y are overwritten with the vertex or foot point that was found; on failure
    /// they are unchanged.
    /// </summary>
    public static bool PointNearPolyline(List<double> points, ref double x, ref double y, int radius)
    {
      int N = points.Count;
      if (N < 4)
        return false;   // no point or less!

      double x1 = points[0], y1 = points[1];
      if (distance(x, y, x1, y1) < radius)
      {  // Return 2nd point of line
        x = x1; y = y1;
        return true;
      }

      int i = 2;
      while (i < N)
      {
        double x0 = x1, y0 = y1;
        x1 = points[i++]; y1 = points[i++];

        if (distance(x, y, x1, y1) < radius)
        {  // Return 2nd point of line
          x = x1; y = y1;
          return true;
        }

        // 2 lines:
        double resultX, resultY;
        // The second line goes through the query point at right angles to the segment, so its
        // crossing is the nearest point on that segment's line.
        int res = IntersectLines(x0, y0, x0 - x1, y0 - y1, // Note we intersect line with // circle (b<0)
                     x, y, y0 - y1, x1 - x0,
                     out resultX, out resultY);

        // Check position: x0-resultX and x1-resultX must have differ in sign!
        if ((res == 1) &&
           (x0 - resultX) * (x1 - resultX) <= 1e-03 &&
           (y0 - resultY) * (y1 - resultY) <= 1e-06 &&
           distance(x, y, resultX, resultY) < radius)
        {
          x = resultX; y = resultY;
          return true;
        }
      }
      return false;
    }

    // check if point is inside distance-circle around a polyline-point; return index of point
    // Coords are unchanged...

    public static int PolylinePointIndex(List<double> points, ref double x, ref double y, int maxDist)
    {
      int N = points.Count;
      if (N < 2)
        return -1;   // no point or less!

      // Unlike x and y, a hit leaves them holding the matched vertex, and a miss leaves the last
      // vertex.
      double x0 = x, y0 = y; // Save initial point
      int i = 0;
      while (i < N)
      {
        x = points[i++]; y = points[i++];
        // Returns the pair index; example: coordinates 4,5 belong to point 2, and i is 6 after
        // reading them, so 6/2-1 = 2.
        if (distance(x, y, x0, y0) < maxDist)
          return i / 2 - 1;
      }

      return -1;
    }
  }
}
