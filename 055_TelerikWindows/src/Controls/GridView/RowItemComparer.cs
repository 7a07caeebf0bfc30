/*
 * Compares row items by value for value types, GroupRowItem and NullItem, whose own overrides
 * compare content, and by reference identity with RuntimeHelpers.GetHashCode for any other object,
 * so data items that override Equals or GetHashCode are still told apart per instance.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls.GridView
{
    class RowItemComparer<T> : IEqualityComparer<T>
    {
        private static bool IsValueType(object value)
        {
            if (value == null)
            {
                return false;
            }

            Type type = value.GetType();

            if (type.IsValueType)
            {
                return true;
            }

            return false;
        }

        public int GetHashCode(T value)
        {
            if (RowItemComparer<T>.IsValueType(value) || value is GroupRowItem || value is NullItem)
            {
                return value.GetHashCode();
            }
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(value);
        }

        public bool Equals(T left, T right)
        {
            // The rule is chosen from left alone; a null left falls through to ReferenceEquals
            // because IsValueType returns false for null.
            if (RowItemComparer<T>.IsValueType(left) || left is GroupRowItem || left is NullItem)
            {
                return object.Equals(left, right);
            }
            else
            {
                return object.ReferenceEquals(left, right);
            }
        }
    }
}
