using System;
using System.ComponentModel;
using System.Globalization;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Represents a helper class that contains the logic for converting object to <see cref="LayoutStrategyBase"/> instance.
    /// </summary>
    public sealed class LayoutStrategyConverter : TypeConverter
    {
        private const string Squarified = "Squarified";
        private const string SliceDice = "SliceAndDice";
        
        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="sourceType">A <see cref="Type"/> that represents the type you want to convert from.</param>
        /// <returns>True, if conversion is supported; otherwise - false;</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        /// <summary>
        /// Converts the given value to the type of this converter.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="culture">The <see cref="CultureInfo" /> to use as the current culture</param>
        /// <param name="value">The value to convert</param>
        /// <returns>Converted value</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Matching is exact and case-sensitive. Only these two names are accepted.
            if (value is string)
            {
                var stringValue = (string)value;

                switch (stringValue)
                {
                    case Squarified:
                        // Each conversion creates a new strategy instance, so instances are never
                        // shared between uses.
                        return new SquarifiedStrategy();
                    case SliceDice:
                        return new SliceDiceStrategy();
                }
            }

            // Null, non-string values and unknown names all end here.
            throw new NotSupportedException("Cannot Convert To LayoutStrategy From Object");
        }

        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="destinationType">A <see cref="Type"/> that represents the type you want to convert to.</param>
        /// <returns>True, if conversion is supported; otherwise - false;</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="culture">The <see cref="CultureInfo" /> to use as the current culture.</param>
        /// <param name="value">The <see cref="Object" /> to convert.</param>
        /// <param name="destinationType">The <see cref="Type" /> to convert the value parameter to.</param>
        /// <returns>Converted value</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // This relies on the strategy's ToString. It does not map back to the names accepted
            // by ConvertFrom.
            return Convert.ToString(value);
        }
    }
}
