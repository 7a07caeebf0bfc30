/*
 * Replaces each {name} token in a string with its value from a dictionary. Tokens with no key
 * become empty strings, and a null or empty format gives an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
	public static class PlaceholderHelper
	{
		/// <summary>
		/// Group 1 holds the text between the braces and must be at least one character long, so
		/// "{}" is left as it is.
		/// </summary>
		private static readonly Regex regex = new Regex(@"{([^}]+)}", RegexOptions.Compiled);

		public static IEnumerable<string> ReplacePlaceholders(IEnumerable<string> formats, IDictionary<string, string> placeholderValues)
		{
			// Select is deferred, so replacement happens only when the result is enumerated.
			return formats.Select(f => ReplacePlaceholders(f, placeholderValues));
		}

		public static string ReplacePlaceholders(string format, IDictionary<string, string> placeholderValues)
		{
			if (string.IsNullOrEmpty(format))
			{
				return string.Empty;
			}

			return regex.Replace(format, match =>
			{
				var placeholder = match.Groups[1].Value;
				// Example: "{a}-{b}" with only a="x" gives "x-".
				if (!placeholderValues.ContainsKey(placeholder))
				{
					return string.Empty;
				}

				var value = placeholderValues[placeholder];
				return value;
			});
		}
	}
}
