// Stands in for the control library pieces only the map (054) uses: the busy indicator (a content control
// that shows busy content and progress while IsBusy is set), the click-on-touch button behavior and the
// typed items-panel lookup.
namespace Telerik.Windows.Controls
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    /// <summary>
    /// Shows <see cref="BusyContent"/> and a progress value over its content while busy.
    /// </summary>
    public class RadBusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            "IsBusy", typeof(bool), typeof(RadBusyIndicator), new PropertyMetadata(false));

        public static readonly DependencyProperty IsIndeterminateProperty = DependencyProperty.Register(
            "IsIndeterminate", typeof(bool), typeof(RadBusyIndicator), new PropertyMetadata(true));

        public static readonly DependencyProperty ProgressValueProperty = DependencyProperty.Register(
            "ProgressValue", typeof(double), typeof(RadBusyIndicator), new PropertyMetadata(0d));

        public static readonly DependencyProperty BusyContentProperty = DependencyProperty.Register(
            "BusyContent", typeof(object), typeof(RadBusyIndicator), new PropertyMetadata(null));

        static RadBusyIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadBusyIndicator), new FrameworkPropertyMetadata(typeof(RadBusyIndicator)));
        }

        public bool IsBusy
        {
            get { return (bool)this.GetValue(IsBusyProperty); }
            set { this.SetValue(IsBusyProperty, value); }
        }

        public bool IsIndeterminate
        {
            get { return (bool)this.GetValue(IsIndeterminateProperty); }
            set { this.SetValue(IsIndeterminateProperty, value); }
        }

        public double ProgressValue
        {
            get { return (double)this.GetValue(ProgressValueProperty); }
            set { this.SetValue(ProgressValueProperty, value); }
        }

        public object BusyContent
        {
            get { return this.GetValue(BusyContentProperty); }
            set { this.SetValue(BusyContentProperty, value); }
        }
    }

    /// <summary>
    /// Lets buttons be clicked by touch: a touch tap on an element with EnableClickOnTouch
    /// runs a click (buttons) as a mouse click would.
    /// </summary>
    public static class ButtonBehaviors
    {
        public static readonly DependencyProperty EnableClickOnTouchProperty = DependencyProperty.RegisterAttached(
            "EnableClickOnTouch", typeof(bool), typeof(ButtonBehaviors), new PropertyMetadata(false, OnEnableClickOnTouchChanged));

        public static bool GetEnableClickOnTouch(DependencyObject element)
        {
            return (bool)element.GetValue(EnableClickOnTouchProperty);
        }

        public static void SetEnableClickOnTouch(DependencyObject element, bool value)
        {
            element.SetValue(EnableClickOnTouchProperty, value);
        }

        private static void OnEnableClickOnTouchChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = d as UIElement;
            if (element == null)
            {
                return;
            }

            element.TouchUp -= OnTouchUp;
            if ((bool)e.NewValue)
            {
                element.TouchUp += OnTouchUp;
            }
        }

        private static void OnTouchUp(object sender, TouchEventArgs e)
        {
            ButtonBase button = e.OriginalSource as ButtonBase ?? (e.OriginalSource as DependencyObject).GetParents().OfType<ButtonBase>().FirstOrDefault();
            if (button != null && button.IsEnabled)
            {
                button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent, button));
                if (button.Command != null && button.Command.CanExecute(button.CommandParameter))
                {
                    button.Command.Execute(button.CommandParameter);
                }

                e.Handled = true;
            }
        }
    }

    /// <summary>Finds the items panel of an items control by its type.</summary>
    public static class ItemsPanelExtensions
    {
        /// <summary>The items panel of the control when it is of the type, else null.</summary>
        public static T GetItemsPanel<T>(this ItemsControl itemsControl) where T : Panel
        {
            return itemsControl.GetItemsPanel() as T;
        }
    }
}
