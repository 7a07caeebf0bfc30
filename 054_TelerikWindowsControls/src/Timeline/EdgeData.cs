/*
 * Turns one timeline data item into a comparable start or end point measured in ticks, so that
 * sorting these points lists every item's boundaries in time order.
 */
using System;
using Telerik.Windows.Controls.TimeBar;

namespace Telerik.Windows.Controls.Timeline
{
    internal class EdgeData : IComparable, IComparable<EdgeData>
    {
        private int isStart;
        private long ticks;

        public EdgeData(TimelineDataItem timelineDataItem, bool isStart, TimeSpan minimumItemGap)
        {
            this.DataItem = timelineDataItem;
            // Stored as 0 or 1 so that CompareTo can subtract the flags directly.
            this.isStart = isStart ? 1 : 0;
            if (isStart)
            {
                // The start edge moves earlier by the minimum gap, so an item that ends within the
                // gap before this start shares or passes this tick.
                this.ticks = timelineDataItem.Start.Ticks - minimumItemGap.Ticks;
            }
            else
            {
                // A zero-length item ends one tick after its start, so its end edge still sorts
                // after its start edge when the gap is zero.
                this.ticks = timelineDataItem.Duration == TimeSpan.Zero ?
                    (timelineDataItem.Start.Ticks + 1) : timelineDataItem.End.Ticks;
            }
        }

        public TimelineDataItem DataItem { get; set; }

        public bool IsStart
        {
            get { return this.isStart == 1; }
        }

        public int CompareTo(object obj)
        {
            if (obj is EdgeData)
            {
                return this.CompareTo((EdgeData)obj);
            }
            throw new ArgumentException();
        }

        public int CompareTo(EdgeData other)
        {
            int result = Math.Sign(this.ticks - other.ticks);

            if (result == 0)
            {
                // At equal ticks an end edge (0) sorts before a start edge (1). For example, an
                // item ending at tick 100 comes before another item whose start edge is also at
                // tick 100.
                result = this.isStart - other.isStart;

                if (result == 0)
                {
                    result = Math.Sign(this.DataItem.Ticks - other.DataItem.Ticks);
                }
            }

            return result;
        }
    }
}
