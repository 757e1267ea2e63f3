/*
 * Describes how a page is divided into labelled rows and columns, each axis holding a position
 * array one entry longer than its label array, both in the defaults and after AutoDivide.
 * AutoDivide fills both axes from a page size, while the static helpers detect a label style from
 * sample labels and produce label sequences and evenly spaced positions for callers to assign.
 * Clone deep-copies the four arrays, and ToString flattens them into one underscore-separated
 * string.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace FTLib
{
    public class PageDivisionData
    {

		/// <summary>
		/// Number and any value not listed map to "numbers".
		/// </summary>
		public static string GetCountModeEnumString(DividerCountMode mode)
		{
			switch (mode)
			{
				case DividerCountMode.LetterUpper: return @"capital-letters";
				case DividerCountMode.LetterLower: return @"lower-letters";
				default: return @"numbers";
			}
		}

		/// <summary>
		/// With two or more labels only the first two are compared: for digits, then capitals, then
		/// small letters, if both contain that class its characters are blanked and the remainders
		/// must match. For "1A" and "1B" the digit pass leaves " A" and " B", which differ, and the
		/// capital pass leaves "1 " twice, giving LetterUpper. With one label the first class it
		/// contains wins, so "A1" gives Number; no match, null or empty input, or a null label
		/// falls back to Number.
		/// </summary>
		public static DividerCountMode GetCountModeEnum(string[] strings)
		{
			try
			{
				char[] Numeric = @"0123456789".ToCharArray();
				char[] LetterUpper = @"ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
				char[] LetterLower = @"abcdefghijklmnopqrstuvwxyz".ToCharArray();

				bool invert = strings != null && strings.Length > 1;
				if (invert)
				{
					string fi = strings[0], se = strings[1];
					if (fi.IndexOfAny(Numeric) >= 0 && se.IndexOfAny(Numeric) >= 0)
					{
						foreach (var c in Numeric)
						{
							fi = fi.Replace(c, ' ');
							se = se.Replace(c, ' ');
						}
						if (fi == se)
						{
							return DividerCountMode.Number;
						}
					}

					// Each pass restarts from the original labels because the previous pass
					// blanked characters in fi and se.
					fi = strings[0]; se = strings[1];
					if (fi.IndexOfAny(LetterUpper) >= 0 && se.IndexOfAny(LetterUpper) >= 0)
					{
						foreach (var c in LetterUpper)
						{
							fi = fi.Replace(c, ' ');
							se = se.Replace(c, ' ');
						}
						if (fi == se)
						{
							return DividerCountMode.LetterUpper;
						}
					}

					fi = strings[0]; se = strings[1];
					if (fi.IndexOfAny(LetterLower) >= 0 && se.IndexOfAny(LetterLower) >= 0)
					{
						foreach (var c in LetterLower)
						{
							fi = fi.Replace(c, ' ');
							se = se.Replace(c, ' ');
						}
						if (fi == se)
						{
							return DividerCountMode.LetterLower;
						}
					}
				}
				else
				{
					if (strings != null && strings.Length > 0)
					{
						if (strings[0].IndexOfAny(Numeric) >= 0)
						{
							return DividerCountMode.Number;
						}

						if (strings[0].IndexOfAny(LetterUpper) >= 0)
						{
							return DividerCountMode.LetterUpper;
						}

						if (strings[0].IndexOfAny(LetterLower) >= 0)
						{
							return DividerCountMode.LetterLower;
						}
					}
				}
			}
			catch { }

			return DividerCountMode.Number;
		}

		public static string GetCountModeString(string[] strings)
		{
			string countmode = GetCountModeEnumString(GetCountModeEnum(strings));
			return countmode;
		}


		/// <summary>
		/// Appends row positions, row labels, column positions and column labels, each followed by
		/// '_', with numbers in SharedResources.NumberFormat; a null array makes the result null.
		/// </summary>
		public override string ToString()
		{
			try
			{
				StringBuilder sb = new StringBuilder();
				for(int i = 0; i < RowPositions.Length; ++i)
				{
					sb.Append(RowPositions[i].ToString(SharedResources.NumberFormat) + "_");
				}
				for (int i = 0; i < RowLabels.Length; ++i)
				{
					sb.Append(RowLabels[i] + "_");
				}
				for (int i = 0; i < ColumnPositions.Length; ++i)
				{
					sb.Append(ColumnPositions[i].ToString(SharedResources.NumberFormat) + "_");
				}
				for (int i = 0; i < ColumnLabels.Length; ++i)
				{
					sb.Append(ColumnLabels[i] + "_");
				}
				return sb.ToString();
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// The four arrays are copied so the clone can be edited without changing this instance; a
		/// null array makes this throw.
		/// </summary>
		public PageDivisionData Clone()
		{
			PageDivisionData clone = (PageDivisionData)MemberwiseClone();
			clone.RowPositions = (double[])RowPositions.Clone();
			clone.RowLabels = (string[])RowLabels.Clone();
			clone.ColumnPositions = (double[])ColumnPositions.Clone();
			clone.ColumnLabels = (string[])ColumnLabels.Clone();
			return clone;
		}

		/// <summary>
		/// Width and height are swapped for landscape, then each axis gets about one band per 210
		/// units, rounded and raised to an even count. For 840 x 594 in portrait: 4 columns of 210
		/// at 0, 210, 420, 630, 840 labelled 1 to 4, and round(2.83) = 3 raised to 4 rows of 148.5
		/// from 0 to 594 labelled A to D.
		/// </summary>
		public void AutoDivide(double wpx, double hpx, bool orientation_landscape)
		{
			try
			{
				if (orientation_landscape)
				{
					var tmp = wpx; wpx = hpx; hpx = tmp;
				}

				// Math.Round rounds halves to even, so 315 / 210 = 1.5 gives 2. A length under 105
				// gives a count of 0, and the arrays then hold only the end position and no
				// labels.
				int columnCount = (int)Math.Round(wpx / 210);
				columnCount += columnCount % 2;
				var columnWidth = wpx / columnCount;

				ColumnPositions = new double[columnCount + 1];
				ColumnLabels = new string[columnCount];

				for (int i = 0; i < columnCount; ++i)
				{
					ColumnPositions[i] = i * columnWidth;
					ColumnLabels[i] = (i + 1).ToString();
				}
				// The last position is set to the full length directly rather than as count times
				// width, so it matches exactly.
				ColumnPositions[columnCount] = wpx;

				int rowCount = (int)Math.Round(hpx / 210);
				rowCount += rowCount % 2;
				var rowHeight = hpx / rowCount;

				RowPositions = new double[rowCount + 1];
				RowLabels = new string[rowCount];

				for (int i = 0; i < rowCount; ++i)
				{
					RowPositions[i] = i * rowHeight;
					RowLabels[i] = Convert.ToChar(65 + i).ToString();
				}
				RowPositions[rowCount] = hpx;
			}
			catch { }
		}

		/// <summary>
		/// Looks only at the first two labels: descending when the first is longer, or when
		/// string.Compare puts it after the second, so {"B","A"} and {"10","9"} both count; null or
		/// fewer than two labels give false.
		/// </summary>
		static private bool IsDescendingOrder(string[] descriptions)
		{
			try
			{
				if(descriptions != null && descriptions.Length > 1 && (descriptions[0].Length > descriptions[1].Length || string.Compare(descriptions[0], descriptions[1]) > 0))
				{
					return true;
				}
			}
			catch { }
			return false;
		}

		public bool ColumnsDescending
		{
			get
			{
				bool result = IsDescendingOrder(ColumnLabels);
				return result;
			}
		}

		public bool RowsDescending
		{
			get
			{
				bool result = IsDescendingOrder(RowLabels);
				return result;
			}
		}

		/// <summary>
		/// Builds count labels starting from first, stepping the last number or letter in it. In
		/// Number mode "X9" with count 3 gives "X9", "X10", "X11"; without a digit run the labels
		/// are first plus 1, 2, 3. descending_order only reverses the finished array, so "1" with
		/// count 3 becomes "3", "2", "1".
		/// </summary>
		static public string[] MakeEnumStrings(int count, string first, DividerCountMode mode, bool descending_order, bool CADLCompatibility)
		{
			string[] strings = new string[count];
			
			if (mode == DividerCountMode.Number)
			{
				for (int i = 0; i < strings.Length; ++i)
				{
					// Matched again on each pass because first is rewritten to the next label; if
					// the digit run does not parse as int, that entry falls back to the appended
					// counter.
					Match nondig = Regex.Match(first, @"(\D*)(\d+)(\D*.*)");
					if(nondig.Success && nondig.Groups.Count > 2)
					{
						if(int.TryParse(nondig.Groups[2].ToString(), out int ito))
						{
							strings[i] = first;
							first = nondig.Groups[1].ToString() + (ito + 1).ToString() + nondig.Groups[3].ToString();
						}
					}
					if (string.IsNullOrEmpty(strings[i]))
					{
						strings[i] = first + (i + 1).ToString();
					}
				}
			}
			else if (mode == DividerCountMode.LetterUpper)
			{
				for (int i = 0; i < strings.Length; ++i)
				{
					// The greedy leading group leaves the second group holding only the last
					// capital letter, so only that letter steps, and Z wraps to A without carrying
					// into earlier letters.
					Match nonlet = Regex.Match(first, @"(.*[^A-Z]*)([A-Z]+)([^A-Z]*.*)");
					if (nonlet.Success && nonlet.Groups.Count > 2)
					{
						var substr = nonlet.Groups[2].ToString();
						var lastchar = substr.Substring(substr.Length - 1, 1).ToCharArray()[0];
						if (Convert.ToUInt16(lastchar) > 0 && lastchar.CompareTo('A') >= 0 && lastchar.CompareTo('Z') <= 0)
						{
							strings[i] = first;
							var newlast = Convert.ToUInt16(lastchar) + 1;
							if (newlast > Convert.ToUInt16('Z'))
							{
								newlast = Convert.ToUInt16('A');
							}
							// With CADLCompatibility the letter after H is J and after N is P, so
							// "G" with count 4 yields G, H, J, K.
							if(CADLCompatibility && (lastchar == 'H' || lastchar == 'N'))
							{
								++newlast;
							}
							first = nonlet.Groups[1].ToString() + substr.Substring(0, substr.Length - 1) + Convert.ToChar(newlast).ToString() + nonlet.Groups[3].ToString();
						}
					}

					if (string.IsNullOrEmpty(strings[i]))
					{
						// With no capital letter in first, the label is first followed by A, B, C
						// and so on by index.
						strings[i] = first + Convert.ToChar(Convert.ToUInt16('A') + i).ToString();
					}
				}
			}
			else
			{
				// Any mode other than Number and LetterUpper is handled as small letters, with the
				// same stepping, the wrap from z to a and the skipping of i and o.
				for (int i = 0; i < strings.Length; ++i)
				{
					Match nonlet = Regex.Match(first, @"(.*[^a-z]*)([a-z]+)([^a-z]*.*)");
					if (nonlet.Success && nonlet.Groups.Count > 2)
					{
						var substr = nonlet.Groups[2].ToString();
						var lastchar = substr.Substring(substr.Length - 1, 1).ToCharArray()[0];
						if (Convert.ToUInt16(lastchar) > 0 && lastchar.CompareTo('a') >= 0 && lastchar.CompareTo('z') <= 0)
						{
							strings[i] = first;
							var newlast = Convert.ToUInt16(lastchar) + 1;
							if (newlast > Convert.ToUInt16('z'))
							{
								newlast = Convert.ToUInt16('a');
							}
							if (CADLCompatibility && (lastchar == 'h' || lastchar == 'n'))
							{
								++newlast;
							}
							first = nonlet.Groups[1].ToString() + substr.Substring(0, substr.Length - 1) + Convert.ToChar(newlast).ToString() + nonlet.Groups[3].ToString();
						}
					}

					if (string.IsNullOrEmpty(strings[i]))
					{
						strings[i] = first + Convert.ToChar(Convert.ToUInt16('a') + i).ToString();
					}
				}
			}

			if(descending_order)
			{
				Array.Reverse(strings);
			}

			return strings;
		}

		/// <summary>
		/// Spreads count positions from 0 to length inclusive: count 5 and length 200 give 0, 50,
		/// 100, 150, 200; count 1 gives {0} and count 0 an empty array.
		/// </summary>
		static public double[] MakeEvenPositions(int count, double length)
		{
			double[] pos = new double[count];
			double step = (pos.Length > 1) ? length / (pos.Length - 1) : 0;
			for (int i = 0; i < pos.Length; ++i)
			{
				pos[i] = step * i;
			}
			return pos;
		}


        public enum DividerCountMode
        {
            Number,
            LetterUpper,
            LetterLower
        }

        /// <summary>
        /// Default grid: eight bands per axis with boundaries every 25 units from 0 to 200.
        /// </summary>
        public double[] RowPositions = new double[] { 0, 25, 50, 75, 100, 125, 150, 175, 200 };
        public string[] RowLabels = new string[] { "A", "B", "C", "D", "E", "F", "G", "H" };
        public double[] ColumnPositions = new double[] { 0, 25, 50, 75, 100, 125, 150, 175, 200 };
        public string[] ColumnLabels = new string[] { "1", "2", "3", "4", "5", "6", "7", "8" };
        public DivisionMode Mode = DivisionMode.Manual;
		public bool CADLCompatibility = false;
		public DivisionSource source = DivisionSource.None;   // where the division is taken from: XMLInOut's "inherit" / "inherit-from-current-paths" flags
		public bool show_labels = true;                    // XMLInOut.CircuitReader "show-labels"
		public DividerCountMode column_style, row_style;   // XMLInOut.CircuitReader: the "value" of the columns/rows child elements

		public enum DivisionSource
		{
			None,
			Inherit,
			CurrentPaths
		}

		public enum DivisionMode
		{
			Manual,
			Automatic,
			Fixed
		}
    }
}
