namespace Telerik.BlackDragon
{
    using System;

    /// <summary>
    /// String comparisons used across the product.
    /// </summary>
    public static class StringExtensions
    {
        public static bool EqualsOrdinalIgnoreCase(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }
    }
}
