using System;
using System.ComponentModel;
using System.Globalization;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Class that is used to convert <see cref="LocationCollection"/> from and to string.
    /// </summary>
    public class LocationCollectionConverter : TypeConverter
    {
        /// <summary>
        /// Returns whether this converter can convert an object of the given type to
        /// the type of this converter, using the specified context.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="sourceType">A Type that represents the type you want to convert from.</param>
        /// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Accepts strings plus whatever the base converter allows. ConvertTo is not overridden
            // here.
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Converts the given object to the type of this converter, using the specified 
        /// context and culture information.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="culture">The CultureInfo to use as the current culture.</param>
        /// <param name="value">The Object to convert.</param>
        /// <returns>An Object that represents the converted value.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string stringValue = value as string;
            // Null, empty or non-string input returns null instead of throwing.
            if (!string.IsNullOrEmpty(stringValue))
            {
                // The culture argument is not passed on, so the text must be in the format
                // LocationCollection.Parse accepts. Any exception from it reaches the caller.
                LocationCollection locationsCollection = LocationCollection.Parse(stringValue);
                return locationsCollection;
            }

            return null;
        }
    }
}
