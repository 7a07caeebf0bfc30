/*
 * Binding converter that reads text from an XElement along a slash-separated path passed as the
 * converter parameter. For example, 'pop/value' steps to child pop, then its child value, and
 * returns that element's Value. A missing step or an empty path yields an empty string, and
 * ConvertBack returns null.
 */
using System.Windows.Data;
using System.Xml.Linq;
using System;

namespace Telerik.Windows.Controls.Map
{
    public class XElementConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = string.Empty;

            XElement element = value as XElement;
            string xpath = parameter as string;
            if (element != null && !string.IsNullOrEmpty(xpath))
            {
                string[] reductions = xpath.Split('/');
                // A non-XElement value never reaches this walk and yields an empty string.
                XElement current = element;
                foreach (string reduction in reductions)
                {
                    // Element returns the first child with that name in no namespace, or null.
                    current = current.Element(reduction);
                    if (current == null)
                    {
                        break;
                    }
                }

                if (current != null)
                {
                    result = current.Value;
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
