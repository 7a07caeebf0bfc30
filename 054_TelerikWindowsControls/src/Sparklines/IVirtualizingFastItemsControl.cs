/*
 * Virtualization switch, currently visible containers, and a call that refreshes which items are
 * visible.
 */
using  System.Collections;

namespace Telerik.Windows.Controls.Sparklines
{
    internal interface IVirtualizingFastItemsControl
    {
        bool IsVirtualizing { get; set; }

        IEnumerable VisibleContainers { get; }

        void UpdateVisibleItems();
    }
}
