/*
 * Turns a string, such as one written in markup or a property grid, into an IntervalSpanCollection
 * of integers. Values that are not strings go to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Converts a comma separated list of numbers, such as "1, 5, 10", to an <see cref="IntervalSpanCollection"/>.
    /// </summary>
    public class IntervalSpansConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
            {
                return base.ConvertFrom(context, culture, value);
            }

            // For example, "1,,5, 10" drops the empty entry and trims " 10", giving 1, 5, 10. A
            // blank part such as " " trims to "", and int.Parse then throws.
            return new IntervalSpanCollection(text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(part => int.Parse(part.Trim(), CultureInfo.InvariantCulture)));
        }
    }
}
