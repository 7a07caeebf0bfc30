using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a comparer which compares the references 
    /// of the provided in its Equals method arguments.
    /// </summary>
    public class ReferenceEqualityComparer : IEqualityComparer<object>
    {
        /// <summary>
        /// Returns if the first passed argument is the same instance as the second argument given that they are not null.
        /// </summary>
        /// <param name="x">The first argument.</param>
        /// <param name="y">The second argument.</param>
        /// <returns>True if the first passed argument is the same instance as the second argument given that they are not null.</returns>
        public bool Equals(object x, object y)
        {
            // Two nulls are equal and a null never equals a non-null value; otherwise only the
            // same instance is equal.
            if (x == null && y == null)
            {
                return true;
            }

            if ((x == null && y != null) || (x != null && y == null))
            {
                return false;
            }

            return object.ReferenceEquals(x, y);
        }

        /// <summary>
        /// Returns the hash code of the passed object.
        /// </summary>
        /// <param name="obj">The object which hash code will be returned.</param>
        /// <returns>The hash code of the passed object.</returns>
        public int GetHashCode(object obj)
        {
            // Uses the identity hash code, ignoring any GetHashCode override, so it agrees with
            // the reference equality in Equals.
            return RuntimeHelpers.GetHashCode(obj);
        }
    }
}
