/*
 * Converts a column's SortingState. GetNextState cycles Ascending to Descending to None and back
 * to Ascending. ToSortDirection maps the state to a ListSortDirection, or to null for None, and
 * CreateSortDescriptor uses that result to return either a descriptor or null.
 */
using System.ComponentModel;
using Telerik.Windows.Controls.GridView;
namespace Telerik.Windows.Controls
{
    internal static class SortingStateExtensions
    {
        public static SortingState GetNextState(this SortingState current)
        {
            SortingState sortingState = current;
            switch (sortingState)
            {
                case SortingState.Ascending:
                    return SortingState.Descending;
                case SortingState.Descending:
                    return SortingState.None;
                case SortingState.None:
                    return SortingState.Ascending;
                default:
                    // Any value outside the three named states resets to None.
                    return SortingState.None;
            }
        }
        public static ColumnSortDescriptor CreateSortDescriptor(this SortingState sortingState)
        {
            var direction = sortingState.ToSortDirection();
            if (direction.HasValue)
            {
                return new ColumnSortDescriptor { SortDirection = direction.Value };
            }

            // None yields no descriptor at all, rather than one with a default direction, so
            // callers must handle null for an unsorted column.
            return null;
        }
        public static ListSortDirection? ToSortDirection(this SortingState sortingState)
        {
            switch (sortingState)
            {
                case SortingState.Ascending:
                    return ListSortDirection.Ascending;
                case SortingState.Descending:
                    return ListSortDirection.Descending;
                case SortingState.None:
                default:
                    return null;
            }
        }
    }
}
