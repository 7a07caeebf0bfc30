using System.Windows;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Exposes dependency properties ActualWidth and ActualHeight allowing binding them to a DependencyObject that is not in the visual tree.
    /// </summary>
    public class ActualSizeProxy : DependencyObject
    {
        /// <summary>
        /// Identifies the ActualWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty ActualWidthProperty =
            DependencyProperty.RegisterAttached("ActualWidth", typeof(double), typeof(ActualSizeProxy));

        /// <summary>
        /// Identifies the ActualHeight dependency property.
        /// </summary>
        public static readonly DependencyProperty ActualHeightProperty =
            DependencyProperty.RegisterAttached("ActualHeight", typeof(double), typeof(ActualSizeProxy));

        /// <summary>
        /// Identifies the IsEnabled dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(ActualSizeProxy), new PropertyMetadata(false, OnIsEnabledChanged));

        /// <summary>
        /// Gets the IsEnabled value of the specified element.
        /// </summary>
        /// <param name="obj">The object for which the IsEnabled value is queried.</param>
        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        /// <summary>
        /// Sets the IsEnabled value of the specified element.
        /// </summary>
        /// <param name="obj">The object to which the property value is written.</param>
        /// <param name="value">The value to assign.</param>
        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        /// <summary>
        /// Gets the ActualWidth value of the specified element.
        /// </summary>
        /// <param name="obj">The object for which the ActualWidth value is queried.</param>
        public static double GetActualWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(ActualWidthProperty);
        }

        /// <summary>
        /// Sets the ActualWidth value of the specified element.
        /// </summary>
        /// <param name="obj">The object to which the property value is written.</param>
        /// <param name="value">The value to assign.</param>
        public static void SetActualWidth(DependencyObject obj, double value)
        {
            obj.SetValue(ActualWidthProperty, value);
        }

        /// <summary>
        /// Gets the ActualHeight value of the specified element.
        /// </summary>
        /// <param name="obj">The object for which the ActualHeight value is queried.</param>
        public static double GetActualHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(ActualHeightProperty);
        }

        /// <summary>
        /// Sets the ActualHeight value of the specified element.
        /// </summary>
        /// <param name="obj">The object to which the property value is written.</param>
        /// <param name="value">The value to assign.</param>
        public static void SetActualHeight(DependencyObject obj, double value)
        {
            obj.SetValue(ActualHeightProperty, value);
        }

        /// <summary>
        /// Turning IsEnabled on subscribes to SizeChanged and turning it off unsubscribes. Objects
        /// that are not FrameworkElements are ignored.
        /// </summary>
        private static void OnIsEnabledChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var element = sender as FrameworkElement;

            if (element == null)
            {
                return;
            }

            // The handler is static, so setting true twice adds it twice, and each false removes
            // only one copy.
            if (e.NewValue != null && (bool)e.NewValue)
            {
                element.SizeChanged += HandleSizeChanged;
            }
            else
            {
                element.SizeChanged -= HandleSizeChanged;
            }
        }

        /// <summary>
        /// The new size is copied into the attached properties, so bindings can read it through a
        /// DependencyObject outside the visual tree.
        /// </summary>
        private static void HandleSizeChanged(object sender, SizeChangedEventArgs args)
        {
            var element = sender as FrameworkElement;

            if (element == null)
            {
                return;
            }

            SetActualWidth(element, args.NewSize.Width);
            SetActualHeight(element, args.NewSize.Height);
        }
    }
}
