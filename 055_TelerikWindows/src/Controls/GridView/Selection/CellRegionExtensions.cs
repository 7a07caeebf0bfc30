/*
 * Geometry helpers for rectangular cell regions used by grid selection, treating a region as the
 * columns Left..Right and rows Top..Bottom, both ends inclusive. Point and overlap tests feed the
 * set operations. Combine merges two regions into one rectangle only when one holds the other, or
 * when they share a full side and overlap or touch. Remove cuts one region out of another by
 * intersecting first and then splitting the rest into up to four strips through the private
 * complement helpers. Shift and Clip methods move a region by one cell or trim it against the
 * owner's row and column counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Data;
using Math = System.Math;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.GridView.Selection
{
    internal static class CellRegionExtensions
    {
        /// <summary>
        /// Maps a row-major index inside the region to an absolute cell: with Left 2, Top 3 and
        /// Width 4, index 5 gives column 2 + 5 % 4 = 3 and row 3 + 5 / 4 = 4. An index outside
        /// 0..Size-1 yields (-1, -1).
        /// </summary>
        public static CellLocation ToLocation(this CellRegion region, int index)
        {
            var location = new CellLocation(-1, -1);

            if (region.Contains(index))
            {
                location.ColumnIndex = region.Left + index % region.Width;
                location.RowIndex = region.Top + index / region.Width;
            }

            return location;
        }

        /// <summary>
        /// True only for indices from 0 to Size - 1, so a region whose Size is zero contains no
        /// index.
        /// </summary>
        public static bool Contains(this CellRegion region, int index)
        {
            return (index >= 0 && index < region.Size);
        }

        /// <summary>
        /// Both bounds are inclusive, and an empty region contains no location.
        /// </summary>
        public static bool Contains(this CellRegion region, CellLocation cellLocation)
        {
            if (region.IsEmpty)
            {
                return false;
            }

            return (region.Left <= cellLocation.ColumnIndex && cellLocation.ColumnIndex <= region.Right) &&
                   (region.Top <= cellLocation.RowIndex && cellLocation.RowIndex <= region.Bottom);
        }

        /// <summary>
        /// Checks only the column range; rows are ignored.
        /// </summary>
        public static bool ContainsColumn(this CellRegion region, int columnIndex)
        {
            return (region.Left <= columnIndex && columnIndex <= region.Right);
        }

        /// <summary>
        /// Inclusive on all four sides, so a region contains itself; unlike Intersects there is no
        /// IsEmpty check.
        /// </summary>
        public static bool Contains(this CellRegion region, CellRegion region2)
        {
            return region.Left <= region2.Left
                  && region.Right >= region2.Right
                  && region.Top <= region2.Top
                  && region.Bottom >= region2.Bottom;
        }

        /// <summary>
        /// Inclusive overlap test: regions sharing even a single row and column intersect, and an
        /// empty region never does.
        /// </summary>
        public static bool Intersects(this CellRegion region, CellRegion region2)
        {
            if (region.IsEmpty || region2.IsEmpty)
            {
                return false;
            }

            return region.Left <= region2.Right
                     && region.Right >= region2.Left
                     && region.Top <= region2.Bottom
                     && region.Bottom >= region2.Top;
        }

        /// <summary>
        /// The overlap runs from the larger Left and Top edges to the smaller Right and Bottom
        /// edges; with no overlap the result is CellRegion.Empty.
        /// </summary>
        public static CellRegion Intersection(this CellRegion region, CellRegion region2)
        {
            if (region.Intersects(region2))
            {
                var intersectLeft = Math.Max(region.Left, region2.Left);
                var intersectTop = Math.Max(region.Top, region2.Top);
                var intersectRight = Math.Min(region.Right, region2.Right);
                var intersectBottom = Math.Min(region.Bottom, region2.Bottom);
                return CellRegion.CreateFromPoints(intersectLeft, intersectTop, intersectRight, intersectBottom);
            }
            return CellRegion.Empty;
        }

        /// <summary>
        /// Disjoint means at least one free column lies between the two: the width of their union
        /// exceeds the two widths added. Columns 0..1 and 3..4 give 5 &gt; 4, so disjoint; 0..1 and
        /// 2..3 give 4, not disjoint, so adjacent regions count as joined.
        /// </summary>
        public static bool IsDisjointHorizontally(this CellRegion region, CellRegion region2)
        {
            var unionLeft = region.Left < region2.Left ? region.Left : region2.Left;
            var unionRight = region.Right > region2.Right ? region.Right : region2.Right;
            var separateWidth = region.Width + region2.Width;
            var unionWidth = unionRight - unionLeft + 1;
            return unionWidth > separateWidth;
        }

        /// <summary>
        /// Row counterpart of IsDisjointHorizontally: a union height greater than the summed
        /// heights means a gap of at least one row.
        /// </summary>
        public static bool IsDisjointVertically(this CellRegion region, CellRegion region2)
        {
            var unionTop = region.Top < region2.Top ? region.Top : region2.Top;
            var unionBottom = region.Bottom > region2.Bottom ? region.Bottom : region2.Bottom;
            var separateHeight = region.Height + region2.Height;
            var unionHeight = unionBottom - unionTop + 1;
            return unionHeight > separateHeight;
        }

        /// <summary>
        /// Same left edge and same width means exactly the same column span.
        /// </summary>
        public static bool ShareHorizontalDimension(this CellRegion region, CellRegion region2)
        {
            return region.Left == region2.Left && region.Width == region2.Width;
        }

        public static bool ShareVerticalDimension(this CellRegion region, CellRegion region2)
        {
            return region.Top == region2.Top && region.Height == region2.Height;
        }

        /// <summary>
        /// Answers whether Combine yields a single rectangle: true when either region holds the
        /// other, when both span the same columns and overlap or touch vertically, or when both
        /// span the same rows and overlap or touch horizontally. Its cases match Combine, which
        /// returns CellRegion.Empty exactly where this returns false.
        /// </summary>
        public static bool CanCombine(this CellRegion region, CellRegion region2)
        {
            if (!region.Contains(region2) && !region2.Contains(region))
            {
                if (region.ShareHorizontalDimension(region2))
                {
                    return !region.IsDisjointVertically(region2);
                }
                if (region.ShareVerticalDimension(region2))
                {
                    return !region.IsDisjointHorizontally(region2);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Containment is checked first so nested regions return the outer one unchanged; otherwise
        /// the two are stretched along the axis they share. Columns 0..2 rows 0..1 with columns
        /// 0..2 rows 2..4 give columns 0..2 rows 0..4.
        /// </summary>
        public static CellRegion Combine(this CellRegion region, CellRegion region2)
        {
            if (region.Contains(region2))
            {
                return region;
            }

            if (region2.Contains(region))
            {
                return region2;
            }

            if (region.ShareHorizontalDimension(region2) && !region.IsDisjointVertically(region2))
            {
                var combineTop = Math.Min(region.Top, region2.Top);
                var combineBottom = Math.Max(region.Bottom, region2.Bottom);
                return CellRegion.CreateFromPoints(region.Left, combineTop, region.Right, combineBottom);
            }

            if (region.ShareVerticalDimension(region2) && !region.IsDisjointHorizontally(region2))
            {
                var combineLeft = Math.Min(region.Left, region2.Left);
                var combineRight = Math.Max(region.Right, region2.Right);
                return CellRegion.CreateFromPoints(combineLeft, region.Top, combineRight, region.Bottom);
            }

            return CellRegion.Empty;
        }

        /// <summary>
        /// Splits the part of region outside region2 into non-overlapping strips: full-width strips
        /// above and below, and left and right strips limited to the rows both share. For a 5x5
        /// region at (0,0) and region2 covering columns 1..2, rows 1..2, the result is (0,0,5,1),
        /// (0,1,1,2), (3,1,2,2) and (0,3,5,2). No overlap, or region2 covering all of region, gives
        /// an empty list.
        /// </summary>
        public static IList<CellRegion> Complement(this CellRegion region, CellRegion region2)
        {
            List<CellRegion> complementRegions = new List<CellRegion>();
            if (region.Intersects(region2) && !region2.Contains(region))
            {
                GetTopComplement(region, region2, complementRegions);
                GetLeftComplement(region, region2, complementRegions);
                GetRightComplemet(region, region2, complementRegions);
                GetBottomComplement(region, region2, complementRegions);
            }
            return complementRegions;
        }

        /// <summary>
        /// Any overlap, however small, counts as removable.
        /// </summary>
        public static bool CanRemove(this CellRegion region, CellRegion region2)
        {
            if (region.Intersects(region2))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Intersects first so Complement only ever sees a cutter lying inside region; without
        /// overlap the result is an empty list.
        /// </summary>
        public static IList<CellRegion> Remove(this CellRegion region, CellRegion region2)
        {
            var intersectionRegion = region.Intersection(region2);

            if (!intersectionRegion.IsEmpty)
            {
                return region.Complement(intersectionRegion);
            }
            return Enumerable.Empty<CellRegion>().ToList();
        }

        /// <summary>
        /// Skips the intersection step, so callers pass a region already known to overlap;
        /// Complement still returns an empty list when there is none.
        /// </summary>
        public static IList<CellRegion> RemoveIntersectingRegion(this CellRegion region, CellRegion intersectingRegion)
        {
            return region.Complement(intersectingRegion);
        }

        /// <summary>
        /// Row 0 is a hard stop: the region comes back unchanged instead of moving to row -1.
        /// </summary>
        public static CellRegion ShiftUp(this CellRegion region)
        {
            if (region.Top == 0)
            {
                return region;
            }

            return new CellRegion(region.Left, region.Top - 1, region.Width, region.Height);
        }

        /// <summary>
        /// No upper bound here; ClipVertically can trim a region that moves past the last row.
        /// </summary>
        public static CellRegion ShiftDown(this CellRegion region)
        {
            return new CellRegion(region.Left, region.Top + 1, region.Width, region.Height);
        }

        /// <summary>
        /// Column 0 is a hard stop, as in ShiftUp.
        /// </summary>
        public static CellRegion ShiftLeft(this CellRegion region)
        {
            if (region.Left == 0)
            {
                return region;
            }

            return new CellRegion(region.Left - 1, region.Top, region.Width, region.Height);
        }

        /// <summary>
        /// No upper bound, as in ShiftDown; ClipHorizontally trims against the column count.
        /// </summary>
        public static CellRegion ShiftRight(this CellRegion region)
        {
            return new CellRegion(region.Left + 1, region.Top, region.Width, region.Height);
        }

        /// <summary>
        /// Requires a non-negative origin and at least one row and one column.
        /// </summary>
        public static bool IsValid(this CellRegion region)
        {
            return region.Left >= 0
                && region.Top >= 0
                && region.Width > 0
                && region.Height > 0;
        }

        /// <summary>
        /// Only the right edge is trimmed, to the owner's last column index Columns.Count - 1; the
        /// left edge is never checked, and a null collection returns the region as passed. With 5
        /// columns and Right 7, Right becomes 4.
        /// </summary>
        public static CellRegion ClipHorizontally(this CellRegion region, CellInfoCollection collection)
        {
            if (collection != null)
            {
                int maxColumnIndex = collection.Owner.Columns.Count - 1;
                bool shouldClipRight = region.Right > maxColumnIndex;
                if (shouldClipRight)
                {
                    region.Right = maxColumnIndex;
                }
            }
            return region;
        }

        /// <summary>
        /// Row counterpart of ClipHorizontally, trimming Bottom to Items.Count - 1.
        /// </summary>
        public static CellRegion ClipVertically(this CellRegion region, CellInfoCollection collection)
        {
            if (collection != null)
            {
                int maxRowIndex = collection.Owner.Items.Count - 1;
                bool shouldClipBottom = region.Bottom > maxRowIndex;
                if (shouldClipBottom)
                {
                    region.Bottom = maxRowIndex;
                }
            }
            return region;
        }

        /// <summary>
        /// Full-width strip from the row below region2 down to the bottom of region.
        /// </summary>
        private static void GetBottomComplement(CellRegion region, CellRegion region2, IList<CellRegion> complementRegions)
        {
            if (region.Bottom > region2.Bottom)
            {
                complementRegions.Add(new CellRegion(region.Left, region2.Bottom + 1, region.Width, region.Bottom - region2.Bottom));
            }
        }

        /// <summary>
        /// Strip right of region2, limited to the rows both regions share so it does not overlap
        /// the top and bottom strips.
        /// </summary>
        private static void GetRightComplemet(CellRegion region, CellRegion region2, IList<CellRegion> complementRegions)
        {
            if (region.Right > region2.Right)
            {
                var top = Math.Max(region.Top, region2.Top);
                var bottom = Math.Min(region.Bottom, region2.Bottom);
                complementRegions.Add(new CellRegion(region2.Right + 1, top, region.Right - region2.Right, bottom - top + 1));
            }
        }

        /// <summary>
        /// Strip left of region2, limited to the shared rows for the same reason as the right
        /// strip.
        /// </summary>
        private static void GetLeftComplement(CellRegion region, CellRegion region2, IList<CellRegion> complementRegions)
        {
            if (region.Left < region2.Left)
            {
                var top = Math.Max(region.Top, region2.Top);
                var bottom = Math.Min(region.Bottom, region2.Bottom);
                complementRegions.Add(new CellRegion(region.Left, top, region2.Left - region.Left, bottom - top + 1));
            }
        }

        /// <summary>
        /// Full-width strip from the top of region to the row above region2; it takes the corners,
        /// which is why the side strips stop at the shared rows.
        /// </summary>
        private static void GetTopComplement(CellRegion region, CellRegion region2, IList<CellRegion> complementRegions)
        {
            if (region.Top < region2.Top)
            {
                complementRegions.Add(new CellRegion(region.Left, region.Top, region.Width, region2.Top - region.Top));
            }
        }
    }
}
