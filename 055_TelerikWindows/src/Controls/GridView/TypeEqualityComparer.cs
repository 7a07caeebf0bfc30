/*
 * Treats two types as equal when the first IsCompatibleWith the second.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    internal class TypeEqualityComparer : IEqualityComparer<Type>
    {
        #region IEqualityComparer<Type> Members

        public bool Equals(Type x, Type y)
        {
            return x.IsCompatibleWith(y);
        }

        public int GetHashCode(Type obj)
        {
            // A constant hash puts every type in the same bucket, so lookups depend entirely on
            // Equals.
            return 0;
        }

        #endregion
    }
}
