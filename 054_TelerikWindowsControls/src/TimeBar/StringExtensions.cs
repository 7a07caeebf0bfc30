using System.Text.RegularExpressions;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Contains utility and helper methods for <see cref="string"/>s.
    /// </summary>
    internal static class StringExtensions
    {
        /// <summary>
        /// Gets globalized value by the specified key.
        /// </summary>
        public static string GetResourceValue(this string key)
        {
            // An empty or missing resource falls back to the key itself, so a label is never
            // blank.
            var result = LocalizationManager.GetString(key);

            if (string.IsNullOrEmpty(result))
            {
                // return the key if the resource is empty
                result = key;
            }

            // A single underscore, such as an access-key marker, is removed, while "__" keeps its
            // second underscore: "_Day" gives "Day" and "a__b" gives "a_b".
            result = Regex.Replace(result, "_(?!_)", string.Empty);
            return result;
        }
    }
}
