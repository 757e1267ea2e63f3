/*
 * Encodes several strings into one text separated by a delimiter character and decodes such text
 * back into its parts. Join escapes backslashes and delimiters inside items with a backslash.
 * Split cuts at unescaped delimiters, and UnEscapeString removes the escapes. Both public methods
 * log exceptions through Trace and return an empty result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ValdeVan.Common
{
    // ReSharper disable once InconsistentNaming
    public static class DelimitedString
    {
        private const char   DefaultEscapeChar         = '\\';
        private const string DefaultEscapeCharAsString = "\\";

        static public string Join( char delimiter, params string[] strings )
        {
            try
            {
                var delimiterString = delimiter.ToString();
                // Backslashes are doubled before delimiters are escaped, so the backslash put in
                // front of a delimiter is not doubled again; with ';' the items "a;b" and "c\"
                // join to "a\;b;c\\".
                return string.Join( delimiterString, strings.Select( s => s.Replace( DefaultEscapeCharAsString, DefaultEscapeCharAsString + DefaultEscapeCharAsString ).Replace( delimiterString, DefaultEscapeCharAsString + delimiterString ) ) );
            }
            catch ( Exception e )
            {
                Trace.WriteLine( "Exception in DelimitedString.Join: " + e.Message );
            }

            return string.Empty;
        }

        static public string[] Split( string source, char delimiter, StringSplitOptions stringSplitOptions = StringSplitOptions.None )
        {
            try
            {
                var resultItem      = new List<string>();
                var delimiterString = delimiter.ToString();

                var startIndex      = 0;
                for ( var i = 0; i < source.Length; i++ )
                {
                    var isEscaped = false;
                    if ( source[i] == DefaultEscapeChar )
                    {
                        // Next char is escaped so it is always a regular char
                        isEscaped = true;
                        // Steps onto the character after the escape so it is never taken as a
                        // delimiter; it stays in the section, and UnEscapeString removes the
                        // escape later.
                        i++;
                    }

                    if ( !isEscaped && source[i] == delimiter )
                    {
                        // Found the delimiter -> add result and prepare next index
                        var tmp = UnEscapeString( source.Substring( startIndex, i - startIndex ), delimiterString );
                        if ( tmp.Length > 0 || stringSplitOptions == StringSplitOptions.None )
                            resultItem.Add( tmp );

                        startIndex = i + 1;
                    }

                    // Runs in the same pass as the delimiter test, so a trailing delimiter also
                    // emits the empty last section: with None, "a;" yields "a" and "". An empty
                    // source never enters the loop and yields no items at all.
                    if ( i == source.Length - 1 )
                    {
                        // Add last section after last delimiter
                        var tmp = UnEscapeString( source.Substring( startIndex ), delimiterString );
                        if ( tmp.Length > 0 || stringSplitOptions == StringSplitOptions.None )
                            resultItem.Add( tmp );
                    }
                }

                return resultItem.ToArray();
            }
            catch ( Exception e )
            {
                Trace.WriteLine( "Exception in DelimitedString.Split: " + e.Message );
            }

            return new string[0];
        }

        /// <summary>
        /// Turns escaped delimiters back into delimiters, then doubled backslashes into single
        /// ones, undoing the two replacements made by Join.
        /// </summary>
        static private string UnEscapeString( string src, string delimiterString )
        {
            return src.Replace( DefaultEscapeCharAsString + delimiterString, delimiterString )
                      .Replace( DefaultEscapeCharAsString + DefaultEscapeCharAsString, DefaultEscapeCharAsString );
        }
    }
}
