/*
 * Turns an ExtendedData into display values and converts incoming values back into it. Convert
 * takes a format parameter that is either one token, "Name" or "Name|format", or a template whose
 * brace-enclosed tokens are each resolved and then combined by composite formatting in the given
 * culture. The static helpers behind the ExtendedData indexers build a CultureInfo from a language
 * tag and send reads through a shared instance. Writes go through a switch on the registered type
 * name, which converts the value before ExtendedData.SetValue stores it.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Converts ExtendedData object to a formatted string.
    /// </summary>
    public class ExtendedDataConverter : IValueConverter
    {
        /// <summary>
        /// The converter has no instance fields, so this one object serves every static call.
        /// </summary>
        private static ExtendedDataConverter instance = new ExtendedDataConverter();
        /// <summary>
        /// Matches a brace, one or more characters other than a closing brace, and a closing brace,
        /// so "{Name}" and "{Area|F2}" are tokens while "{}" is not.
        /// </summary>
        private static Regex formatTemplate = new Regex(@"\{[^\}]+\}");

        /// <summary>
        /// Converts the specific extended data to a formatted string.
        /// </summary>
        /// <param name="value">The ExtendedData object holding data values.</param>
        /// <param name="targetType">The type of the formatted string.</param>
        /// <param name="parameter">The formatted string definition.</param>
        /// <param name="culture">The culture info.</param>
        /// <returns>The formatted string.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ExtendedData extendedData = value as ExtendedData;
            string formatString = parameter as string;

            // The test is on value, not on the cast result, so a value that is not ExtendedData
            // still goes ahead and every token resolves to an empty string.
            if (value != null && formatString != null)
            {
                object returnData;

                MatchCollection propertyNameMatches = formatTemplate.Matches(formatString);
                if (propertyNameMatches != null && propertyNameMatches.Count > 0)
                {
                    int i = 0;
                    object[] formatData = new object[propertyNameMatches.Count];

                    foreach (Match match in propertyNameMatches)
                    {
                        string matchValue = match.Value;
                        object data = GetFormattedObject(extendedData, matchValue.Substring(1, matchValue.Length - 2), culture);
                        formatData[i] = data;
                        // Each token becomes its positional placeholder, e.g. "{Name} ({Area|F2})"
                        // becomes "{0} ({1})" with formatData holding the name and the already
                        // formatted area text.
                        formatString = formatString.Replace(matchValue, "{" + i + "}");
                        i++;
                    }

                    returnData = string.Format(culture, formatString, formatData);
                }
                else
                {
                    // With no braces, the whole parameter is one token, so the stored object
                    // itself is returned unless a "|format" part turns it into a string.
                    returnData = GetFormattedObject(extendedData, formatString, culture);
                }

                return returnData;
            }

            return null;
        }

        /// <summary>
        /// Converts back a formatted string to ExtendedData object-not supported operation.
        /// </summary>
        /// <param name="value">The ExtendedData object holding data values.</param>
        /// <param name="targetType">The type of the formatted string.</param>
        /// <param name="parameter">The formatted string definition.</param>
        /// <param name="culture">The culture info.</param>
        /// <returns>The extended data object.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        internal static object GetFormattedValue(ExtendedData data, string format, string lang)
        {
            // An unknown tag makes the CultureInfo constructor throw before any property is read.
            CultureInfo cultureInfo = new CultureInfo(lang);
            return instance.Convert(data, typeof(object), format, cultureInfo);
        }

        internal static void SetValue(ExtendedData data, string propertyName, string lang, object value)
        {
            CultureInfo cultureInfo = new CultureInfo(lang);
            if (data != null && data.PropertySet.ContainsKey(propertyName))
            {
                if (value != null)
                {
                    // Converts with the given culture, e.g. "1,5" under a German tag becomes the
                    // Double 1.5. An Int16 target throws OverflowException above 32767. Only these
                    // six type names have a case; for any other type nothing is stored.
                    switch (data.PropertySet[propertyName].Type.Name)
                    {
                        case "Int32":
                            int intValue = System.Convert.ToInt32(value, cultureInfo);
                            data.SetValue(propertyName, intValue);
                            break;
                        case "Int16":
                            short shortValue = System.Convert.ToInt16(value, cultureInfo);
                            data.SetValue(propertyName, shortValue);
                            break;
                        case "DateTime":
                            DateTime dateTimeValue = System.Convert.ToDateTime(value, cultureInfo);
                            data.SetValue(propertyName, dateTimeValue);
                            break;
                        case "Double":
                            double doubleValue = System.Convert.ToDouble(value, cultureInfo);
                            data.SetValue(propertyName, doubleValue);
                            break;
                        case "String":
                            data.SetValue(propertyName, value.ToString());
                            break;
                        case "Boolean":
                            bool boolValue = System.Convert.ToBoolean(value, cultureInfo);
                            data.SetValue(propertyName, boolValue);
                            break;
                    }
                }
            }
        }

        private static object GetFormattedObject(ExtendedData data, string propertyName, CultureInfo culture)
        {
            object value = string.Empty;
            if (data != null)
            {
                // "Area|F2" splits into the name "Area" and the format "F2"; text after a second
                // bar is ignored.
                string[] propertyTokens = propertyName.Split('|');
                propertyName = propertyTokens[0];
                string format = propertyTokens.Length > 1 ? propertyTokens[1] : null;

                value = data.GetValue(propertyName);
                if (!string.IsNullOrEmpty(format))
                {
                    // e.g. a stored 12.345 with format "F2" under an English culture gives
                    // "12.35"; a missing property is null and formats as an empty string.
                    value = string.Format(culture, "{0:" + format + "}", value);
                }
            }

            return value;
        }
    }
}
