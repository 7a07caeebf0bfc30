/*
 * Converts between a comma-separated string and a list of trimmed entries. Parse returns an empty
 * sequence for null or empty input and drops empty pieces before trimming, so " a ,b,,c" gives a,
 * b, c while "a, ,b" keeps an empty middle entry; Format joins the items with a bare comma.
 */
using System.Collections.Generic;
using System.Linq;

namespace Telerik.BlackDragon.Client.ComponentModel
{
	public static class Ordering
	{
		public const string Separator = ",";
		public static readonly string[] Separators = new[] { Separator };

		public static IEnumerable<string> Parse(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return Enumerable.Empty<string>();
			}

			string[] parsedValue = value.Split(Separators, System.StringSplitOptions.RemoveEmptyEntries);
				
			return parsedValue.Select(item => item.Trim()).ToArray();
		}

		public static string Format(IEnumerable<string> items)
		{
			return string.Join(Separator, items);
		}
	}
}
