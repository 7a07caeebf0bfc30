/*
 * Holds the magic box items as an observable sequence and accepts newly registered items.
 */
using Telerik.BlackDragon.Common.Collections;

namespace Telerik.BlackDragon.Client.MagicBox
{
    public interface IMagicBoxInteractionItemRegistry
    {
        IObservableEnumerable<IMagicBoxInteractionItem> Items { get; }
        void RegisterItem(IMagicBoxInteractionItem item);
    }
}
