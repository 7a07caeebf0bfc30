using System;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.BlackDragon.Client
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The items that are not null, in order.
        /// </summary>
        public static IEnumerable<T> WithValues<T>(this IEnumerable<T> source)
            where T : class
        {
            return source.Where(item => item != null);
        }

        /// <summary>
        /// Runs the action on each item in order; the sequence is enumerated once.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        /// <summary>
        /// Keeps the first item of each key, in the order of the sequence.
        /// </summary>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> items, Func<T, TKey> keySelector)
        {
            var keys = new HashSet<TKey>();
            foreach (var item in items)
            {
                if (keys.Add(keySelector(item)))
                {
                    yield return item;
                }
            }
        }
    }
}
