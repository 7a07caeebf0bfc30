namespace Telerik.BlackDragon.Client.UI.WeakEvents
{
    using System;

    /// <summary>
    /// Subscribed to a source's event in place of an instance, which it holds weakly. The event is
    /// handed on to the instance while it lives; once it is collected, the listener detaches itself.
    /// </summary>
    public class WeakEventListener<TInstance, TSource, TEventArgs> : IDetachableWeakEventListener
        where TInstance : class
        where TSource : class
    {
        private readonly WeakReference<TInstance> instance;
        private TSource source;

        public WeakEventListener(TInstance instance, TSource source)
        {
            this.instance = new WeakReference<TInstance>(instance);
            this.source = source;
        }

        /// <summary>
        /// Called with the instance, the sender and the event arguments.
        /// </summary>
        public Action<TInstance, object, TEventArgs> OnEventAction { get; set; }

        /// <summary>
        /// Called on detach to remove the subscription from the source.
        /// </summary>
        public Action<WeakEventListener<TInstance, TSource, TEventArgs>, TSource> OnDetachAction { get; set; }

        public void OnEvent(object sender, TEventArgs e)
        {
            TInstance target;
            if (this.instance.TryGetTarget(out target))
            {
                if (this.OnEventAction != null)
                {
                    this.OnEventAction(target, sender, e);
                }
            }
            else
            {
                this.Detach();
            }
        }

        public void Detach()
        {
            TSource detachedSource = this.source;
            this.source = null;
            if (detachedSource != null && this.OnDetachAction != null)
            {
                this.OnDetachAction(this, detachedSource);
            }
        }
    }
}
