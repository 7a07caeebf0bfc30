/*
 * Formats any IFormattable with its default format under the invariant culture.
 */
using System.Globalization;

namespace System
{
    public static class FormattableExtensions
    {
        public static string ToInvariantCultureString(this IFormattable target)
        {
            return target.ToString(null, CultureInfo.InvariantCulture);
        }
    }
}
