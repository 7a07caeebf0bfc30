/*
 * String helpers that test prefixes, search and replace under an explicit StringComparison.
 */
using System;
using System.ComponentModel;
using System.Text;

[EditorBrowsable(EditorBrowsableState.Never)]
public static class StringExtensions {
    public static bool StartsWithOrdinalIgnoreCase(this string text, string value) {
        return text.StartsWith(value, StringComparison.OrdinalIgnoreCase);
    }

    public static bool Contains(this string text, string value, StringComparison comparison) {
        return text.IndexOf(value, comparison) >= 0;
    }

    /// <summary>
    /// Replaces every occurrence of oldValue, found with the given comparison.
    /// </summary>
    public static string Replace(this string text, string oldValue, string newValue, StringComparison comparison) {
        var builder = new StringBuilder();
        int start = 0, index;
        while ((index = text.IndexOf(oldValue, start, comparison)) >= 0) {
            builder.Append(text, start, index - start).Append(newValue);
            // Start skips past the match, so inserted text is never searched again; "aXbx" with
            // "x" replaced by "-" ignoring case gives "a-b-".
            start = index + oldValue.Length;
        }

        // Copies the tail after the last match, or the whole text when nothing matched.
        return builder.Append(text, start, text.Length - start).ToString();
    }
}
