/*
 * Base for a row's placement data: it keeps the row's fixed index and lets each row kind decide
 * whether an item fits, given a minimum gap.
 */
using System;

namespace Telerik.Windows.Controls.Timeline
{
    internal abstract class RowDataBase
    {
        private readonly int rowIndex;

        public RowDataBase(int rowIndex)
        {
            this.rowIndex = rowIndex;
        }

        public int RowIndex
        {
            get { return this.rowIndex; }
        }
        internal abstract bool FitItem(TimelineDataItem dataItem, TimeSpan minimumItemGap);
    }
}
