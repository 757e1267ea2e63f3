using System;
using System.Drawing;
using System.Linq;
using ValdeVan.Common.Extensions;
using ValdeVan.Common;
using System.Xml;
using System.Globalization;

namespace ValdeVan.FluidTools.Table.Base
{
  /// <summary>
  /// The class for text cells.
  /// </summary>
  /// <seealso cref="ValdeVan.FluidTools.Table.Base.CellBase" />
  public class TextCell : CellBase
  {
    /// <summary>
    /// Indexed by content line; a value above zero counts as a real reference (see
    /// HasLinkReference), while gaps left by resizing stay zero.
    /// </summary>
    private long[] _linkReferences;
    /// <summary>
    /// Jagged per line, then per token; an inner array may stay null when only a later line was
    /// set.
    /// </summary>
    private long[][] _linkTokenReferences;

    /// <summary>
    /// Gets a value indicating whether this instance has a link reference.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance has a link reference; otherwise, <c>false</c>.
    /// </value>
    public bool HasLinkReference
    {
      get
      {
        // False when the array is null, empty or holds only zero or negative values, e.g. {0, -1}
        // gives false.
        bool result = false;
        if (this._linkReferences != null)
        {
          for (int i = 0; i < this._linkReferences.Length; i++)
          {
            if (this._linkReferences[i] > 0)
            {
              result = true;
              break;
            }
          }
        }
        return result;
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TextCell"/> class.
    /// </summary>
    public TextCell()
      : base()
    {
    }

    /// <summary>
    /// Prevents a default instance of the <see cref="TextCell" /> class from being created.
    /// </summary>
    /// <param name="copy">The copy.</param>
    protected TextCell(TextCell copy)
      : base(copy)
    {
      // Deep copies both arrays so that later SetLinkReference calls on the copy never write into
      // the source cell's arrays.
      if (copy._linkReferences != null)
      {
        int count = copy._linkReferences.Length;
        this._linkReferences = new long[count];
        Array.Copy(copy._linkReferences, this._linkReferences, count);
      }
      if (copy._linkTokenReferences != null)
      {
        int outerCount = copy._linkTokenReferences.Length;
        this._linkTokenReferences = new long[outerCount][];
        for (int i = 0; i < outerCount; i++)
        {
          // Null inner arrays are kept null in the copy so that IsEqualTo still compares the two
          // cells as equal.
          if (copy._linkTokenReferences[i] != null)
          {
            int innerCount = copy._linkTokenReferences[i].Length;
            this._linkTokenReferences[i] = new long[innerCount];
            Array.Copy(copy._linkTokenReferences[i], this._linkTokenReferences[i], innerCount);
          }
        }
      }
    }

    /// <summary>
    /// Creates a copy of the instance.
    /// </summary>
    /// <returns>
    /// A copy of the instance.
    /// </returns>
    public override CellBase CreateCopy()
    {
      return new TextCell(this);
    }

    /// <summary>
    /// Copies the content of the cell and returns it. The type of the returned object depends on the actual content
    /// type and must be known by the caller. While the object returned from <see cref="CellBase.CreateCopy"/> is a
    /// clone of the whole cell, this method just handles the content and returns a cloned value thereof.
    /// </summary>
    /// <returns>
    /// The cloned conent of the cell. The type of the object depends on the actual content type.
    /// </returns>
    public override object CopyContent()
    {
      // Strings are immutable, so returning the same reference serves as the cloned content; a
      // non-string content makes this cast throw.
      return (String)Content;
    }

    /// <summary>
    /// Sets the absolute reference on table line or drawing for generating clickable asset detail links.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <param name="linkReference">The link reference.</param>
    public void SetLinkReference(int index, long linkReference)
    {
      try
      {
        // Indexes outside 0..100 are silently ignored, which caps the array at 101 entries.
        if ((index < 0) || (index > 100))
        {
          return;
        }
        if ((this._linkReferences == null) || (_linkReferences.Length < (index + 1)))
        {
          // Grows only, keeping earlier entries; new slots are zero, e.g. setting index 3 on null
          // gives {0, 0, 0, value}.
          Array.Resize(ref this._linkReferences, index + 1);
        }
        this._linkReferences[index] = linkReference;
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine("Exception in TextCell.SetLinkReference(int, long): " + ex.Message);
      }
    }

    /// <summary>
    /// Sets the absolute reference on table line or drawing for generating clickable asset detail links.
    /// </summary>
    public void SetLinkReference(int index, int tokenIndex, long linkReference)
    {
      try
      {
        if (index < 0 || index > 100)
        {
          return;
        }
        if (tokenIndex < 0 || tokenIndex > 100)
        {
          return;
        }
        // The outer array is rebuilt by hand because Array.Resize on the jagged array would leave
        // the new rows null anyway; existing rows are carried over by reference.
        if (this._linkTokenReferences == null || this._linkTokenReferences.Length < index + 1)
        {
          var temp = new long[index + 1][];
          if (this._linkTokenReferences != null)
          {
            for (int i = 0; i < this._linkTokenReferences.Length; i++)
            {
              temp[i] = this._linkTokenReferences[i];
            }
          }
          temp[index] = new long[tokenIndex + 1];
          this._linkTokenReferences = temp;
        }
        // Covers both a row that is still null and a row that is too short; Array.Resize on a null
        // reference creates a new zeroed array.
        if (this._linkTokenReferences[index] == null || this._linkTokenReferences[index].Length < tokenIndex + 1)
        {
          Array.Resize(ref this._linkTokenReferences[index], tokenIndex + 1);
        }
        this._linkTokenReferences[index][tokenIndex] = linkReference;
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine("Exception in TextCell.SetLinkReference(int, int, long): " + ex.Message);
      }
    }

    /// <summary>
    /// Deletes asset link reference.
    /// </summary>
    public void DeleteLinkReference()
    {
      // Only the per-line references are cleared; per-token references survive this call.
      this._linkReferences = null;
    }

    /// <summary>
    /// Gets the absolute reference on table line or drawing for generating clickable asset detail links.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <returns>Link reference on table line or drawing for generating clickable asset detail links.</returns>
    public long GetLinkReference(int index)
    {
      try
      {
        if (index >= 0 && this._linkReferences != null && index < this._linkReferences.Length)
        {
          return this._linkReferences[index];
        }
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine("Exception in TextCell.GetLinkReference(int): " + ex.Message);
      }
      // -1 means "no reference", which keeps it apart from a stored zero.
      return -1;
    }

    /// <summary>
    /// Gets the absolute reference on table line or drawing for generating clickable asset detail links.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <param name="tokenIndex">The index of a token in link.</param>
    /// <returns>Link reference on table line or drawing for generating clickable asset detail links.</returns>
    public long GetLinkReference(int index, int tokenIndex)
    {
      try
      {
        if (index < 0 || tokenIndex < 0)
        {
          return -1;
        }
        if (this._linkTokenReferences == null)
        {
          return -1;
        }
        if (index < this._linkTokenReferences.Length && this._linkTokenReferences[index] != null && tokenIndex < this._linkTokenReferences[index].Length)
        {
          return this._linkTokenReferences[index][tokenIndex];
        }
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine("Exception in TextCell.GetLinkReference(int, int): " + ex.Message);
      }
      return -1;
    }

    /// <summary>
    /// Gets the link refereces as long value array.
    /// </summary>
    /// <returns>Link refereces as long value array.</returns>
    public long[] GetLinkReferences()
    {
      // Returns the internal array itself, so a caller's changes alter this cell; it may be null.
      return this._linkReferences;
    }

    /// <summary>
    /// Gets the link refereces for specific token as long value array.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <returns>Link refereces as long value array.</returns>
    public long[] GetLinkReferences(int index)
    {
      // Out-of-range requests give an empty array, but an existing row that is null is returned as
      // null.
      if (this._linkTokenReferences == null) return new long[0];
      if (index < 0) return new long[0];
      if (index >= this._linkTokenReferences.Length) return new long[0];
      return this._linkTokenReferences[index];
    }

    /// <summary>
    /// Gets the link refereces as a string.
    /// </summary>
    /// <returns>Link refereces as a string.</returns>
    public string GetLinkReferencesAsString()
    {
      try
      {
        if (this._linkReferences == null)
          return null;
        // Invariant culture with space separators matches the parsing in LoadLinkReferences, e.g.
        // {12, 0, 7} becomes "12 0 7".
        return string.Join(" ", Array.ConvertAll(this._linkReferences, x => x.ToString(CultureInfo.InvariantCulture)));
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine("Exception in TextCell.GetLinkReferencesAsString: " + ex.Message);
      }
      return null;
    }

    /// <summary>
    /// Determines whether instance is equal to another object.
    /// </summary>
    /// <param name="other">The other object.</param>
    /// <param name="checkPosition">Whether also the top and left property should be checked for equality.</param>
    /// <returns>
    ///   <c>true</c> if instance is the same as the other object; <c>false</c> otherwise.
    /// </returns>
    public override bool IsEqualTo(CellBase other, bool checkPosition = true)
    {
      try
      {
        TextCell otherCell = other as TextCell;
        if (otherCell == null)
          return false;
        // The reference check runs first so that a cell always equals itself without comparing
        // arrays.
        if (otherCell == this)
          return true;
        if (this._linkReferences == null && otherCell._linkReferences != null)
        {
          return false;
        }
        if (this._linkReferences != null && otherCell._linkReferences == null)
        {
          return false;
        }
        if (this._linkReferences != null)
        {
          // A length difference counts as unequal even when the extra entries are zero, so {5} and
          // {5, 0} differ.
          if (this._linkReferences.Length != otherCell._linkReferences.Length)
            return false;
          for (int i = 0; i < this._linkReferences.Length; i++)
          {
            if (_linkReferences[i] != otherCell._linkReferences[i])
              return false;
          }
        }
        if (this._linkTokenReferences == null && otherCell._linkTokenReferences != null)
        {
          return false;
        }
        if (this._linkTokenReferences != null && otherCell._linkTokenReferences == null)
        {
          return false;
        }
        if (this._linkTokenReferences != null)
        {
          if (this._linkTokenReferences.Length != otherCell._linkTokenReferences.Length)
            return false;
          for (int i = 0; i < this._linkTokenReferences.Length; i++)
          {
            if (this._linkTokenReferences[i] == null && otherCell._linkTokenReferences[i] != null)
            {
              return false;
            }
            if (this._linkTokenReferences[i] != null && otherCell._linkTokenReferences[i] == null)
            {
              return false;
            }
            if (this._linkTokenReferences[i] != null)
            {
              if (this._linkTokenReferences[i].Length != otherCell._linkTokenReferences[i].Length)
                return false;
              for (int j = 0; j < this._linkTokenReferences[i].Length; j++)
              {
                if (this._linkTokenReferences[i][j] != otherCell._linkTokenReferences[i][j])
                  return false;
              }
            }
          }
        }
        // Link arrays are compared first, and the base comparison of content, style and position
        // decides only when they match.
        return base.IsEqualTo(otherCell, checkPosition);
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine("Exception in TextCell.IsEqualTo: " + ex.Message);
      }
      return false;
    }

    /// <summary>
    /// Determines the effective cell content for display or other usages. While <see cref="CellBase.Content"/> might 
    /// only contain a reference, this method replaces referenced parts with their defined values from the TTTs attributes.
    /// </summary>
    /// <param name="referencesResolver">The reference resolver to use for resolved placholder and references.</param>
    /// <param name="translator">The translator to be used to map content keywords and labels.</param>
    /// <param name="keepUnresolvedLinkRefs">True to keep links unresolved; false to remove unresolved links.</param>
    /// <returns>
    /// An array of lines containing the real attribute value or, if the cell is no text cell the plain content.
    /// </returns>
    public string[] DetermineEffectiveCellContent(IAttributeLinkResolver referencesResolver, IContentTranslator translator, bool keepUnresolvedLinkRefs)
    {
      string content = this.Content as string;
      // Non-string content gives no lines, while an empty string gives one empty line so callers
      // still render a row.
      if (!(content != null))
      {
        return new string[0];
      }
      if (string.IsNullOrEmpty(content))
      {
        return new string[1] { "" };
      }
      try
      {
        // Line i of the content is matched to link reference row i, so the split order must match
        // how references were indexed.
        string[] lines = content.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        for (int i = 0; i < lines.Length; i++)
        {
          if (string.IsNullOrEmpty(lines[i]))
          {
            continue;
          }

          if (IsLink)
          {
            if (referencesResolver != null)
            {
              // Token references take priority; the single per-line reference is used only when no
              // token row exists for this line.
              var effectiveReferenceKeys = GetLinkReferences(i);
              if (effectiveReferenceKeys == null || effectiveReferenceKeys.Length == 0)
              {
                effectiveReferenceKeys = new long[] { GetLinkReference(i) };
              }
              var resolvedValue = referencesResolver.ResolveAttributeLink(lines[i],
                effectiveReferenceKeys,
                out var linkResolved);
              // An unresolved link is shown as "<line>" only when kept; otherwise the resolver's
              // returned value is translated and used.
              if (!linkResolved && keepUnresolvedLinkRefs)
              {
                lines[i] = $"<{lines[i]}>";
              }
              else
              {
                if (translator != null)
                  resolvedValue = translator.Translate(resolvedValue);
                lines[i] = resolvedValue;
              }
            }
            else
            {
              // Without a resolver, a quoted line is treated as a literal and unquoted, e.g.
              // "\"abc\"" becomes "abc"; anything else is marked as a link placeholder.
              if (lines[i].StartsWith("\"") && lines[i].EndsWith("\""))
              {
                lines[i] = lines[i].Substring(1, lines[i].Length - 2);
              }
              else
              {
                lines[i] = $"<{lines[i]}>";
              }
            }
          }
          else
          {
            if (translator != null)
              lines[i] = translator.Translate(lines[i]);
          }
        }
        return lines;
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine("Exception in TextCell.DetermineEffectiveCellContent: " + ex.Message);
      }
      // On any exception the caller gets no lines rather than a partly processed array.
      return new string[0];
    }

    /// <summary>
    /// Estimates the height of contents as the number of lines used by the cell multiplied with the 
    /// maximum line height in pixels.
    /// </summary>
    /// <returns> The estimated height or 1 if the cell content is empty or cannot be measured. </returns>
    public int EstimateHeightOfContents()
    {
      try
      {
        string content = this.Content as string;
        // 1 is the fallback height for empty, style-less, single-line non-wrapping or failing
        // content, not a measured size.
        if (string.IsNullOrWhiteSpace(content))
          return 1;
        var style = this.GetEffectiveCellStyle();
        if (style == null)
          return 1;
        string[] lines = content.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        if (lines != null && lines.Length == 1 && !style.Autowrap)
          return 1;
        // One pixel plus horizontal padding is taken from the width; Math.Abs below keeps a
        // negative result usable as a limit.
        double widthMinusPadding = this.Width - 1 - (Padding != null ? Padding.Left + Padding.Right : 0);
        // A 1x1 bitmap only provides a Graphics object for measuring; nothing is drawn.
        using (var bitmap = new Bitmap(1, 1))
        {
          using (var graphics = Graphics.FromImage(bitmap))
          {
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
            // 1em is 100% of font size in UI elements and font size can be seen as height of ç, ö, ä and alike
            double fontHeightInPixel = graphics == null ? style.FontSizeInCm : style.FontSizeInCm * 100 / (graphics.DpiY > 0 ? graphics.DpiY : graphics.DpiX);
            using (var font = new Font(style.FontFamily, (float)fontHeightInPixel, style.FontStyle))
            {
              // we have a mode to determine the virtual height in a way as it would be rendered in the
              // final service report
              int numberOfLines = 0;
              int maxLineHeightInPixels = 0;
              foreach (string line in lines)
              {
                // first we determine the required height of the text with a very high dummy width
                Size proposedTextSize = new Size(int.MaxValue, int.MaxValue);
                var textSize = graphics.MeasureString(line, font);
                // The tallest line is used for every line, so the result is line count times the
                // largest height.
                maxLineHeightInPixels = Math.Max(maxLineHeightInPixels, (int)Math.Ceiling(textSize.Height));
                if (style.Autowrap)
                {
                  // A line narrower than the available width takes one row; otherwise it is split
                  // greedily character by character.
                  if (textSize.Width < Math.Abs(widthMinusPadding))
                  {
                    numberOfLines++;
                  }
                  else
                  {
                    string tmp = line;
                    while (tmp.Length > 0)
                    {
                      string lineContent = tmp.Substring(0, 1);
                      tmp = tmp.Substring(1);
                      int currentLineBreakIndex = -1;
                      int currentLineBreakOffset = 0;
                      while (true)
                      {
                        textSize = graphics.MeasureString(lineContent, font);
                        // A row ends when its measured width reaches the limit or the text runs
                        // out; the character that crossed the limit stays in this row unless a
                        // blank allows a break.
                        if (textSize.Width >= Math.Abs(widthMinusPadding) || tmp.Length < 1)
                        {
                          // Breaking at the last blank moves the part after it back into the
                          // remaining text, so words are not split; without a blank the row breaks
                          // mid-word.
                          if (currentLineBreakIndex > 0 && tmp.Length > 0)
                          {
                            // only if the last character in the current row was a blank we are sure that we can
                            // break the line after it
                            tmp = lineContent.Substring(currentLineBreakIndex + 1) + tmp;
                            lineContent = lineContent.Substring(0, currentLineBreakIndex);
                            currentLineBreakIndex = -1;
                          }
                          numberOfLines++;
                          break;
                        }
                        // we did not reach the break point, so add the next char to the output (it can be undone in next loop, if the width is too big)
                        var newChar = tmp.Substring(0, 1);
                        lineContent += newChar;
                        tmp = tmp.Substring(1);
                        currentLineBreakOffset++;
                        if (newChar == " ")
                        {
                          // The offset counts characters appended after the first one, which
                          // matches the blank's index in lineContent.
                          currentLineBreakIndex = currentLineBreakOffset;
                        }
                      }
                    }
                  }
                }
                else
                {
                  numberOfLines++;
                }
              }
              // Example: 3 rows with a tallest line of 17 px give 51.
              return numberOfLines * maxLineHeightInPixels;
            }
          }
        }
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine("Exception in TextCell.EstimateHeightOfContents: " + ex.Message);
      }
      return 1;
    }

    /// <summary>
    /// Appends the actual cell content to an existing XML element which represents the cell. Only the specific content
    /// and style information has to be added while position and width is already included and handled by the caller.
    /// The method is intended to be implemented by derived classes with their type specific content handling.
    /// </summary>
    /// <param name="xmlCell">The XML cell.</param>
    /// <param name="exportInternalLinkReferences">True to export internal link references; false to not export internal link references.</param>
    /// <returns>True for success; false for errors.</returns>
    protected override bool AppendContent(XmlNode xmlCell, bool exportInternalLinkReferences)
    {
      try
      {
        if (xmlCell != null && xmlCell.OwnerDocument != null)
        {
          XmlElement xmlText = xmlCell.OwnerDocument.CreateElement(XmlTags.text);
          AddStyles(xmlText);

          xmlCell.AppendChild(xmlText);

          // Null content is written as an empty text node.
          string text = this.Content as string ?? "";

          // validate and update if content exists here only
          if (this.BackgroundImage == null)
          {
            if (text != null)
            {
              XmlText textNode = xmlCell.OwnerDocument.CreateTextNode(text);
              xmlText.AppendChild(textNode);

              // An empty link cell loses its is-link attribute, so AddLinkReferences below writes
              // no link-refs for it.
              if (string.IsNullOrEmpty(text) && this.IsLink)
              {
                // Styles are added before this, since AddStyles is where is-link can first appear.
                xmlText.Attributes.RemoveNamedItem(XmlTags.isLink);
              }
            }
          }

          if (exportInternalLinkReferences)
          {
            AddLinkReferences(xmlText);
          }

          return true;
        }
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine("Exception in TextCell.AppendContent: " + ex.Message);
      }
      return false;
    }

    private void AddLinkReferences(XmlNode node)
    {
      if (node == null)
      {
        return;
      }
      // link-refs is written only when the is-link attribute is present on the node.
      if (node.Attributes.GetNamedItem(XmlTags.isLink) == null)
      {
        return;
      }
      if (this._linkReferences == null)
      {
        return;
      }
      node.AddAttribute(XmlTags.linkRefs, GetLinkReferencesAsString());
    }

    /// <summary>
    /// Loads the actual cell content from the XML element which represents the cell. Only specific content
    /// and style information have to be loaded while position and width is already included and handled by the caller.
    /// The method is intended to be implemented by derived classes with their type specific content handling.
    /// </summary>
    /// <param name="xmlCell">The XML cell.</param>
    protected override void LoadContent(XmlNode xmlCell)
    {
      try
      {
        XmlNode xmlText = xmlCell.SelectSingleNode(XmlTags.text);
        if (xmlText == null)
        {
          return;
        }
        // Whitespace-only text is not loaded and leaves the current content, but text that is
        // loaded keeps its surrounding whitespace.
        if (!string.IsNullOrEmpty(xmlText.InnerText.Trim()))
        {
          // Text can have any characters, e.g. tabs or new lines. The XML may filter characters such as
          // new line by changing them to spaces (\u0020). Therefore we do not trim the InnerText.
          this.Content = xmlText.InnerText;
        }
        // Styles must be loaded before the link references, since LoadLinkReferences depends on
        // IsLink.
        this.LoadStyles(xmlText);
        LoadLinkReferences(xmlText);
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine("Exception in TextCell.LoadContent: " + ex.Message);
      }
    }

    private void LoadLinkReferences(XmlNode node)
    {
      if (!this.IsLink)
      {
        return;
      }
      string linkRefAtt = node.GetAttributeAsString(XmlTags.linkRefs, "");
      if (!string.IsNullOrEmpty(linkRefAtt))
      {
        string[] splitted = linkRefAtt.Split(' ');
        this._linkReferences = new long[splitted.Length];
        for (int i = 0; i < splitted.Length; i++)
        {
          // Parts that cannot be parsed stay zero and keep their position, so later indexes still
          // match their lines; only per-line references are read back, not per-token ones.
          if (long.TryParse(splitted[i], NumberStyles.Number, CultureInfo.InvariantCulture, out var reference))
          {
            this._linkReferences[i] = reference;
          }
        }
      }
    }
    private bool IsAnyCharacterRightToLeft(string s)
    {
      if (string.IsNullOrEmpty(s))
        return false;
      try
      {
        // we are using a string utf32 because the current .NET HebrewChar function does not support
        // utf-32 (8 byte code) chars
        int index = 0;
        while (index < s.Length)
        {
          int utf32 = char.ConvertToUtf32(s, index);
          if (IsRightToLeft(utf32))
            return true;
          // Steps over both halves of a surrogate pair so that supplementary code points are
          // checked once as a whole.
          index += char.IsSurrogatePair(s, index) ? 2 : 1;
        }
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine("Exception in TextCell.IsAnyCharacterRightToLeft: " + ex.Message);
      }
      return false;
    }

    /// <summary>
    /// This method checks if a character is right to left writable.
    /// </summary>
    /// <param name="index">The UTF-32 code point of the character.</param>
    /// <returns>True, if the character is right to left.</returns>
    private bool IsRightToLeft(int index)
    {
      bool isRightToLeft = false;
      // Code points outside this outer range are never right to left, which skips the list for
      // most text.
      if (index >= 0x5be && index <= 0x10b7f)
      {
        if (index <= 0x085e)
        {
          if (index == 0x05be)
            isRightToLeft = true;
          else if (index == 0x05c0)
            isRightToLeft = true;
          else if (index == 0x05c3)
            isRightToLeft = true;
          else if (index == 0x05c6)
            isRightToLeft = true;

          else if (index >= 0x05d0 && index <= 0x05ea)
            isRightToLeft = true;
          else if (index >= 0x05f0 && index <= 0x05f4)
            isRightToLeft = true;

          else if (index == 0x0608)
            isRightToLeft = true;
          else if (index == 0x060b)
            isRightToLeft = true;
          else if (index == 0x060d)
            isRightToLeft = true;
          else if (index == 0x061b)
            isRightToLeft = true;
          else if (index >= 0x061e && index <= 0x064a)
            isRightToLeft = true;
          else if (index >= 0x066d && index <= 0x066f)
            isRightToLeft = true;
          else if (index >= 0x0671 && index <= 0x06d5)
            isRightToLeft = true;
          else if (index >= 0x06e5 && index <= 0x06e6)
            isRightToLeft = true;
          else if (index >= 0x06ee && index <= 0x06ef)
            isRightToLeft = true;
          else if (index >= 0x06fa && index <= 0x070d)
            isRightToLeft = true;
          else if (index == 0x0710)
            isRightToLeft = true;
          else if (index >= 0x0712 && index <= 0x072f)
            isRightToLeft = true;
          else if (index >= 0x074d && index <= 0x07a5)
            isRightToLeft = true;
          else if (index == 0x07b1)
            isRightToLeft = true;
          else if (index >= 0x07c0 && index <= 0x07ea)
            isRightToLeft = true;
          else if (index >= 0x07f4 && index <= 0x07f5)
            isRightToLeft = true;
          else if (index == 0x07fa)
            isRightToLeft = true;
          else if (index >= 0x0800 && index <= 0x0815)
            isRightToLeft = true;
          else if (index == 0x081a)
            isRightToLeft = true;
          else if (index == 0x0824)
            isRightToLeft = true;
          else if (index == 0x0828)
            isRightToLeft = true;
          else if (index >= 0x0830 && index <= 0x083e)
            isRightToLeft = true;
          else if (index >= 0x0840 && index <= 0x0858)
            isRightToLeft = true;
          else if (index == 0x085e)
            isRightToLeft = true;
        }
        else if (index == 0x200f)
          isRightToLeft = true;

        else if (index == 0xfb1d)
          isRightToLeft = true;
        else if (index >= 0xfb1f && index <= 0xfb28)
          isRightToLeft = true;
        else if (index >= 0xfb2a && index <= 0xfb36)
          isRightToLeft = true;
        else if (index >= 0xfb38 && index <= 0xfb3c)
          isRightToLeft = true;
        else if (index == 0xfb3e)
          isRightToLeft = true;
        else if (index >= 0xfb40 && index <= 0xfb41)
          isRightToLeft = true;
        else if (index >= 0xfb43 && index <= 0xfb44)
          isRightToLeft = true;
        else if (index >= 0xfb46 && index <= 0xfbc1)
          isRightToLeft = true;
        else if (index >= 0xfbd3 && index <= 0xfd3d)
          isRightToLeft = true;
        else if (index >= 0xfd50 && index <= 0xfd8f)
          isRightToLeft = true;
        else if (index >= 0xfd92 && index <= 0xfdc7)
          isRightToLeft = true;
        else if (index >= 0xfdf0 && index <= 0xfdfc)
          isRightToLeft = true;
        else if (index >= 0xfe70 && index <= 0xfe74)
          isRightToLeft = true;
        else if (index >= 0xfe76 && index <= 0xfefc)
          isRightToLeft = true;

        else if (index >= 0x10800 && index <= 0x10805)
          isRightToLeft = true;
        else if (index == 0x10808)
          isRightToLeft = true;
        else if (index >= 0x1080a && index <= 0x10835)
          isRightToLeft = true;
        else if (index >= 0x10837 && index <= 0x10838)
          isRightToLeft = true;
        else if (index == 0x1083c)
          isRightToLeft = true;
        else if (index >= 0x1083f && index <= 0x10855)
          isRightToLeft = true;
        else if (index >= 0x10857 && index <= 0x1085f)
          isRightToLeft = true;

        else if (index >= 0x10900 && index <= 0x1091b)
          isRightToLeft = true;
        else if (index >= 0x10920 && index <= 0x10939)
          isRightToLeft = true;
        else if (index == 0x1093f)
          isRightToLeft = true;

        else if (index == 0x10a00)
          isRightToLeft = true;
        else if (index >= 0x10a10 && index <= 0x10a13)
          isRightToLeft = true;
        else if (index >= 0x10a15 && index <= 0x10a17)
          isRightToLeft = true;
        else if (index >= 0x10a19 && index <= 0x10a33)
          isRightToLeft = true;
        else if (index >= 0x10a40 && index <= 0x10a47)
          isRightToLeft = true;
        else if (index >= 0x10a50 && index <= 0x10a58)
          isRightToLeft = true;
        else if (index >= 0x10a60 && index <= 0x10a7f)
          isRightToLeft = true;

        else if (index >= 0x10b00 && index <= 0x10b35)
          isRightToLeft = true;
        else if (index >= 0x10b40 && index <= 0x10b55)
          isRightToLeft = true;
        else if (index >= 0x10b58 && index <= 0x10b72)
          isRightToLeft = true;
        else if (index >= 0x10b78 && index <= 0x10b7f)
          isRightToLeft = true;
      }
      return isRightToLeft;
    }

    /// <summary>
    /// Accepts the specified visitor.
    /// </summary>
    /// <param name="visitor">The visitor.</param>
    public override void Accept(ITableVisitor visitor)
    {
      visitor.Visit(this);
    }

// ReSharper disable InconsistentNaming
    /// <summary>
    /// XML tag names for text cells
    /// </summary>
    protected static class XmlTags
    {
      /// <summary>
      /// The text as node element
      /// </summary>
      public static string text = "text";
      /// <summary>
      /// The is-link boolean attribute 
      /// </summary>
      public static string isLink = "is-link";
      /// <summary>
      /// The link-refs string attribute.
      /// New element, not in XML scheme,
      /// </summary>
      public static string linkRefs = "link-refs";
    }
// ReSharper restore InconsistentNaming
  }
}
