/*
 * Turns two left-button releases on a UIElement within 300 milliseconds into one ICommand
 * execution. Setting the attached Command property hooks the element's MouseLeftButtonUp event.
 * The handler keeps each release time in a private attached property on that same element and
 * compares it with the previous release. The click history therefore lives on each element, not in
 * static state.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Telerik.BlackDragon.Client.UI
{
    public static class DoubleClickCommandBehaviour
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached("Command",
            typeof(ICommand),
            typeof(DoubleClickCommandBehaviour),
            new PropertyMetadata(OnCommandPropertyChanged));

        /// <summary>
        /// Holds the previous release time for each element. With no default given, it starts at
        /// DateTime's default value, so the first click is far outside the window and never counts
        /// as a double click.
        /// </summary>
        private static readonly DependencyProperty lastMouseLeftClickTimekProperty = DependencyProperty.RegisterAttached("LastClickTime",
            typeof(DateTime),
            typeof(DoubleClickCommandBehaviour), new PropertyMetadata());

        private static DateTime GetLastClickTime(DependencyObject element)
        {
            return (DateTime)element.GetValue(lastMouseLeftClickTimekProperty);
        }

        private static void SetLastClickTime(DependencyObject element, object value)
        {
            element.SetValue(lastMouseLeftClickTimekProperty, value);
        }

        public static ICommand GetCommand(DependencyObject element)
        {
            return (ICommand)element.GetValue(CommandProperty);
        }

        public static void SetCommand(DependencyObject element, ICommand value)
        {
            element.SetValue(CommandProperty, value);
        }

        public static void OnCommandPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var uiElement = element as UIElement;
            if (uiElement != null)
            {
                // Removing first keeps one subscription however often Command changes. If Command
                // is cleared, the handler stays attached, but GetCommand then returns null and
                // clicks do nothing.
                uiElement.MouseLeftButtonUp -= OnMouseLeftButtonUp;
                uiElement.MouseLeftButtonUp += OnMouseLeftButtonUp;
            }
        }

        private static void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var depObj = (DependencyObject)sender;
            var lastClickTime = GetLastClickTime(depObj);

            // The time is stored before the check, so three quick releases fire twice: the second
            // pairs with the first, and the third pairs with the second.
            SetLastClickTime(depObj, DateTime.Now);

            // Releases at 0 ms and 250 ms execute the command; releases at 0 ms and 300 ms do not.
            // A release already marked handled elsewhere is also skipped, though its time was
            // still recorded.
            if ((DateTime.Now - lastClickTime).TotalMilliseconds >= 300 || e.Handled)
            {
                return;
            }

            var command = GetCommand(depObj);

            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
                // Marking the event handled stops later handlers that do not ask for handled
                // events.
                e.Handled = true;
            }
        }

    }
}
