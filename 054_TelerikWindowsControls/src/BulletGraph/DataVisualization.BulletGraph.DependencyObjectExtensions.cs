/*
 * Resolves a property along the visual tree: the element or nearest ancestor whose local value
 * IsLocalValueSet reports wins. If the root is reached, the default metadata value for the root's
 * type is used.
 */
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Controls.BulletGraph
{
    internal static class DependencyObjectExtensions
    {
        internal static object GetInheritableValue(this DependencyObject propertyOwner, DependencyProperty property)
        {
            if (propertyOwner.IsLocalValueSet(property))
            {
                return propertyOwner.GetValue(property);
            }

            DependencyObject parent = VisualTreeHelper.GetParent(propertyOwner);

            if (parent == null)
            {
                return property.GetMetadata(propertyOwner.GetType()).DefaultValue;
            }

            return parent.GetInheritableValue(property);
        }
    }
}
