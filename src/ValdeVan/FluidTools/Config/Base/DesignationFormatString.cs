/*
 * Holds an ordered list of lines, each with a prefix, a two-character ID between percent signs and
 * a postfix, and converts them to and from a single string of bracketed groups. FormatString has
 * no backing field: reading it rebuilds the text from Lines, and assigning it clears Lines and
 * parses the text again. Lines must therefore exist before FormatString is first assigned, which
 * is why both constructors create the list first. Lines with empty content are written as nothing,
 * so they disappear from the next text that is built.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;

namespace ValdeVan.FluidTools.Config.Base
{
	public class DesignationFormatString
	{
		/// <summary>
		/// Format string containing one or more lines, each written in the form
		/// [PREFIX%ID%POSTFIX], where ID consists of two characters
		/// and PREFIX and POSTFIX are optional
		/// </summary>
		public string FormatString
		{
			get
			{
				var formatString = CreateFormatString();
				return formatString;
			}
			set
			{
				ParseFormatString(value);
			}
		}

		public List<FormatStringLine> Lines { get; private set; }

		public DesignationFormatString(string formatString)
		{
			Lines = new List<FormatStringLine>();
			// Parsing happens here, so a null or empty argument leaves Lines empty.
			FormatString = formatString;
		}

		protected DesignationFormatString(DesignationFormatString copy)
		{
			Lines = new List<FormatStringLine>();
			// Copies by writing the source text and parsing it again, so the copy gets new line
			// objects, and empty lines from the source are dropped.
			FormatString = copy.FormatString;
		}

		public DesignationFormatString CreateCopy()
		{
			var copy = new DesignationFormatString(this);
			return copy;
		}

		public void EnsureLineIndexAvailability(int index)
		{
			try
			{
				if (Lines == null)
				{
					Lines = new List<FormatStringLine>();
				}
				// Pads with empty lines until Lines[index] exists; for index 2 on an empty list
				// this adds three lines.
				while (Lines.Count < index + 1)
					Lines.Add( new FormatStringLine() );
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in DesignationFormatString.EnsureLineIndexAvailability: " + ex.Message);
			}
		}

		private void ParseFormatString(string formatString)
		{
			// Segmentation into line parts
			Lines.Clear();
			if (string.IsNullOrEmpty(formatString))
				return;
			try
			{
				// Finds each bracketed group that contains no nested bracket; text outside the
				// brackets is ignored.
				var lineTexts = Regex.Matches(formatString, @"\[[^\[\]]*?\]");

				foreach (Match lineText in lineTexts)
				{
					// Needs exactly two characters between the percent signs, so "[Pos %PN%/]"
					// gives prefix "Pos ", content "%PN%" and postfix "/". A group without such an
					// ID fails to match, all three groups read as empty, and the line is added
					// with empty content.
					var match = Regex.Match(lineText.Value, @"\[(?<pre>[^\[\]]*?)(?<id>%..%)(?<post>[^\[\]]*?)\]");
					var pre = match.Groups["pre"].Value;
					var cluster = match.Groups["id"].Value;
					var post = match.Groups["post"].Value;
					Lines.Add(new FormatStringLine()
					          	{
					          		Prefix = pre,
					          		Content = cluster,
					          		Postfix = post
					          	}
						);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in DesignationFormatString.ParseFormatString: " + ex.Message);
			}
		}

		private string CreateFormatString()
		{
			try
			{
				var lineText = Lines.ToArray();
				var convertLine = Array.ConvertAll(lineText, x => x.ToString());
				// Lines are joined with no separator, since each non-empty line carries its own
				// brackets.
				string theText = String.Join("", convertLine);

				return theText;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in DesignationFormatString.CreateFormatString: " + ex.Message);
			}
			return String.Empty;
		}

		public class FormatStringLine
		{
			private string m_Content;
			public string Prefix { get; set; }

			public string Content
			{
				get { return m_Content; }
				set
				{
					// Surrounding brackets are stripped, so "[%AB%]" is stored as "%AB%".
					if (!string.IsNullOrEmpty(value) && value.StartsWith("[") && value.EndsWith("]"))
					{
						m_Content = value.Substring(1, value.Length - 2);
					}
					else
					{
						m_Content = value;
					}
				}
			}

			public string Postfix { get; set; }

			public override string ToString()
			{
				// With empty content the whole line, including any prefix or postfix, is written
				// as an empty string.
				if (!String.IsNullOrEmpty(Content))
				{
					return String.Format("[{0}{1}{2}]", Prefix ?? "", Content, Postfix ?? "");
				}
				else
				{
					return string.Empty;
				}
			}
		}
	}
}
