// Stand-in for the data core's item-change notification (Telerik.Windows.Data) that the data visualization
// controls' projected views raise.
using System;

namespace Telerik.Windows.Data
{
    /// <summary>A collection that tells when one of its items changed.</summary>
    public interface INotifyItemChanged
    {
        event EventHandler<ItemChangedEventArgs> ItemChanged;
    }
}
