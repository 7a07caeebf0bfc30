// Stand-in for XDMessaging's broadcaster: writes each message as a file into the channel's folder.
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace XDMessaging
{
    internal class FileBroadcaster : IXDBroadcaster
    {
        /// <summary>
        /// Messages older than this are removed when the next one is sent on the channel.
        /// </summary>
        private static readonly TimeSpan MessageLifetime = TimeSpan.FromMinutes(1);

        private static long sequence;

        public void SendToChannel(string channelName, string message)
        {
            var folder = ChannelFolders.GetFolder(channelName);
            Directory.CreateDirectory(folder);
            RemoveOldMessages(folder);

            // Ticks first, then a counter, so names sort in sending order; written under another name
            // and moved, so a listener never reads half a message.
            var name = string.Format("{0:D19}-{1:D10}-{2:N}", DateTime.UtcNow.Ticks, Interlocked.Increment(ref sequence), Guid.NewGuid());
            var temporaryPath = Path.Combine(folder, name + ".tmp");
            File.WriteAllText(temporaryPath, message ?? string.Empty, Encoding.UTF8);
            File.Move(temporaryPath, Path.Combine(folder, name + ChannelFolders.MessageExtension));
        }

        private static void RemoveOldMessages(string folder)
        {
            foreach (var file in Directory.GetFiles(folder, "*" + ChannelFolders.MessageExtension))
            {
                try
                {
                    if (DateTime.UtcNow - File.GetLastWriteTimeUtc(file) > MessageLifetime)
                    {
                        File.Delete(file);
                    }
                }
                catch (IOException)
                {
                    // Another process removed or holds it; a later send tries again.
                }
            }
        }
    }
}
