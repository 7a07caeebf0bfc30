using System.ComponentModel;

namespace Telerik.Windows.Controls.Data.DataForm
{
    /// <summary>   
    /// Event arguments of AddingNewItem event.  
    /// </summary>   
    public class AddingNewItemEventArgs : CancelEventArgs { }
}
