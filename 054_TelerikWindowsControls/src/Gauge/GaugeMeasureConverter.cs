using System;
using System.ComponentModel;
using System.Globalization;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Converts a <see cref="GaugeMeasure"/> object to and from other representations.
    /// </summary>
    public class GaugeMeasureConverter : TypeConverter
    {
        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
        /// </summary>
        /// <param name="context">An <see cref="System.ComponentModel.ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="sourceType">The <see cref="System.Type" /> that represents the type you wish to convert from.</param>
        /// <returns>true if this <see cref="T:System.ComponentModel.TypeConverter" /> can perform the operation; otherwise, false.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only strings are converted here; other source types are left to the base converter.
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Converts the specified value object to a <see cref="GaugeMeasure"/> object.
        /// </summary>
        /// <param name="context">An <see cref="System.ComponentModel.ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="culture">A <see cref="System.Globalization.CultureInfo" />. If <c>null</c> is passed, the current culture is assumed.</param>
        /// <param name="value">The <see cref="System.Object" /> to convert.</param>
        /// <returns>
        /// A <see cref="GaugeMeasure"/> object that represents the converted value.
        /// </returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string source = value as string;
            // Null or empty input returns null instead of throwing as Parse would. The culture
            // argument is not used, because Parse always uses the invariant culture.
            if (!string.IsNullOrEmpty(source))
            {
                GaugeMeasure unit = GaugeMeasure.Parse(source);
                return unit;
            }

            return null;
        }
    }
}
