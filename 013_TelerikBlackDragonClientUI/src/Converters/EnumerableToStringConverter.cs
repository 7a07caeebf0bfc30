/*
 * Joins the items of any collection into one display string, with Delimiter between them.
 * Conversion back throws.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Telerik.BlackDragon.Client.UI.Converters
{
    /// <summary>
    /// Converts an enumerable to it's stringified version
    /// </summary>
    public class EnumerableToStringConverter : IValueConverter
    {
        public string Delimiter { get; set; }  

        #region IValueConverter Members

        public object Convert(object value, Type type, object parameter, CultureInfo culture)
        {
            var collection = value as IEnumerable;

            if (collection != null)
            {
                // Each item is rendered with ToString. string.Join treats a null Delimiter as
                // empty, so [1,2,3] with ", " gives "1, 2, 3".
                return string.Join(this.Delimiter, collection.Cast<object>());
            }

            return null;
        }

        public object ConvertBack(object value, Type type, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
