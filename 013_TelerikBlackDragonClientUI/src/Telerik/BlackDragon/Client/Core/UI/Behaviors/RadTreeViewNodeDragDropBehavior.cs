/*
 * Handles drag and drop in a RadTreeView whose items are TreeItem nodes of type T, from two kinds
 * of source. Nodes dragged within a tree are checked during drag-over against rules that stop a
 * drop on the node itself, its descendants or its current parent's level. Accepted drops are
 * applied in the tree-level PreviewDrop through each node's Drop method. Files and folders dragged
 * from outside become IFileSystemEntry objects and go to the target node when it implements
 * IFileDropTarget, which decides whether to accept them. Tree-level handlers are added on attach;
 * per-item handlers are added as each item container is prepared.
 */
namespace Telerik.BlackDragon.Client.Core.UI.Behaviors
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Telerik.BlackDragon.Client.UI;
    using Telerik.BlackDragon.Client.UI.ShellInterop;
    using Telerik.BlackDragon.Common.IO;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.TreeView;
    using Telerik.Windows.DragDrop;
    using System.Windows;
    using System.Windows.Interactivity;
    using DragDropEffects = System.Windows.DragDropEffects;
    using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;

    /// <summary>
    /// A behavior that allows nodes from <see cref="RadTreeView"/> control to be drag-drop-ed from one place to another.
    /// </summary>
    public partial class RadTreeViewNodeDragDropBehavior<T> : Behavior<RadTreeView> where T : TreeItem<T>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.ItemPrepared += OnAssociatedObjectItemPrepared;
            // handledEventsToo lets these run even after the tree's own drag-drop handling has
            // marked the event handled.
            DragDropManager.AddDragOverHandler(this.AssociatedObject, OnDragOver, handledEventsToo: true);
            DragDropManager.AddPreviewDropHandler(this.AssociatedObject, OnPreviewDrop, handledEventsToo: true);
        }

        private void OnAssociatedObjectItemPrepared(object sender, RadTreeViewItemPreparedEventArgs eventArgs)
        {
            // On per-item handlers the sender is the RadTreeViewItem, which the external-file path
            // needs to find the target node.
            DragDropManager.AddDragOverHandler(eventArgs.PreparedItem, OnDragOver);
            DragDropManager.AddDropHandler(eventArgs.PreparedItem, OnRadTreeViewItemDrop);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            this.AssociatedObject.ItemPrepared -= OnAssociatedObjectItemPrepared;
            DragDropManager.RemoveDragOverHandler(this.AssociatedObject, OnDragOver);
            DragDropManager.RemovePreviewDropHandler(this.AssociatedObject, OnPreviewDrop);
        }

        private static void OnDragOver(object sender, DragEventArgs eventArgs)
        {
            // check whether the data being dragged is from the RadTreeView
            var options = DragDropPayloadManager.GetDataFromObject(eventArgs.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            // A TreeViewDragDropOptions payload with dragged items means the drag started in a
            // tree. Anything else is treated as an external source. The event is marked handled
            // either way.
            if (options != null && options.DraggedItems != null)
            {
                OnDragOverFromInternalSource(options);
            }
            else
            {
                OnDragOverFromExternalSource(eventArgs, sender);
            }

            eventArgs.Handled = true;
        }

        private static void OnDragOverFromInternalSource(TreeViewDragDropOptions options)
        {
            var treeViewDragVisual = options.DragVisual as TreeViewDragVisual;
            if (treeViewDragVisual != null)
            {
                if (options.DropTargetItem == null)
                {
                    // not over a drop target
                    options.DropAction = DropAction.None;
                    treeViewDragVisual.IsDropPossible = false;
                    return;
                }

                RadTreeViewItem destination = options.DropTargetItem;
                var draggedItems = options.DraggedItems.OfType<T>();

                if (IsDropPossible(destination, draggedItems))
                {
                    // Copy only marks the drop as allowed. OnPreviewDrop proceeds for any action
                    // other than None and moves the nodes through PerformDrop.
                    options.DropAction = DropAction.Copy;
                    // Before is turned into After; Inside stays Inside.
                    options.DropPosition = destination.DropPosition == DropPosition.Inside ? DropPosition.Inside : DropPosition.After;
                    treeViewDragVisual.IsDropPossible = true;
                }
                else
                {
                    options.DropAction = DropAction.None;
                    treeViewDragVisual.IsDropPossible = false;
                }
            }

            options.UpdateDragVisual();
        }

        private static void OnDragOverFromExternalSource(DragEventArgs eventArgs, object sender)
        {
            var dataObject = eventArgs.Data as DataObject;
            var destination = sender as RadTreeViewItem;
            if (dataObject != null && destination != null)
            {
                IEnumerable<IFileSystemEntry> dataObjectEntries = GetDroppedFiles(dataObject);
                var destinationItem = DetermineDropTarget(destination);
                IFileDropTarget dropTarget = destinationItem as IFileDropTarget;
                // Effects stay unchanged when there is no DataObject, the sender is not an item,
                // the node is not an IFileDropTarget, or no files were found.
                if (dropTarget != null && dataObjectEntries.Any())
                {
                    eventArgs.Effects = dropTarget.CanAcceptDrop(dataObjectEntries) ? DragDropEffects.All : DragDropEffects.None;
                }
            }
        }

        private static void OnPreviewDrop(object sender, DragEventArgs eventArgs)
        {
            var options = DragDropPayloadManager.GetDataFromObject(eventArgs.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;

            // Acts only when OnDragOver left a DropAction other than None, that is, when
            // IsDropPossible accepted the current target.
            if (options != null && options.DropTargetItem != null && options.DraggedItems != null)
            {
                RadTreeViewItem destination = options.DropTargetItem;
                var draggedItems = options.DraggedItems.OfType<T>();
                var destinationItem = DetermineDropTarget(destination);

                if (options.DropAction != DropAction.None)
                {
                    PerformDrop(draggedItems, destinationItem);

                    // so as not to drop it twice
                    options.DropAction = DropAction.None;
                }
            }
        }

        /// <summary>
        /// Handles only external drops, which have no tree payload. It needs the Effects that
        /// OnDragOverFromExternalSource set to be something other than None before handing the
        /// entries to the target.
        /// </summary>
        private void OnRadTreeViewItemDrop(object sender, DragEventArgs eventArgs)
        {
            var options = DragDropPayloadManager.GetDataFromObject(eventArgs.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            if (options == null)
            {
                // The node is being dragged over an external object, therefore handle the event.
                var dataObject = eventArgs.Data as DataObject;
                var destination = sender as RadTreeViewItem;
                if (dataObject != null && destination != null)
                {
                    IEnumerable<IFileSystemEntry> dataObjectEntries = GetDroppedFiles(dataObject);
                    var destinationItem = DetermineDropTarget(destination);
                    IFileDropTarget dropTarget = destinationItem as IFileDropTarget;
                    if (dropTarget != null &&
                        dataObjectEntries.Any() &&
                        eventArgs.Effects != DragDropEffects.None)
                    {
                        dropTarget.OnItemsDropped(dataObjectEntries);
                        eventArgs.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// With Inside, a drop is refused if the target is already the parent of any dragged node,
        /// or is found in that node's FlattenTree. With Before or After, it is refused if the
        /// target is in any dragged node's FlattenTree. The last rule also refuses Before and After
        /// whenever a dragged node shares the target's parent. For example, reordering two siblings
        /// under the same parent is rejected.
        /// </summary>
        private static bool IsDropPossible(RadTreeViewItem destination, IEnumerable<T> draggedItems)
        {
            var destinationItem = DetermineDropTarget(destination);

            bool result;

            if (destination.DropPosition == DropPosition.Inside)
            {
                // do not drop item inside itself
                result = draggedItems.All(dragItem => dragItem.Parent != destinationItem && !dragItem.FlattenTree().Contains(destinationItem));
            }
            else
            {
                // do not drop item inside its own children
                result = draggedItems.All(dragItem => !dragItem.FlattenTree().Contains(destinationItem));
            }

            // finally do not drop item on it's direct parent
            result = result && !draggedItems.Any(dragItem => dragItem.Parent == destinationItem.Parent && destination.DropPosition != DropPosition.Inside);

            return result;
        }

        /// <summary>
        /// Tries a plain file drop list first, then shell file contents. It returns an empty
        /// sequence otherwise, which makes both external handlers do nothing.
        /// </summary>
        private static IEnumerable<IFileSystemEntry> GetDroppedFiles(DataObject dataObject)
        {
            if (dataObject.ContainsFileDropList())
            {
                return dataObject.GetFileDropList().Cast<string>().Select(ConvertItem);
            }

            if (ShellDataObjectHelper.HasFileContents(dataObject))
            {
                return ShellDataObjectHelper.GetFileContents(dataObject);
            }

            return Enumerable.Empty<IFileSystemEntry>();
        }

        private static IFileSystemEntry ConvertItem(string item)
        {
            // A path that is an existing directory is converted recursively. Every other path is
            // wrapped as a file, including one that no longer exists.
            if (Directory.Exists(item))
            {
                return ConvertDirectory(item);
            }
            else
            {
                var fileInfo = new FileInfo(item);
                return new FileInfoWrapper(fileInfo);
            }
        }

        private static Common.IO.DirectoryInfo ConvertDirectory(string item)
        {
            // The directory is named by the last segment of its path. Its direct children are each
            // passed to ConvertItem, which recurses into subfolders, so nested folders are
            // converted throughout.
            var result = new Common.IO.DirectoryInfo(Path.GetFileName(item));
            var childItems = Directory.EnumerateFileSystemEntries(item, "*", SearchOption.TopDirectoryOnly);
            var childEntries = childItems.Select(child => RadTreeViewNodeDragDropBehavior<T>.ConvertItem(child));
            result.AddChildren(childEntries);

            return result;
        }

        private static void PerformDrop(IEnumerable<T> items, T dropTarget)
        {
            // Nodes already under the target are skipped, so dropping a node into its current
            // parent does nothing.
            foreach (T i in items.Where(i => i.Parent != dropTarget))
            {
                i.Drop(dropTarget);
            }
        }

        /// <summary>
        /// The tree node that the item under the drop position shows.
        /// </summary>
        private static T DetermineDropTarget(RadTreeViewItem destination)
        {
            // Returns null when the item container's data is not a T.
            return destination.Item as T;
        }
    }
}
