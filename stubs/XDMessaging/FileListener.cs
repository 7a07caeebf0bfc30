// Stand-in for XDMessaging's listener: polls the folders of its registered channels for new message files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace XDMessaging
{
    /// <summary>
    /// Messages arrive by polling the channel folders on the timer every 50 ms, so delivery can lag
    /// by up to one interval; the library's listeners are instead driven by window messages or
    /// file-system notifications as messages come in.
    /// </summary>
    internal class FileListener : IXDListener
    {
        private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(50);

        private readonly object sync = new object();

        /// <summary>
        /// Per channel, the message names at or before which nothing is delivered: the newest message
        /// present when the channel was registered, then the last one delivered.
        /// </summary>
        private readonly Dictionary<string, string> lastSeenByChannel = new Dictionary<string, string>(StringComparer.Ordinal);

        private readonly SynchronizationContext synchronizationContext;
        private readonly Timer timer;

        public FileListener()
        {
            // Like the UI transport, messages are raised on the thread that created the listener when it
            // has a synchronization context.
            this.synchronizationContext = SynchronizationContext.Current;
            this.timer = new Timer(this.Poll, null, PollInterval, PollInterval);
        }

        public event Entities.Listeners.XDMessageHandler MessageReceived;

        public void RegisterChannel(string channelName)
        {
            lock (this.sync)
            {
                if (!this.lastSeenByChannel.ContainsKey(channelName))
                {
                    this.lastSeenByChannel[channelName] = GetMessageNames(channelName).LastOrDefault() ?? string.Empty;
                }
            }
        }

        public void UnRegisterChannel(string channelName)
        {
            lock (this.sync)
            {
                this.lastSeenByChannel.Remove(channelName);
            }
        }

        public void Dispose()
        {
            this.timer.Dispose();
        }

        private static IEnumerable<string> GetMessageNames(string channelName)
        {
            var folder = ChannelFolders.GetFolder(channelName);
            if (!Directory.Exists(folder))
            {
                return Enumerable.Empty<string>();
            }

            return Directory.GetFiles(folder, "*" + ChannelFolders.MessageExtension)
                .Select(Path.GetFileName)
                .OrderBy(x => x, StringComparer.Ordinal)
                .ToArray();
        }

        private void Poll(object state)
        {
            if (!Monitor.TryEnter(this.timer))
            {
                return;
            }

            try
            {
                List<KeyValuePair<string, string>> channels;
                lock (this.sync)
                {
                    channels = this.lastSeenByChannel.ToList();
                }

                foreach (var channel in channels)
                {
                    foreach (var name in GetMessageNames(channel.Key).Where(x => string.CompareOrdinal(x, channel.Value) > 0))
                    {
                        string message;
                        try
                        {
                            message = File.ReadAllText(Path.Combine(ChannelFolders.GetFolder(channel.Key), name), Encoding.UTF8);
                        }
                        catch (IOException)
                        {
                            // Removed by a broadcaster's clean-up before it was read.
                            continue;
                        }

                        lock (this.sync)
                        {
                            if (!this.lastSeenByChannel.ContainsKey(channel.Key))
                            {
                                break;
                            }

                            this.lastSeenByChannel[channel.Key] = name;
                        }

                        this.Raise(new DataGram(channel.Key, message));
                    }
                }
            }
            finally
            {
                Monitor.Exit(this.timer);
            }
        }

        private void Raise(DataGram dataGram)
        {
            var handler = this.MessageReceived;
            if (handler == null)
            {
                return;
            }

            var eventArgs = new XDMessageEventArgs(dataGram);
            if (this.synchronizationContext != null)
            {
                this.synchronizationContext.Post(_ => handler(this, eventArgs), null);
            }
            else
            {
                handler(this, eventArgs);
            }
        }
    }
}
