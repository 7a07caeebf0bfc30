/*
 * Tests the grid's rectangular cell regions. As the asserts show, the constructor arguments read
 * as left, top, width and height, with Right and Bottom inclusive, so CellRegion(1, 0, 3, 2) spans
 * columns 1 to 3 and rows 0 to 1.
 */
using System.Linq;
using Telerik.Windows.Controls.GridView.Selection;
using Xunit;

namespace Telerik.BlackDragon.Tests.GridView
{
    public class CellRegionTests
    {
        [Fact]
        public void RemovingAnInnerRegionLeavesDisjointPiecesCoveringTheRest()
        {
            var region = new CellRegion(0, 0, 5, 5);
            var hole = new CellRegion(1, 1, 2, 2);

            // A 2 by 2 hole at (1, 1) inside a 5 by 5 region leaves 25 - 4 = 21 cells. They are
            // split into four pieces that neither touch the hole nor overlap each other.
            var pieces = region.Remove(hole);

            Assert.Equal(4, pieces.Count);
            Assert.Equal(25 - 4, pieces.Sum(p => p.Size));
            Assert.DoesNotContain(pieces, p => p.Intersects(hole));
            for (int i = 0; i < pieces.Count; i++)
            {
                for (int j = i + 1; j < pieces.Count; j++)
                {
                    Assert.False(pieces[i].Intersects(pieces[j]));
                }
            }
        }

        [Fact]
        public void RemovingADisjointRegionLeavesNothingToReport()
        {
            // When nothing is removed from the region, Remove returns an empty list rather than
            // the region itself.
            Assert.Empty(new CellRegion(0, 0, 2, 2).Remove(new CellRegion(5, 5, 1, 1)));
        }

        [Fact]
        public void AdjacentRowsOfTheSameColumnsCombineIntoOneRegion()
        {
            var top = new CellRegion(1, 0, 3, 2);
            var below = new CellRegion(1, 2, 3, 4);

            // Both share columns 1 to 3, and rows 0 to 1 and 2 to 5 meet without a gap, so the
            // union is one rectangle ending at row 5.
            Assert.True(top.CanCombine(below));
            var combined = top.Combine(below);

            Assert.Equal(1, combined.Left);
            Assert.Equal(0, combined.Top);
            Assert.Equal(3, combined.Right);
            Assert.Equal(5, combined.Bottom);
        }

        [Fact]
        public void RegionsThatLeaveAGapDoNotCombine()
        {
            var left = new CellRegion(0, 0, 2, 3);
            var right = new CellRegion(3, 0, 2, 3);

            // Column 2 lies between columns 0 to 1 and 3 to 4, so combining fails and Combine
            // returns an empty region instead of throwing.
            Assert.False(left.CanCombine(right));
            Assert.True(left.Combine(right).IsEmpty);
        }

        [Fact]
        public void IntersectionIsTheSharedRectangleAndEmptyWhenNoneIsShared()
        {
            // Columns 0 to 3 against 2 to 6 share 2 to 3, and rows 0 to 3 against 3 to 7 share
            // only row 3.
            var shared = new CellRegion(0, 0, 4, 4).Intersection(new CellRegion(2, 3, 5, 5));

            Assert.Equal(2, shared.Left);
            Assert.Equal(3, shared.Top);
            Assert.Equal(3, shared.Right);
            Assert.Equal(3, shared.Bottom);
            Assert.True(new CellRegion(0, 0, 1, 1).Intersection(new CellRegion(1, 1, 1, 1)).IsEmpty);
        }

        [Fact]
        public void LinearIndexMapsToCellsRowByRow()
        {
            var region = new CellRegion(2, 5, 3, 2);

            // With three columns a row, index 4 is row 4 / 3 = 1 and column 4 % 3 = 1, offset from
            // (2, 5) to column 3, row 6.
            var location = region.ToLocation(4);

            Assert.Equal(3, location.ColumnIndex);
            Assert.Equal(6, location.RowIndex);
            // Index Size, here 6, is one past the last cell.
            Assert.False(region.ToLocation(region.Size).IsValid());
        }
    }
}
