using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// A property name and its value, as an automation peer reports it in its item status.
    /// </summary>
    public class PropertyValuePair
    {
        public PropertyValuePair(string propertyName, object propertyValue)
        {
            this.PropertyName = propertyName;
            this.PropertyValue = propertyValue;
        }

        public string PropertyName { get; private set; }

        public object PropertyValue { get; private set; }
    }

    /// <summary>
    /// Builds and serializes the property lists of the automation peers.
    /// </summary>
    public static class PropertyValuePairExtensions
    {
        /// <summary>
        /// Lists the general properties every control reports: its name, size, and whether it is enabled and visible.
        /// </summary>
        public static List<PropertyValuePair> ListControlProperties(this FrameworkElement element)
        {
            return new List<PropertyValuePair>
            {
                new PropertyValuePair("Name", element.Name),
                new PropertyValuePair("ActualWidth", element.ActualWidth),
                new PropertyValuePair("ActualHeight", element.ActualHeight),
                new PropertyValuePair("IsEnabled", element.IsEnabled),
                new PropertyValuePair("Visibility", element.Visibility)
            };
        }

        /// <summary>
        /// Writes the pairs in order as "Name=Value" joined by ';', values in the invariant culture; a null value is empty.
        /// </summary>
        public static string Serialize(this IEnumerable<PropertyValuePair> properties)
        {
            return string.Join(";", properties.Select(p => p.PropertyName + "=" + System.Convert.ToString(p.PropertyValue, CultureInfo.InvariantCulture)));
        }
    }
}
