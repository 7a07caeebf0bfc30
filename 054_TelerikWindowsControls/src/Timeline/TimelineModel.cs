/*
 * RowData splits a layout row into free slots between its breakpoints and checks whether an item,
 * widened by the minimum gap on both sides, lies inside one slot. RowSlot compares to a DateTime
 * by containment, so Array.BinarySearch finds the slot that holds a date. BreakRow must run before
 * FitItem, and the search assumes the breakpoints were added in ascending order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls.TimeBar;

namespace Telerik.Windows.Controls.Timeline
{
    internal class RowData : RowDataBase
    {
        public RowData(int rowIndex) 
            : base(rowIndex)
        {
            this.BreakPoints = new List<DateTime>();
            this.IsFree = true;
        }

        internal List<DateTime> BreakPoints { get; set; }

        internal RowSlot[] FreeSlots { get; set; }

        internal bool IsFree { get; set; }

        internal void BreakRow()
        {
            // Example: breakpoints 10:00 and 12:00 give the slots [Min, 10:00], [10:00, 12:00] and
            // [12:00, Max]; neighbouring slots share their boundary.
            List<RowSlot> slots = new List<RowSlot>();
            DateTime previousDate = DateTime.MinValue;
            foreach (DateTime breakPoint in this.BreakPoints)
            {
                slots.Add(new RowSlot(previousDate, breakPoint));
                previousDate = breakPoint;
            }

            slots.Add(new RowSlot(previousDate, DateTime.MaxValue));

            this.FreeSlots = slots.ToArray();
        }

        internal override bool FitItem(TimelineDataItem dataItem, TimeSpan minimumItemGap)
        {
            bool fitItem = true;
            var freeSlots = this.FreeSlots;
            int slotsCount = freeSlots.Length;
            // A row without slots accepts any item.
            if (slotsCount > 0)
            {
                DateTime start = dataItem.Start.AddToExtrema(-minimumItemGap);
                DateTime end = dataItem.End.AddToExtrema(minimumItemGap);

                // Each result is the index of a slot that contains the date, or a negative number
                // when the date falls in no slot.
                int startIndex = Array.BinarySearch(freeSlots, start);
                int endIndex = Array.BinarySearch(freeSlots, end);

                // With the slots above and a 15-minute gap, an item from 10:30 to 11:00 widens to
                // 10:15 to 11:15, which lies in one slot, so it fits; an item from 11:30 to 12:30
                // ends in a later slot, so it does not.
                fitItem = (startIndex == endIndex) && !(startIndex < 0);
            }

            return fitItem;
        }
    }

    internal class RowSlot : IPeriodSpan, IComparable, IComparable<DateTime>
    {
        private readonly DateTime startDate;
        private readonly DateTime endDate;

        public RowSlot(DateTime start, DateTime end)
        {
            this.startDate = start;
            this.endDate = end;
        }

        public DateTime StartDate
        {
            get { return this.startDate; }
        }

        public DateTime EndDate
        {
            get { return this.endDate; }
        }

        public TimeSpan Interval
        {
            get { return this.EndDate - this.StartDate; }
        }

        public int CompareTo(object obj)
        {
            if (obj is DateTime)
            {
                return this.CompareTo((DateTime)obj);
            }
            else if (obj is RowSlot)
            {
                return this.CompareTo((RowSlot)obj);
            }

            throw new ArgumentException();
        }

        public int CompareTo(DateTime other)
        {
            // Both ends are inclusive, so a date on a boundary matches either neighbouring slot.
            if (other >= this.StartDate && other <= this.EndDate)
            {
                return 0;
            }
            else if (other < this.StartDate)
            {
                // The slot lies after the date, so a positive result sends the binary search
                // towards earlier slots.
                return 1;
            }
            else
            {
                return -1;
            }
        }

        public int CompareTo(RowSlot other)
        {
            // Slots order against each other by their start dates only.
            return this.StartDate.CompareTo(other.StartDate);
        }
    }
}
