using System.ComponentModel;

namespace Telerik.Windows.Controls.Data.DataForm
{
    /// <summary>
    /// Provides information about the <b>EditEnding</b> event of the <see cref="RadDataForm"/>.
    /// </summary>
    public class EditEndingEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditEndingEventArgs"/> class with the specified <see cref="EditAction"/> value.
        /// </summary>
        /// <param name="editAction">An editing action that indicates a Cancel or Commit action.</param>
        public EditEndingEventArgs(EditAction editAction)
        {
            // The action that is about to end the edit. Setting Cancel, inherited from
            // CancelEventArgs, lets a handler signal that ending should not go ahead.
            this.EditAction = editAction;
        }

        /// <summary>
        /// Gets or sets an <see cref="EditAction"/> that indicates a Cancel or Commit action.
        /// </summary>
        public EditAction EditAction { get; set; }
    }
}
