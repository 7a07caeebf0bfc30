/*
 * Decides whether a grid drag may be dropped and carries out the drop on the destination's items
 * list. Same-grid drops are refused when reordering is off. A drop that moves items within one
 * grid removes them first and shifts the insert index to match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Telerik.Windows.DragDrop.Behaviors
{
    public class GridViewDragDropBehavior : DragDropBehavior<GridViewDragDropState>
    {
        public GridViewDragDropBehavior()
        {
            this.AllowReorder = true;
        }

        public override bool CanDrop(GridViewDragDropState state)
        {
            if (!this.AllowReorder && state.IsSameControl)
            {
                return false;
            }

            if (state.DestinationItemsSource == null)
            {
                return false;
            }

            return base.CanDrop(state);
        }

        public override void Drop(GridViewDragDropState state)
        {
            IEnumerable items = state.DraggedItems;
            // With reordering off, -1 is used as the insert index instead of the drop position.
            int insertIndex = this.AllowReorder ? state.InsertIndex : -1;

            if (state.IsSameControl)
            {
                if (this.IsMovingItems(state))
                {
                    if (insertIndex != -1)
                    {
                        // Removing items that sit ahead of the target moves it down. For example,
                        // dragging the items at indexes 1 and 3 to index 4 counts two earlier
                        // items, so they are reinserted at index 2.
                        insertIndex -= state.DraggedItems.OfType<object>().Count(item => state.DestinationItemsSource.IndexOf(item) < insertIndex);
                    }
                    RemoveItems(state.DestinationItemsSource, state.DraggedItems);
                }
                else
                {
                    items = CopyDraggedItems(state);
                }
            }

            InsertItems(state.DestinationItemsSource, insertIndex, items);
        }

        protected override IEnumerable<object> CopyDraggedItems(GridViewDragDropState state)
        {
            return Enumerable.Empty<object>();
        }
    }
}
