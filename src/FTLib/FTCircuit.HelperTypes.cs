/*
 * Supplies the nested helper types used by FTCircuit: flag enums for snap modes and object-type
 * filters, simple row and table records, and a set of IComparer classes that order rows,
 * components, connectors, rectangles and lines. The comparers are meant to be handed to sort
 * calls; many of them round a double difference to int, so values less than half a unit apart
 * count as equal. DrawingChecks builds the list of drawing-warning checks, each tied to component,
 * connector and line state flags. LineSegmentD and Line are double and integer segment structs,
 * and LineSegmentD runs its geometry tests through FTCompare.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Web;
using System.Net;
using System.Security.Principal;


namespace FTLib
{
    public partial class FTCircuit
    {

        public enum ApplyScope { None, Individual, All };
		public enum LabelSource { Individual, Description, Combined };
		
        /// <summary>
        /// Each mode has its own bit, so modes combine with bitwise OR; for example Grid | EndPoint
        /// is 0x3, and None (0) is the empty set.
        /// </summary>
        [Flags]
        public enum SnapModes : int
        {
            None = 0x0,
            Grid = 0x1,
            EndPoint = 0x2,
            MidPoint = 0x4,
            Center = 0x8,
            Intersection = 0x10,
            Connector = 0x20
        }

        /// <summary>
        /// One bit per object category, so filters can be combined and tested with a bitwise AND.
        /// For example MainComponents | Wires is 0x801. All is 0xFFFFFFF, the low 28 bits, which
        /// covers every bit defined here up to 0x2000000, so any single category ANDed with All is
        /// non-zero.
        /// </summary>
        [Flags]
        public enum ObjectTypes : int
        {
            None = 0x0,
            MainComponents = 0x1,
            SecondaryComponents = 0x2,
            SubComponents = 0x4,
            Accessories = 0x8,
            Terminals = 0x10,
            Cables = 0x20,
            Interruptions = 0x40,
            CrossReferences = 0x80,
            Connectors = 0x100,
            ConnectionLines = 0x200,
            Tubes = 0x400,
            Wires = 0x800,
            ComponentDesignations = 0x1000,
            ConnectorDesignations = 0x2000,
            LineDesignations = 0x4000,
            AttributeLinks = 0x8000,
            TextBoxes = 0x10000,
            CADLines = 0x20000,
            CADRectangles = 0x40000,
            CADEllipses = 0x80000,
            CADPolylines = 0x100000,
            CADArcs = 0x200000,
            CableDesignations = 0x400000,
            Bitmaps = 0x800000,
            TablesAndReports = 0x1000000,
            CADPolygons = 0x2000000, // FTCircuit.cs filters CADPolygon objects by it; the next free bit (inside All)
            All = 0xFFFFFFF
        }
		
		/// <summary>
		/// The members take the values 0 to 8 in declaration order, so None is the default value of
		/// an unset field.
		/// </summary>
		public enum SimulationCommand : int
		{
			None,
			Start,
			Pause,
			Step,
			Resume,
			Stop,
			Reset,
			Error,
			Finished
		}
		
        /// <summary>
        /// Holds one table row: the object it describes, its column texts and a marked flag.
        /// </summary>
        public struct ObjectRow
        {
            public FTObject item;
            public string[] columns;
            public bool marked;
        }
		
		public struct LineRow
		{
			public FTLine line;
			public string[] columns;
		}
		
        public struct HeaderCell
        {
            public string text;
            public string key;
            public bool highlighted;
        }
		
		/// <summary>
		/// Groups an optional header (hasHeader tells whether header is in use) with the line rows
		/// of a table.
		/// </summary>
		public struct RowTable
		{
			public bool hasHeader;
			public FTCircuit.HeaderCell[] header;
			public FTCircuit.LineRow[] lines;
		}
		
		/// <summary>
		/// Records a link between two connectors together with the line that joins them.
		/// </summary>
		public class Connection
		{
			public FTConnector con1;
			public FTConnector con2;
			public FTLine line;
			public bool update = false;   // set on a text box's connection when it must be refreshed (FTComponent.RealExtent FTTextBox.conn)
		}
		
		/// <summary>
		/// Keeps a circuit's load flag, component list, project, zoom, file and name data, status
		/// flags and the timestamp and runtime values together in one value.
		/// </summary>
		private struct CircuitState
		{
			public bool Loaded;
			
			public FTCircuit.ComponentList<FTComponent> Components;
			
			public FTProject Project;
			
			public double Zoom;
			
			public string FileName;
			
			public string Name;
			
			public string Description;
			
			public bool Modified;
			
			public bool ReadOnly;
			
			public bool Locked;
			
			public long timestamp;
			
			public long runtime;
			
			public string Path;
			
			public bool Simulated;
			
			public bool Hidden;
		}
		
		public enum CurveType : int
		{
			None,
			Arc,
		}
		
        /// <summary>
        /// The three properties are get-only and set only in the constructor, so an instance never
        /// changes after it is created.
        /// </summary>
        public class CircuitLevel
        {
            public int level { get; }

			public long runtime { get; }
			
            public CircuitLevel(int level, long runtime, FTCircuit circ)
            {
                this.level = level;
                this.runtime = runtime;
                this.circ = circ;
            }
			
            public FTCircuit circ { get; }
        }

		/// <summary>
		/// Sorts string-array rows by the cell at a fixed column index, optionally ascending or
		/// descending; convert sends the cells through FTConvert.StrCompare before they are
		/// compared.
		/// </summary>
		public class RowComparer : IComparer<string[]>
		{
			private int idx = 0;
			
			private bool descending = false;
			
            private bool convert = false;

            public RowComparer(int index, bool descending, bool convert)
			{
				this.idx = index;
				this.descending = descending;
                this.convert = convert;
			}

            /// <summary>
            /// Throws IndexOutOfRangeException if either row has no cell at idx.
            /// </summary>
            public int Compare(string[] x, string[] y)
            {
                string text = x[idx];
                string text2 = y[idx];
                if (convert)
                {
                    text = FTConvert.StrCompare(text);
                    text2 = FTConvert.StrCompare(text2);
                }
                // Null cells become empty strings so that text.Equals below cannot throw, and a
                // null cell sorts before any non-empty one.
                if (text == null)
                {
                    text = "";
                }
                if (text2 == null)
                {
                    text2 = "";
                }
                // Rows that tie on the chosen column are ordered by their last cells instead.
                // Those cells always go through StrCompare, even when convert is false. For
                // example, two rows that both hold "A" at idx are ordered by their final cells.
                if (text.Equals(text2))
                {
                    text = FTConvert.StrCompare(x[x.Length - 1]);
                    text2 = FTConvert.StrCompare(y[y.Length - 1]);
                }
                // Descending order just negates the ascending result, so ties stay ties.
                if (descending)
                    return -string.Compare(text, text2);
                return string.Compare(text, text2);
            }
        }
		
		/// <summary>
		/// Compares Left + Right, which is twice the centre, so the centres never need halving. For
		/// example, centres 10.0 and 10.2 give sums 20.0 and 20.4; the difference of -0.4 rounds to
		/// 0, so the two intervals compare equal.
		/// </summary>
		public class HorizontalCenterComparer : IComparer<IntervalD>
		{
			public int Compare(IntervalD r1, IntervalD r2)
			{
				int result = (int)Math.Round(r1.Right + r1.Left - (r2.Right + r2.Left));
				return result;
			}
		}		
		
        /// <summary>
        /// The levels table is keyed by int levels. MinLevel and MaxLevel scan its keys on each
        /// call rather than caching a value.
        /// </summary>
        public class LevelMap
        {
            public int level;
			
            /// <summary>
            /// Starts at 100000, so an empty table, or one whose keys are all 100000 or more,
            /// yields 100000.
            /// </summary>
            public int MinLevel
            {
                get
                {
                    int num = 100000;
                    // The foreach casts each key to int, so a key of any other type throws
                    // InvalidCastException.
                    foreach (int num2 in this.levels.Keys)
                    {
                        if (num2 < num)
                            num = num2;
                    }
                    return num;
                }
            }
			
            /// <summary>
            /// Starts at 0, so an empty table, or one whose keys are all negative, yields 0.
            /// </summary>
            public int MaxLevel
            {
                get
                {
                    int num = 0;
                    foreach (int num2 in this.levels.Keys)
                    {
                        if (num2 > num)
                            num = num2;
                    }
                    return num;
                }
            }
			
            public Hashtable levels = new Hashtable();
        }
		
        /// <summary>
        /// Orders tab-separated text lines by the cell in column col. A cell made of one digit run
        /// with optional non-digit text around it has that run passed through FTCircuit._f2fb8_
        /// before a plain string comparison.
        /// </summary>
        public class TabColumnComparer : IComparer<string>
        {
            private int col = 0;

            public TabColumnComparer(int c)
            {
                this.col = c;
            }
            public int Compare(string r1, string r2)
            {
                try
                {
                    string[] array = r1.Split(new char[]
                    {
                        '\t'
                    });
                    string[] array2 = r2.Split(new char[]
                    {
                        '\t'
                    });
                    string text = array[this.col];
                    try
                    {
                        // The pattern allows a non-digit prefix, exactly one run of digits and a
                        // non-digit suffix. A value with two digit runs, such as "A1B2", does not
                        // match.
                        Match match = Regex.Match(text, "^(?<pre>[^\\d]*)(?<d>\\d+)(?<post>[^\\d]*)$");
                        if (match.Groups.Count == 4)
                        {
                            // Rebuilds the cell as prefix + FTCircuit._f2fb8_(digits) + suffix;
                            // the Group objects are concatenated through their string values.
                            text = match.Groups[1] + FTCircuit._f2fb8_(match.Groups[2].ToString()) + match.Groups[3];
                        }
                    }
                    catch
                    {
                        // If the regex or the rebuild throws, the raw cell is used unchanged.
                        text = array[this.col];
                    }
                    string text2 = array2[this.col];
                    try
                    {
                        Match match2 = Regex.Match(text2, "^(?<pre>[^\\d]*)(?<d>\\d+)(?<post>[^\\d]*)$");
                        if (match2.Groups.Count == 4)
                        {
                            text2 = match2.Groups[1] + FTCircuit._f2fb8_(match2.Groups[2].ToString()) + match2.Groups[3];
                        }
                    }
                    catch
                    {
                        text2 = array2[this.col];
                    }
                    return string.Compare(text, text2);
                }
                catch
                {
                }
                // Reached when the cell lookup fails, for example when a line has fewer than col +
                // 1 tab-separated cells, or when a line is null. The two whole lines are then
                // compared instead.
                return string.Compare(r1, r2);
            }
        }
		
        /// <summary>
        /// Pairs two connectors with the point list of the path between them.
        /// </summary>
        internal class ConnectionPath
        {
            public FTConnector con1;

            public FTConnector con2;

            public PointD[] points;
		}
		
        /// <summary>
        /// Orders components by their connlink data. Components with a positive position come first
        /// and are ordered by position, then by level. The rest are ordered by designation, then by
        /// ID. Any exception yields 0.
        /// </summary>
        public class ComponentOrderComparer : IComparer<FTComponent>
        {
            public int Compare(FTComponent a, FTComponent b)
            {
                try
                {
                    if (a == null)
                    {
                        return -1;
                    }
                    if (b == null)
                    {
                        return 1;
                    }
                    // If either component has no connlink, execution falls through to return 0, so
                    // that pair counts as equal.
                    if (a.connlink != null && b.connlink != null)
                    {
                        // Same position falls back to level; for example positions 3 and 3 with
                        // levels 2 and 1 give 1, so a sorts after b.
                        if (a.connlink.position > 0 && b.connlink.position > 0)
                        {
                            if (a.connlink.position == b.connlink.position)
                            {
                                return a.connlink.level - b.connlink.level;
                            }
                            return a.connlink.position - b.connlink.position;
                        }
                        else if (a.connlink.position < 1 && b.connlink.position < 1)
                        {
                            // Neither component has a position, so their designations are
                            // compared. An empty designation on either side sends the pair to the
                            // ID comparison.
                            string text = a.designation;
                            string text2 = b.designation;
                            if (!string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(text2))
                            {
                                string[] array = text.Split(new char[]
                                {
                                    ':'
                                });
                                string[] array2 = text2.Split(new char[]
                                {
                                    ':'
                                });
                                // For three-part "x:n:y" designations with a numeric middle part,
                                // that part is zero-padded to five digits so the numbers sort by
                                // value. For example "K:7:A" and "K:12:A" become "K:00007:A" and
                                // "K:00012:A", and 7 sorts first.
                                if (array.Length == 3 && array2.Length == 3)
                                {
                                    int num;
                                    int num2;
                                    if (int.TryParse(array[1], out num) && int.TryParse(array2[1], out num2))
                                    {
                                        text = string.Concat(new string[]
                                        {
                                            array[0],
                                            ":",
                                            num.ToString("00000"),
                                            ":",
                                            array[2]
                                        });
                                        text2 = string.Concat(new string[]
                                        {
                                            array2[0],
                                            ":",
                                            num2.ToString("00000"),
                                            ":",
                                            array2[2]
                                        });
                                    }
                                }
                                return string.Compare(text, text2);
                            }
                            // The ID difference is cast to int, so its sign decides the order.
                            return (int)(a.ID - b.ID);
                        }
                        else
                        {
                            // Exactly one of the two has a positive position. With a at 3 and b at
                            // 0 this returns 0 - 3 = -3, so the positioned component sorts first.
                            return b.connlink.position - a.connlink.position;
                        }
                    }
                }
                catch
                {
                }
				
                return 0;
            }
        }
		
        /// <summary>
        /// Orders points by dirX * X + dirY * Y, their projection onto the direction (dirX, dirY);
        /// (1, 0) sorts by ascending X and (-1, 0) by descending X.
        /// </summary>
        private class PointComparerX : IComparer<Point>
        {
			private int dirX;
			
			private int dirY;
			
            public PointComparerX(int dx, int dy)
            {
                this.dirX = dx;
                this.dirY = dy;
            }

            /// <summary>
            /// The result is dirX * (a.X - b.X) + dirY * (a.Y - b.Y), computed in int, with no
            /// tie-break beyond the weighted sum.
            /// </summary>
            public int Compare(Point a, Point b)
            {
                return a.X * this.dirX - b.X * this.dirX + (a.Y * this.dirY - b.Y * this.dirY);
            }
        }
		
        /// <summary>
        /// Uses the same weighted sum as PointComparerX, with the Y term written first.
        /// </summary>
        private class PointComparerY : IComparer<Point>
        {
            private int dirX;
			
            private int dirY;
			
            public PointComparerY(int dx, int dy)
            {
                this.dirX = dx;
                this.dirY = dy;
            }
			
            public int Compare(Point a, Point b)
            {
                return a.Y * this.dirY - b.Y * this.dirY + (a.X * this.dirX - b.X * this.dirX);
            }
        }
		
        /// <summary>
        /// Orders connectors row by row: by rounded Y difference, then by rounded X difference.
        /// </summary>
        public class ConnectorRowComparer : IComparer<FTConnector>
        {
            public int Compare(FTConnector c1, FTConnector c2)
            {
                // A connector without a component compares equal to everything, so it is not
                // ordered against the others.
                if (c1.component == null || c2.component == null)
                {
                    return 0;
                }
                int num = (int)Math.Round(c1.Center.Y - c2.Center.Y);
                if (num != 0)
                {
                    return num;
                }
                return (int)Math.Round(c1.Center.X - c2.Center.X);
            }
        }
		
        /// <summary>
        /// Orders connectors column by column: by rounded X difference, then by rounded Y
        /// difference. Connectors without a component compare equal.
        /// </summary>
        public class ConnectorColumnComparer : IComparer<FTConnector>
        {
            public int Compare(FTConnector c1, FTConnector c2)
            {
                if (c1.component == null || c2.component == null)
                {
                    return 0;
                }
                int num = (int)Math.Round(c1.Center.X - c2.Center.X);
                if (num != 0)
                {
                    return num;
                }
                return (int)Math.Round(c1.Center.Y - c2.Center.Y);
            }
        }
		
        /// <summary>
        /// Groups connectors into columns by dividing X by 24 before rounding, then orders each
        /// column by Y.
        /// </summary>
        public class ConnectorGridColumnComparer : IComparer<FTConnector>
        {
            public int Compare(FTConnector c1, FTConnector c2)
            {
                if (c1.component == null || c2.component == null)
                {
                    return 0;
                }
                // For example, X values 100 and 110 give -0.42, which rounds to 0, so the two fall
                // into the same column and Y decides; 100 and 130 give -1.25, which rounds to -1.
                int num = (int)Math.Round(c1.Center.X / 24.0 - c2.Center.X / 24.0);
                if (num != 0)
                {
                    // SharedResources.OptionFlag2 reverses the column order, but the Y order
                    // inside a column stays ascending.
                    if (!SharedResources.OptionFlag2)
                    {
                        return num;
                    }
                    return -num;
                }
                else
                {
                    return (int)Math.Round(c1.Center.Y - c2.Center.Y);
                }
            }
        }
		
        /// <summary>
        /// Same Y-then-X order as ConnectorRowComparer, but with no component check, so a connector
        /// without a component still takes part in the ordering.
        /// </summary>
        public class ConnectorYXComparer : IComparer<FTConnector>
        {
            public int Compare(FTConnector c1, FTConnector c2)
            {
                int num = (int)Math.Round(c1.Center.Y - c2.Center.Y);
                if (num != 0)
                {
                    return num;
                }
                return (int)Math.Round(c1.Center.X - c2.Center.X);
            }
        }
		
        /// <summary>
        /// Compares rounded X difference only, so connectors less than half a unit apart in X
        /// compare equal whatever their Y.
        /// </summary>
        public class ConnectorXComparer : IComparer<FTConnector>
        {
            public int Compare(FTConnector c1, FTConnector c2)
            {
                return (int)Math.Round(c1.Center.X - c2.Center.X);
            }
        }
		
        /// <summary>
        /// Compares rounded Y difference only.
        /// </summary>
        public class ConnectorYComparer : IComparer<FTConnector>
        {
            public int Compare(FTConnector c1, FTConnector c2)
            {
                return (int)Math.Round(c1.Center.Y - c2.Center.Y);
            }
        }
		
        /// <summary>
        /// Ascending by left edge; Top compares the same way by top edge.
        /// </summary>
        public class LeftComparer : IComparer<RectangleD>
        {
            public int Compare(RectangleD r1, RectangleD r2)
            {
                int result = (int)Math.Round(r1.Left - r2.Left);
                return result;
            }
        }
		
        /// <summary>
        /// The operands are swapped (r2 - r1), so a larger right edge sorts first; for example
        /// Right 80 comes before Right 50. Bottom is handled the same way.
        /// </summary>
        public class RightComparer : IComparer<RectangleD>
        {
            public int Compare(RectangleD r1, RectangleD r2)
            {
                int result = (int)Math.Round(r2.Right - r1.Right);
                return result;
            }
        }
		
        public class TopComparer : IComparer<RectangleD>
        {
            public int Compare(RectangleD r1, RectangleD r2)
            {
                int result = (int)Math.Round(r1.Top - r2.Top);
                return result;
            }
        }
		
        public class BottomComparer : IComparer<RectangleD>
        {
            public int Compare(RectangleD r1, RectangleD r2)
            {
                int result = (int)Math.Round(r2.Bottom - r1.Bottom);
                return result;
            }
        }

        /// <summary>
        /// horizontal selects which coordinate both comparisons use: Y for horizontal, X otherwise.
        /// </summary>
        public class LineComparer : IComparer<FTLine>
        {
            private bool horizontal;

            public LineComparer(bool hor)
            {
                this.horizontal = hor;
            }
			
            /// <summary>
            /// Finds the min and max of the chosen coordinate over each line's points, read through
            /// _f347c_ for indices up to GraphProps.point.Count - 1. It then returns whichever of
            /// (min difference, max difference) has the smaller magnitude, taken as the first
            /// argument minus the second and rounded.
            /// </summary>
            public int CompareExtent(FTLine l2, FTLine l1)
            {
                double num;
                double num2;
                if (this.horizontal)
                {
                    // Point 0 seeds both min and max, so every line must have at least one point
                    // or the call fails.
                    num = l1._f347c_(0).Y;
                    num2 = l1._f347c_(0).Y;
                    for (int i = 1; i < l1.GraphProps.point.Count; i++)
                    {
                        PointD pointD = l1._f347c_(i);
                        if (pointD.Y < num)
                        {
                            num = pointD.Y;
                        }
                        if (pointD.Y > num2)
                        {
                            num2 = pointD.Y;
                        }
                    }
                    double num3 = l2._f347c_(0).Y;
                    double num4 = l2._f347c_(0).Y;
                    for (int j = 1; j < l2.GraphProps.point.Count; j++)
                    {
                        PointD pointD2 = l2._f347c_(j);
                        if (pointD2.Y < num3)
                        {
                            num3 = pointD2.Y;
                        }
                        if (pointD2.Y > num4)
                        {
                            num4 = pointD2.Y;
                        }
                    }
                    double num5 = num3 - num;
                    double num6 = num4 - num2;
                    // For example, a first line spanning Y 10..50 against a second spanning
                    // 12..100 gives -2 and -50, so -2 is returned.
                    double num7 = (Math.Abs(num5) < Math.Abs(num6)) ? num5 : num6;
                    return (int)Math.Round(num7);
                }
                // In the non-horizontal case the same min/max search runs on X.
                num = l1._f347c_(0).X;
                num2 = l1._f347c_(0).X;
                for (int k = 1; k < l1.GraphProps.point.Count; k++)
                {
                    PointD pointD3 = l1._f347c_(k);
                    if (pointD3.X < num)
                    {
                        num = pointD3.X;
                    }
                    if (pointD3.X > num2)
                    {
                        num2 = pointD3.X;
                    }
                }
                double num8 = l2._f347c_(0).X;
                double num9 = l2._f347c_(0).X;
                for (int l = 1; l < l2.GraphProps.point.Count; l++)
                {
                    PointD pointD4 = l2._f347c_(l);
                    if (pointD4.X < num8)
                    {
                        num8 = pointD4.X;
                    }
                    if (pointD4.X > num9)
                    {
                        num9 = pointD4.X;
                    }
                }
                double num10 = num8 - num;
                double num11 = num9 - num2;
                double num12 = (Math.Abs(num10) < Math.Abs(num11)) ? num10 : num11;
                return (int)Math.Round(num12);
            }
            /// <summary>
            /// Orders by _f347b_ when horizontal and by _f347a_ otherwise, with the first argument
            /// minus the second, rounded to int.
            /// </summary>
            public int Compare(FTLine l2, FTLine l1)
            {
                if (this.horizontal)
                {
                    return (int)Math.Round(l2._f347b_ - l1._f347b_);
                }
                return (int)Math.Round(l2._f347a_ - l1._f347a_);
            }
        }
		
        /// <summary>
        /// Describes one drawing warning: whether it is enabled, a count, a text key, and the state
        /// flags it refers to on components, connectors and lines.
        /// </summary>
        public class DrawingCheck
        {
            public bool Checked;
			
            public int Count;
			
            public string Text;

            public FTComponent.ComponentGraphics.StateFlags ComponentState;

            public FTConnector.ConnectorGraphics.StateFlags ConnectorState;

            public FTLine.LineGraphics.StateFlags LineState;
			
            /// <summary>
            /// Anything that displays a check through ToString shows the text translated by
            /// SharedResources.TransProg, not the raw key.
            /// </summary>
            public override string ToString()
            {
                string result = SharedResources.TransProg(this.Text);
                return result;
            }
			
            public DrawingCheck(bool check, string text, FTComponent.ComponentGraphics.StateFlags comp_state, FTConnector.ConnectorGraphics.StateFlags con_state, FTLine.LineGraphics.StateFlags line_state)
            {
                this.Checked = check;
                this.Text = text;
                this.ComponentState = comp_state;
                this.ConnectorState = con_state;
                this.LineState = line_state;
            }

            /// <summary>
            /// The connector and line states keep their default values, so only the component flag
            /// is set.
            /// </summary>
            public DrawingCheck(bool check, string text, FTComponent.ComponentGraphics.StateFlags comp_state)
            {
                this.Checked = check;
                this.Text = text;
                this.ComponentState = comp_state;
            }
        }
		
        /// <summary>
        /// Builds the drawing-warning checks with their initial enabled state, message key and
        /// state flags. OpenElectric and OpenDigital start unchecked.
        /// </summary>
        public class DrawingChecks
        {
            public FTCircuit.DrawingCheck DuplicatedIds = new FTCircuit.DrawingCheck(true, "~MessageDrawingWarningDuplicatedIdentificationLabels", FTComponent.ComponentGraphics.StateFlags.DoubleIds, FTConnector.ConnectorGraphics.StateFlags.DoubleIds, FTLine.LineGraphics.StateFlags.DoubleIds);
			
            public FTCircuit.DrawingCheck DuplicatedCrossReferences = new FTCircuit.DrawingCheck(true, "~MessageDrawingWarningDuplicatedCrossReferenceLabels", FTComponent.ComponentGraphics.StateFlags.DoubleReferenceLabels);
			
            public FTCircuit.DrawingCheck UnresolvedLinks = new FTCircuit.DrawingCheck(true, "~MessageDrawingWarningUnresolvedObjectLinks", FTComponent.ComponentGraphics.StateFlags.LostLink);
			
            public FTCircuit.DrawingCheck SuperimposedObjects = new FTCircuit.DrawingCheck(true, "~MessageDrawingWarningSuperimposedObjects", FTComponent.ComponentGraphics.StateFlags.Intersect, FTConnector.ConnectorGraphics.StateFlags.ConIntersect, FTLine.LineGraphics.StateFlags.CompIntersect);
			
            public FTCircuit.DrawingCheck SuperimposedLines = new FTCircuit.DrawingCheck(true, "~MessageDrawingWarningSuperimposedLines", FTComponent.ComponentGraphics.StateFlags.None, FTConnector.ConnectorGraphics.StateFlags.None, FTLine.LineGraphics.StateFlags._f3f7d_);
			
            public FTCircuit.DrawingCheck LinesThroughConnectors = new FTCircuit.DrawingCheck(true, "~MessageDrawingWarningLinesThroughConnectors", FTComponent.ComponentGraphics.StateFlags.None, FTConnector.ConnectorGraphics.StateFlags._f3f7d_, FTLine.LineGraphics.StateFlags.ConIntersect);
			
            public FTCircuit.DrawingCheck OpenPneumatic = new FTCircuit.DrawingCheck(true, "~MessageDrawingWarningOpenPneumaticConnectors", FTComponent.ComponentGraphics.StateFlags.None, FTConnector.ConnectorGraphics.StateFlags.OpenPneumatic, FTLine.LineGraphics.StateFlags.None);
			
            public FTCircuit.DrawingCheck OpenHydraulic = new FTCircuit.DrawingCheck(true, "~MessageDrawingWarningOpenHydraulicConnectors", FTComponent.ComponentGraphics.StateFlags.None, FTConnector.ConnectorGraphics.StateFlags.OpenHydraulic, FTLine.LineGraphics.StateFlags.None);
			
            /// <summary>
            /// The false argument makes this check start disabled.
            /// </summary>
            public FTCircuit.DrawingCheck OpenElectric = new FTCircuit.DrawingCheck(false, "~MessageDrawingWarningOpenElectricConnectors", FTComponent.ComponentGraphics.StateFlags.None, FTConnector.ConnectorGraphics.StateFlags.OpenElectric, FTLine.LineGraphics.StateFlags.None);
			
            public FTCircuit.DrawingCheck OpenDigital = new FTCircuit.DrawingCheck(false, "~MessageDrawingWarningOpenDigitalConnectors", FTComponent.ComponentGraphics.StateFlags.None, FTConnector.ConnectorGraphics.StateFlags.OpenDigital, FTLine.LineGraphics.StateFlags.None);
			
            public FTCircuit.DrawingCheck OutsideDrawingArea = new FTCircuit.DrawingCheck(true, "~MessageDrawingWarningObjectsOutsideDrawingArea", FTComponent.ComponentGraphics.StateFlags.Outside);
			
            public FTCircuit.DrawingCheck CyclicReferences = new FTCircuit.DrawingCheck(true, "~MessageDrawingWarningCyclicObjectReferences", FTComponent.ComponentGraphics.StateFlags.CyclicObjectReferences);
			
            public FTCircuit.DrawingCheck IncompatibleConnections = new FTCircuit.DrawingCheck(true, "~MessageDrawingWarningIncompatibleConnections", FTComponent.ComponentGraphics.StateFlags.None, FTConnector.ConnectorGraphics.StateFlags.IncompatibleConnection, FTLine.LineGraphics.StateFlags.IncompatibleConnection);
			
            public FTCircuit.DrawingCheck AmbiguousTerminalStripReferences = new FTCircuit.DrawingCheck(true, "~MessageDrawingWarningAmbiguousTerminalStripReferences", FTComponent.ComponentGraphics.StateFlags.DoubleTerminalReferences);
			
            public FTCircuit.DrawingCheck UnassignedTerminals = new FTCircuit.DrawingCheck(true, "~MessageDrawingWarningUnassignedTerminals", FTComponent.ComponentGraphics.StateFlags.UnassignedTerminal);
			
            public FTCircuit.DrawingCheck UnassignedCables = new FTCircuit.DrawingCheck(true, "~MessageDrawingWarningUnassignedCables", FTComponent.ComponentGraphics.StateFlags.UnassignedCable);
			
            public FTCircuit.DrawingCheck MissingTranslations = new FTCircuit.DrawingCheck(true, "~MessageDrawingWarningMissingTranslationTexts", FTComponent.ComponentGraphics.StateFlags.MissingTranslation);
			
            public FTCircuit.DrawingCheck TranslatedNumbers = new FTCircuit.DrawingCheck(true, "~MessageDrawingWarningTranslatedNumbers", FTComponent.ComponentGraphics.StateFlags.TranslatedNumbers);
			
            public FTCircuit.DrawingCheck AmbiguousLabelLinks = new FTCircuit.DrawingCheck(true, "~MessageDrawingWarningAmbiguousLabelLinks", FTComponent.ComponentGraphics.StateFlags.DoubleObjectReferences, FTConnector.ConnectorGraphics.StateFlags.DoubleObjectReferences, FTLine.LineGraphics.StateFlags.None);
			
            /// <summary>
            /// Holds only the checks that the constructor adds, in that order. A new check field
            /// appears here only if it is also added below.
            /// </summary>
            public List<FTCircuit.DrawingCheck> Checks = new List<FTCircuit.DrawingCheck>();

            /// <summary>
            /// The Add order fixes the order in which code walking Checks sees the warnings.
            /// </summary>
            public DrawingChecks()
            {
                this.Checks.Add(this.DuplicatedIds);
                this.Checks.Add(this.DuplicatedCrossReferences);
                this.Checks.Add(this.UnresolvedLinks);
                this.Checks.Add(this.SuperimposedObjects);
                this.Checks.Add(this.SuperimposedLines);
                this.Checks.Add(this.LinesThroughConnectors);
                this.Checks.Add(this.OpenPneumatic);
                this.Checks.Add(this.OpenHydraulic);
                this.Checks.Add(this.OpenElectric);
                this.Checks.Add(this.OutsideDrawingArea);
                this.Checks.Add(this.CyclicReferences);
                this.Checks.Add(this.IncompatibleConnections);
                this.Checks.Add(this.AmbiguousTerminalStripReferences);
                this.Checks.Add(this.UnassignedTerminals);
                this.Checks.Add(this.UnassignedCables);
                this.Checks.Add(this.MissingTranslations);
                this.Checks.Add(this.TranslatedNumbers);
                this.Checks.Add(this.AmbiguousLabelLinks);
            }
        }
		
        /// <summary>
        /// Pairs a connector with a distance value.
        /// </summary>
        public class ConnectorDistance
        {
            public FTConnector con;

            public double dist;

            public ConnectorDistance(FTConnector c, double d)
            {
                this.con = c;
                this.dist = d;
            }
        }
    }
	
	/// <summary>
	/// A segment between two double-precision points. p1 and p2 read and write the private start
	/// and end fields.
	/// </summary>
	public struct LineSegmentD
	{
		public PointD p1
		{
			get
			{
				PointD result = this.start;
				return result;
			}
			set
			{
				this.start = value;
			}
		}
		
		public PointD p2
		{
			get
			{
				PointD result = this.end;
				return result;
			}
			set
			{
				this.end = value;
			}
		}
		
		/// <summary>
		/// Moves both endpoints by the same offset, so the segment keeps its length and direction.
		/// </summary>
		public void Offset(PointD p)
		{
			this.start.Offset(p);
			this.end.Offset(p);
		}

        public void Offset(double ox, double oy)
        {
            this.start.Offset(ox, oy);
            this.end.Offset(ox, oy);
        }

        public LineSegmentD(PointD a, PointD b)
        {
            this.start = a;
            this.end = b;
        }

        public LineSegmentD(PointF a, PointF b)
        {
            this.start = new PointD(a);
            this.end = new PointD(b);
        }

        public LineSegmentD(Point a, Point b)
        {
            this.start = new PointD(a);
            this.end = new PointD(b);
        }
		
        public LineSegmentD(Line l)
        {
            this.start = new PointD(l.p1);
            this.end = new PointD(l.p2);
        }

        public LineSegmentD(double ax, double ay, double bx, double by)
        {
            this.start = new PointD(ax, ay);
            this.end = new PointD(bx, by);
        }
		
		/// <summary>
		/// True when the endpoints are less than 1 unit apart in Y and the segment is not vertical.
		/// A zero-length segment counts as horizontal, because IsVertical needs a strictly larger Y
		/// span.
		/// </summary>
		public bool IsHorizontal
		{
			get
			{
                bool result = Math.Abs(p1.Y - p2.Y) < 1.0 && !IsVertical;
				return result;
			}
		}
		
		/// <summary>
		/// Vertical means the X span is under 1 and smaller than the Y span. For example,
		/// (0,0)-(0.5,0.3) is not vertical (0.5 is not under 0.3) but is horizontal.
		/// </summary>
		public bool IsVertical
		{
			get
			{
				bool result = Math.Abs(this.p1.X - this.p2.X) < 1.0 && Math.Abs(this.p1.X - this.p2.X) < Math.Abs(this.p1.Y - this.p2.Y);
				return result;
			}
		}
		
        /// <summary>
        /// Euclidean length computed through FTCompare.Distance.
        /// </summary>
        public double Length
        {
            get
            {
                double result = FTCompare.Distance(this.p1, this.p2);
                return result;
            }
        }

        /// <summary>
        /// Converts each endpoint with PointD.ToPoint to build the integer Line.
        /// </summary>
        public Line ToLine()
        {
            Line result = new Line(this.p1.ToPoint(), this.p2.ToPoint());
            return result;
        }
		
		/// <summary>
		/// Tests the segment against the rectangle's four edges in turn. A segment lying wholly
		/// inside the rectangle crosses no edge and gives false. Any exception also gives false.
		/// </summary>
		public bool IntersectsWith(RectangleD r)
		{
			try
			{
				if (FTCompare.SegmentsIntersect(this.p1, this.p2, new PointD(r.Left, r.Top), new PointD(r.Right, r.Top)))
				{
					return true;
				}
				if (FTCompare.SegmentsIntersect(this.p1, this.p2, new PointD(r.Right, r.Top), new PointD(r.Right, r.Bottom)))
				{
					return true;
				}
				if (FTCompare.SegmentsIntersect(this.p1, this.p2, new PointD(r.Right, r.Bottom), new PointD(r.Left, r.Bottom)))
				{
					return true;
				}
				if (FTCompare.SegmentsIntersect(this.p1, this.p2, new PointD(r.Left, r.Bottom), new PointD(r.Left, r.Top)))
				{
					return true;
				}
			}
			catch
			{
			}
			return false;
		}
		
		/// <summary>
		/// Treats poly as an open polyline: only consecutive pairs are tested, with no closing edge
		/// from the last point to the first. A null array or one with fewer than two points gives
		/// false.
		/// </summary>
		public bool IntersectsWith(PointD[] poly)
		{
			try
			{
				if (poly != null && poly.Length > 1)
				{
					for (int i = 0; i < poly.Length - 1; i++)
					{
						if (FTCompare.SegmentsIntersect(this.p1, this.p2, poly[i], poly[i + 1]))
						{
							return true;
						}
					}
				}
			}
			catch
			{
			}
			return false;
		}
		
        public bool IntersectsWith(LineSegmentD l)
        {
            bool result = FTCompare.SegmentsIntersect(this.p1, this.p2, l.p1, l.p2);
            return result;
        }
		
		/// <summary>
		/// Inside a bounding box widened by the tolerance, checks the point against the segment's
		/// line, measuring the distance along Y (or along X when the segment is near-vertical)
		/// rather than at right angles.
		/// </summary>
		public bool Contains(PointD p, double tolerance)
		{
			RectangleD rectangleD = new RectangleD(this.start, this.end);
			// Inflating by half the tolerance on each side widens the box by the full tolerance in
			// each direction.
			rectangleD.Inflate(tolerance / 2.0, tolerance / 2.0);
			if (rectangleD.Contains(p))
			{
				// Near-vertical segments would give a huge or infinite slope, so only the X
				// distance to the end point is checked.
				if (FTCompare.IsEqual(this.end.X, this.start.X) || Math.Abs(this.end.X - this.start.X) < tolerance)
				{
					return Math.Abs(this.end.X - p.X) < tolerance;
				}
				// Slope-intercept form. For example, segment (0,0)-(10,10) with tolerance 2 and
				// point (5,6) gives slope 1 and intercept 0, and |5 - 6| = 1 < 2, so the point is
				// contained.
				double num = (this.end.Y - this.start.Y) / (this.end.X - this.start.X);
				double num2 = this.start.Y - num * this.start.X;
				return Math.Abs(num * p.X + num2 - p.Y) < tolerance;
			}
			else
			{
				return false;
			}
		}
		
        public bool Contains(double x, double y, double tolerance)
        {
            bool result = this.Contains(new PointD(x, y), tolerance);
            return result;
        }
		
        /// <summary>
        /// Returns the candidate nearest the segment. real_distance chooses
        /// FTCompare.SegmentDistance instead of FTCompare.Distance, and on equal distances the
        /// earlier point wins. An empty array returns default(PointD).
        /// </summary>
        public PointD NearestPoint(PointD[] points, bool real_distance)
        {
            double num = double.MaxValue;
            PointD result = default(PointD);
            try
            {
                foreach (PointD p in points)
                {
                    double num2 = real_distance ? FTCompare.SegmentDistance(p, this) : FTCompare.Distance(p, this);
                    // A distance under 1e-12 is taken as lying on the segment and ends the search
                    // at once.
                    if (num2 < 1E-12)
                    {
                        return p;
                    }
                    if (num2 < num)
                    {
                        num = num2;
                        result = p;
                    }
                }
                return result;
            }
            catch
            {
            }
            // Reached only when the loop throws, for example when points is null, so p1 is
            // returned as a fallback.
            return this.p1;
        }

		private PointD start;
		
		private PointD end;
	}
	
    /// <summary>
    /// Integer counterpart of LineSegmentD, storing two System.Drawing points behind the p1 and p2
    /// properties.
    /// </summary>
    public struct Line
    {
		public Point p1
		{
			get
			{
				Point result = this.start;
				return result;
			}
			set
			{
				this.start = value;
			}
		}
		
		public Point p2
		{
			get
			{
				Point result = this.end;
				return result;
			}
			set
			{
				this.end = value;
			}
		}
		
        public Line(Point a, Point b)
        {
            this.start = a;
            this.end = b;
        }

        public Line(int x1, int y1, int x2, int y2)
        {
            this.start = new Point(x1, y1);
            this.end = new Point(x2, y2);
        }


        private Point start;

        private Point end;
    }
}
