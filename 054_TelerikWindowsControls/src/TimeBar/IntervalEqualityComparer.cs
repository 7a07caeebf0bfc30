using System;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.TimeBar
{
	/// <summary>
	/// Provides comparing of interval objects for equality.
	/// </summary>
	public class IntervalEqualityComparer : IEqualityComparer<IntervalBase>
	{
        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>
        /// true if the specified objects are equal; otherwise, false.
        /// </returns>
        public bool Equals(IntervalBase x, IntervalBase y)
        {
			// The same instance, or two nulls, counts as equal.
			if (object.ReferenceEquals(x, y))
            {
                // x and y are the same instance, or both are null
                return true;
            }

            // Exactly one null is never equal to a non-null interval.
            if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null))
            {
                // only one is null
                return false;
            }

            // NOTE: IntervalBase classes are unique by type so there's no need of additional checks
            return x.Code.Equals(y.Code);
        }

        /// <summary>
        /// Returns a hash code for the specified object.
        /// </summary>
        /// <param name="obj">The <see cref="object"/> for which a hash code is to be returned.</param>
        /// <returns>
        /// A hash code for the specified object.
        /// </returns>
        /// <exception cref="ArgumentNullException">obj is null.</exception>
        public int GetHashCode(IntervalBase obj)
        {
            if (object.ReferenceEquals(obj, null))
            {
                return 0;
            }

            // NOTE: IntervalBase classes are unique by type so there's no need of additional checks
            return obj.GetType().GetHashCode();
        }
	}
}
