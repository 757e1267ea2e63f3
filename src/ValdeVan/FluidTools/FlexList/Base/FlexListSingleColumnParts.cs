using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace ValdeVan.FluidTools.FlexList.Base
{
	/// <summary>
	/// Describes either a text that shall be printed in that column, or a list of property texts.
	/// </summary>
	internal class FlexListColumnPart
	{
		/// <summary>
		/// Either a text or a list of property texts
		/// </summary>
		public string Text { get; set; }
		/// <summary>
		/// Determines whether this part contains property texts or a simple text
		/// </summary>
		public bool IsPropertyText { get; set; }

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="text"></param>
		/// <param name="isProperty"></param>
		public FlexListColumnPart(string text, bool isProperty)
		{
			Text = text;
			IsPropertyText = isProperty;
		}
	}

	/// <summary>
	/// Provides the parsing of fablist content definition texts.
	/// </summary>
	internal class FlexListColumnPartsCollection : IEnumerable<FlexListColumnPart>
	{
		/// <summary>
		/// Called by the class constructor - analyzes the given text and fills the array.
		/// </summary>
		/// <param name="columnDefinition"></param>
		/// <returns></returns>
		private List<FlexListColumnPart> SplitColumnDefinition(string columnDefinition)
		{
			// Initialize the return value
			List<FlexListColumnPart> PartsList = new List<FlexListColumnPart>();

			// Trap null (case #42859)
			if (string.IsNullOrEmpty(columnDefinition))
				return PartsList;

			// Any exception is traced and swallowed, so a failing split returns only the parts
			// collected so far.
			try
			{
				// Find first text in quotes (this eclipses any other getting parsed)
				Match TextMatch = m_TextInQuotesRegex.Match(columnDefinition);
				// Quoted text is found before properties, so words inside quotes are never read as
				// property references.
				if (TextMatch.Success)
				{
					// Text before the quotes is split again on its own and may still hold
					// properties.
					if (TextMatch.Index > 0)
					{
						// For the text before found property match: Call recursively to split in text and properties sections
						string PrevText = columnDefinition.Substring(0, TextMatch.Index);
						PartsList.AddRange(SplitColumnDefinition(PrevText));
					}
					// Add text from quotes
					if (TextMatch.Groups.Count == 2) // text in quotes
						PartsList.Add(new FlexListColumnPart(TextMatch.Groups[1].Value, false));
					else // no text in quotes
						PartsList.Add(new FlexListColumnPart(TextMatch.Value, false));

					// The rest after the match is split again the same way, so the parts keep
					// their order of appearance in the definition.
					if (TextMatch.Index + TextMatch.Length < columnDefinition.Length)
					{
						// For the text after found property match: Call recursively to split in text and properties sections
						string FollowingText = columnDefinition.Substring(TextMatch.Index + TextMatch.Length);
						PartsList.AddRange(SplitColumnDefinition(FollowingText));
					}
				}
				else // no text in quotes
				{
					// Find first object property
					Match PropertyMatch = m_PropertyRegex.Match(columnDefinition);
					// Each recursive call gets a strictly shorter substring, so the recursion
					// ends.
					if (PropertyMatch.Success)
					{
						// Found a property within the column text
						if (PropertyMatch.Index > 0)
						{
							// For the text before found property match: Call recursively to split in text and properties sections
							string PrevText = columnDefinition.Substring(0, PropertyMatch.Index);
							PartsList.AddRange(SplitColumnDefinition(PrevText));
						}
						// Add the property
						PartsList.Add(new FlexListColumnPart(PropertyMatch.Value, true));

						if (PropertyMatch.Index + PropertyMatch.Length < columnDefinition.Length)
						{
							// For the text after found property match: Call recursively to split in text and properties sections
							string FollowingText = columnDefinition.Substring(PropertyMatch.Index + PropertyMatch.Length);
							PartsList.AddRange(SplitColumnDefinition(FollowingText));
						}
					}
					else
						PartsList.Add(new FlexListColumnPart(columnDefinition, false));	// No property in this text
				}
			}
			catch (Exception ex) { Trace.WriteLine("Exception in FlexListColumnPartsCollection.SplitColumnDefinition: " + ex.Message); }

			// Null or empty input gives an empty list, never null.
			return PartsList;
		}

		private readonly List<FlexListColumnPart> m_PartsList;
		/// <summary>
		/// Lazy match between the outer quotes, with extra quotes kept in the group. Example: "abc"
		/// gives the part abc, and ""x"" gives "x".
		/// </summary>
		private readonly Regex m_TextInQuotesRegex = new Regex("\"(\"*.+?\"*)\"");
		/// <summary>
		/// Matches runs such as Name, Items[2].Title or Part(3).Id; bare digits or a hyphen alone
		/// also match, so plain text made of those becomes a property part.
		/// </summary>
		private readonly Regex m_PropertyRegex = new Regex(@"(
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


		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="columnContentDefinition"></param>
		public FlexListColumnPartsCollection(string columnContentDefinition)
		{
			// Parsing runs once here; the parts do not change afterwards.
			m_PartsList = SplitColumnDefinition(columnContentDefinition);
		}

		/// <summary>
		/// Indexer - retrieves part with the given index
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public FlexListColumnPart this[int index]
		{
			get { return m_PartsList[index]; }
		}

		/// <summary>
		/// Retrieves the number of parts in this collection
		/// </summary>
		public int Count
		{
			// m_PartsList is never null once constructed, so Count equals the number of parsed
			// parts.
			get { return (m_PartsList == null) ? 0 : m_PartsList.Count; }
		}

		#region IEnumerable<FlexListColumnPart> Members
		/// <summary>
		/// IEnumerabel member
		/// </summary>
		/// <returns></returns>
		public IEnumerator<FlexListColumnPart> GetEnumerator()
		{
			IEnumerator<FlexListColumnPart> retVal = m_PartsList.GetEnumerator();
			return retVal;
		}

		#endregion

		#region IEnumerable Members
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			System.Collections.IEnumerator retVal = GetEnumerator();
			return retVal;
		}

		#endregion
	}

}
