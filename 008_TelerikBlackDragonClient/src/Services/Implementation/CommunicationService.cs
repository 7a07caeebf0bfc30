/*
 * Sends and receives cross-process string messages over named channels through XDMessaging, with
 * every channel name prefixed by ChannelPrefix. Incoming messages come out as an observable that
 * keeps only channels starting with the current prefix and strips that prefix off. Subscribers
 * therefore see the same plain channel names that StartListening and SendMessage take. The
 * unprefixed names being listened on are kept, so a prefix change can re-register all of them
 * under the new prefix.
 */
namespace Telerik.BlackDragon.Client.Services.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Threading;
    using XDMessaging;

    [Export(typeof(ICommunicationService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CommunicationService : ICommunicationService
    {
        private readonly XDMessagingClient client;
        private readonly IXDListener listener;
        private readonly IXDBroadcaster broadcaster;
        /// <summary>
        /// Holds unprefixed names, one entry per StartListening call, so SwitchChannelPrefixes can
        /// rebuild the real names for either prefix.
        /// </summary>
        private readonly List<string> currentChannels;

        private string channelPrefix;

        public string ChannelPrefix
        {
            get
            {
                return this.channelPrefix;
            }

            set
            {
                // Registrations are moved before the field is overwritten, because
                // SwitchChannelPrefixes needs both the old and the new prefix.
                if (value != this.channelPrefix)
                {
                    this.SwitchChannelPrefixes(this.channelPrefix, value);
                    this.channelPrefix = value;
                }
            }
        }

        public IObservable<Services.CommunicationMessage> Messages { get; private set; }

        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        public CommunicationService()
        {
            this.client = new XDMessagingClient();
            this.broadcaster = this.client.Broadcasters.GetBroadcasterForMode(XDTransportMode.HighPerformanceUI);
            this.listener = this.client.Listeners.GetListenerForMode(XDTransportMode.HighPerformanceUI);

            var fromEvent = Observable.FromEventPattern<XDMessaging.Entities.Listeners.XDMessageHandler, XDMessageEventArgs>(handler => this.listener.MessageReceived += handler, handler => this.listener.MessageReceived -= handler);
            var messagesWithDataGram = fromEvent.Select(@event => new { @event, @event.EventArgs.DataGram });
            // The prefix is read as each message arrives rather than when the pipeline is built,
            // so a later prefix change applies at once; a null prefix lets every channel through.
            var messagesConditioned = messagesWithDataGram.Where(a => a.DataGram.Channel.StartsWith(this.ChannelPrefix ?? string.Empty));
            // For a message on abcIceLifetime with prefix abc, cutting off the prefix's length
            // leaves IceLifetime.
            var messagesSplit = messagesConditioned.Select(a => new { a, DecodedChannel = a.DataGram.Channel.Substring((this.ChannelPrefix ?? string.Empty).Length) });
            this.Messages = messagesSplit.Select(a => new CommunicationMessage(a.DecodedChannel, a.a.DataGram.Message));

            this.currentChannels = new List<string>();
        }

        public void StartListening(string channelName)
        {
            var realChannelName = this.EncodeChannelName(this.ChannelPrefix, channelName);
            this.StartListeningCore(realChannelName);
            this.currentChannels.Add(channelName);
        }

        private void StartListeningCore(string channelName)
        {
            this.listener.RegisterChannel(channelName);
        }

        public void StopListening(string channelName)
        {
            var realChannelName = this.EncodeChannelName(this.ChannelPrefix, channelName);
            this.StopListeningCore(realChannelName);
            this.currentChannels.Remove(channelName);
        }

        private void StopListeningCore(string channelName)
        {
            this.listener.UnRegisterChannel(channelName);
        }

        public void SendMessage(string channelName, string message)
        {
            var realChannelName = this.EncodeChannelName(this.ChannelPrefix, channelName);
            this.broadcaster.SendToChannel(realChannelName, message);
        }

        private string EncodeChannelName(string channelPrefix, string channelName)
        {
            // Joining with an empty separator concatenates, and a null prefix counts as empty, so
            // prefix abc with IceLifetime gives abcIceLifetime.
            return string.Join(string.Empty, channelPrefix, channelName);
        }

        private void SwitchChannelPrefixes(string oldPrefix, string newPrefix)
        {
            // All old registrations are removed before any new ones are added.
            foreach (var channel in this.currentChannels)
            {
                var oldName = this.EncodeChannelName(oldPrefix, channel);
                this.StopListeningCore(oldName);
            }

            foreach (var channel in this.currentChannels)
            {
                var newName = this.EncodeChannelName(newPrefix, channel);
                this.StartListeningCore(newName);
            }
        }
    }
}
