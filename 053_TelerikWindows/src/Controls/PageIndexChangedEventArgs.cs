/*
 * Carries the page index before and after a page change to handlers of the change notification.
 * Both values are fixed when the object is constructed and are exposed read-only.
 */
using System;

namespace Telerik.Windows.Controls
{
    public class PageIndexChangedEventArgs : System.EventArgs
    {
        private readonly int oldPageIndex;
        private readonly int newPageIndex;

        public int OldPageIndex
        {
            get
            {
                return this.oldPageIndex;
            }
        }

        public int NewPageIndex
        {
            get
            {
                return this.newPageIndex;
            }
        }

        public PageIndexChangedEventArgs(int oldPageIndex, int newPageIndex)
        {
            this.oldPageIndex = oldPageIndex;
            this.newPageIndex = newPageIndex;
        }
    }
}
