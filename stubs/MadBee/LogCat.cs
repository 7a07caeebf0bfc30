// Stand-in for MadBee's LogCat: follows the device log ("logcat -v brief") and raises one event per entry.
using System;
using System.Text.RegularExpressions;
using System.Threading;

namespace Telerik.BlackDragon.Client.Mobile.MadBee
{
    /// <summary>
    /// One log entry. Tag and Message are null when the line is not in the brief form.
    /// </summary>
    public class LogMessage
    {
        /// <summary>
        /// The brief form is "P/TAG(PID): MESSAGE"; logcat pads short tags with spaces to eight
        /// characters, and the padding stays part of the tag.
        /// </summary>
        private static readonly Regex briefLine = new Regex(@"^([VDIWEFS])/(.*?)\(\s*(\d+)\): (.*)$");

        public LogMessage(string raw)
        {
            this.Raw = raw;
            var match = briefLine.Match(raw);
            if (match.Success)
            {
                this.Priority = match.Groups[1].Value[0];
                this.Tag = match.Groups[2].Value;
                this.ProcessId = int.Parse(match.Groups[3].Value);
                this.Message = match.Groups[4].Value;
            }
        }

        public string Raw { get; private set; }

        public char Priority { get; private set; }

        public string Tag { get; private set; }

        public int ProcessId { get; private set; }

        public string Message { get; private set; }
    }

    public class LogCatEventArgs : EventArgs
    {
        public LogCatEventArgs(LogMessage log)
        {
            this.Log = log;
        }

        public LogMessage Log { get; private set; }
    }

    public class LogCat : IDisposable
    {
        private readonly IDevice device;
        private volatile bool disposed;

        public LogCat(IDevice device)
        {
            this.device = device;
        }

        public event EventHandler<LogCatEventArgs> ReceivedLog;

        /// <summary>
        /// Reads the log on a background thread until disposed; when the connection drops while
        /// the device is still there, reading starts again a second later.
        /// </summary>
        public void StartReceiving()
        {
            var thread = new Thread(() =>
            {
                while (!this.disposed)
                {
                    try
                    {
                        AdbHelper.Instance.ExecuteRemoteCommand(AndroidDebugBridge.SocketAddress, "logcat -v brief", this.device, new EntryReceiver(this), () => this.disposed);
                    }
                    catch (Exception e)
                    {
                        Log.w("LogCat", e);
                    }

                    if (!this.disposed)
                    {
                        Thread.Sleep(1000);
                    }
                }
            });
            thread.IsBackground = true;
            thread.Name = "logcat " + this.device.SerialNumber;
            thread.Start();
        }

        public void Dispose()
        {
            this.disposed = true;
        }

        private class EntryReceiver : MultiLineReceiver
        {
            private readonly LogCat owner;

            public EntryReceiver(LogCat owner)
            {
                this.owner = owner;
            }

            protected override void ProcessNewLines(string[] lines)
            {
                foreach (var line in lines)
                {
                    if (line.Length > 0 && !line.StartsWith("--------- beginning of"))
                    {
                        this.owner.ReceivedLog?.Invoke(this.owner, new LogCatEventArgs(new LogMessage(line)));
                    }
                }
            }
        }
    }
}
