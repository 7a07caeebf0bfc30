/*
 * Adapts generic drag-and-drop handling to RadGridView. It finds the grid and row under the
 * pointer, reads the grid's ItemsSource as the list to edit, and maps items back to rows. A grid
 * whose ItemsSource is not an IList yields null, which makes the behavior's CanDrop refuse the
 * drop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.DragDrop.Behaviors
{
    public class GridViewDragDropHelper : DragDropHelper<GridViewDragDropBehavior, GridViewDragDropState>
    {
        protected override IList GetItemsSource(FrameworkElement element)
        {
            RadGridView itemsControl = element as RadGridView;
            if (itemsControl != null)
            {
                return itemsControl.ItemsSource as IList;
            }
            return null;
        }

        protected override DependencyObject GetContainerFromItem(FrameworkElement control, object item)
        {
            return ((RadGridView)control).GetRowForItem(item);
        }

        /// <summary>
        /// Makes sure the row under the pointer is part of the drag. If its data item is not
        /// selected, it becomes the selection in single mode or is added in the other modes. The
        /// whole selection is then taken as the dragged items.
        /// </summary>
        protected override IEnumerable<object> GetDraggedItems(FrameworkElement draggedItem)
        {
            RadGridView itemsControl = draggedItem as RadGridView ?? draggedItem.ParentOfType<RadGridView>();

            if (itemsControl != null)
            {
                var selectedItems = itemsControl.SelectedItems;
                var dataContext = draggedItem.DataContext;
                if (!selectedItems.Contains(dataContext))
                {
                    if (itemsControl.SelectionMode == SelectionMode.Single)
                    {
                        itemsControl.SelectedItem = dataContext;
                    }
                    else
                    {
                        selectedItems.Add(dataContext);
                    }
                }
                // ToList copies the selection, so later selection changes do not alter the dragged
                // set.
                return selectedItems.OfType<object>().ToList();
            }

            return Enumerable.Empty<object>();
        }

        protected override FrameworkElement FindDragSource(FrameworkElement element)
        {
            return element as RadGridView ?? element.ParentOfType<RadGridView>();
        }

        protected override FrameworkElement FindDraggedItem(FrameworkElement element)
        {
            return element as GridViewRow ?? element.ParentOfType<GridViewRow>();
        }

        protected override FrameworkElement FindDropItemsControl(FrameworkElement element, object data)
        {
            return element as RadGridView ?? element.ParentOfType<RadGridView>();
        }

        /// <summary>
        /// With reordering on, the nearest row is the target. If that row contains the nearest
        /// grid, as with a grid nested inside a row, the inner grid is the target instead. A grid
        /// with no row around it is returned as is. With reordering off, only the grid itself is
        /// returned.
        /// </summary>
        protected override FrameworkElement FindDropTarget(FrameworkElement element)
        {
            if (this.DragDropBehavior.AllowReorder)
            {
                RadGridView treeViewCore = element.ParentOfType<RadGridView>();
                GridViewRow treeViewItem = element.ParentOfType<GridViewRow>();
                if (treeViewCore != null && treeViewItem != null)
                {
                    if (treeViewItem.IsAncestorOf(treeViewCore))
                        return treeViewCore;
                    return treeViewItem;
                }
                if (treeViewCore == null && treeViewItem != null)
                {
                    return treeViewItem;
                }
                if (treeViewCore != null)
                {
                    return treeViewCore;
                }
            }

            return element as RadGridView ?? element.ParentOfType<RadGridView>();
        }
    }
}
