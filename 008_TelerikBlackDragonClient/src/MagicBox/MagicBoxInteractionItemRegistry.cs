/*
 * Holds MagicBox interaction items in an observable collection, exported through MEF as the
 * registry service.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Common.Collections;

namespace Telerik.BlackDragon.Client.MagicBox
{
    [Export(typeof(IMagicBoxInteractionItemRegistry))]
    internal class MagicBoxInteractionItemRegistry : IMagicBoxInteractionItemRegistry
    {
        private readonly ObservableCollection<IMagicBoxInteractionItem> items;

        public IObservableEnumerable<IMagicBoxInteractionItem> Items { get; private set; }

        public MagicBoxInteractionItemRegistry()
        {
            this.items = new ObservableCollection<IMagicBoxInteractionItem>();
            // Items is built once from the private collection, and RegisterItem only ever adds to
            // that same collection.
            this.Items = this.items.ToObservableEnumerable<IMagicBoxInteractionItem>();
        }

        public void RegisterItem(IMagicBoxInteractionItem item)
        {
            // There is no null or duplicate check, so the same item can be added twice.
            this.items.Add(item);
        }
    }
}
