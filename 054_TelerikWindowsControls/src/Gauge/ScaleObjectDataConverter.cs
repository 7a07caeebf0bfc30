/*
 * Turns a gauge scale object into display data from a parameter string. Each brace placeholder,
 * such as {Value} or {Range.Name|N2}, is resolved against the object, its range or its owning
 * scale, and the results are joined with string.Format. A parameter without braces is treated as
 * one property name and returns the resolved value itself, not a string. GetFormattedObject splits
 * off an optional format after '|', then reads the scale value or a public property found by
 * reflection. GetFormattedValue is the internal entry point for tooltip objects and takes its
 * culture from the owner's Language.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Reflection;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Converts ScaleObject's property depending on the provided converter parameters or format.
    /// </summary>
    public class ScaleObjectDataConverter : IValueConverter
    {
        /// <summary>
        /// Matches a brace pair holding at least one character that is not a closing brace, so
        /// "{Value}" matches, "{}" does not, and nested braces are not supported.
        /// </summary>
        private static Regex formatTemplate = new Regex(@"\{[^\}]+\}");

        /// <summary>
        /// Converts source value to a value of ScaleObject's property depending on the provided converter parameters or format.
        /// </summary>
        /// <param name="value">The scale object.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The property formatting string. Available options: {Value}, {Range.PropertyName}, {Scale.PropertyName}, Where PropertyName is a path to DependencyProperty.</param>
        /// <param name="culture">Specific culture.</param>
        /// <returns>
        /// A converted value.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DependencyObject attachedDataOwner = value as DependencyObject;
            string formatString = parameter as string;

            if (value != null && formatString != null)
            {
                object result;
                MatchCollection formatMatches = formatTemplate.Matches(formatString);

                if (formatMatches != null && formatMatches.Count > 0)
                {
                    int index = 0;
                    object[] formatParameters = new object[formatMatches.Count];

                    foreach (Match match in formatMatches)
                    {
                        string formatParam = match.Value.ToString();
                        // Strips the outer braces, so "{Range.Min|F1}" is resolved as
                        // "Range.Min|F1".
                        object formattedObject = GetFormattedObject(attachedDataOwner, formatParam.Substring(1, formatParam.Length - 2), culture);

                        formatParameters[index] = formattedObject;
                        // Rewrites every copy of this placeholder into an index marker, so
                        // "{Value} of {Scale.Max}" becomes "{0} of {1}". Repeated placeholder text
                        // all ends up pointing at the first index.
                        formatString = formatString.Replace(formatParam, "{" + index.ToString() + "}");
                        index++;
                    }

                    result = string.Format(culture, formatString, formatParameters);
                }
                else
                {
                    // With no placeholders the whole parameter is one property path, and the raw
                    // object is returned unless a '|' format is given.
                    result = GetFormattedObject(attachedDataOwner, formatString, culture);
                }

                return result;
            }

            return null;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="value">The source data being passed to the target.</param>
        /// <param name="targetType">The <see cref="T:System.Type"/> of object to convert to.</param>
        /// <param name="parameter">An optional parameter to be used in the converter logic.</param>
        /// <param name="culture">The culture of the conversion.</param>
        /// <returns>The value to be passed to the source object.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings can use this converter, because conversion back always throws.
            throw new NotSupportedException();
        }

        internal static object GetFormattedValue(IScaleObjectWithTooltip scaleObject, string format)
        {
            ScaleBase owner = ScaleObject.GetOwner(scaleObject as DependencyObject);
            // Falls back to "en-US" when the object has no owning scale.
            string cultureName = owner != null ? owner.Language.IetfLanguageTag : "en-US";

            var culture = new CultureInfo(cultureName);
            var converter = new ScaleObjectDataConverter();

            // Formats the tooltip's Data object, not the scale object itself.
            return converter.Convert(scaleObject.Data, typeof(object), format, culture);
        }

        private static DependencyObject GetAttachedProperty(DependencyObject data, string propertyName)
        {
            DependencyObject attachedProperty = null;

            // The prefix is matched case-insensitively. Any prefix other than range or scale
            // leaves the result null, so the placeholder resolves to null.
            switch (propertyName.ToLowerInvariant())
            {
                case "range":
                    // A GaugeRange passed as data acts as its own range, so "Range.X" reads X
                    // directly from it.
                    if (data is GaugeRange)
                    {
                        attachedProperty = data;
                    }
                    else
                    {
                        attachedProperty = ScaleObject.GetRange(data);
                    }

                    break;
                case "scale":
                    attachedProperty = ScaleObject.GetOwner(data);
                    break;
            }

            return attachedProperty;
        }

        private static object GetValueFromAttachedProperty(DependencyObject data, string propertyName)
        {
            object dependencyValue = null;
            DependencyObject attachedProperty;

            // Splits only at the first dot: "Scale.Max" becomes prefix "Scale" and property "Max".
            int pointIndex = propertyName.IndexOf(".");
            if (pointIndex > -1)
            {
                string attachedPropName = propertyName.Substring(0, pointIndex);
                propertyName = propertyName.Substring(pointIndex + 1);

                attachedProperty = GetAttachedProperty(data, attachedPropName);
            }
            else
            {
                attachedProperty = data;
            }

            if (attachedProperty != null)
            {
                Type dependencyType = attachedProperty.GetType();
                // Capitalizes the first letter so a lowercase path such as "min" finds the CLR
                // property "Min". The remaining characters must match exactly.
                string normalizedPropName = propertyName.Substring(0, 1).ToUpperInvariant() + propertyName.Substring(1);
                PropertyInfo propertyInfo = dependencyType.GetProperty(normalizedPropName);

                if (propertyInfo != null)
                {
                    dependencyValue = propertyInfo.GetValue(attachedProperty, null);
                }
            }

            return dependencyValue;
        }

        private static object GetFormattedObject(DependencyObject data, string propertyName, CultureInfo culture)
        {
            // Only the first '|' separates the name from the format. Any further segments are
            // ignored.
            string[] parameters = propertyName.Split('|');
            propertyName = parameters[0];
            string stringFormat = parameters.Length > 1 ? parameters[1] : null;

            object result = null;
            if (propertyName.ToLowerInvariant() == "value")
            {
                result = ScaleObject.GetValueFromObject(data);
            }
            else
            {
                result = GetValueFromAttachedProperty(data, propertyName);
            }

            if (!string.IsNullOrEmpty(stringFormat))
            {
                // Applies the format through the converter culture, so 12.345 with "F1" gives
                // "12.3" in en-US, and a null result gives an empty string.
                result = string.Format(culture, "{0:" + stringFormat + "}", result);
            }

            return result;
        }
    }
}
