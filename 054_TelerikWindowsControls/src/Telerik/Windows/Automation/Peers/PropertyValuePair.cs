using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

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
        /// Lists the general properties and the content of a content control.
        /// </summary>
        public static List<PropertyValuePair> ListContentControlProperties(this ContentControl control)
        {
            List<PropertyValuePair> properties = control.ListControlProperties();
            properties.Add(new PropertyValuePair("Content", control.Content));
            return properties;
        }

        /// <summary>
        /// Lists the general properties and the item count of an items control.
        /// </summary>
        public static List<PropertyValuePair> ListItemsControlProperties(this ItemsControl control)
        {
            List<PropertyValuePair> properties = control.ListControlProperties();
            properties.Add(new PropertyValuePair("ItemsCount", control.Items.Count));
            return properties;
        }

        /// <summary>
        /// Lists the items control properties and the header of a headered items control.
        /// </summary>
        public static List<PropertyValuePair> ListHeaderedItemsControlProperties(this HeaderedItemsControl control)
        {
            List<PropertyValuePair> properties = control.ListItemsControlProperties();
            properties.Add(new PropertyValuePair("Header", control.Header));
            return properties;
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
