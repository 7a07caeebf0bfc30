using System.Windows;
using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.UI
{
	/// <summary>
	/// Adds the ability to define an EmptyContent property inside the ListBox declaration.
	/// </summary>
    public static class EmptyListBox
    {
        /// <summary>
        /// DependencyProperty that holds the empty content.
        /// </summary>
        public static readonly DependencyProperty EmptyContentProperty =
            DependencyProperty.RegisterAttached("EmptyContent", typeof(object), typeof(EmptyListBox));

		/// <summary>
		/// Returns the value of the <see cref="EmptyContentProperty"/> dependency property.
		/// </summary>
        public static object GetEmptyContent(ListBox listBox)
        {
            // Typed to ListBox, so XAML can attach this only to ListBox or its subclasses.
            return listBox.GetValue(EmptyContentProperty);
        }

		/// <summary>
		/// Sets the value of the <see cref="EmptyContentProperty"/> dependency property.
		/// </summary>
        public static void SetEmptyContent(ListBox listBox, object value)
        {
            listBox.SetValue(EmptyContentProperty, value);
        }        
    }
}
