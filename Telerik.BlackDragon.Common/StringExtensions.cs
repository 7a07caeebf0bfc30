namespace Telerik.BlackDragon
{
    using System;
    using System.IO;
    using System.Text;

    /// <summary>
    /// String helpers used across the product.
    /// </summary>
    public static class StringExtensions
    {
        public static bool EqualsOrdinalIgnoreCase(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Removes the prefix once when the value starts with it; for example "v1.2.0" with "v" gives "1.2.0".
        /// </summary>
        public static string TrimStart(this string value, string prefix, StringComparison comparisonType)
        {
            return value.StartsWith(prefix, comparisonType) ? value.Substring(prefix.Length) : value;
        }

        /// <summary>
        /// Removes the suffix once when the value ends with it; for example "org.app-debug" with "-debug" gives "org.app".
        /// </summary>
        public static string TrimEnd(this string value, string suffix, StringComparison comparisonType)
        {
            return value.EndsWith(suffix, comparisonType) ? value.Substring(0, value.Length - suffix.Length) : value;
        }

        /// <summary>
        /// Gets a readable stream over the UTF-8 bytes of the value.
        /// </summary>
        public static Stream AsStream(this string value)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(value));
        }
    }
}
