using System;

namespace Telerik.Windows.Controls.Data.DataForm
{
    /// <summary>
    /// Provides information about the <b>EditEnded</b> event of the <see cref="RadDataForm"/>.
    /// </summary>
    public class EditEndedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditEndedEventArgs"/> class with the specified <see cref="EditAction"/>.
        /// </summary>
        /// <param name="editAction">An <see cref="EditAction"/> that indicates the last validated action.</param>
        public EditEndedEventArgs(EditAction editAction)
        {
            // Set by the caller. Handlers receive the action that ended the edit.
            this.EditAction = editAction;
        }

        /// <summary>
        /// Gets or sets an <see cref="EditAction"/> that indicates the last validated action.
        /// </summary>
        public EditAction EditAction { get; set; }
    }
}
