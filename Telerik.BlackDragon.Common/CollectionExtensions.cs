namespace Telerik.BlackDragon
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Null-tolerant reads of sequences and dictionaries.
    /// </summary>
    public static class CollectionExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }

        public static IEnumerable<T> Sort<T>(this IEnumerable<T> source)
        {
            return source.OrderBy(item => item);
        }

        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Gives the value under the key when there is one of type T.
        /// </summary>
        public static bool TryGetValueAndCast<TKey, T>(this IDictionary<TKey, object> dictionary, TKey key, out T value)
        {
            object found;
            if (dictionary.TryGetValue(key, out found) && found is T)
            {
                value = (T)found;
                return true;
            }

            value = default(T);
            return false;
        }
    }
}
