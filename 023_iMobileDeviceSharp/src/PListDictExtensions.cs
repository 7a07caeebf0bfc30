/*
 * Typed lookups over PListDict. Each method casts the stored element to PListElement<TValue> and
 * assigns it to a TValue, which relies on a conversion from the element to its value. A missing
 * key gives false or default(TValue).
 */
using System;

using CE.iPhone.PList;

namespace iMobileDeviceSharp
{
    public static class PListDictExtensions
    {
        public static bool ContainsKey<TValue>(this PListDict dictionary, string key, TValue value)
        {
            if (dictionary.ContainsKey(key))
            {
                // When the element has another type, as yields null, and that null is what gets
                // converted to TValue.
                TValue valueElement = dictionary[key] as PListElement<TValue>;
                // Equals is called on value, so a null value throws NullReferenceException.
                return value.Equals(valueElement);
            }
            return false;
        }

        public static TValue GetValue<TValue>(this PListDict dictionary, string key)
        {
            if (dictionary.ContainsKey(key))
            {
                var valueElement = dictionary[key] as PListElement<TValue>;
                return valueElement;
            }

            return default(TValue);
        }

        public static bool TryGetValue<TValue>(this PListDict dictionary, string key, out TValue value)
        {
            value = default(TValue);
            IPListElement valueObject;
            // The is check makes a key whose element has a different type return false with value
            // left at default, for example an integer asked for as a string.
            if (dictionary.TryGetValue(key, out valueObject) &&
                valueObject is PListElement<TValue>)
            {
                var valueElement = (PListElement<TValue>)valueObject;
                value = valueElement;
                return true;
            }

            return false;
        }

        public static TValue GetValueOrDefault<TValue>(this PListDict plist, string key, TValue defaultValue)
        {
            TValue value;
            // For typed values this resolves to the TryGetValue extension above, so a missing key
            // and a wrongly typed element both return defaultValue.
            if (plist.TryGetValue(key, out value))
            {
                return value;
            }
            return defaultValue;
        }
    }
}
