using System;

namespace Telerik.Windows.Controls.Data.DataForm
{
    /// <summary>
    /// Provides information about the <b>ItemDeleted</b> event of a <see cref="RadDataForm"/>.
    /// </summary>
    public class ItemDeletedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ItemDeletedEventArgs"/> class with the specified item value.
        /// </summary>
        /// <param name="deletedItem">An item that has been deleted.</param>
        public ItemDeletedEventArgs(object deletedItem)
        {
            this.DeletedItem = deletedItem;
        }

        /// <summary>
        /// Gets an item that has been deleted.
        /// </summary>
        public object DeletedItem { get; private set; }
    }
}
