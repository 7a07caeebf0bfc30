/*
 * Keeps dependency property values per data item, outside the visual containers. It uses a map
 * from a weak-reference key for each item to a property-to-value dictionary. StoreValue moves a
 * container's unbound, non-default value into this store and clears it from the container, so the
 * value follows the item; TryGetValue reads it back. Null items are ignored by every method, and
 * TryGetValue reports false for them.
 */
namespace Telerik.Windows.Controls.GridView
{
    using System.Windows;
    using System.Collections.Generic;

    internal class ItemAttachedStorage
    {
        /// <summary>
        /// An inner dictionary is created on the first SetValue for an item. Removing a property
        /// leaves an empty inner dictionary in place until ClearItem or Clear runs.
        /// </summary>
        private readonly Dictionary<WeakReferenceKey<object>, Dictionary<DependencyProperty, object>> itemStorageMap = new Dictionary<WeakReferenceKey<object>, Dictionary<DependencyProperty, object>>();

        internal void SetValue(object item, DependencyProperty property, object value)
        {
            if (item != null)
            {
                var itemMap = this.EnsureItemMap(GetItemWeakReference(item));
                itemMap[property] = value;
            }
        }

        internal bool TryGetValue(object item, DependencyProperty property, out object value)
        {
            value = null;
            if (item == null)
            {
                return false;
            }

            Dictionary<DependencyProperty, object> map;
            // A fresh key is built on each call, so lookups rely on WeakReferenceKey equality
            // matching keys that wrap the same item.
            var itemWeakReference = GetItemWeakReference(item);
            return this.itemStorageMap.TryGetValue(itemWeakReference, out map)
                   && map.TryGetValue(property, out value);
        }

        internal void ClearValue(object item, DependencyProperty property)
        {
            Dictionary<DependencyProperty, object> map;
            if (item != null && this.itemStorageMap.TryGetValue(GetItemWeakReference(item), out map))
            {
                map.Remove(property);
            }
        }

        internal void ClearItem(object item)
        {
            if (item != null)
            {
                var itemWeakReference = GetItemWeakReference(item);
                this.itemStorageMap.Remove(itemWeakReference);
            }
        }

        internal void Clear()
        {
            this.itemStorageMap.Clear();
        }

        internal void StoreValue(FrameworkElement container, DependencyProperty property, object item)
        {
            // Properties with a binding on the container are skipped entirely. Otherwise whatever
            // value the container currently reports is considered.
            if (item != null && container != null && container.GetBindingExpression(property) == null)
            {
                var containerValue = container.GetValue(property);
                var defaultValue = property.GetMetadata(container).DefaultValue;
                // A non-default value is saved for the item, and a default value drops any earlier
                // stored entry. For example, for a bool property whose default is false, true is
                // stored and false erases a stored entry.
                if (!object.Equals(containerValue, defaultValue))
                {
                    this.SetValue(item, property, containerValue);
                }
                else
                {
                    object dataItemValue;
                    if (this.TryGetValue(item, property, out dataItemValue))
                    {
                        this.ClearValue(item, property);
                    }
                }

                // Runs in both branches, so the container no longer holds the item's value
                // afterwards.
                container.ClearValue(property);
            }
        }

        private Dictionary<DependencyProperty, object> EnsureItemMap(WeakReferenceKey<object> itemWeakReference)
        {
            Dictionary<DependencyProperty, object> result;
            if (!this.itemStorageMap.TryGetValue(itemWeakReference, out result))
            {
                result = new Dictionary<DependencyProperty, object>();
                itemStorageMap[itemWeakReference] = result;
            }

            return result;
        }

        private static WeakReferenceKey<object> GetItemWeakReference(object item)
        {
            return new WeakReferenceKey<object>(item);
        }
    }
}
