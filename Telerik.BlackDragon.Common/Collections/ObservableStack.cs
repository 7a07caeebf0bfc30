/*
 * Keeps the top of the stack at index 0. Push a then b gives [b, a], enumeration yields b then a,
 * and Pop returns b. Every push and pop raises CollectionChanged at index 0, and Clear raises
 * Reset even on an empty stack.
 */
namespace Telerik.BlackDragon.Common.Collections
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    /// <summary>
    /// A last-in first-out stack that tells when its items change. It enumerates from the top.
    /// </summary>
    public class ObservableStack<T> : IObservableEnumerable<T>
    {
        private readonly List<T> items = new List<T>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public void Push(T item)
        {
            // Inserting at the front shifts every item, so each push costs time that grows with
            // the count.
            this.items.Insert(0, item);
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, 0));
        }

        public T Pop()
        {
            // On an empty stack this throws ArgumentOutOfRangeException before any change or
            // event.
            T item = this.items[0];
            this.items.RemoveAt(0);
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, 0));
            return item;
        }

        public void Clear()
        {
            this.items.Clear();
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Changing the stack while enumerating makes the List enumerator throw
            // InvalidOperationException.
            return this.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Copying the handler to a local first means an unsubscribe between the check and the
            // call cannot null it.
            var handler = this.CollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
