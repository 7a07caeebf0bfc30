/*
 * Tree helpers for project item containers. They find the owning project and add file system
 * entries, recursing into directories. They also match children by display name, ignoring case,
 * search the tree depth-first for an item by reference, and force a container open in the
 * navigator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Project
{
    public static class IProjectItemContainerExtensions
    {
        public static IProject GetProject(this IProjectItemContainer container)
        {
            if (container is IProject)
            {
                return (IProject)container;
            }

            if (container is IProjectItem)
            {
                return ((IProjectItem)container).Project;
            }

            // A container that is neither a project nor a project item has no project here.
            return null;
        }

        public static void AddChildren(this IProjectItemContainer container, IEnumerable<IProjectItem> items)
        {
            foreach (var item in items)
            {
                container.AddChild(item);
            }
        }

        public static void AddChild(this IProjectItemContainer container, IFileSystemEntry item)
        {
            var project = container.GetProject();
            if (!item.IsDirectory())
            {
                // A non-directory entry is added as a single item, and the returned item is not
                // needed.
                project.AddChild(item, container);
                return;
            }

            // The cast assumes a directory entry is a DirectoryInfo. Each child is then added
            // under the new folder item, which recurses for subfolders.
            var folder = item as DirectoryInfo;
            var projectFolder = project.AddChild(folder, container);
            foreach (var child in folder.Children)
            {
                projectFolder.AddChild(child);
            }
        }

        public static bool ContainsChildWithName(this IProjectItemContainer container, string name)
        {
            return container.Children.Any(c => c.FileSystemReference.DisplayName.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        public static bool TryGetChildWithName(this IProjectItemContainer container, string name, out IProjectItem item)
        {
            // This uses the same case-insensitive display-name match as ContainsChildWithName and
            // returns the first hit.
            item = container.Children.FirstOrDefault(c => c.IsNameEqualTo(name));

            return item != null;
        }

        public static bool IsNameEqualTo(this IDocumentItem item, string name)
        {
            return item.FileSystemReference.DisplayName.Equals(name, StringComparison.OrdinalIgnoreCase);
        }

        public static bool TryGetProjectItem(this IProjectItemContainer container, FileSystemReference file, out IProjectItem item)
        {
            // A container equal to the reference matches only if it is a project item, so a
            // project never matches itself. For example, starting at a project skips the root and
            // searches its children in order, each subtree fully before the next.
            if (container.FileSystemReference == file &&
                container is IProjectItem)
            {
                item = container as IProjectItem;
                return true;
            }

            foreach (var containerItem in container.Children)
            {
                if (TryGetProjectItem(containerItem, file, out item))
                {
                    return true;
                }
            }

            item = null;
            return false;
        }

        public static void EnsureIsExpanded(this IProjectItemContainer container)
        {
            if (!container.IsExpanded())
            {
                container.ToggleExpansionState();
            }
        }
    }
}
