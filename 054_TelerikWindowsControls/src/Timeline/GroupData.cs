using System;
using System.Collections.Generic;
using System.Globalization;

namespace Telerik.Windows.Controls.Timeline
{
    /// <summary>
    /// Represent metadata for one timeline group
    /// </summary>
    public class GroupData : IComparable, IComparable<DateTime>
    {
        #region Properties

        /// <summary>
        /// Gets or sets the rows count in the group
        /// </summary>
        public int RowsCount
        {
            // Number of rows the group's items take up when laid out.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the count of the data items that belong
        /// to the group represented by the current instance of
        /// the <see cref="TimelineGroupData"/> class.
        /// </summary>
        public List<TimelineDataItem> DataItems
        {
            get;
            set;
        }


        /// <summary>
        /// Gets or sets the start date in the group
        /// </summary>
        public Int64 StartTicks
        {
            // Start and end are inclusive tick bounds; CompareTo treats a date equal to either end
            // as inside the group.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the end date in the group
        /// </summary>
        public Int64 EndTicks
        {
            get;
            set;
        }

        #endregion

        #region Operators and Overrides

        /// <summary>
        /// A static method that works with the comparison related to the current group.
        /// </summary>
        /// <param name="groupData1">The group that is compared.</param>
        /// <param name="groupData2">The group to compare with.</param>
        /// <returns>True if the two collections are equal.</returns>
        public static bool operator ==(GroupData groupData1, GroupData groupData2)
        {
            // Object.Equals is used instead of == so the check does not call this operator again
            // and recurse forever.
            if (Object.Equals(groupData1, null))
			{
                return Object.Equals(groupData2, null);
			}

            // Equals keeps reference semantics, so two distinct groups with the same ticks are not
            // equal.
            return groupData1.Equals(groupData2);
        }

        /// <summary>
        /// A static method that works with the comparison related to the current group.
        /// </summary>
        /// <param name="groupData1">The group that is compared.</param>
        /// <param name="groupData2">The group to compare with.</param>
        /// <returns>True if the two collections are not equal.</returns>
        public static bool operator !=(GroupData groupData1, GroupData groupData2)
        {
            return !(groupData1 == groupData2);
        }
        /// <summary>
        /// A static method that works with the comparison related to the current group.
        /// </summary>
        /// <param name="groupData1">The group that is compared.</param>
        /// <param name="groupData2">The group to compare with.</param>
        /// <returns>True if the groupData1 is before, False if the groupData1 is after groupData2.</returns>
		public static bool operator <(GroupData groupData1, GroupData groupData2)
		{
			// Groups are ordered by their start ticks.
			int compareResult = groupData1.StartTicks.CompareTo(groupData2.StartTicks);
			return compareResult < 0;
		}

        /// <summary>
        /// A static method that works with the comparison related to the current group.
        /// </summary>
        /// <param name="groupData1">The group that is compared.</param>
        /// <param name="groupData2">The group to compare with.</param>
        /// <returns>True if the groupData1 is after, False if the groupData1 is before the groupData2.</returns>
		public static bool operator >(GroupData groupData1, GroupData groupData2)
		{
			int compareResult = groupData1.StartTicks.CompareTo(groupData2.StartTicks);
			return compareResult > 0;
		}


        /// <summary>
        /// Performs a simple comparison of the references.
        /// </summary>
        /// <param name="obj"> The specified <see cref="T:System.Object"></see> for comparison.</param>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"></see> that is being compared, is equal to the instance; otherwise, false.
        /// </returns>
		public override bool Equals(object obj)
		{
			// Equality stays by reference, which keeps it in step with GetHashCode below.
			return base.Equals(obj);
		}

        /// <summary>
        /// Serves as a hash function for the <see cref="T:Telerik.Windows.Controls.Timeline.GroupData"></see>.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:Telerik.Windows.Controls.Timeline.GroupData"></see>.
        /// </returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

        /// <summary>
        /// Compares the current group with another.
        /// </summary>
        /// <param name="obj">Another group</param>
        /// <returns> A signed integer that indicates whether the current group is older (has bigger date), equal, or older (has smaller date) than <paramref name="obj"/>.</returns>
        public int CompareTo(object obj)
        {
            // Only DateTime arguments are supported, so groups can be searched by date, for
            // example with a binary search over a sorted list.
            if (obj is DateTime)
            {
                return this.CompareTo((DateTime)obj);
            }
            else
            {
                // A null argument reaches this line as well, and obj.GetType() then throws a
                // NullReferenceException rather than the ArgumentException.
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "GroupData instance cannot be compared to an object of type {0}.", obj.GetType().FullName), "obj");
            }
        }

        /// <summary>
        /// Compares the current group with another.
        /// </summary>
        /// <param name="other">Another group.</param>
        /// <returns>A signed integer that indicates whether the current group is older (has bigger date), equal, or older (has smaller date) than <paramref name="other"/>.></returns>
		public int CompareTo(DateTime other)
		{
            // A date within the inclusive range matches the group. For StartTicks 100 and EndTicks
            // 200, the dates 100, 150 and 200 all return 0.
            if (other.Ticks >= this.StartTicks && other.Ticks <= this.EndTicks)
			{
				return 0;
			}

            // A date before the group returns 1, so the group sorts after it; with the range
            // above, 50 returns 1 and 250 returns -1.
            if (other.Ticks < this.StartTicks)
			{
				return 1;
			}

            return -1;
		}

        #endregion
    }
}
