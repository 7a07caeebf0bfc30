using System;
using System.ComponentModel;

[EditorBrowsable(EditorBrowsableState.Never)]
public static class StringExtensions {
	public static bool StartsWithOrdinalIgnoreCase(this string text, string value) {
		return text.StartsWith(value, StringComparison.OrdinalIgnoreCase);
	}

	public static bool Contains(this string text, string value, StringComparison comparison) {
		return text.IndexOf(value, comparison) >= 0;
	}
}
