using System;
using System.Collections.Concurrent;
using System.ComponentModel;

[EditorBrowsable(EditorBrowsableState.Never)]
public static class ConcurrentDictionaryExtensions {
    /// <summary>
    /// The value is wrapped in a Lazy, so concurrent first calls for one key run the factory once.
    /// </summary>
    public static TValue GetOrAddSafe<TKey, TValue>(this ConcurrentDictionary<TKey, Lazy<TValue>> dictionary, TKey key, Func<TKey, TValue> valueFactory) {
        return dictionary.GetOrAdd(key, k => new Lazy<TValue>(() => valueFactory(k))).Value;
    }

    public static TValue GetOrAddSafe<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> valueFactory) {
        return dictionary.GetOrAdd(key, valueFactory);
    }
}
