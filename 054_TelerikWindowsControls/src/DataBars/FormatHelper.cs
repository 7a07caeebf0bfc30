/*
 * Turns a value into display text: null stays null, strings pass through, and a non-empty format
 * is applied only to numeric types and DateTime.
 */
using System;
using Telerik.Windows.Data;
namespace Telerik.Windows.Controls.DataBars
{
	internal class FormatHelper
	{
		internal static string Format(object value, string format, IFormatProvider formatProvider)
		{
			if (value == null)
			{
				return null;
			}

			string stringValue = value as string;

			if (stringValue != null)
			{
				return stringValue;
			}

			if (string.IsNullOrEmpty(format))
			{
				return string.Format(formatProvider, "{0}", value);
			}

			if (value.GetType().IsNumericType() || value is DateTime)
			{
				return string.Format(formatProvider, "{0:" + format + "}", value);
			}

			// Other types ignore the format and the format provider here.
			return value.ToString();
		}
	}
}
