using System.Collections.Concurrent;

namespace Telerik.BlackDragon.Client
{
    public static class ConcurrentDictionaryRemoveExtensions
    {
        /// <summary>
        /// Removes the entry of the key if there is one; false when there was none.
        /// </summary>
        public static bool Remove<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary, TKey key)
        {
            TValue value;
            return dictionary.TryRemove(key, out value);
        }
    }
}
