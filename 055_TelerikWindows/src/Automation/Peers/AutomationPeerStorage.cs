/*
 * Maps items of type T to automation peers of type D in a dictionary. The indexer reads and writes
 * entries directly, and FindPeer is a lookup that allows missing keys.
 */
using System.Collections.Generic;
using System.Windows.Automation.Peers;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Provides the necessary infrastructure for the automation peers
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="D"></typeparam>
    internal class AutomationPeerStorage<T, D> where D : AutomationPeer
    {
        readonly Dictionary<T, D> peers;

        public AutomationPeerStorage()
        {
            this.peers = new Dictionary<T, D>();
        }

        public int Count
        {
            get
            {
                return this.peers.Count;
            }
        }

        public D this[T item]
        {
            get
            {
                return this.peers[item];
            }
            set
            {
                // Adds a new entry or replaces the peer already stored for the item.
                this.peers[item] = value;
            }
        }

        public D FindPeer(T item)
        {
            D result = null;
            // The null check comes first because Dictionary rejects null keys. A null or absent
            // item returns null instead of the exception the indexer getter would throw.
            if (item != null && this.peers.ContainsKey(item))
            {
                result = this.peers[item];
            }
            return result;
        }

        public void Clear()
        {
            this.peers.Clear();
        }
    }
}
