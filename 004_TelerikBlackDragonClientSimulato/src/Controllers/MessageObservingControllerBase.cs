/*
 * Once MEF has satisfied the imports, each controller subscribes to the communication service's
 * messages, filtered to the subclass's channel, and then asks the service to start listening on
 * that channel. Each matching message is posted to the imported synchronization context and passed
 * to OnMessageReceived. Dispose undoes both steps.
 */
namespace Telerik.BlackDragon.Client.Simulator.Controllers
{
    using System;
    using System.ComponentModel.Composition;
    using System.Reactive.Linq;
    using System.Threading;
    using Telerik.BlackDragon.Client.Services;

    /// <summary>
    /// A controller that answers the messages Visual Studio sends on one channel; they are handled on
    /// the UI thread, in the order they came.
    /// </summary>
    public abstract class MessageObservingControllerBase : IController, IPartImportsSatisfiedNotification, IDisposable
    {
        private IDisposable subscription;

        [Import]
        public ICommunicationService CommunicationService { get; set; }

        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        protected abstract string CommunicationChannel { get; }

        protected abstract void OnMessageReceived(CommunicationMessage message);

        void IPartImportsSatisfiedNotification.OnImportsSatisfied()
        {
            this.OnImportsSatisfied();
        }

        protected virtual void OnImportsSatisfied()
        {
            // The channel is read once and captured, so the filter keeps comparing against that
            // value for the life of the subscription.
            var channel = this.CommunicationChannel;
            this.subscription = this.CommunicationService.Messages
                .Where(message => message.Channel == channel)
                .ObserveOn(this.SynchronizationContext)
                .Subscribe(this.OnMessageReceived);
            // Listening starts only after the subscription exists, so messages on the channel
            // already have a subscriber.
            this.CommunicationService.StartListening(channel);
        }

        public void Dispose()
        {
            // A null subscription makes Dispose do nothing if the imports were never satisfied or
            // Dispose already ran, so StopListening runs at most once per subscription.
            if (this.subscription != null)
            {
                this.subscription.Dispose();
                this.subscription = null;
                this.CommunicationService.StopListening(this.CommunicationChannel);
            }
        }
    }
}
