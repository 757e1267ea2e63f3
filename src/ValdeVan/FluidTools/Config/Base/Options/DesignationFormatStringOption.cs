/*
 * Stores a DesignationFormatString as an option and exposes the prefix, content and postfix of
 * each line through keyed text queries and keyed text updates. GetValue reads a detail key such as
 * "Prefix2". It answers with one part of one line, a content flag, or a preview of all lines with
 * their placeholder tokens filled by fixed sample text. SetNewValue passes text to
 * ConvertFromInvariantString, which edits a copy of the current value. That edit either changes
 * one part of one line or replaces the whole format string, and Value is assigned only when the
 * conversion succeeds.
 */
using System;
using System.Diagnostics;

namespace ValdeVan.FluidTools.Config.Base.Options
{
    public class DesignationFormatStringOption : GenericOption<DesignationFormatString>
    {
        public static readonly string Identifier = "designation-format";

        public DesignationFormatStringOption( string ident, string value )
            : base( ident, new DesignationFormatString( value ), new DesignationFormatString( value ) )
        {
        }

        public DesignationFormatStringOption( string ident )
            : this( ident, string.Empty )
        {
        }

        protected DesignationFormatStringOption( DesignationFormatStringOption copy )
            : base( copy )
        {
        }

        public override IOption CreateCopy()
        {
            IOption copy = new DesignationFormatStringOption( this );
            return copy;
        }

        protected override DesignationFormatString CreateCopyOf( DesignationFormatString value )
        {
            DesignationFormatString copy = value.CreateCopy();
            return copy;
        }

        public override bool SetNewValue( string newValue )
        {
            try
            {
                // Conversion works on a copy of the current value, so a failed or throwing
                // conversion leaves Value as it was.
                if ( !ConvertFromInvariantString( newValue, this.Value, out DesignationFormatString newValueResult ) )
                    return false;

                Value = newValueResult;
                return true;
            }
            catch ( Exception exc )
            {
                Trace.WriteLine( "Exception in DesignationFormatStringOption.SetNewValue: " + exc.Message );
            }
            return false;
        }

        public override string GetValue( string detail )
        {
            if ( string.IsNullOrEmpty( detail ) )
                return GetValue();
            
            try
            {
                // The number after the key word is a one-based line number turned into an index:
                // "Prefix2" gives index 1, while "Prefix0" and "Prefix1" both give index 0. An
                // index past the last line falls through to the later checks and ends in an empty
                // string.
                string str = "Prefix";
                if ( detail.Contains( str )
                    && int.TryParse( detail.Substring( detail.IndexOf( str ) + str.Length ), out int index ) )
                {
                    if ( index > 0 )
                        index--;

                    if ( index < Value.Lines.Count )
                        return Value.Lines[index].Prefix ?? "";
                }

                str = "HasContent";
                if ( detail.Contains( str )
                    && int.TryParse( detail.Substring( detail.IndexOf( str ) + str.Length ), out index ) )
                {
                    if ( index > 0 )
                        index--;

                    if ( index < Value.Lines.Count && !string.IsNullOrEmpty( Value.Lines[index].Content ) )
                        return bool.TrueString.ToLowerInvariant();

                    // A matched HasContent key answers "false" also when the line number lies past
                    // the last line.
                    return bool.FalseString.ToLowerInvariant();
                }

                str = "Content";
                if ( detail.Contains( str )
                    && int.TryParse( detail.Substring( detail.IndexOf( str ) + str.Length ), out index ) )
                {
                    if ( index > 0 )
                        index--;

                    // Content comes back in square brackets, so an empty line reads as "[]".
                    if ( index < Value.Lines.Count )
                        return string.Format( "[{0}]", Value.Lines[index].Content ?? "" );
                }

                str = "Postfix";
                if ( detail.Contains( str )
                    && int.TryParse( detail.Substring( detail.IndexOf( str ) + str.Length ), out index ) )
                {
                    if ( index > 0 )
                        index--;

                    if ( index < Value.Lines.Count )
                        return Value.Lines[index].Postfix ?? "";
                }

				// Preview needs no number. It joins each line's non-empty prefix, content and
				// postfix, with every placeholder token in the content swapped for a fixed sample
				// string.
				str = "Preview";
				if (detail.Contains(str))
				{
					string result = "";
					foreach (var item in Value.Lines)
					{
						if(!string.IsNullOrEmpty(item.Prefix))
							result += item.Prefix;
						if(!string.IsNullOrEmpty(item.Content))
							result += item.Content
								.Replace("%ID%", "K2")
								.Replace("%PG%", "P1")
								.Replace("%PN%", "6")
								.Replace("%CL%", "3")
								.Replace("%RW%", "C")
								.Replace("%TO%", "K4")
								.Replace("%TC%", "5")
								.Replace("%IN%", "1")
								.Replace("%LC%", "2")
								.Replace("%CM%", "K3")
								.Replace("%CT%", "2")
								.Replace("%CN%", "4");
						if (!string.IsNullOrEmpty(item.Postfix))
							result += item.Postfix;
					}
					return result;
				}
			}
            catch ( Exception exc )
            {
                Trace.WriteLine( "Exception in DesignationFormatStringOption.GetValue(string detail): " + exc.Message );
            }

            // Unknown keys, out-of-range lines and caught exceptions all end here.
            return string.Empty;
        }

        public override string GetTypeName()
        {
            return Identifier;
        }

        protected override string ConvertToInvariantString( DesignationFormatString valueToConvert )
        {
            string str = valueToConvert.FormatString;
            return str;
        }

        protected override bool ConvertFromInvariantString(
            string valueToConvert, DesignationFormatString valueBeforeConversion, out DesignationFormatString valueInT )
        {
            // Starting from a copy of the previous value lets a single-part edit keep every other
            // line unchanged.
            valueInT = valueBeforeConversion.CreateCopy();

            // Marked text has the form "<text>||Prefix<n>", and the part before the marker becomes
            // that part of line n; "Foo||Content3" sets the content at index 2 to "Foo". The
            // offsets 8 and 9 are the lengths of "||Prefix" and of "||Content" or "||Postfix".
            // Only the first marker found in this order is used.
            if ( valueToConvert.Contains( "||Prefix" ) )
            {
                string str = valueToConvert.Substring( valueToConvert.IndexOf( "||Prefix" ) + 8 );
                if (int.TryParse(str, out int index))
                {
                    if (index > 0)
                        index--;

                    valueInT.EnsureLineIndexAvailability(index);
                    string prefix = valueToConvert.Substring(0, valueToConvert.IndexOf("||Prefix"));
                    valueInT.Lines[index].Prefix = prefix;
                    return true;
                }
            }
            else if ( valueToConvert.Contains( "||Content" ) )
            {
                string str = valueToConvert.Substring( valueToConvert.IndexOf( "||Content" ) + 9 );
                if (int.TryParse(str, out int index))
                {
                    if (index > 0)
                        index--;

                    valueInT.EnsureLineIndexAvailability(index);
                    string content = valueToConvert.Substring(0, valueToConvert.IndexOf("||Content"));
                    valueInT.Lines[index].Content = content;
                    return true;
                }
            }
            else if ( valueToConvert.Contains( "||Postfix" ) )
            {
                string str = valueToConvert.Substring( valueToConvert.IndexOf( "||Postfix" ) + 9 );
                if (int.TryParse(str, out int index))
                {
                    if (index > 0)
                        index--;

                    valueInT.EnsureLineIndexAvailability(index);
                    string postfix = valueToConvert.Substring(0, valueToConvert.IndexOf("||Postfix"));
                    valueInT.Lines[index].Postfix = postfix;
                    return true;
                }
            }
            else
            {
                // Text without any marker replaces the whole format string.
                valueInT.FormatString = valueToConvert;
                return true;
            }

            // A marker followed by text that does not parse as an integer ends here with false.
            return false;
        }
    }
}
