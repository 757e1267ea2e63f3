/*
 * Parses dotted property paths such as "person.address[5].city" and maps them to fragments. A few
 * whole-match keywords, compared ignoring case, are turned into special fragments first. Then an
 * "e[n]." prefix selects an explicit level, and a chain of "parent." prefixes selects a negative
 * level. Anything else becomes a simple property looked up on the row's last object.
 */
using System;
using System.Text.RegularExpressions;

namespace ValdeVan.FluidTools.FlexList.Base
{
    /// <summary>
    /// Implementation which detects properties e.g. person.first-name; in property format: obj-1.obj-1-1.property (e.g. person.address[5].city)
    /// </summary>
    internal class FlexListRegexChainItemCellFragmentProperties : FlexListCellFragmentParser
    {
        #region Construction

        /// <summary>
        /// These prefixes are compared ignoring case. The level is read from the text after
        /// LevelAccessPath, and ParentAccessPath is stripped once for each step up.
        /// </summary>
        public static readonly string
            ParentAccessPath = "parent.",
            Level0AccessPath = "e[0].",
            Level1AccessPath = "e[1].",
            Level2AccessPath = "e[2].",
            Level3AccessPath = "e[3].",
            LevelAccessPath = "e[";

        /// <summary>
        /// Each segment is letters, digits or minus signs, with an optional "[...]" or "(digits)"
        /// suffix and an optional dot. The pattern itself is case-sensitive.
        /// </summary>
        private static readonly Regex m_PropertyRegex = new Regex(
            @"(
								[a-zA-Z0-9-]+		  # Property consisting of characters, numbers and minus sign
								(
									(\[.+?\])	  # Postfix with square brackets
									|			  # -or-
									(\([0-9]+?\))  # Postfix with round brackets
								)?				 # Postfix may occur once
								\.?				# Object separator
							)+					 # One or more occurrences
							",
            RegexOptions.IgnorePatternWhitespace);

        #endregion

        #region Methods

        protected override Regex GetRegex()
        {
            var regex = m_PropertyRegex;
            return regex;
        }

        protected override IFlexListCellFragment CreateFragmentForMatch(Match match)
        {
            IFlexListCellFragment retFragment;
            // Keywords are compared against the entire match, so "quantity.total" is not the
            // quantity keyword but an ordinary path.
            if (String.IsNullOrEmpty(match.Value))
            {
                retFragment = new FlexListCellFragmentFixedText("");
            }
            else
            {
                // before property parsing check if special keyword
                if (String.Equals(match.Value, "row-id", StringComparison.OrdinalIgnoreCase))
                {
                    retFragment = new FlexListCellFragmentFixedText("%%ROWID%%");
                }
                else if (String.Equals(match.Value, "quantity", StringComparison.OrdinalIgnoreCase))
                {
                    retFragment = new FlexListCellFragmentQuantity();
                }
                else if (String.Equals(match.Value, "objects", StringComparison.OrdinalIgnoreCase))
                {
                    retFragment = new FlexListCellFragmentObjects();
                }
                else if (String.Equals(match.Value, "object-index", StringComparison.OrdinalIgnoreCase))
                {
                    retFragment = new FlexListCellFragmentObjectIndex();
                }
                else if (match.Value.StartsWith("column[", StringComparison.OrdinalIgnoreCase))
                {
                    // Any match starting with "column[" is handed over whole, for example
                    // "column[2]".
                    retFragment = new FlexListCellFragmentColumnHeader(match.Value);
                }
                else
                {
                    retFragment = null;
                    // check if >e[LEVEL]< at beginning
                    if (match.Value.StartsWith(LevelAccessPath, StringComparison.OrdinalIgnoreCase))
                    {
                        var startIndex = match.Value.IndexOf("[");
                        // If "]." is absent, endIndex is -1 and "e[2]" without a trailing
                        // path is handled as a simple property below.
                        var endIndex = match.Value.IndexOf("].");
                        // For "e[2].name", startIndex is 1 and endIndex 3, so the digits "2" give
                        // level 2 and the path "name". A non-number such as "e[x].name" leaves
                        // retFragment null and falls through.
                        if (endIndex > startIndex && int.TryParse(match.Value.Substring(startIndex + 1, endIndex - startIndex - 1), out int levelIndex))
                        {
                            retFragment = new FlexListCellFragmentLevelProperty(match.Value.Substring(endIndex + 2), levelIndex);
                        }
                    }

                    if (retFragment == null)
                    {
                        // then check if >parent.<
                        if (match.Value.StartsWith(ParentAccessPath, StringComparison.OrdinalIgnoreCase))
                        {
                            var str = match.Value;
                            var levelIndex = 0;
                            // Each leading "parent." lowers the level by one: "parent.parent.name"
                            // gives level -2 and path "name". The length test keeps a bare
                            // "parent." intact, producing level 0 with that text as the path.
                            while (str.Length > ParentAccessPath.Length && str.StartsWith(ParentAccessPath, StringComparison.OrdinalIgnoreCase))
                            {
                                levelIndex--;
                                str = str.Substring(ParentAccessPath.Length);
                            }
                            retFragment = new FlexListCellFragmentLevelProperty(str, levelIndex);
                        }
                        else
                        {
                            // No prefix matched, so the whole path is looked up on the row's last
                            // object.
                            retFragment = new FlexListCellFragmentSimpleProperty(match.Value);
                        }
                    }
                }
            }
            return retFragment;
        }

        #endregion
    }
}
