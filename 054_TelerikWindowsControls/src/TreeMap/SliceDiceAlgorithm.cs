/*
 * Lays values out as parallel strips that fill the available size along one axis.
 * CalculateRectangles picks the axis, scales each value into a strip length, assigns offsets in
 * size-sorted order, and builds rectangles that span the full other dimension. Sorting only
 * decides where each strip sits. The returned rectangles follow the order of the input data,
 * because offsets are written onto the same info objects that the unsorted list holds.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Represents slice and dice algorithm for the tree map control.
    /// </summary>
    public sealed class SliceDiceAlgorithm : TreeMapAlgorithm
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SliceDiceAlgorithm"/> class.
        /// </summary>
        public SliceDiceAlgorithm()
        {
            // By default the largest strip comes first and the axis is chosen from the shape of
            // the available size.
            this.SortDirection = ListSortDirection.Descending;
            this.Orientation = SliceDiceOrientation.Smart;
        }
        
        /// <summary>
        /// Gets or sets the sorting direction for the available rectangles.
        /// </summary>
        public ListSortDirection SortDirection { get; set; }

        /// <summary>
        /// Gets or sets the current orientation.
        /// </summary>
        public SliceDiceOrientation Orientation { get; set; }

        /// <summary>
        /// Calculates the rectangles that represents the data and fits the specified available size.
        /// </summary>
        /// <param name="data">The data to be represent.</param>
        /// <param name="availableSize">The available size that the rectangles should fit in.</param>
        /// <returns>List containing the rectangles that fits the specified data and available size.</returns>
        public override IList<Rect> CalculateRectangles(IEnumerable<double> data, Size availableSize)
        {
            Orientation orientation = this.GetOrientation(availableSize);
            // Example: data 1, 3, 2 in a 600-wide horizontal layout gives sizes 100, 300, 200.
            // Descending offsets put 300 at 0, 200 at 300 and 100 at 500, so the result is
            // (500,0,100,h), (0,0,300,h), (300,0,200,h) in input order.
            IEnumerable<SliceDiceInfo> rectangles = SliceDiceAlgorithm.CreateRectangleInfos(data, availableSize, orientation);
            this.SliceDice(rectangles);
            IList<Rect> rects = SliceDiceAlgorithm.CreateRectangles(rectangles, availableSize, orientation);
            return rects;
        }
        
        private static IEnumerable<SliceDiceInfo> CreateRectangleInfos(IEnumerable<double> data, Size availableSize, Orientation orientation)
        {
            double sum = data.Sum();
            double mutiplier = 0;
            // When the sum is zero or negative the multiplier stays 0, so every strip gets size 0
            // and sits at offset 0.
            if (sum > 0)
            {
                if (orientation == System.Windows.Controls.Orientation.Horizontal)
                {
                    mutiplier = availableSize.Width / sum;
                }
                else
                {
                    mutiplier = availableSize.Height / sum;
                }
            }

            IEnumerable<SliceDiceInfo> rectangles = data.Select(d => new SliceDiceInfo { Size = d * mutiplier });
            // Materialized so that SliceDice and CreateRectangles work on the same objects. A lazy
            // Select would build fresh infos on each enumeration, and the offsets written by
            // SliceDice would be lost.
            return rectangles.ToList();
        }

        private static IList<Rect> CreateRectangles(IEnumerable<SliceDiceInfo> rectangles, Size availableSize, Orientation orientation)
        {
            IEnumerable<Rect> rects;
            // Horizontal strips run left to right and take the full height; vertical strips stack
            // top to bottom and take the full width.
            if (orientation == System.Windows.Controls.Orientation.Horizontal)
            {
                rects = rectangles.Select(rect => new Rect(rect.Offset, 0, rect.Size, availableSize.Height));
            }
            else
            {
                rects = rectangles.Select(rect => new Rect(0, rect.Offset, availableSize.Width, rect.Size));
            }

            return rects.ToArray();
        }

        private Orientation GetOrientation(Size availableSize)
        {
            switch (this.Orientation)
            {
                case SliceDiceOrientation.Horizontal:
                    return System.Windows.Controls.Orientation.Horizontal;
                case SliceDiceOrientation.Vertical:
                    return System.Windows.Controls.Orientation.Vertical;
                case SliceDiceOrientation.Smart:
                    // Smart stacks strips vertically when the area is no wider than it is tall,
                    // which includes a square. For example, 200x300 becomes vertical and 300x200
                    // becomes horizontal.
                    return availableSize.Width <= availableSize.Height ? System.Windows.Controls.Orientation.Vertical : System.Windows.Controls.Orientation.Horizontal;
                // Any other enum value falls back to horizontal.
                default:
                    return System.Windows.Controls.Orientation.Horizontal;
            }
        }

        private IEnumerable<SliceDiceInfo> CreateSortedRectangleInfosProjection(IEnumerable<SliceDiceInfo> rectangles)
        {
            // OrderBy and OrderByDescending are stable, so strips of equal size keep their input
            // order when offsets are assigned.
            if (this.SortDirection == ListSortDirection.Ascending)
            {
                return rectangles.OrderBy(c => c.Size);
            }
            else
            {
                return rectangles.OrderByDescending(c => c.Size);
            }
        }

        private void SliceDice(IEnumerable<SliceDiceInfo> rectangles)
        {
            IEnumerable<SliceDiceInfo> sortedRectangles = this.CreateSortedRectangleInfosProjection(rectangles);
            double offset = 0;
            foreach (SliceDiceInfo rect in sortedRectangles)
            {
                // Each strip starts where the previous sorted strip ended. With scaled sizes and a
                // positive sum, the last strip ends at the full width or height.
                rect.Offset = offset;
                offset += rect.Size;
            }
        }
        
        private class SliceDiceInfo
        {
            public double Offset { get; set; }

            public double Size { get; set; }
        }
    }
}
