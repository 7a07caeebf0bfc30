/*
 * Turns a DateTime into a fixed-format, culture-independent timestamp with 24-hour time and
 * milliseconds; the log controllers use it to start each log line.
 */
namespace Telerik.BlackDragon.Client.Controllers
{
    using System;
    using System.Globalization;

    public static class DateTimeExtensions
    {
        public static string GetTimeStamp(this DateTime dateTime)
        {
            var stringValue = dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            return stringValue;
        }
    }
}
