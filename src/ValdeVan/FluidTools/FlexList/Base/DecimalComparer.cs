/*
 * Orders two strings by the first signed decimal number found in each one, ignoring any text
 * around that number.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ValdeVan.FluidTools.FlexList.Base
{
  public static class DecimalComparer
  {
    private static Regex _Parser = new Regex("-?[0-9]+(\\.[0-9]+)?", RegexOptions.Compiled);

    public static int Compare(string x, string y)
    {
      try
      {
        decimal d1 = new decimal();
        decimal d2 = new decimal();
        // An empty, missing or number-free value stays zero, so "abc" and "0" compare equal;
        // "v1.2.3" parses as 1.2 because only the first match is used.
        if (!String.IsNullOrEmpty(x))
          decimal.TryParse(DecimalComparer._Parser.Match(x).Value, NumberStyles.Any, (IFormatProvider)CultureInfo.InvariantCulture, out d1);
        if (!String.IsNullOrEmpty(y))
          decimal.TryParse(DecimalComparer._Parser.Match(y).Value, NumberStyles.Any, (IFormatProvider)CultureInfo.InvariantCulture, out d2);
        return decimal.Compare(d1, d2);
      }
      catch(Exception ex)
      {
        Trace.WriteLine("Exception in DecimalComparer.Compare: " + ex.Message);
      }
      // Any exception is logged and reported as equal.
      return 0;
    }
  }
}
