using System.Windows;

namespace Telerik.Windows.Controls.GridView.Cells
{
    /// <summary>
    /// Represents event argument containing information about old and new values. This class is used by the <see cref="GridViewCell.ValueChanged"/> event.
    /// </summary>
    public class CellRoutedEventArgs : RadRoutedEventArgs
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="CellRoutedEventArgs"/> class.
		/// </summary>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
        public CellRoutedEventArgs(object oldValue, object newValue)
        {
            // Both values are stored as given; either may be null.
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

		/// <summary>
		/// Gets the old value.
		/// </summary>
		/// <value>The old value.</value>
        public object OldValue { get; private set; }

		/// <summary>
		/// Gets the new value.
		/// </summary>
		/// <value>The new value.</value>
        public object NewValue { get; private set; }
    }
}
