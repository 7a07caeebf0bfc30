/*
 * Routed event data that carries a ValidationResult, set by whoever raises or handles the event;
 * it stays null until something sets it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.GridView.Cells
{
    public class ValidatingRoutedEventArgs : RadRoutedEventArgs
    {
        public ValidatingRoutedEventArgs()
        {
        }

        public ValidatingRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }

        public ValidationResult ValidationResult { get; set; }
    }
}
