/*
 * Wraps an item as a hash key that holds reference types through a WeakReference and stores value
 * types boxed. The hash is fixed at construction, so lookups stay consistent after the target is
 * collected.
 */
using System;

namespace Telerik.Windows.Controls.GridView {
    internal class WeakReferenceKey<T> {
        private readonly int hashCode;
        private readonly WeakReference item;
        private readonly object boxedItem;

        public WeakReferenceKey(T item) {
            // The item must be non-null, because GetType is called on it.
            if (item.GetType().IsValueType) {
                this.boxedItem = item;
            } else {
                this.item = new WeakReference(item);
            }

            this.hashCode = item.GetHashCode();
        }

        public T Item {
            get {
                if (this.boxedItem != null) {
                    return (T)this.boxedItem;
                }

                return (T)this.item.Target;
            }
        }

        public override bool Equals(object o) {
            if (o == this) return true;

            var other = o as WeakReferenceKey<T>;
            if (other == null) {
                return false;
            }

            T thisItem = this.Item;
            // A collected target reads as null here, so the key then equals only itself, through
            // the reference check above.
            if (thisItem == null) {
                return false;
            }

            return this.hashCode == other.hashCode && object.Equals(thisItem, other.Item);
        }

        public override int GetHashCode() {
            return this.hashCode;
        }
    }
}
