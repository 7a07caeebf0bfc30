namespace Telerik.BlackDragon.Common.Helpers
{
    using System;

    /// <summary>
    /// Raises events that may have no subscribers, and subscribes handlers that run once.
    /// </summary>
    public static class EventHelper
    {
        public static void RaiseEvent(object sender, EventHandler handler)
        {
            RaiseEvent(sender, handler, EventArgs.Empty);
        }

        public static void RaiseEvent(object sender, EventHandler handler, EventArgs args)
        {
            if (handler != null)
            {
                handler(sender, args);
            }
        }

        /// <summary>
        /// Creates the event data only when someone listens.
        /// </summary>
        public static void RaiseEvent(object sender, EventHandler handler, Func<EventArgs> createArgs)
        {
            if (handler != null)
            {
                handler(sender, createArgs());
            }
        }

        public static void RaiseEvent(object sender, EventHandler<EventArgs> handler)
        {
            RaiseEvent(sender, handler, EventArgs.Empty);
        }

        public static void RaiseEvent<TArgs>(object sender, EventHandler<TArgs> handler, TArgs args)
        {
            if (handler != null)
            {
                handler(sender, args);
            }
        }

        /// <summary>
        /// Creates the event data only when someone listens.
        /// </summary>
        public static void RaiseEvent<TArgs>(object sender, EventHandler<TArgs> handler, Func<TArgs> createArgs)
        {
            if (handler != null)
            {
                handler(sender, createArgs());
            }
        }

        /// <summary>
        /// Attaches a handler that detaches itself before it first runs.
        /// </summary>
        public static void HandleOnce(EventHandler handler, Action<EventHandler> attach, Action<EventHandler> detach)
        {
            EventHandler once = null;
            once = (sender, e) =>
            {
                detach(once);
                handler(sender, e);
            };
            attach(once);
        }

        /// <summary>
        /// Attaches a handler that detaches itself before it first runs.
        /// </summary>
        public static void HandleOnce<TArgs>(EventHandler<TArgs> handler, Action<EventHandler<TArgs>> attach, Action<EventHandler<TArgs>> detach)
        {
            EventHandler<TArgs> once = null;
            once = (sender, e) =>
            {
                detach(once);
                handler(sender, e);
            };
            attach(once);
        }
    }
}
