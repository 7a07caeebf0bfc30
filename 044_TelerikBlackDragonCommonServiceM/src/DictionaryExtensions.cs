using System.Collections.Generic;
using System.ComponentModel;

[EditorBrowsable(EditorBrowsableState.Never)]
public static class DictionaryExtensions {
    /// <summary>
    /// False, with the default in result, when the key is missing or its value is not a TResult.
    /// </summary>
    public static bool TryGetValueAndCast<TKey, TValue, TResult>(this IDictionary<TKey, TValue> dictionary, TKey key, out TResult result) {
        TValue value;
        if (dictionary.TryGetValue(key, out value) && value is TResult) {
            result = (TResult)(object)value;
            return true;
        }

        result = default(TResult);
        return false;
    }
}
