using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Converter of the <see cref="RadTreeMapItem"/> <see cref="DependencyProperty"/>.
    /// </summary>
    public sealed class DependencyPropertyConverter : TypeConverter
    {
        private static readonly Type TargetType = typeof(RadTreeMapItem);

        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="sourceType">A <see cref="Type"/> that represents the type you want to convert from.</param>
        /// <returns>If true then examine the value of this argument.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="destinationType">A <see cref="Type"/> that represents the type you want to convert to.</param>
        /// <returns>Always returns false.</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return false;
        }

        /// <summary>
        /// Converts the given object to the type of this converter, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="culture">The <see cref="CultureInfo" /> to use as the current culture.</param>
        /// <param name="value">The value to convert.</param>
        /// <returns>Returns the value of the <see cref="DependencyProperty"/>.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // A value that is not a string reaches the lookup as null and is formatted to the
            // field name "Property".
            DependencyProperty controlDependencyProperty = GetControlDependencyProperty(value as string);

            // A null result means the field exists but does not hold a DependencyProperty, so the
            // base converter handles the value, which normally throws.
            if (controlDependencyProperty == null)
            {
                return base.ConvertFrom(context, culture, value);
            }

            return controlDependencyProperty;
        }

        private static DependencyProperty GetControlDependencyProperty(string propertyName)
        {
            // FlattenHierarchy includes public static fields declared on base classes of
            // RadTreeMapItem.
            BindingFlags defaultBindingFlags = BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy;
            FieldInfo[] allProperties = TargetType.GetFields(defaultBindingFlags);

            // Add "Property" at the end of the path to access the DependencyProperty of the text: IsBusy -> IsBusyProperty
            string targetFieldName = string.Format("{0}Property", propertyName); 

            // Single throws when no field, or more than one field, has the name, so unknown
            // property names fail here rather than returning null.
            var targetProperty = allProperties.Single(field => field.Name == targetFieldName);
            // A null target is passed because the field is static.
            object availableValue = targetProperty.GetValue(null);

            return availableValue as DependencyProperty;
        }
    }
}
