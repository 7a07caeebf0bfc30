using System.ComponentModel;

namespace Telerik.Windows.Controls.Data.DataForm
{
    /// <summary>
    /// Provides information about the <b>InitializingNewItem</b> event of the <see cref="RadDataForm"/>.
    /// </summary>
    public class InitializingNewItemEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Gets or sets an item that is to be added and allows items to be initialized before being added to the collection.
        /// </summary>
        public object DataItem { get; set; }
    }
}
