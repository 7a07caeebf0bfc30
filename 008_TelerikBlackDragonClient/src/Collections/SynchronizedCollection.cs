/*
 * Wraps a List<T> behind IList<T> and locks the list's ICollection.SyncRoot around every read and
 * write, so each single call is atomic against the others. Enumeration runs over a ToArray
 * snapshot, so a loop neither sees changes made while it runs nor fails because of them.
 * SynchronizedObservableCollection hands a new instance of this class to its base constructor. A
 * sequence of calls, such as IndexOf followed by RemoveAt, is not atomic as a whole.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.BlackDragon.Client.Collections
{
    public class SynchronizedCollection<T> : IList<T>
    {
        /// <summary>
        /// Built by copying the constructor's sequence, so later changes to that source never reach
        /// this list.
        /// </summary>
        private readonly List<T> items;

        public T this[int index]
        {
            get
            {
                lock (this.SyncRoot)
                {
                    return this.items[index];
                }
            }

            set
            {
                lock (this.SyncRoot)
                {
                    this.items[index] = value;
                }
            }
        }

        public int Count
        {
            get
            {
                lock (this.SyncRoot)
                {
                    return this.items.Count;
                }
            }
        }

        public bool IsReadOnly { get { return false; } }

        /// <summary>
        /// The one lock object shared by every member of this class.
        /// </summary>
        private object SyncRoot { get { var sync = this.items as ICollection; return sync.SyncRoot; } }

        public SynchronizedCollection()
            : this(Enumerable.Empty<T>())
        {
        }

        public SynchronizedCollection(IEnumerable<T> items)
        {
            this.items = new List<T>(items);
        }

        public bool Contains(T item)
        {
            lock (this.SyncRoot)
            {
                return this.items.Contains(item);
            }
        }

        public int IndexOf(T item)
        {
            lock (this.SyncRoot)
            {
                return this.items.IndexOf(item);
            }
        }

        public void Add(T item)
        {
            lock (this.SyncRoot)
            {
                this.items.Add(item);
            }
        }

        public void Insert(int index, T item)
        {
            lock (this.SyncRoot)
            {
                this.items.Insert(index, item);
            }
        }

        public bool Remove(T item)
        {
            lock (this.SyncRoot)
            {
                return this.items.Remove(item);
            }
        }

        public void RemoveAt(int index)
        {
            lock (this.SyncRoot)
            {
                this.items.RemoveAt(index);
            }
        }

        public void Clear()
        {
            lock (this.SyncRoot)
            {
                this.items.Clear();
            }
        }

        public void CopyTo(T[] array, int index)
        {
            lock (this.SyncRoot)
            {
                this.items.CopyTo(array, index);
            }
        }

        public T[] ToArray()
        {
            lock (this.SyncRoot)
            {
                return this.items.ToArray();
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            // The copy is made under the lock and then enumerated outside it, so callers never
            // hold the lock while iterating.
            return this.ToArray().AsEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
