/*
 * Adds a typed, one-instance-per-manager-type layer over the WPF WeakEventManager. The static
 * AddListener and RemoveListener get or create the single TManager and forward to the base's
 * protected add and remove methods. The base calls the object-typed StartListening and
 * StopListening when a source gains its first listener or loses its last one. These cast the
 * source to TSource and call the typed abstract versions a subclass implements. OnEventReceived
 * passes an event to DeliverEvent, which sends it to the listeners registered for the sender.
 */
namespace Telerik.BlackDragon.Client.UI.WeakEvents
{
    using System;
    using System.Windows;
    using BlackDragon.Common;

    /// <summary>
    /// A base class for implementing weak event managers.
    /// </summary>
    /// <typeparam name="TManager">The type of the manager.</typeparam>
    /// <typeparam name="TSource">The type of the source.</typeparam>
    /// <typeparam name="TEventArgs">The type of the event arguments.</typeparam>
    public abstract class WeakEventManager<TManager, TSource, TEventArgs> : System.Windows.WeakEventManager
        where TManager : WeakEventManager<TManager, TSource, TEventArgs>, new()
        where TEventArgs : EventArgs
    {
        protected abstract void StartListening(TSource source);

        protected abstract void StopListening(TSource source);

        protected static TManager CurrentManager
        {
            get
            {
                var managerType = typeof(TManager);

                // The first lookup for a type returns null. The new instance is then registered,
                // so later calls reuse it.
                var manager = (TManager)GetCurrentManager(managerType);
                if (manager == null)
                {
                    manager = new TManager();
                    SetCurrentManager(managerType, manager);
                }

                return manager;
            }
        }

        public static void AddListener(TSource source, IWeakEventListener listener)
        {
            // Both arguments are checked before any manager is created.
            Argument.MustNotBeNull(source, "source");
            Argument.MustNotBeNull(listener, "listener");

            var manager = CurrentManager;
            manager.ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(TSource source, IWeakEventListener listener)
        {
            Argument.MustNotBeNull(source, "source");
            Argument.MustNotBeNull(listener, "listener");

            var manager = CurrentManager;
            manager.ProtectedRemoveListener(source, listener);
        }

        protected override void StartListening(object source)
        {
            // The cast throws InvalidCastException if the source is not a TSource.
            this.StartListening((TSource)source);
        }

        protected override void StopListening(object source)
        {
            this.StopListening((TSource)source);
        }

        protected void OnEventReceived(object sender, TEventArgs e)
        {
            this.DeliverEvent(sender, e);
        }
    }
}
