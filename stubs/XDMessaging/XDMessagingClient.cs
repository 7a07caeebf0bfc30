// Stand-in for XDMessaging's client, transport modes and message types: the members the code calls.
using System;
using System.IO;
using System.Linq;

namespace XDMessaging
{
    public enum XDTransportMode
    {
        HighPerformanceUI,
        Compatibility,
    }

    /// <summary>
    /// Hands out the broadcasters and listeners; every mode uses the same file transport.
    /// </summary>
    public class XDMessagingClient
    {
        public XDMessagingClient()
        {
            this.Broadcasters = new BroadcasterFactory();
            this.Listeners = new ListenerFactory();
        }

        public BroadcasterFactory Broadcasters { get; private set; }

        public ListenerFactory Listeners { get; private set; }

        public class BroadcasterFactory
        {
            public IXDBroadcaster GetBroadcasterForMode(XDTransportMode mode)
            {
                return new FileBroadcaster();
            }
        }

        public class ListenerFactory
        {
            public IXDListener GetListenerForMode(XDTransportMode mode)
            {
                return new FileListener();
            }
        }
    }

    public class DataGram
    {
        public DataGram(string channel, string message)
        {
            this.Channel = channel;
            this.Message = message;
        }

        public string Channel { get; private set; }

        public string Message { get; private set; }
    }

    public class XDMessageEventArgs : EventArgs
    {
        public XDMessageEventArgs(DataGram dataGram)
        {
            this.DataGram = dataGram;
        }

        public DataGram DataGram { get; private set; }
    }

    public interface IXDBroadcaster
    {
        void SendToChannel(string channelName, string message);
    }

    public interface IXDListener : IDisposable
    {
        event Entities.Listeners.XDMessageHandler MessageReceived;

        void RegisterChannel(string channelName);

        void UnRegisterChannel(string channelName);
    }

    /// <summary>
    /// One folder per channel under the temp path; a message is one file there, named so that names sort
    /// in sending order.
    /// </summary>
    internal static class ChannelFolders
    {
        public const string MessageExtension = ".msg";

        public static string Root
        {
            get { return Path.Combine(Path.GetTempPath(), "XDMessaging"); }
        }

        public static string GetFolder(string channelName)
        {
            var invalid = Path.GetInvalidFileNameChars();
            var safeName = new string(channelName.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
            return Path.Combine(Root, safeName);
        }
    }
}

namespace XDMessaging.Entities.Listeners
{
    public delegate void XDMessageHandler(object sender, XDMessageEventArgs e);
}
