/*
 * Orders rectangles row by row or column by column in one of eight directions. Sort copies the
 * input, sorts the copy by center, and calls AssignLevel to group items with close centers into
 * numbered levels. Levels are rows for directions that begin with LeftRight or RightLeft, and
 * columns for the rest. DirectionComparer then orders the items by level and, within one level, by
 * position.
 */
using System;
using System.Collections.Generic;

namespace FTDomainTools {

    public struct LayoutItem {

        public enum Direction { LeftRightTopBottom, LeftRightBottomTop, RightLeftTopBottom, RightLeftBottomTop, TopBottomLeftRight, TopBottomRightLeft, BottomTopLeftRight, BottomTopRightLeft };

        public long ID;
        public double X;
        public double Y;
        public double W;
        public double H;
        private int level;

        /// <summary>
        /// level 0 means the item is not yet grouped; Sort assigns levels from 1 upward.
        /// </summary>
        public LayoutItem(long id, double x, double y, double w, double h) {
            ID = id; 
            X = x; 
            Y = y; 
            W = w; 
            H = h;
            level = 0;
        }
        private double CenterX {
            get {
                return X + W / 2;
            }
        }
        private double CenterY {
            get {
                return Y + H / 2;
            }
        }

        #region ---------- Distribute Horizontal - Vertical methods ----------

        public static LayoutItem[] Sort(LayoutItem[] objects, LayoutItem.Direction direction) {
            // A null or empty input is returned as is; any other input gets a new array.
            int count = (objects == null) ? 0 : objects.Length;
            if (count == 0)
                return objects;

            bool horzOrVert = true;
            if (direction == LayoutItem.Direction.TopBottomLeftRight || direction == LayoutItem.Direction.TopBottomRightLeft || direction == LayoutItem.Direction.BottomTopLeftRight || direction == LayoutItem.Direction.BottomTopRightLeft)
                horzOrVert = false;

            // Sorting a clone leaves the caller's array and the level values of its items
            // untouched.
            LayoutItem[] objs = (LayoutItem[])objects.Clone();
            int level = 1;

            // The first sort puts centers in ascending order, so each ungrouped run is contiguous
            // and levels rise with the center coordinate.
            if (horzOrVert)
                Array.Sort(objs, new LayoutItem.CenterYComparer());
            else
                Array.Sort(objs, new LayoutItem.CenterXComparer());
            
            for (int ii = 0; ii < count; ii++) {
                if (objs[ii].level != 0)
                    continue;
                // 50 is the tolerance, in the units of X and Y, within which two centers count as
                // the same row or column.
                AssignLevel(objs, ii, 50, horzOrVert, ref level);
            }
            Array.Sort(objs, new LayoutItem.DirectionComparer(direction));
            return objs;
        }

        /// <summary>
        /// Help method for Sort
        /// </summary>
        private static void AssignLevel(LayoutItem[] objects, int start, double tolerance, bool horizontal, ref int level) {
            int count = objects.Length;
            int max = 0, maxIndex = -1;
            double reference = horizontal ? objects[start].CenterY : objects[start].CenterX;
            for (int ii = start; ii < count; ii++) {
                if (objects[ii].level != 0)
                    continue;
                double compTo = horizontal ? objects[ii].CenterY : objects[ii].CenterX;
                if (Math.Abs(compTo - reference) > tolerance) 
                    break;
                int n = 0; bool leader = true;
                for (int jj = ii; jj >= start; jj--) {
                    if (Math.Abs((horizontal ? objects[jj].CenterY : objects[jj].CenterX) - compTo) > tolerance) { 
                        leader = false; break; 
                    }
                    n++;
                }
                if (leader) {
                    int last = ii;
                    for (int jj = ii + 1; jj < count; jj++) {
                        if (Math.Abs((horizontal ? objects[jj].CenterY : objects[jj].CenterX) - compTo) > tolerance) 
                            break;
                        n++;
                        last = jj;
                    }
                    if (n > max) {
                        max = n;
                        maxIndex = last;
                    }
                }
            }
            for (int ii = start; ii <= maxIndex; ii++) 
                objects[ii].level = level;

            level++;
        }

        /// <summary>
        /// horizontal selects rows as levels, and reverseX and reverseY flip the order along each
        /// axis. The final block covers BottomTopRightLeft.
        /// </summary>
        private class DirectionComparer : IComparer<LayoutItem> {
            public DirectionComparer(LayoutItem.Direction dir) {
                direction = dir;
                if (dir == LayoutItem.Direction.LeftRightTopBottom) {
                    horizontal = true; 
                    return; 
                }
                if (dir == LayoutItem.Direction.LeftRightBottomTop) {
                    horizontal = true; 
                    reverseY = true; 
                    return;
                }
                if (dir == LayoutItem.Direction.RightLeftTopBottom) {
                    horizontal = true; 
                    reverseX = true; 
                    return;
                }
                if (dir == LayoutItem.Direction.RightLeftBottomTop) {
                    horizontal = true; 
                    reverseX = true; 
                    reverseY = true; 
                    return;
                }
                if (dir == LayoutItem.Direction.TopBottomLeftRight) 
                    return;
                if (dir == LayoutItem.Direction.TopBottomRightLeft) {
                    reverseX = true; 
                    return;
                }
                if (dir == LayoutItem.Direction.BottomTopLeftRight) {
                    reverseY = true; 
                    return;
                }
                { 
                    reverseX = true; 
                    reverseY = true; 
                }
            }
            /// <summary>
            /// Different levels compare by level number, which is negated when reverseY applies to
            /// rows or reverseX applies to columns. Within one level, rows compare by X unless the
            /// truncated X difference is below 3, in which case Y decides; columns do the converse.
            /// These comparisons use the top-left X and Y, not the centers.
            /// </summary>
            public int Compare(LayoutItem a, LayoutItem b) {
                int levelOffset = a.level - b.level;
                int horzOffset = reverseX ? (int)(b.X - a.X) : (int)(a.X - b.X);
                int vertOffset = reverseY ? (int)(b.Y - a.Y) : (int)(a.Y - b.Y);

                return (levelOffset == 0) 
                     ? horizontal ? (Math.Abs(horzOffset) < 3) ? vertOffset : horzOffset :  
                                          (Math.Abs(vertOffset) < 3) ? horzOffset : vertOffset 
                                  : (horizontal && reverseY || !horizontal && reverseX) ? -levelOffset : levelOffset ;
            }
            private LayoutItem.Direction direction;
            private bool horizontal = false, reverseX = false, reverseY = false;
        }
        private class CenterXComparer : IComparer<LayoutItem> { 
            public int Compare(LayoutItem a, LayoutItem b) {
                // The difference is truncated to int, so centers less than 1 apart compare as
                // equal, and Array.Sort may reorder such items.
                return (int)(a.CenterX - b.CenterX);
            }
        }
        private class CenterYComparer : IComparer<LayoutItem> { 
            public int Compare(LayoutItem a, LayoutItem b) {
                return (int)(a.CenterY - b.CenterY);
            }
        }

        #endregion 
    }
}
