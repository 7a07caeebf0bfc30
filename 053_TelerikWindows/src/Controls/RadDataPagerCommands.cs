// Written for this part: the routed commands RadDataPager binds at class level (its sources register
// them but no file held them). Each is created once, on first use, and kept.
using System;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The commands of RadDataPager: move to the first, last, next, previous or a given page
    /// (the page index is the command parameter).
    /// </summary>
    public static class RadDataPagerCommands
    {
        private static readonly object SyncRoot = new object();
        private static RoutedUICommand moveToFirstPage;
        private static RoutedUICommand moveToLastPage;
        private static RoutedUICommand moveToNextPage;
        private static RoutedUICommand moveToPage;
        private static RoutedUICommand moveToPreviousPage;

        /// <summary>Moves to the first page.</summary>
        public static ICommand MoveToFirstPage
        {
            get { return Ensure(ref moveToFirstPage, "First page", "MoveToFirstPage"); }
        }

        /// <summary>Moves to the last page.</summary>
        public static ICommand MoveToLastPage
        {
            get { return Ensure(ref moveToLastPage, "Last page", "MoveToLastPage"); }
        }

        /// <summary>Moves to the next page.</summary>
        public static ICommand MoveToNextPage
        {
            get { return Ensure(ref moveToNextPage, "Next page", "MoveToNextPage"); }
        }

        /// <summary>Moves to the page whose index is the command parameter.</summary>
        public static ICommand MoveToPage
        {
            get { return Ensure(ref moveToPage, "Move to page", "MoveToPage"); }
        }

        /// <summary>Moves to the previous page.</summary>
        public static ICommand MoveToPreviousPage
        {
            get { return Ensure(ref moveToPreviousPage, "Previous page", "MoveToPreviousPage"); }
        }

        private static RoutedUICommand Ensure(ref RoutedUICommand command, string text, string name)
        {
            lock (SyncRoot)
            {
                if (command == null)
                {
                    command = new RoutedUICommand(text, name, typeof(RadDataPagerCommands));
                }

                return command;
            }
        }
    }
}
