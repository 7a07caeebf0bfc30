// Stand-in for the control core's routed event arguments (Telerik.Windows): plain WPF routed events underneath.
using System.Windows;

namespace Telerik.Windows
{
    /// <summary>Routed event arguments of the controls.</summary>
    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public RadRoutedEventArgs()
        {
        }

        public RadRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }

        public RadRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }

    /// <summary>Handler of a <see cref="RadRoutedEventArgs"/> event.</summary>
    public delegate void RadRoutedEventHandler(object sender, RadRoutedEventArgs e);

    /// <summary>Routed property change with old and new value.</summary>
    public class RadRoutedPropertyChangedEventArgs<T> : RoutedPropertyChangedEventArgs<T>
    {
        public RadRoutedPropertyChangedEventArgs(T oldValue, T newValue) : base(oldValue, newValue)
        {
        }

        public RadRoutedPropertyChangedEventArgs(T oldValue, T newValue, RoutedEvent routedEvent) : base(oldValue, newValue, routedEvent)
        {
        }
    }

    /// <summary>Tracks an inheritance context for non-visual objects; a freezable that passes on its values.</summary>
    public class InheritanceContextPropagator : Freezable
    {
        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)System.Activator.CreateInstance(this.GetType());
        }
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>Routed event arguments that a handler can cancel.</summary>
    public class CancelRoutedEventArgs : RadRoutedEventArgs
    {
        public CancelRoutedEventArgs()
        {
        }

        public CancelRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }

        public CancelRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        /// <summary>Gets or sets a value indicating whether the action is cancelled.</summary>
        public bool Cancel { get; set; }
    }

    /// <summary>Selection change with the added and removed items.</summary>
    public class SelectionChangeEventArgs : RadRoutedEventArgs
    {
        public SelectionChangeEventArgs(System.Collections.Generic.IEnumerable<object> addedItems, System.Collections.Generic.IEnumerable<object> removedItems)
        {
            this.AddedItems = addedItems != null ? new System.Collections.Generic.List<object>(addedItems) : new System.Collections.Generic.List<object>();
            this.RemovedItems = removedItems != null ? new System.Collections.Generic.List<object>(removedItems) : new System.Collections.Generic.List<object>();
        }

        public System.Collections.Generic.IList<object> AddedItems { get; private set; }

        public System.Collections.Generic.IList<object> RemovedItems { get; private set; }
    }

    /// <summary>Handler of a selection change.</summary>
    public delegate void SelectionChangeEventHandler(object sender, SelectionChangeEventArgs e);
}
