using Telerik.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.GridView.Cells
{
	/// <summary>
	/// Represents event argument containing information about old and new values and additionally the validation of the new value.
	/// This class is used by the <see cref="GridViewCell.Validating"/> event.
	/// </summary>
    public class CellValidatingRoutedEventArgs : CellRoutedEventArgs
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="CellValidatingRoutedEventArgs"/> class.
		/// </summary>
		/// <param name="oldValue">The old value.</param>
		/// <param name="newValue">The new value.</param>
        public CellValidatingRoutedEventArgs(object oldValue, object newValue)
            : base(oldValue, newValue)
        { 
        }

		/// <summary>
		/// Gets or sets the result of the validation.
		/// </summary>
		/// <value>The result of the validation.</value>
        public ValidationResult ValidationResult { get; set; }
    }
}
