// Stand-in for MadBee's SyncService: file upload through the adb sync protocol.
using System;
using System.IO;
using System.Text;

namespace Telerik.BlackDragon.Client.Mobile.MadBee
{
    public interface ISyncProgressMonitor
    {
        void Start(long totalWork);

        void Advance(long work);

        void Stop();
    }

    public class NullSyncProgressMonitor : ISyncProgressMonitor
    {
        public void Start(long totalWork)
        {
        }

        public void Advance(long work)
        {
        }

        public void Stop()
        {
        }
    }

    public enum SyncResultCode
    {
        Success = 0,
        ConnectionClosed,
        TransferFailed,
    }

    /// <summary>
    /// Unless the code is Success, Message holds the reason.
    /// </summary>
    public class SyncResult
    {
        public SyncResult(SyncResultCode code, string message)
        {
            this.Code = code;
            this.Message = message;
        }

        public SyncResultCode Code { get; private set; }

        public string Message { get; private set; }
    }

    public class SyncService
    {
        /// <summary>
        /// The largest DATA block the protocol allows.
        /// </summary>
        private const int MaxDataLength = 64 * 1024;

        /// <summary>
        /// A regular file readable by all and writable by its owner (0100644).
        /// </summary>
        private const int FileMode = 0x81A4;

        private readonly IDevice device;

        public SyncService(IDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// Each push opens its own sync session: SEND "path,mode", DATA blocks, DONE with the
        /// time, then the device answers OKAY or FAIL with a message.
        /// </summary>
        public SyncResult PushStream(Stream stream, string remotePath, ISyncProgressMonitor monitor)
        {
            var adb = AdbHelper.Instance;
            using (var socket = adb.OpenAdbConnection())
            {
                adb.SetDevice(socket, this.device);
                adb.Request(socket, "sync:");

                adb.Write(socket, Packet("SEND", Encoding.UTF8.GetBytes(remotePath + "," + FileMode)));
                monitor.Start(stream.CanSeek ? stream.Length : 0);
                var buffer = new byte[MaxDataLength];
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    var data = new byte[count];
                    Array.Copy(buffer, data, count);
                    adb.Write(socket, Packet("DATA", data));
                    monitor.Advance(count);
                }

                int time = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
                adb.Write(socket, Header("DONE", time));
                monitor.Stop();

                var answer = AdbHelper.ReadExactly(socket, 8);
                if (answer == null)
                {
                    return new SyncResult(SyncResultCode.ConnectionClosed, "The device closed the connection.");
                }

                var result = Encoding.ASCII.GetString(answer, 0, 4) == "OKAY"
                    ? new SyncResult(SyncResultCode.Success, string.Empty)
                    : new SyncResult(SyncResultCode.TransferFailed, Encoding.UTF8.GetString(AdbHelper.ReadExactly(socket, BitConverter.ToInt32(answer, 4)) ?? new byte[0]));
                adb.Write(socket, Header("QUIT", 0));
                return result;
            }
        }

        /// <summary>
        /// A sync header is the four-letter id and a little-endian 32-bit number.
        /// </summary>
        internal static byte[] Header(string id, int value)
        {
            var header = new byte[8];
            Encoding.ASCII.GetBytes(id, 0, 4, header, 0);
            BitConverter.GetBytes(value).CopyTo(header, 4);
            return header;
        }

        private static byte[] Packet(string id, byte[] data)
        {
            var packet = new byte[8 + data.Length];
            Header(id, data.Length).CopyTo(packet, 0);
            data.CopyTo(packet, 8);
            return packet;
        }
    }
}
