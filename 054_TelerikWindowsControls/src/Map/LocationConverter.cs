/*
 * Converts strings into Location values for TypeConverter callers by passing non-empty text to
 * Location.Parse. Other source types are referred to the base converter's check.
 */
namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    public class LocationConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var locationString = value as string;

            if (!string.IsNullOrEmpty(locationString))
            {
                var location = Location.Parse(locationString);

                return location;
            }

            // Null, empty or non-string values produce null instead of an exception.
            return null;
        }
    }
}
