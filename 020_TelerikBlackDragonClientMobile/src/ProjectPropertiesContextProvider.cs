namespace Telerik.BlackDragon.Client.Mobile
{
    using System;
    using System.ComponentModel.Composition;
    using System.Reactive.Disposables;
    using Client.UI.Properties;

    /// <summary>
    /// Represents the mobile implementation of project specific <see cref="IPropertiesContextProvider" />.
    /// </summary>
	[Export]
    public class ProjectPropertiesContextProvider : ContextProviderBase<IProjectContext>
    {
        /// <summary>
        /// Guards Context together with the pending set, so a subscription is neither lost nor
        /// added twice while a context registers.
        /// </summary>
        private readonly object locker = new object();

        /// <summary>
        /// Holds subscriptions made before any context exists. It is replaced after each hand-off.
        /// </summary>
        private CompositeDisposable pendingEventSubscriptions = new CompositeDisposable();

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectPropertiesContextProvider" /> class.
        /// </summary>
        public ProjectPropertiesContextProvider()
        {
            this.SubscribeForContextRegistered(this.OnContextRegistered);
        }

        /// <summary>
        /// Adds the event subscription to the <see cref="IPropertiesContext" />.
        /// </summary>
        /// <param name="eventSubscription">The event subscription.</param>
        public void AddEventSubscription(IDisposable eventSubscription)
        {
            // Without the lock a subscription could land in a set that has already been handed
            // over and never reach a context.
            lock (this.locker)
            {
                if (this.Context != null)
                {
                    this.Context.AddEventSubscription(eventSubscription);
                }
                else
                {
                    this.pendingEventSubscriptions.Add(eventSubscription);
                }
            }
        }

        private void OnContextRegistered(IProjectContext projectContext)
        {
            lock (this.locker)
            {
                // It may happend that Context is registered before the PropertiesViewModel is created. In this case event will be registered after being raised.
                // Collect all not added subscriptions and added them after PropertiesContext is created.
                this.Context = projectContext;
                // The whole composite is passed as one disposable, so disposing the context
                // disposes every pending subscription with it.
                this.Context.AddEventSubscription(this.pendingEventSubscriptions);
                // A new set is needed because the old one now belongs to the context.
                this.pendingEventSubscriptions = new CompositeDisposable();
            }
        }
    }
}
