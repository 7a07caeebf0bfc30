/*
 * Brings a collection in line with a new sequence with minimal edits. Items absent from the new
 * sequence are removed and new ones are appended, all while notifications are suspended. For
 * example, {1,2,3} updated with {2,3,4} removes 1 and adds 4, giving {2,3,4}. Existing items keep
 * their order.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.Collections;

namespace System.Collections.ObjectModel
{
    public static class CollectionExtensions
    {
        public static void UpdateItems<T>(this ICollection<T> collection, IEnumerable<T> newCollection, IEqualityComparer<T> comparer)
        {
            using (collection.BeginSuspendNotifications())
            {
                // ToArray takes both differences before any change, because Except is lazy and
                // would otherwise enumerate the collection while it is being modified. Except also
                // drops duplicates, so a value repeated in newCollection is added only once.
                T[] itemsToRemove = collection.Except(newCollection, comparer).ToArray();
                T[] itemsToAdd = newCollection.Except(collection, comparer).ToArray();

                foreach (T item in itemsToRemove)
                {
                    collection.Remove(item);
                }

                foreach (T item in itemsToAdd)
                {
                    collection.Add(item);
                }
            }
        }

        public static void UpdateItems<T>(this ICollection<T> collection, IEnumerable<T> newCollection)
        {
            collection.UpdateItems(newCollection, EqualityComparer<T>.Default);
        }
    }
}
