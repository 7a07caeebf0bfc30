using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Represents squarified algorithm for the tree map control.
    /// </summary>
    public sealed class SquarifiedAlgorithm : TreeMapAlgorithm
    {
        /// <summary>
        /// Calculates the rectangles that represents the data and fits the specified available size.
        /// </summary>
        /// <param name="data">The data to be represent.</param>
        /// <param name="availableSize">The available size that the rectangles should fit in.</param>
        /// <returns>List containing the rectangles that fits the specified data and available size.</returns>
        public override IList<Rect> CalculateRectangles(IEnumerable<double> data, Size availableSize)
        {
            double sum = data.Sum();
            double areaMultiplier = 0;
            if (sum > 0)
            {
                // Each value's area is proportional to its share of the whole rectangle. For
                // example, 300x200 with data 1 and 2 gives areas 20000 and 40000.
                areaMultiplier = availableSize.Width * availableSize.Height / sum;
            }

            IEnumerable<SquarifiedInfo> rectangles = SquarifiedAlgorithm.CreateSquarifiedInfos(data, areaMultiplier);         
            // Squarify fills X, Y, Width and Height on the same objects, and CreateRectangles then
            // returns them in input order.
            SquarifiedAlgorithm.Squarify(rectangles, new Rect(new Point(0, 0), availableSize));
            IList<Rect> rects = SquarifiedAlgorithm.CreateRectangles(rectangles);
            return rects;
        }

        private static IEnumerable<SquarifiedInfo> CreateSquarifiedInfos(IEnumerable<double> data, double areaMultiplier)
        {
            IEnumerable<SquarifiedInfo> rectangles = data.Select(c => new SquarifiedInfo { Area = c * areaMultiplier });
            return rectangles.ToList();
        }
        
        #region The Squarify Algorithm - pseudocode

        /*
         function squarify(children, row, emptyArea) {
	        if (children.length === 0) {
		        layout(row, emptyArea);
	        } else {
		        length = shortestSide(emptyArea);
		        child = pop(children);
		        if (worstRatio(row:concat(child), length) < worstRatio(row, length)) {
			        squarify(children, row:concat(child), emptyArea);
		        } else {
			        layout(row, emptyArea);
        			squarify(children, [], computeEmptyArea());
		        }
	        }
         }
        */

        #endregion

        private static double GetShortestSide(Rect rectangle)
        {
            return Math.Min(rectangle.Width, rectangle.Height);
        }

        /// <summary>
        /// The lower the better.
        /// The lower bound is w (short side) divided by h (long side)
        /// </summary>
        private static double WorstRatio(IEnumerable<double> row, double sideLength)
        {
            // An empty or zero-sum row counts as infinitely bad.
            double sum = row.Sum();
            if (sum == 0)
            {
                return double.PositiveInfinity;
            }

            // This is the worst aspect ratio of the row laid along a side. For a side of 10 and
            // areas 40 and 60, ratio1 = 100 * 60 / 10000 = 0.6 and ratio2 = 10000 / 4000 = 2.5, so
            // the result is 2.5. A lower value is more square.
            double ratio1 = Math.Pow(sideLength, 2) * row.Max() / Math.Pow(sum, 2);
            double ratio2 = Math.Pow(sum, 2) / (Math.Pow(sideLength, 2) * row.Min());
            return Math.Max(ratio1, ratio2);
        }

        private static IList<SquarifiedInfo> DetermineRow(IEnumerable<SquarifiedInfo> data, double sideLength)
        {
            List<SquarifiedInfo> row = new List<SquarifiedInfo>();

            double previousRatio = double.PositiveInfinity;
            foreach (SquarifiedInfo item in data)
            {
                List<SquarifiedInfo> extendedRow = new List<SquarifiedInfo>(row);
                extendedRow.Add(item);

                var extendedRowAreas = extendedRow.Select(c => c.Area);

                double currentRatio = SquarifiedAlgorithm.WorstRatio(extendedRowAreas, sideLength);

                // Items are added while the worst ratio does not get worse. Because the first
                // ratio is compared with infinity, the row always holds at least one item, so
                // Squarify makes progress.
                if (previousRatio < currentRatio)
                {
                    break;
                }

                row = extendedRow;
                previousRatio = currentRatio;
            }

            return row;
        }

        private static Orientation GetOrientation(Rect rectangle)
        {
            // A wide area gets a row stacked as a column along its left edge. A tall area gets a
            // row along its top.
            return rectangle.Width > rectangle.Height ? Orientation.Vertical : Orientation.Horizontal;
        }

        private static Rect CalculateNewEmptyArea(Rect currentEmptyArea, Orientation orientation, double rowToAllRatio)
        {
            Rect newEmptyArea = new Rect();

            // The width of the element is the width of the parent element times the relative size of the element relative to all the elements at the same level
            // The element position is the parent position plus the width of all the elements at the same level that have come before it
            if (orientation == Orientation.Horizontal)
            {
                // A horizontal row takes a strip of this rounded thickness off the top. For
                // example, a height of 100 and a ratio of 0.3 leave Y + 30 and a height of 70.
                double width = Math.Round(currentEmptyArea.Height * rowToAllRatio);
                // When the row uses up the full side, the default empty Rect at 0,0 with zero size
                // is returned.
                if (currentEmptyArea.Height > width)
                {
                    newEmptyArea.X = currentEmptyArea.X;
                    newEmptyArea.Y = currentEmptyArea.Y + width;
                    newEmptyArea.Width = currentEmptyArea.Width;
                    newEmptyArea.Height = currentEmptyArea.Height - width;
                }
            }
            else
            {
                double height = Math.Round(currentEmptyArea.Width * rowToAllRatio);
                if (currentEmptyArea.Width > height)
                {
                    newEmptyArea.X = currentEmptyArea.X + height;
                    newEmptyArea.Y = currentEmptyArea.Y;
                    newEmptyArea.Width = currentEmptyArea.Width - height;
                    newEmptyArea.Height = currentEmptyArea.Height;
                }
            }

            return newEmptyArea;
        }

        private static void LayoutRow(
            IEnumerable<SquarifiedInfo> row, 
            Rect emptyArea, 
            double emptyAreaSum, 
            out Rect newEmptyArea, 
            out double newEmptyAreaSum)
        {
            Orientation orientation = SquarifiedAlgorithm.GetOrientation(emptyArea);
            double rowSum = row.Sum(c => c.Area);
            // A zero-area row is given no position, and no space is left for the rows after it.
            if (rowSum == 0)
            {
                newEmptyArea = Rect.Empty;
                newEmptyAreaSum = 0;
                return;
            }

            // This is the row's share of the remaining area, which sets the strip thickness. Later
            // rows use the reduced remaining sum.
            double rowToAllRatio = rowSum / emptyAreaSum;

            double totalOffset = 0;
            newEmptyArea = SquarifiedAlgorithm.CalculateNewEmptyArea(emptyArea, orientation, rowToAllRatio);

            foreach (SquarifiedInfo item in row)
            {
                if (orientation == Orientation.Horizontal)
                {
                    // The width of the element is the width of the parent element times the relative size of the element relative to all the elements at the same level
                    // The element position is the parent position plus the width of all the elements at the same level that have come before it
                    double x = emptyArea.X + (totalOffset * emptyArea.Width / rowSum);
                    item.X = x;
                    item.Y = emptyArea.Y;
                    // Along the strip each item gets length in proportion to its area. The
                    // thickness is not rounded here, unlike in CalculateNewEmptyArea.
                    item.Width = (item.Area / rowSum) * emptyArea.Width;
                    item.Height = emptyArea.Height * rowToAllRatio;
                }
                else
                {
                    // The height of the element is the height of the parent element times the relative size of the element relative to all the elements at the same level
                    // The element position is the parent position plus the height of all the elements at the same level that have come before it
                    double y = emptyArea.Y + (totalOffset * emptyArea.Height / rowSum);
                    item.X = emptyArea.X;
                    item.Y = y;
                    item.Width = emptyArea.Width * rowToAllRatio;
                    item.Height = (item.Area / rowSum) * emptyArea.Height;
                }

                totalOffset += item.Area;
            }

            newEmptyAreaSum = emptyAreaSum - rowSum;
        }
        
        private static IList<Rect> CreateRectangles(IEnumerable<SquarifiedInfo> list)
        {            
            IEnumerable<Rect> rects = list.Select(
                c => new Rect
                {
                    X = c.X,
                    Y = c.Y,
                    Width = c.Width,
                    Height = c.Height
                });

            return rects.ToArray();
        }

        private static void Squarify(IEnumerable<SquarifiedInfo> squarifiedInfos, Rect emptyArea)
        {
            // Placing the largest areas first is what lets DetermineRow grow rows greedily.
            List<SquarifiedInfo> rectangles = squarifiedInfos.OrderByDescending(c => c.Area).ToList();
            double emptyAreaSum = rectangles.Sum(c => c.Area);
            Rect current = emptyArea;

            while (rectangles.Count > 0)
            {
                double currentShortestSide = SquarifiedAlgorithm.GetShortestSide(current);
                IList<SquarifiedInfo> row = SquarifiedAlgorithm.DetermineRow(rectangles, currentShortestSide);
                SquarifiedAlgorithm.LayoutRow(row, current, emptyAreaSum, out current, out emptyAreaSum);

                foreach (SquarifiedInfo item in row)
                {
                    // The placed items are removed by reference, so the next pass continues from
                    // the first unplaced item.
                    rectangles.Remove(item);
                }
            }
        }

        private class SquarifiedInfo
        {
            public double Area { get; set; }

            public double X { get; set; }

            public double Y { get; set; }

            public double Width { get; set; }

            public double Height { get; set; }
        }
    }
}
