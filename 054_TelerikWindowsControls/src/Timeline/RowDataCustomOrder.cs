/*
 * Tracks the free time slots of one timeline row and decides whether an item fits inside a single
 * free slot, splitting that slot around the item when it does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls.TimeBar;

namespace Telerik.Windows.Controls.Timeline
{
    internal class RowDataCustomOrder : RowDataBase
    {
        public RowDataCustomOrder(int rowIndex)
            : base(rowIndex)
        {
            this.FreeSlots = new List<RowSlot>();
        }

        internal IList<RowSlot> FreeSlots { get; set; }

        /// <summary>
        /// The first item in an empty row always fits: the row becomes [MinValue, item.Start] and
        /// [item.End, MaxValue].
        /// </summary>
        internal void BreakRow(TimelineDataItem dataItem)
        {
            var slots = new List<RowSlot>();

            slots.Add(new RowSlot(DateTime.MinValue, dataItem.Start));
            slots.Add(new RowSlot(dataItem.End, DateTime.MaxValue));

            this.FreeSlots = slots;
        }

        /// <summary>
        /// Example: slot [10:00, 14:00] and item 11:00 to 12:00 give [10:00, 11:00] and [12:00,
        /// 14:00], keeping the list sorted. Splits use the item's own bounds, not the gap-padded
        /// ones.
        /// </summary>
        internal void BreakSlot(int slotIndex, TimelineDataItem dataItem)
        {
            var slots = this.FreeSlots;
            var slotToBreak = slots[slotIndex];

            slots[slotIndex] = new RowSlot(slotToBreak.StartDate, dataItem.Start);

            if (dataItem.End < slotToBreak.EndDate)
            {
                slots.Insert(slotIndex + 1, new RowSlot(dataItem.End, slotToBreak.EndDate));
            }
        }

        internal override bool FitItem(TimelineDataItem dataItem, TimeSpan minimumItemGap) 
        {
            bool fits = true;
            var freeSlots = this.FreeSlots;

            if (freeSlots.Count > 0)
            {
                var slotsArray = freeSlots.ToArray();
                var startDateMinor = dataItem.Start.AddToExtrema(-minimumItemGap);
                var endDateMajor = dataItem.End.AddToExtrema(minimumItemGap);

                // Both padded ends must resolve to the same non-negative index from binary search
                // over the sorted slots; a negative result means the search found no matching
                // slot.
                var dateStartSlot = Array.BinarySearch(slotsArray, startDateMinor);
                var endDateSlot = Array.BinarySearch(slotsArray, endDateMajor);

                fits = dateStartSlot == endDateSlot && dateStartSlot >= 0;

                if (fits)
                {
                    this.BreakSlot(dateStartSlot, dataItem);
                }
            }
            else
            {
                this.BreakRow(dataItem);
            }

            return fits;
        }
    }
}
