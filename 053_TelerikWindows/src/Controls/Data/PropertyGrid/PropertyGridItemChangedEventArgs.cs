using System;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// This is the EventArgs that will be passed in the <see cref="RadPropertyGrid.ItemChanged"/> event.
    /// </summary>
    public class PropertyGridItemChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyGridItemChangedEventArgs"/> class.
        /// </summary>
        public PropertyGridItemChangedEventArgs(object oldItem, object newItem)
        {
            this.OldItem = oldItem;
            this.NewItem = newItem;
        }

        /// <summary>
        /// The new value of the <see cref="RadPropertyGrid.Item"/> property.
        /// </summary>
        public object NewItem { get; private set; }

        /// <summary>
        /// The old value of the <see cref="RadPropertyGrid.Item"/> property.
        /// </summary>
        public object OldItem { get; private set; }
    }
}
