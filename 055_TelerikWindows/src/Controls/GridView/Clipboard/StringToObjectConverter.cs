/*
 * Converts a pasted string to a property's type. An empty string maps to the default of the
 * declared type. Otherwise it tries, in order, a numeric TryParse found by reflection and cached
 * per TypeCode, DateTime or TimeSpan parsing with an optional format, and Convert.ChangeType under
 * the current culture. If all of these fail, the original string is returned, so the result need
 * not be of targetType.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView.Clipboard
{
    internal static class StringToObjectConverter
    {
        /// <summary>
        /// Filled lazily by GetParsingFunc; a numeric type with no matching TryParse overload is
        /// cached as null.
        /// </summary>
        private static readonly Dictionary<TypeCode, Func<string, object>> CachedParsingFuncs = new Dictionary<TypeCode, Func<string, object>>();

        internal static object Convert(string value, string format, Type targetType)
        {
            if (string.IsNullOrEmpty(value))
            {
                return targetType.DefaultValue();
            }

            // The parsers below work with the type returned by GetNonNullableType, while the empty
            // check above used the declared type.
            targetType = targetType.GetNonNullableType();
            object result;
            if (TryParseNumericTypes(value, targetType, out result))
            {
                return result;
            }

            if (TryParseTemporalTypes(value, format, targetType, out result))
            {
                return result;
            }

            // ChangeType handles the remaining convertible targets, such as bool; any exception
            // falls back to the raw text.
            try
            {
                return System.Convert.ChangeType(value, targetType, CultureInfo.CurrentCulture);
            }
            catch
            {
                return value;
            }
        }

        private static bool TryParseNumericTypes(string value, Type targetType, out object result)
        {
            var parsingFunc = GetParsingFunc(targetType);
            if (parsingFunc != null)
            {
                var parsedValue = parsingFunc(value);
                if (parsedValue != null)
                {
                    result = parsedValue;
                    return true;
                }
            }

            result = null;
            return false;
        }

        private static bool TryParseTemporalTypes(string value, string format, Type targetType, out object result)
        {
            // A composite format such as "{0:d}" is reduced to "d" first.
            if (!string.IsNullOrEmpty(format))
            {
                format = PrepareFormatString(format);
            }

            DateTime parsedDate;
            // Only DateTime and TimeSpan targets are parsed here; every other type falls through.
            if (targetType == typeof(DateTime) && ParseDateTime(value, format, out parsedDate))
            {
                result = parsedDate;
                return true;
            }

            TimeSpan parsedTimeSpan;
            if (targetType == typeof(TimeSpan) && ParseTimeSpan(value, format, out parsedTimeSpan))
            {
                result = parsedTimeSpan;
                return true;
            }

            result = null;
            return false;
        }

        /// <summary>
        /// Without a format, parsing is culture-aware and lenient; with one, text laid out
        /// differently from the format is rejected.
        /// </summary>
        private static bool ParseDateTime(string value, string format, out DateTime result)
        {
            bool parsed = false;
            if (string.IsNullOrEmpty(format))
            {
                parsed = DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out result);
            }
            else
            {
                parsed = DateTime.TryParseExact(value, format, CultureInfo.CurrentCulture, DateTimeStyles.None, out result);
            }

            return parsed;
        }

        private static bool ParseTimeSpan(string value, string format, out TimeSpan result)
        {
            bool parsed = false;
            if (string.IsNullOrEmpty(format))
            {
                parsed = TimeSpan.TryParse(value, CultureInfo.CurrentCulture, out result);
            }
            else
            {
                parsed = TimeSpan.TryParseExact(value, format, CultureInfo.CurrentCulture, TimeSpanStyles.None, out result);
            }

            return parsed;
        }

        /// <summary>
        /// Example: "{0:N2}" becomes "N2" by dropping the three-character prefix and the closing
        /// brace; strings without both markers pass through unchanged.
        /// </summary>
        private static string PrepareFormatString(string format)
        {
            if (format.StartsWith("{0:") && format.EndsWith("}"))
            {
                format = format.Substring(3, format.Length - 4);
            }
            return format;
        }

        /// <summary>
        /// Only numeric types get a parser. The first request for a TypeCode builds it, and later
        /// requests reuse it.
        /// </summary>
        private static Func<string, object> GetParsingFunc(Type targetType)
        {
            if (targetType.IsNumericType())
            {
                TypeCode typeCode = Type.GetTypeCode(targetType);
                Func<string, object> parsingFunc;
                if (!CachedParsingFuncs.TryGetValue(typeCode, out parsingFunc))
                {
                    parsingFunc = BuildParsingFunc(targetType);
                    CachedParsingFuncs.Add(typeCode, parsingFunc);
                }

                return parsingFunc;
            }

            return null;
        }

        private static Func<string, object> BuildParsingFunc(Type targetType)
        {
            // Looks up the TryParse(string, NumberStyles, IFormatProvider, out T) overload.
            // Reflection writes the out argument back into the parameters array, which is why the
            // result is read from its last slot.
            var parsingMethod = targetType.GetMethod("TryParse", new Type[] { typeof(string), typeof(NumberStyles), typeof(IFormatProvider), targetType.MakeByRefType() });
            if (parsingMethod != null)
            {
                return new Func<string, object>((value) =>
                {
                    // Seeds the out slot with the type's default. NumberStyles.Any accepts signs,
                    // group separators, currency symbols and exponents, so "1,234" under a
                    // comma-grouping culture gives 1234.
                    var numericZeroValue = targetType.DefaultValue();
                    var parameters = new object[] { value, NumberStyles.Any, CultureInfo.CurrentCulture, numericZeroValue };
                    bool isParsed = (bool)parsingMethod.Invoke(null, parameters);
                    if (isParsed)
                    {
                        return parameters.LastOrDefault();
                    }

                    // Null signals failure, so the converter moves on to the temporal parsers.
                    return null;
                });
            }

            return null;
        }
    }
}
