/*
 * Keeps the items in the order an IOrderer produces. Reorder reapplies the full ordering once on
 * construction and again after every insert or removal, moving items into place one by one.
 * Index-based moves and replacements throw InvalidOperationException, so only the orderer decides
 * positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.BlackDragon.Client.Collections
{
    public class OrderedObservableCollection<T> : SynchronizedObservableCollection<T>
    {
        private readonly IOrderer<T> orderer;

        public OrderedObservableCollection(IOrderer<T> orderer)
            : this(Enumerable.Empty<T>(), orderer)
        {
        }

        public OrderedObservableCollection(IEnumerable<T> items, IOrderer<T> orderer)
            : base(items)
        {
            this.orderer = orderer;

            this.Reorder();
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            this.Reorder();
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            throw new InvalidOperationException();
        }

        protected override void SetItem(int index, T item)
        {
            throw new InvalidOperationException();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            this.Reorder();
        }

        private void Reorder()
        {
            // Maps each item to its target index, so items must be distinct and non-null, or
            // ToDictionary throws. Example: [b, a, c] ordered as [a, b, c] gives b→1, so move(0,1)
            // yields [a, b, c]; a and c already match.
            var dictionary = this.orderer.Order(this.Items)
                .Select((item, newIndex) => new { Item = item, Index = newIndex })
                .ToDictionary(k => k.Item, v => v.Index);

            foreach (var item in this.Items.ToArray())
            {
                // The index is looked up again for each item because earlier moves shift
                // positions. base.MoveItem is used because this class's own MoveItem override
                // throws.
                var oldIndex = this.Items.IndexOf(item);
                var newIndex = dictionary[item];
                if (oldIndex != newIndex)
                {
                    base.MoveItem(oldIndex, newIndex);
                }
            }
        }
    }
}
