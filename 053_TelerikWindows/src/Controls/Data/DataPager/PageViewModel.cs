/*
 * Describes one element in the pager's button list. An element is either a page number or an
 * ellipsis, and it records the zero-based page it leads to, whether it is the current page, a
 * group name and a button style. Every value is set once in the constructor and cannot change
 * afterwards.
 */
using System.Windows;

namespace Telerik.Windows.Controls.Data.DataPager
{
    public class PageViewModel
    {
        public PageViewModel(object content, int pageIndex, bool isCurrent, string groupName, Style numericButtonStyle)
        {
            this.Content = content;
            this.PageIndex = pageIndex;
            this.IsCurrent = isCurrent;
            this.GroupName = groupName;
            this.NumericButtonStyle = numericButtonStyle;
        }

        public object Content
        {
            get;
            private set;
        }

        public int PageIndex
        {
            get;
            private set;
        }

        public bool IsCurrent
        {
            get;
            private set;
        }

        public string GroupName
        {
            get;
            private set;
        }

        public Style NumericButtonStyle
        {
            get;
            private set;
        }
    }
}
