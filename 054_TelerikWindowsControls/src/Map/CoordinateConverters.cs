using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a type converter that can be used to convert from a string such as &quot;<c>EPSG900913</c>&quot;
    /// to a supported implementation of the <see cref="ICoordinateConverter"/> interface.
    /// </summary>
    public class CoordinateConverters : TypeConverter
    {
        /// <summary>
        /// Converters are shared instances, so every lookup of the same key returns the same
        /// object.
        /// </summary>
        private static Dictionary<string, ICoordinateConverter> converters = new Dictionary<string, ICoordinateConverter>();

        static CoordinateConverters()
        {
            converters.Add("OSGB36", new OSGB36Converter());
            converters.Add("EPSG900913", new EPSG900913Converter());
        }

        /// <summary>
        /// Determines if this converter can convert an object <paramref name="sourceType"/>.
        /// </summary>
        /// <param name="context">An <see cref="System.ComponentModel.ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="sourceType">A <see cref="System.Type"/> that represents the type you want to convert from.</param>
        /// <returns><c>true</c> if this converter can perform the conversion; otherwise, <c>false</c>.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return (sourceType == typeof(string));
        }

        /// <summary>
        /// Determines whether this instance can convert to the specified context.
        /// </summary>
        /// <param name="context">A <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="destinationType">The destination type.</param>
        /// <returns>
        ///   <c>true</c> if this instance can convert the specified destination type; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return (destinationType == typeof(ICoordinateConverter));
        }

        /// <summary>
        /// Creates an <see cref="Object" /> given a set of property values
        /// for the object.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="culture">The current culture to use.</param>
        /// <param name="value">The object being converted.</param>
        /// <returns>
        /// An <see cref="Object" /> representing the given <paramref name="value" />, or <see langword="null" /> if the object cannot be created.
        /// </returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A non-string value becomes null, and a null key makes the dictionary lookup throw.
            return ConvertFromAString(value as string);
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext" />  that provides a format context..</param>
        /// <param name="culture">The current culture to use.</param>
        /// <param name="value">The <see cref="Object" /> to convert.</param>
        /// <param name="destinationType">The type to which to convert the value.</param>
        /// <returns>
        /// An <see cref="Object" /> that represents the converted value.
        /// </returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // A converter instance becomes its key when text is requested; otherwise a string key
            // gives the converter, and any other value gives null or throws like the lookup above.
            if (destinationType == typeof(string) && value is ICoordinateConverter)
            {
                foreach (KeyValuePair<string, ICoordinateConverter> pair in converters)
                {
                    if (pair.Value.GetType() == value.GetType())
                    {
                        return pair.Key;
                    }
                }

                return base.ConvertTo(context, culture, value, destinationType);
            }

            return ConvertFromAString(value as string);
        }

        /// <summary>
        /// Returns whether this instance gets a list of coordinate systems.
        /// </summary>
        /// <param name="context">A format context.</param>
        /// <returns>
        ///   <c>true</c> if list of coordinate systems is supported; otherwise, <c>false</c>.
        /// </returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            // The keys are offered as a list of choices, for example in a property editor.
            return true;
        }

        /// <summary>
        /// Returns a collection of supported coordinate system converters.
        /// </summary>
        /// <param name="context">A format context.</param>
        /// <returns>
        /// A <see cref="TypeConverter.StandardValuesCollection"/> that holds a standard set of valid values, or null if the data type does not support a standard set of values.
        /// </returns>
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            List<string> list = converters.Keys.ToList();
            return new TypeConverter.StandardValuesCollection(list);
        }

        private static ICoordinateConverter ConvertFromAString(string value)
        {
            // An unknown name gives null rather than an exception.
            if (converters.ContainsKey(value))
            {
                return converters[value];
            }

            return null;
        }
    }
}
