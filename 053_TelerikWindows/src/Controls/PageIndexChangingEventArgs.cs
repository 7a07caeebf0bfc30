/*
 * Carries the current and requested page index to handlers before a page change. Because it
 * derives from CancelEventArgs, a handler can also set Cancel, while the two indexes are set only
 * by the constructor.
 */
using System.ComponentModel;

namespace Telerik.Windows.Controls
{
    public class PageIndexChangingEventArgs : CancelEventArgs
    {
        private int oldPageIndex;
        private int newPageIndex;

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

        public PageIndexChangingEventArgs(int oldPageIndex, int newPageIndex)
        {
            this.oldPageIndex = oldPageIndex;
            this.newPageIndex = newPageIndex;
        }
    }
}
