/*
 * Wraps an IObservableEnumerable in a proxy that forwards enumeration and re-raises
 * CollectionChanged with itself as sender, but never keeps its subscribers alive. Each handler is
 * held through a WeakReference. It is also stored in a ConditionalWeakTable keyed by the
 * delegate's target, which ties the delegate's lifetime to its owner. References that have died
 * are pruned the next time the source raises an event. The proxy itself subscribes to the source
 * with an ordinary strong handler.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using Telerik.BlackDragon.Common.Collections;

namespace System.Collections.ObjectModel
{
    public static class IObservableEnumerableExtensions
    {
        public static IObservableEnumerable<T> ToWeakObservableEnumerableProxy<T>(this IObservableEnumerable<T> enumerable)
        {
            return new WeakObservableCollectionProxy<T>(enumerable);
        }

        class WeakObservableCollectionProxy<T> : IObservableEnumerable<T>
        {
            private readonly IObservableEnumerable<T> enumerable; 
            /// <summary>
            /// Holds handlers through WeakReference; each handler is kept alive by its owner (the
            /// delegate's target) through ownedHandlers, so it fires for as long as the owner lives.
            /// </summary>
            private readonly List<WeakReference> collectionChangedHandlers;
            /// <summary>
            /// The table holds its keys weakly, so an owner's list, and with it the only strong
            /// reference to its delegates, disappears once that owner is collected.
            /// </summary>
            private readonly ConditionalWeakTable<object, List<NotifyCollectionChangedEventHandler>> ownedHandlers = new ConditionalWeakTable<object, List<NotifyCollectionChangedEventHandler>>();

            public event NotifyCollectionChangedEventHandler CollectionChanged
            {
                add
                {
                    collectionChangedHandlers.Add(new WeakReference(value));
                    // Handlers for static methods have no Target, so they get no entry here and
                    // stay alive only while something else references the delegate.
                    if (value.Target != null)
                    {
                        ownedHandlers.GetOrCreateValue(value.Target).Add(value);
                    }
                }
                remove
                {
                    // Delegate equality compares both target and method, so this removes every
                    // matching registration. A handler added twice and removed once is therefore
                    // gone entirely.
                    collectionChangedHandlers.RemoveAll(w => value.Equals(w.Target));
                    List<NotifyCollectionChangedEventHandler> handlers;
                    if (value.Target != null && ownedHandlers.TryGetValue(value.Target, out handlers))
                    {
                        handlers.RemoveAll(value.Equals);
                    }
                }
            }

            internal WeakObservableCollectionProxy(IObservableEnumerable<T> collection)
            {
                enumerable = collection;
                // The source now holds the proxy strongly, so the proxy lives at least as long as
                // the source.
                enumerable.CollectionChanged += OnCollectionChanged;
                collectionChangedHandlers = new List<WeakReference>();
            }

            public IEnumerator<T> GetEnumerator()
            {
                return enumerable.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                List<WeakReference> toRemove = new List<WeakReference>();
                // Iterating over a copy lets a handler add or remove subscriptions during the
                // raise without invalidating the enumeration.
                new List<WeakReference>(collectionChangedHandlers).ForEach(reference =>
                {
                    if (reference.IsAlive == true)
                    {
                        NotifyCollectionChangedEventHandler handler = (NotifyCollectionChangedEventHandler)reference.Target;
                        handler(this, e);
                    }
                    else
                    {
                        toRemove.Add(reference);
                    }
                });

                // Dead entries are removed only after the loop, so the list is not changed while
                // it is being walked.
                toRemove.ForEach(reference => collectionChangedHandlers.Remove(reference));
            }
        }
    }


}
