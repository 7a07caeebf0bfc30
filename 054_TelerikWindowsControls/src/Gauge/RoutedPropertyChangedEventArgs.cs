/*
 * Carries the old and new values of type T with the routed event being raised. Both values are
 * fixed at construction and exposed read-only.
 */
using System.Windows;
using Telerik.Windows;
namespace Telerik.Windows.Controls.Gauge {
    public class RoutedPropertyChangedEventArgs<T> : RadRoutedEventArgs {
        private T oldValue;
        private T newValue;
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue, RoutedEvent routedEvent)
            : base(routedEvent) {
            this.oldValue = oldValue;
            this.newValue = newValue;
        }
        public T OldValue {
            get {
                return this.oldValue;
            }
        }
        public T NewValue {
            get {
                return this.newValue;
            }
        }
    }
}
