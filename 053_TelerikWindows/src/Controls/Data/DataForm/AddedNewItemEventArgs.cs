using System;

namespace Telerik.Windows.Controls.Data.DataForm
{
    /// <summary>   
    /// Event args of AddedNewItem event.   
    /// </summary>   
    public class AddedNewItemEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the newly generated item.
        /// </summary>
        public object NewItem
        {
            // Set only within this assembly; subscribers can read it but not replace it.
            get;
            internal set;
        }
    }
}
