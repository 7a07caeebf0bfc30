using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Telerik.BlackDragon.Client.UI
{
    /// <summary>
    /// Describes the behavior properties of the RadComboBox.
    /// </summary>
    public static class ItemComboBox
    {
        /// <summary>
        /// DependencyProperty that holds the empty content.
        /// </summary>
        public static readonly DependencyProperty EmptyContentProperty =
            DependencyProperty.RegisterAttached("EmptyContent", typeof(object), typeof(ItemComboBox), new UIPropertyMetadata());

        /// <summary>
        /// DependencyProperty that controls the command behind the Add button.
        /// </summary>
        public static readonly DependencyProperty CreateNewItemCommandProperty =
            DependencyProperty.RegisterAttached("CreateNewItemCommand", typeof(ICommand), typeof(ItemComboBox), new PropertyMetadata());

        /// <summary>
        /// DependencyProperty that controls the visibility of the Add button.
        /// </summary>
        public static readonly DependencyProperty CreateNewItemButtonVisibilityProperty =
            DependencyProperty.RegisterAttached("CreateNewItemButtonVisibility", typeof(Visibility), typeof(ItemComboBox), new UIPropertyMetadata(Visibility.Collapsed));


        /// <summary>
        /// DependencyProperty that controls the content of the Add button.
        /// </summary>
        public static readonly DependencyProperty CreateNewItemButtonContentProperty =
            DependencyProperty.RegisterAttached("CreateNewItemButtonContent", typeof(object), typeof(ItemComboBox), new UIPropertyMetadata());

        /// <summary>
        /// Returns the value of the <see cref="EmptyContentProperty"/> dependency property.
        /// </summary>
        public static object GetEmptyContent(RadComboBox comboBox)
        {
            // The accessors take RadComboBox, so XAML can attach these properties only to that
            // control type or its subclasses.
            return comboBox.GetValue(EmptyContentProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="EmptyContentProperty"/> dependency property.
        /// </summary>
        public static void SetEmptyContent(RadComboBox comboBox, object value)
        {
            comboBox.SetValue(EmptyContentProperty, value);
        }

        /// <summary>
        /// Returns the value of the <see cref="CreateNewItemCommandProperty"/> dependency property.
        /// </summary>
        public static ICommand GetCreateNewItemCommand(RadComboBox comboBox)
        {
            return (ICommand)comboBox.GetValue(CreateNewItemCommandProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="CreateNewItemCommandProperty"/> dependency property.
        /// </summary>
        public static void SetCreateNewItemCommand(RadComboBox comboBox, ICommand value)
        {
            comboBox.SetValue(CreateNewItemCommandProperty, value);
        }
        
        /// <summary>
        /// Returns the value of the <see cref="CreateNewItemButtonVisibilityProperty"/> dependency property.
        /// </summary>
        public static Visibility GetCreateNewItemButtonVisibility(RadComboBox comboBox)
        {
            // The cast is safe because the registration fixes the property type to Visibility.
            return (Visibility)comboBox.GetValue(CreateNewItemButtonVisibilityProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="CreateNewItemButtonVisibilityProperty"/> dependency property.
        /// </summary>
        public static void SetCreateNewItemButtonVisibility(RadComboBox comboBox, Visibility value)
        {
            comboBox.SetValue(CreateNewItemButtonVisibilityProperty, value);
        }

        /// <summary>
        /// Returns the value of the <see cref="CreateNewItemButtonContentProperty"/> dependency property.
        /// </summary>
        /// <param name="comboBox">The control on which the event is attached.</param>
        public static object GetCreateNewItemButtonContent(RadComboBox comboBox)
        {
            return comboBox.GetValue(CreateNewItemButtonContentProperty);
        }

        /// <summary>
        /// Sets the value of the <see cref="CreateNewItemButtonContentProperty"/> dependency property.
        /// </summary>
        /// <param name="comboBox">The control on which the event is attached.</param>
        /// <param name="value">The new property value.</param>
        public static void SetCreateNewItemButtonContent(RadComboBox comboBox, object value)
        {
            comboBox.SetValue(CreateNewItemButtonContentProperty, value);
        }
    }
}
