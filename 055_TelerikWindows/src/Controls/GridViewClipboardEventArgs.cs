/*
 * Cancellable routed event data that adds nothing to its base class.
 */
using Telerik.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class GridViewClipboardEventArgs : CancelRoutedEventArgs
    {
        public GridViewClipboardEventArgs()
        {
        }
    }
}
