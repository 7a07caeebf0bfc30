/*
 * Keeps event listeners weakly through DelegateReference, so subscribing does not keep listener
 * objects alive. Raise first drops entries whose targets were collected. It then invokes a
 * snapshot of the surviving delegates with the given arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.BlackDragon.Client.UI.Events
{
    internal class WeakDelegatesManager
    {
        private readonly List<DelegateReference> listeners = new List<DelegateReference>();

        public void AddListener(Delegate listener)
        {
            this.listeners.Add(new DelegateReference(listener, false));
        }

        public void RemoveListener(Delegate listener)
        {
            this.listeners.RemoveAll((reference) =>
                                     {
                                         Delegate existingListener = reference.Target;
                                         // Dead entries are purged in the same pass. Delegate
                                         // equality compares target and method, so a fresh
                                         // delegate to the same method on the same instance
                                         // matches a rebuilt one.
                                         return listener.Equals(existingListener) || existingListener == null;
                                     });
        }

        public void Raise(params object[] args)
        {
            this.listeners.RemoveAll((listener) => listener.Target == null);

            foreach (var listener in GetCurrentListenersTargets())
            {
                // DynamicInvoke late-binds the argument array. A count or type mismatch throws and
                // stops the remaining listeners.
                listener.DynamicInvoke(args);
            }
        }

        private IEnumerable<Delegate> GetCurrentListenersTargets()
        {
            // clone listeners so that we don't fail if one is removed while we're raising the event
            var currentListeners = this.listeners.ToList();

            // Target is read again because a target can be collected after the purge; those nulls
            // are filtered out below.
            var listenersTargets = currentListeners.Select((listener) => listener.Target);

            return listenersTargets.Where((listener) => listener != null);
        }
    }
}
