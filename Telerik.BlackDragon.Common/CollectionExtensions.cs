/*
 * IsNullOrEmpty treats null as empty. AddRange and RemoveRange take a snapshot of items before
 * they change the collection, and GetValueOrDefault gives a fallback for a missing key.
 */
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
            // Any stops at the first element, so the sequence is not fully enumerated.
            return source == null || !source.Any();
        }

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            // The ToArray snapshot lets items be the collection itself; enumerating a List while
            // adding to it would throw InvalidOperationException.
            foreach (var item in items.ToArray())
            {
                collection.Add(item);
            }
        }

        public static void RemoveRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            // Items that are absent are skipped. A duplicate in items removes one occurrence for
            // each time it appears.
            foreach (var item in items.ToArray())
            {
                collection.Remove(item);
            }
        }

        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }
    }
}
