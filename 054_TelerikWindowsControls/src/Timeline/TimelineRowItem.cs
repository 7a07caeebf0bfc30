namespace Telerik.Windows.Controls.Timeline
{
    /// <summary>
    /// Exposes the row index and the data item of a TimelineDataItem.
    /// </summary>
    public class TimelineRowItem
    {
        /// <summary>
        /// Holds the wrapped item, so every read and write of RowIndex goes straight through to
        /// that TimelineDataItem.
        /// </summary>
        private TimelineDataItem timelineDataItem;

        internal TimelineRowItem(TimelineDataItem timelineDataItem)
        {
            this.timelineDataItem = timelineDataItem;
        }
        public int RowIndex
        {
            get { return this.timelineDataItem.RowIndex; }
            // Writing here changes the row of the underlying TimelineDataItem itself, not a copy.
            set { this.timelineDataItem.RowIndex = value; }
        }

        public object DataItem
        {
            get { return this.timelineDataItem.DataItem; }
        }
    }
}
