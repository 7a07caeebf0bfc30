using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace Telerik.Windows.Controls.Map
{
    public class AsyncReaderSourceCollectionConverter : TypeConverter
    {
        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
        /// </summary>
        /// <param name="context">An System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
        /// <param name="sourceType">A System.Type that represents the type you want to convert from.</param>
        /// <returns>
        /// true if this converter can perform the conversion; otherwise, false.
        /// </returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Accepts any type implementing IEnumerable, including string; whether the elements
            // are valid is checked only during conversion.
            if (sourceType.GetInterface("IEnumerable", false) == typeof(IEnumerable))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An System.ComponentModel.ITypeDescriptorContext that provides a format context.</param>
        /// <param name="culture">A System.Globalization.CultureInfo. If null is passed, the current culture is assumed.</param>
        /// <param name="value">The System.Object to convert.</param>
        /// <returns>An System.Object that represents the converted value.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Any element other than string, Uri or AsyncReaderSource makes this throw
            // ArgumentException.
            return AsyncReaderSourceCollection.FromIEnumerable(value);
        }
    }
}
