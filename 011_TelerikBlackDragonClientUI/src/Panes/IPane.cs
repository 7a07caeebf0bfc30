/*
 * Contract for a pane with header, footer and content objects that raises property change
 * notifications.
 */
namespace Telerik.BlackDragon.Client.UI.Panes
{
    using System.ComponentModel;

    public interface IPane : INotifyPropertyChanged
    {
        object Header { get; }

        object Footer { get; }

        object Content { get; }
    }
}
