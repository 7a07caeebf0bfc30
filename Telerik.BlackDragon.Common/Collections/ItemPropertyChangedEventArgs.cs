/*
 * Event data naming the item whose property changed and the name of that property; both are fixed
 * at construction.
 */
namespace Telerik.BlackDragon.Common.Collections
{
    using System;

    public class ItemPropertyChangedEventArgs<T> : EventArgs
    {
        public ItemPropertyChangedEventArgs(T item, string propertyName)
        {
            this.Item = item;
            this.PropertyName = propertyName;
        }

        public T Item { get; private set; }

        public string PropertyName { get; private set; }
    }
}
