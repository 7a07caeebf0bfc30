/*
 * Declares two attached properties, RowHeaderTemplate and RowHeaderWidth, that any element can
 * carry. They have no change callbacks, so setting them only stores values for whatever reads them
 * through the Get methods.
 */
using System.Windows;

namespace Telerik.BlackDragon.Client.UI
{
    public static class GridView
    {
        public static readonly DependencyProperty RowHeaderTemplateProperty =
            DependencyProperty.RegisterAttached(
                "RowHeaderTemplate",
                typeof (DataTemplate),
                typeof (GridView),
                new PropertyMetadata());

        public static DataTemplate GetRowHeaderTemplate(DependencyObject obj)
        {
            return (DataTemplate) obj.GetValue(RowHeaderTemplateProperty);
        }

        public static void SetRowHeaderTemplate(DependencyObject obj, DataTemplate value)
        {
            obj.SetValue(RowHeaderTemplateProperty, value);
        }

        /// <summary>
        /// Registered without a default, so the double type's default applies and an element that
        /// never set it reads 0.
        /// </summary>
        public static readonly DependencyProperty RowHeaderWidthProperty =
            DependencyProperty.RegisterAttached(
                "RowHeaderWidth",
                typeof (double),
                typeof (GridView),
                new PropertyMetadata());

        public static double GetRowHeaderWidth(DependencyObject obj)
        {
            return (double) obj.GetValue(RowHeaderWidthProperty);
        }

        public static void SetRowHeaderWidth(DependencyObject obj, double value)
        {
            obj.SetValue(RowHeaderWidthProperty, value);
        }
    }
}
