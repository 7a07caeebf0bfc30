namespace Telerik.BlackDragon.Common
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Compares with the given predicate; all hash codes are equal, so hashed collections fall back to the predicate.
    /// </summary>
    public class PredicateEqualityComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> predicate;

        public PredicateEqualityComparer(Func<T, T, bool> predicate)
        {
            this.predicate = predicate;
        }

        public bool Equals(T x, T y)
        {
            return this.predicate(x, y);
        }

        public int GetHashCode(T obj)
        {
            return 0;
        }
    }
}
