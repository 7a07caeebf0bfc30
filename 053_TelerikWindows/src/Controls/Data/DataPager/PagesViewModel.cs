/*
 * Builds the list of page elements shown by a numeric pager: a window of consecutive page numbers
 * around the current page, plus ellipsis elements on the left, the right or both when the ellipsis
 * mode allows them and pages lie beyond the window. PopulatePages first picks where the window
 * starts, then works out how many button slots remain for numbers once the ellipses take theirs.
 * It then clears the shared Pages collection and refills it with the numbers followed by the
 * ellipses. Page numbers in the window are one-based, while each element's PageIndex is
 * zero-based.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace Telerik.Windows.Controls.Data.DataPager
{
    public class PagesViewModel
    {
        /// <summary>
        /// Created once on first access and afterwards only cleared and refilled, so anything
        /// holding or bound to it sees each rebuild.
        /// </summary>
        private ObservableCollection<PageViewModel> pages;
        private string groupName;

        public ObservableCollection<PageViewModel> Pages
        {
            get
            {
                if (this.pages == null)
                {
                    this.pages = new ObservableCollection<PageViewModel>();
                }
                return this.pages;
            }
        }

        public PagesViewModel(int numericButtonCount, int pageIndex, int pageCount, AutoEllipsisModes autoEllipsisMode, Style numericButtonStyle)
        {
            this.PopulatePages(numericButtonCount, pageIndex, pageCount, autoEllipsisMode, numericButtonStyle);
        }

        public PagesViewModel(int numericButtonCount, int pageIndex, int pageCount, AutoEllipsisModes autoEllipsisMode)
            : this(numericButtonCount, pageIndex, pageCount, autoEllipsisMode, null)
        {
        }

        internal void PopulatePages(int numericButtonCount, int pageIndex, int pageCount, AutoEllipsisModes autoEllipsisMode, Style numericButtonStyle)
        {
            // Worked example with 5 buttons, page index 9 (page 10) of 20 pages and both ellipses
            // enabled: the start is 8, both ellipses are needed, and 3 slots remain for numbers.
            // The offset below moves the numbers to 9, 10 and 11, with 10 marked current.
            int startIndex = GetButtonStartIndex(numericButtonCount, pageIndex, pageCount);
            int numericElementsCountWithoutEllipsis = GetNumericElementsCountWithoutEllipsis(numericButtonCount, autoEllipsisMode, startIndex, pageCount);
            int startIndexOffset = 0;

            if (ShouldDisplayLeftEllipsis(autoEllipsisMode, startIndex))
            {
                // The left ellipsis occupies the first slot, so the numbers begin one page later.
                startIndexOffset = 1;
            }

            this.Pages.Clear();
            this.AddNumericPageElements(pageIndex, numericElementsCountWithoutEllipsis, startIndex + startIndexOffset, pageCount, numericButtonStyle);
            // Runs after the numbers are added, because the left ellipsis is inserted at position
            // 0 in front of them and the right one is appended after them.
            this.AddEllipsisElements(numericElementsCountWithoutEllipsis, pageCount, startIndex + startIndexOffset, autoEllipsisMode, numericButtonStyle);
        }

        internal void PopulatePages(int numericButtonCount, int pageIndex, int pageCount, AutoEllipsisModes autoEllipsisMode)
        {
            this.PopulatePages(numericButtonCount, pageIndex, pageCount, autoEllipsisMode, null);
        }

        private static int GetNumericElementsCountWithoutEllipsis(int numericButtonCount, AutoEllipsisModes autoEllipsisMode, int startIndex, int pageCount)
        {
            var leftEllipsisSpace = 0;
            var rightEllipsisSpace = 0;

            if (ShouldDisplayLeftEllipsis(autoEllipsisMode, startIndex))
            {
                leftEllipsisSpace = 1;
            }

            if (ShouldDisplayRightEllipsis(autoEllipsisMode, numericButtonCount, pageCount, startIndex))
            {
                rightEllipsisSpace = 1;
            }

            return numericButtonCount - leftEllipsisSpace - rightEllipsisSpace;
        }

        private static bool ShouldDisplayLeftEllipsis(AutoEllipsisModes autoEllipsisMode, int startIndex)
        {
            // Bit 1 of the mode enables the left ellipsis; it is needed once the window starts at
            // page 2 or later.
            return (1 & (int)autoEllipsisMode) == 1 && LeftEllipsisIsNeeded(startIndex);
        }

        private static bool ShouldDisplayRightEllipsis(AutoEllipsisModes autoEllipsisMode, int numericButtonCount, int pageCount, int startIndex)
        {
            // Bit 2 of the mode enables the right ellipsis.
            return (2 & (int)autoEllipsisMode) == 2 && RightEllipsisIsNeeded(numericButtonCount, pageCount, startIndex);
        }

        private void AddNumericPageElements(int pageIndex, int numericButtonCountWithoutEllipsis, int startIndex, int pageCount, Style numericButtonStyle)
        {
            // Also stops at pageCount, so fewer elements are added when the window would run past
            // the last page; for example, 5 buttons over 3 pages give just 1, 2 and 3.
            for (int i = startIndex; i < startIndex + numericButtonCountWithoutEllipsis && i <= pageCount; i++)
            {
                // Content is the one-based number shown and PageIndex the zero-based page; the
                // element is current when it matches pageIndex.
                this.Pages.Add(new PageViewModel(i, i - 1, i == pageIndex + 1, this.GroupName, numericButtonStyle));
            }
        }

        private void AddEllipsisElements(int numericElementsCountWithoutEllipsis, int pageCount, int startIndex, AutoEllipsisModes autoEllipsisMode, Style numericButtonStyle)
        {
            string ellipsisString = LocalizationManager.GetString("RadDataPagerEllipsisString");

            int leftEllipsisOffset = this.AddLeftEllipsisIfNeeded(startIndex, autoEllipsisMode, ellipsisString, numericButtonStyle);
            this.AddRightEllipsisIfNeeded(numericElementsCountWithoutEllipsis, pageCount, startIndex, autoEllipsisMode, ellipsisString, numericButtonStyle);
        }

        private void AddRightEllipsisIfNeeded(int numericButtonCount, int pageCount, int startIndex, AutoEllipsisModes autoEllipsisMode, string ellipsisString, Style numericButtonStyle)
        {
            if (ShouldDisplayRightEllipsis(autoEllipsisMode, numericButtonCount, pageCount, startIndex))
            {
                // Leads to the page just after the last number shown: in the example, numbers 9 to
                // 11 give a zero-based index of 11, which is page 12.
                this.Pages.Add(new PageViewModel(ellipsisString, startIndex + numericButtonCount - 1, false, this.GroupName, numericButtonStyle));
            }
        }

        private int AddLeftEllipsisIfNeeded(int startIndex, AutoEllipsisModes autoEllipsisMode, string ellipsisString, Style numericButtonStyle)
        {
            int leftEllipsisOffset = 0;

            if (ShouldDisplayLeftEllipsis(autoEllipsisMode, startIndex))
            {
                // Leads to the page just before the first number shown: with numbers starting at
                // 9, the index is 7, which is page 8.
                this.Pages.Insert(0, new PageViewModel(ellipsisString, startIndex - 2, false, this.GroupName, numericButtonStyle));
                leftEllipsisOffset = 1;
            }

            return leftEllipsisOffset;
        }

        private static bool RightEllipsisIsNeeded(int numericButtonCount, int pageCount, int startIndex)
        {
            // True while at least one page lies past the given number of slots counted from
            // startIndex: 8 + 5 = 13 is within 20 pages.
            return startIndex + numericButtonCount <= pageCount;
        }

        private static bool LeftEllipsisIsNeeded(int startIndex)
        {
            return startIndex - 2 >= 0;
        }

        private string GroupName
        {
            get
            {
                if (this.groupName == null)
                {
                    // One random name per instance, shared by all of its elements, so elements
                    // built by different instances never share a group name.
                    this.groupName = Guid.NewGuid().ToString();
                }
                return this.groupName;
            }
        }

        internal static int GetButtonStartIndex(int numericButtonCount, int pageIndex, int pageCount)
        {
            // Centres the window on the current one-based page, clamped so it starts no earlier
            // than page 1 and no later than the point where the buttons would end on the last
            // page. For 5 buttons, page index 9 and 20 pages: max(10 - 2, 1) = 8 and max(20 - 5 +
            // 1, 1) = 16, giving 8. At page index 19, the result is min(18, 16) = 16.
            return Math.Min(Math.Max(pageIndex + 1 - numericButtonCount / 2, 1), Math.Max(pageCount - numericButtonCount + 1, 1));
        }
    }
}
