/*
 * Converts a string into an XPath string literal, choosing single quotes, double quotes or a
 * concat() call depending on which quote characters the value holds.
 */
namespace ValdeVan.Common
{
    //==================================================================================
    // 
    //==================================================================================
    public abstract class XPathFilterHelper
    {
        //==================================================================================
        // 
        //==================================================================================
        public static string ToXPathLiteral( string value)
        {
            if (string.IsNullOrEmpty(value))
                return "''";

            if (!value.Contains("'"))
                return "'" + value + "'";

            if (!value.Contains("\""))
                return "\"" + value + "\"" ;

            // When both quote kinds are present, each apostrophe becomes its own double-quoted
            // piece, so a'b"c gives concat('a',"'",'b"c').
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }
    }
}
