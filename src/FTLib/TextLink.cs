/*
 * Finds link markup in a RichTextBox's text and turns each link into one or more rectangles in the
 * box's client coordinates. A click point can then be tested against each rectangle to find a
 * target. GetLinks first measures every line's height, then scans the text for each link in turn.
 * It splits a link that wraps across lines into pieces: a partial first line, a block of full
 * lines and a partial last line. The positions come from the box's layout at the time of the call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;


namespace FTLib
{
    public class TextLink
    {
        #region private Variables
        /// <summary>
        /// These are the markup strings searched for; a link reads &lt;Link&gt;shown
        /// text&lt;Target&gt;target&lt;/Link&gt;.
        /// </summary>
        static string linkstart = "<Link>";
        static string linkend = "</Link>";
        static string middle = "<Target>";


        #endregion private Variables

        #region public Variables
        /// <summary>
        /// Holds the area of one link piece plus the target text found between &lt;Target&gt; and
        /// &lt;/Link&gt;. A link that spans several lines yields several TextLink objects that
        /// share the same target.
        /// </summary>
        public int x = 0;
        public int y = 0;
        public int width = 0;
        public int height = 0;
        public string target = string.Empty;
        #endregion public Variables

        #region Constructor/Destructor
        public TextLink(int x, int y, int width, int height, string target)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            this.target = target;
        }
        #endregion Constructor/Destructor

        /// <summary>
        /// The area the link covers in the text box's client coordinates.
        /// </summary>
        public Rectangle getRectangle()
        {
            return new Rectangle(x, y, width, height);
        }

        /// <summary>
        /// Whether a point of the text box's client area lies on the link.
        /// </summary>
        public bool inRectangle(Point p)
        {
            return getRectangle().Contains(p);
        }

        #region Public Methods
        /// <summary>
        /// This method generate textrange of link and its position (x,y,width,height) and string contains
        /// link path for the links and wholeText for links
        /// </summary>
        /// <param name="box">RichTextBox Object</param>
        /// <returns>TextLink Ojects list of Link</returns>
        public static List<TextLink> GetLinks(RichTextBox box)
        {
            int startIndex = 0;
            List<TextLink> linksList = new List<TextLink>();
            try
            {
                // Each line's height is the Y gap to the first character of the next line; the
                // last line runs to the bottom of the client area.
                List<int> lineHeight = new List<int>();

                int totalLines = box.GetLineFromCharIndex(box.TextLength) + 1;
                for (int line = 0; line < totalLines; line++)
                {
                    if (line + 1 < totalLines)
                        lineHeight.Add(box.GetPositionFromCharIndex(box.GetFirstCharIndexFromLine(line + 1)).Y -
                                       box.GetPositionFromCharIndex(box.GetFirstCharIndexFromLine(line)).Y);
                    else
                    {
                        Point controlPoint = box.PointToScreen(box.Location);
                        lineHeight.Add((box.ClientRectangle.Height - 1) -
                                       box.GetPositionFromCharIndex(box.GetFirstCharIndexFromLine(line)).Y);
                    }
                }
              
                while (startIndex > -1)
                {
                    // startIndex resumes at the previous </Link>, so links are found from left to
                    // right without overlapping.
                    startIndex = box.Text.IndexOf(linkstart, startIndex);
                    if (startIndex == -1)
                        break;

                    Point startIndexPoint = box.GetPositionFromCharIndex(startIndex + linkstart.Length);
                    int initialLine = box.GetLineFromCharIndex(startIndex + linkstart.Length);
                    int midStartIndex = box.Text.IndexOf(middle, startIndex + linkstart.Length);
                    // An unmatched <Link> or <Target> ends the whole scan, so later links in the
                    // text are not collected.
                    if (midStartIndex == -1)
                        break;

                    int EndIndex = box.Text.IndexOf(linkend, midStartIndex + middle.Length);
                    if (EndIndex == -1)
                        break;

                    // The visible link text ends where <Target> starts, so that position is the
                    // right edge of the last piece.
                    Point endIndexPoint = box.GetPositionFromCharIndex(midStartIndex);
                    int endLine = box.GetLineFromCharIndex(midStartIndex);

                    string link = box.Text.Substring(midStartIndex + middle.Length, EndIndex - (midStartIndex + middle.Length));
                    // A link on a single line gets one rectangle, whose width is the X distance
                    // from the text after <Link> to <Target>.
                    if (initialLine == endLine)
                        linksList.Add(new TextLink(startIndexPoint.X, startIndexPoint.Y, (endIndexPoint.X - startIndexPoint.X), lineHeight[initialLine], link));
                    else
                    {
                        //If link is between two lines
                        if (endLine - initialLine == 1)
                        {
                            // For two lines, the first piece runs from the link start to the right
                            // edge of the client area. The second runs from the first character of
                            // the end line up to <Target>.
                            Point linkEndPoint = box.GetPositionFromCharIndex(box.GetFirstCharIndexFromLine(initialLine + 1) - 1);
                            linksList.Add(new TextLink(startIndexPoint.X, startIndexPoint.Y,
                                                      (box.ClientRectangle.Width - 1) - startIndexPoint.X, lineHeight[initialLine], link));

                            linkEndPoint = box.GetPositionFromCharIndex(box.GetFirstCharIndexFromLine(endLine));
                            linksList.Add(new TextLink(linkEndPoint.X, linkEndPoint.Y, (endIndexPoint.X - linkEndPoint.X), lineHeight[endLine], link));
                        }
                        //if link is between multiple lines
                        else if (endLine - initialLine >= 2)
                        {
                            Point linkEndPointInititalLine = box.GetPositionFromCharIndex(box.GetFirstCharIndexFromLine(initialLine + 1) - 1);
                            linksList.Add(new TextLink(startIndexPoint.X, startIndexPoint.Y,
                                                      (box.ClientRectangle.Width - 1) - startIndexPoint.X, lineHeight[initialLine], link));

                            linkEndPointInititalLine = box.GetPositionFromCharIndex(box.GetFirstCharIndexFromLine(initialLine + 1));
                            Point tempPoint = box.GetPositionFromCharIndex(box.GetFirstCharIndexFromLine(endLine) - 1);
                            int _lineHeigt = 0;

                            for (int E = initialLine + 1; E < endLine; E++)
                            {
                                _lineHeigt += lineHeight[E];
                            }
                            linksList.Add(new TextLink(linkEndPointInititalLine.X, linkEndPointInititalLine.Y,
                                                     (box.ClientRectangle.Width - 1) - linkEndPointInititalLine.X,
                                                     _lineHeigt, link));

                            linkEndPointInititalLine = box.GetPositionFromCharIndex(box.GetFirstCharIndexFromLine(endLine));
                            linksList.Add(new TextLink(linkEndPointInititalLine.X, linkEndPointInititalLine.Y, (endIndexPoint.X - linkEndPointInititalLine.X), lineHeight[endLine], link));
                        }
                    }
                    startIndex = EndIndex;
                }
            }
            catch
            {
                
            }

            // Any exception from the box calls is swallowed, so the list holds the links found
            // before it.
            return linksList;
        }

        /// <summary>
        /// This test is inclusive on all edges, unlike inRectangle, which uses Rectangle.Contains
        /// and excludes the right and bottom edges. With x at 10 and width 5, a point at X 15 is
        /// inside here but not there.
        /// </summary>
        public bool Contains(Point p)
        {
        
            bool isInside = false;
            if (p.X >= x && p.X <= x + width && p.Y >= y && p.Y <= (y + height))
                isInside = true;
            return isInside;
        
        }

        public Rectangle GetRectangle()
        {
         
            Rectangle rect = new Rectangle(x, y, width, height);
            return rect;
         
        }
        #endregion Public Methods
    }
}
