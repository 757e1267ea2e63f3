/*
 * Splits a string at a separator character, except where the separator lies inside double quotes,
 * and keeps the quotes in the resulting items. If an exception occurs, it is logged and the items
 * found so far are returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace ValdeVan.Common
{
    //==================================================================================
    // 
    //==================================================================================
    public abstract class StringHelper
    {
        //==================================================================================
        // 
        //==================================================================================
        public static string[] QuotedSplit(string s, char separator, StringSplitOptions stringSplitOptions)
        {
            // A null or empty input gives an empty array rather than one empty item.
            if ( string.IsNullOrEmpty(s) )
                return new string[0];

            var list = new List<string>();
            try
            {
                var sb = new StringBuilder(s.Length);
                int i=0;
                while (i < s.Length)
                {
                    if (separator == s[i])
                    {
                        var item = sb.ToString();
                        if ((stringSplitOptions != StringSplitOptions.RemoveEmptyEntries) || !string.IsNullOrEmpty(item))
                            list.Add(item);
                        sb.Clear();
                        i++;
                    }
                    else if ('"' == s[i])
                    {
                        // Copies the opening quote and everything up to and including the closing
                        // quote, so separators inside are kept: a,"b,c",d splits into a, "b,c" and
                        // d. An unclosed quote runs to the end of the string.
                        sb.Append(s[i++]);
                        while (i < s.Length && '"' != s[i])
                            sb.Append(s[i++]);
                        if (i < s.Length)
                            sb.Append(s[i++]);
                    }
                    else
                        sb.Append(s[i++]);
                }
                // Only a non-empty remainder is added, so a trailing separator produces no final
                // empty item even with None: "a," gives just "a".
                if (sb.Length > 0)
                {
                    var item = sb.ToString();
                    if ((stringSplitOptions != StringSplitOptions.RemoveEmptyEntries) || !string.IsNullOrEmpty(item))
                    {
                        list.Add(item);
                    }
                }
            }
            catch(Exception e)
            {
                Trace.WriteLine("Exception in StringHelper.QuotedSplit: " + e.Message);
            }
            return list.ToArray();
        }
    }
}
