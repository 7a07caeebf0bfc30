/*
 * Declares the grid's routed commands as static instances that one factory creates when the type
 * is initialized. Each command's text and name are its field name, and its owner type is
 * RadGridViewCommands. The keyboard providers return these same instances, so a command binding
 * matches them by reference. Also holds a breadth-first logical-tree search that collects
 * descendants of one type and goes below direct children only when asked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The commands of the grid; the grid binds them to its handlers and to its keys.
    /// </summary>
    public static class RadGridViewCommands
    {
        /// <summary>
        /// Each Create call makes a new instance, so no two fields share a command, even where
        /// their names look alike.
        /// </summary>
        public static readonly RoutedUICommand ActivateRow = Create("ActivateRow");
        public static readonly RoutedUICommand BeginEdit = Create("BeginEdit");
        public static readonly RoutedUICommand BeginInsert = Create("BeginInsert");
        public static readonly RoutedUICommand CancelCellEdit = Create("CancelCellEdit");
        public static readonly RoutedUICommand CancelRowEdit = Create("CancelRowEdit");
        public static readonly RoutedUICommand CollapseHierarchyItem = Create("CollapseHierarchyItem");
        public static readonly RoutedUICommand CommitCellEdit = Create("CommitCellEdit");
        public static readonly RoutedUICommand CommitEdit = Create("CommitEdit");
        public static readonly RoutedUICommand Copy = Create("Copy");
        public static readonly RoutedUICommand Delete = Create("Delete");
        public static readonly RoutedUICommand ExpandHierarchyItem = Create("ExpandHierarchyItem");
        public static readonly RoutedUICommand ExtendSelectionToCurrentUnit = Create("ExtendSelectionToCurrentUnit");
        public static readonly RoutedUICommand MoveBottom = Create("MoveBottom");
        public static readonly RoutedUICommand MoveDown = Create("MoveDown");
        public static readonly RoutedUICommand MoveEnd = Create("MoveEnd");
        public static readonly RoutedUICommand MoveFirst = Create("MoveFirst");
        public static readonly RoutedUICommand MoveHome = Create("MoveHome");
        public static readonly RoutedUICommand MoveLast = Create("MoveLast");
        public static readonly RoutedUICommand MoveLeft = Create("MoveLeft");
        public static readonly RoutedUICommand MoveNext = Create("MoveNext");
        public static readonly RoutedUICommand MovePageDown = Create("MovePageDown");
        public static readonly RoutedUICommand MovePageUp = Create("MovePageUp");
        public static readonly RoutedUICommand MovePrevious = Create("MovePrevious");
        public static readonly RoutedUICommand MoveRight = Create("MoveRight");
        public static readonly RoutedUICommand MoveTop = Create("MoveTop");
        public static readonly RoutedUICommand MoveUp = Create("MoveUp");
        public static readonly RoutedUICommand Paste = Create("Paste");
        public static readonly RoutedUICommand SelectCurrentItem = Create("SelectCurrentItem");
        public static readonly RoutedUICommand SelectCurrentUnit = Create("SelectCurrentUnit");

        /// <summary>
        /// The name is used as both the display text and the command name, and the owner type ties
        /// every command to this class.
        /// </summary>
        private static RoutedUICommand Create(string name)
        {
            return new RoutedUICommand(name, name, typeof(RadGridViewCommands));
        }
    }
}

namespace Telerik.Windows.Controls.GridView.Commands
{
    /// <summary>
    /// How deep the logical tree is searched.
    /// </summary>
    internal enum LogicalTreeDepth
    {
        /// <summary>
        /// Only the element's own logical children.
        /// </summary>
        Children,

        /// <summary>
        /// All logical descendants, through content and items.
        /// </summary>
        Items,
    }

    /// <summary>
    /// Walks the logical tree.
    /// </summary>
    internal static class DependencyObjectHelper
    {
        /// <summary>
        /// The logical descendants of the type, breadth first.
        /// </summary>
        public static IEnumerable<T> GetLogicalDescendants<T>(DependencyObject element, LogicalTreeDepth depth) where T : DependencyObject
        {
            // The result is built in full before it is returned, not yielded, so the whole tree is
            // walked at call time. The element passed in is never tested itself, only its
            // descendants, and children are listed before grandchildren.
            var result = new List<T>();
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(element);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                // Children that are not DependencyObjects, such as plain strings, are skipped;
                // they are neither returned nor searched below.
                foreach (var child in LogicalTreeHelper.GetChildren(current).OfType<DependencyObject>())
                {
                    var match = child as T;
                    if (match != null)
                    {
                        result.Add(match);
                    }

                    // With Children, nothing is queued, so the loop ends after the element's own
                    // children. With Items, every child is queued whether or not it matched.
                    // Example: for a tree Window, Grid, Button searched for Button, Children finds
                    // nothing and Items finds the Button.
                    if (depth == LogicalTreeDepth.Items)
                    {
                        queue.Enqueue(child);
                    }
                }
            }

            return result;
        }
    }
}
