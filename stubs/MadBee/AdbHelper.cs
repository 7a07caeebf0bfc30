// Stand-in for MadBee's AdbHelper: the adb host protocol (hex-length requests, OKAY/FAIL answers) over TCP.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Telerik.BlackDragon.Client.Mobile.MadBee
{
    /// <summary>
    /// The answer of the adb server to a request.
    /// </summary>
    public class AdbResponse
    {
        /// <summary>
        /// True when the four status bytes could be read.
        /// </summary>
        public bool IOSuccess { get; set; }

        /// <summary>
        /// True when the status was OKAY.
        /// </summary>
        public bool Okay { get; set; }

        public string Message { get; set; }
    }

    public interface IAdbHelper
    {
        Socket OpenAdbConnection();

        void SetDevice(Socket socket, IDevice device);

        byte[] FormAdbRequest(string request);

        void Write(Socket socket, byte[] data);

        AdbResponse ReadAdbResponse(Socket socket, bool readDiagString);

        void ExecuteRemoteCommand(IPEndPoint endPoint, string command, IDevice device, IShellOutputReceiver receiver, Func<bool> isCancelled);

        string SendHttpRequest(Socket socket, string request, bool readHeadersOnly);
    }

    public class AdbHelper : IAdbHelper
    {
        private static readonly AdbHelper instance = new AdbHelper();

        public static AdbHelper Instance
        {
            get { return instance; }
        }

        public Socket OpenAdbConnection()
        {
            return Open(AndroidDebugBridge.SocketAddress);
        }

        /// <summary>
        /// Binds the connection to the device: the requests that follow go to the device itself.
        /// </summary>
        public void SetDevice(Socket socket, IDevice device)
        {
            this.Request(socket, "host:transport:" + device.SerialNumber);
        }

        /// <summary>
        /// A request is its length as four hex digits followed by the text, e.g. "000Chost:version".
        /// </summary>
        public byte[] FormAdbRequest(string request)
        {
            return Encoding.UTF8.GetBytes(request.Length.ToString("X4") + request);
        }

        public void Write(Socket socket, byte[] data)
        {
            int sent = 0;
            while (sent < data.Length)
            {
                int count = socket.Send(data, sent, data.Length - sent, SocketFlags.None);
                if (count <= 0)
                {
                    throw new IOException("The adb connection was closed while writing.");
                }

                sent += count;
            }
        }

        /// <summary>
        /// A FAIL status is always followed by a hex length and a message; an OKAY one only when
        /// the request answers with text (readDiagString).
        /// </summary>
        public AdbResponse ReadAdbResponse(Socket socket, bool readDiagString)
        {
            var response = new AdbResponse();
            byte[] status = ReadExactly(socket, 4);
            response.IOSuccess = status != null;
            response.Okay = response.IOSuccess && Encoding.ASCII.GetString(status) == "OKAY";
            if (response.IOSuccess && (!response.Okay || readDiagString))
            {
                response.Message = ReadHexLengthString(socket);
            }

            return response;
        }

        /// <summary>
        /// Runs a shell command on the device and hands everything it prints to the receiver
        /// until the device closes the stream or isCancelled answers true.
        /// </summary>
        public void ExecuteRemoteCommand(IPEndPoint endPoint, string command, IDevice device, IShellOutputReceiver receiver, Func<bool> isCancelled)
        {
            using (var socket = Open(endPoint))
            {
                this.SetDevice(socket, device);
                this.Request(socket, "shell:" + command);

                socket.ReceiveTimeout = 1000;
                var buffer = new byte[16384];
                while (!isCancelled())
                {
                    int count;
                    try
                    {
                        count = socket.Receive(buffer);
                    }
                    catch (SocketException e) when (e.SocketErrorCode == SocketError.TimedOut || e.SocketErrorCode == SocketError.WouldBlock)
                    {
                        continue;
                    }

                    if (count <= 0)
                    {
                        break;
                    }

                    receiver.AddOutput(buffer, 0, count);
                }

                receiver.Flush();
            }
        }

        /// <summary>
        /// Sends an HTTP request over an open socket and returns either the header block (for an
        /// upgrade, where no body follows) or the body, read up to its Content-Length.
        /// </summary>
        public string SendHttpRequest(Socket socket, string request, bool readHeadersOnly)
        {
            this.Write(socket, Encoding.UTF8.GetBytes(request));

            var headerBytes = new MemoryStream();
            var one = new byte[1];
            while (!EndsWithBlankLine(headerBytes))
            {
                if (socket.Receive(one) <= 0)
                {
                    break;
                }

                headerBytes.WriteByte(one[0]);
            }

            string headers = Encoding.UTF8.GetString(headerBytes.ToArray());
            if (readHeadersOnly)
            {
                return headers;
            }

            var length = System.Text.RegularExpressions.Regex.Match(headers, @"Content-Length:\s*(\d+)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            if (!length.Success)
            {
                return ReadToEnd(socket);
            }

            byte[] body = ReadExactly(socket, int.Parse(length.Groups[1].Value));
            return body == null ? string.Empty : Encoding.UTF8.GetString(body);
        }

        /// <summary>
        /// Sends a request and throws with the server's message unless it answers OKAY.
        /// </summary>
        internal void Request(Socket socket, string request)
        {
            this.Write(socket, this.FormAdbRequest(request));
            var response = this.ReadAdbResponse(socket, false);
            if (!response.IOSuccess || !response.Okay)
            {
                throw new AdbException(string.Format("adb refused '{0}': {1}", request, response.Message ?? "no answer"));
            }
        }

        /// <summary>
        /// Sends a host request whose OKAY is followed by a hex-length text, and returns the text.
        /// </summary>
        internal string Query(string request)
        {
            using (var socket = this.OpenAdbConnection())
            {
                this.Request(socket, request);
                return ReadHexLengthString(socket);
            }
        }

        internal static Socket Open(IPEndPoint endPoint)
        {
            var socket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                socket.Connect(endPoint);
            }
            catch
            {
                socket.Dispose();
                throw;
            }

            return socket;
        }

        internal static string ReadHexLengthString(Socket socket)
        {
            byte[] lengthBytes = ReadExactly(socket, 4);
            if (lengthBytes == null)
            {
                return null;
            }

            int length = Convert.ToInt32(Encoding.ASCII.GetString(lengthBytes), 16);
            byte[] text = ReadExactly(socket, length);
            return text == null ? null : Encoding.UTF8.GetString(text);
        }

        /// <summary>
        /// Returns null when the connection closes before all bytes arrive.
        /// </summary>
        internal static byte[] ReadExactly(Socket socket, int length)
        {
            var data = new byte[length];
            int read = 0;
            while (read < length)
            {
                int count = socket.Receive(data, read, length - read, SocketFlags.None);
                if (count <= 0)
                {
                    return null;
                }

                read += count;
            }

            return data;
        }

        private static string ReadToEnd(Socket socket)
        {
            var result = new MemoryStream();
            var buffer = new byte[4096];
            int count;
            while ((count = socket.Receive(buffer)) > 0)
            {
                result.Write(buffer, 0, count);
            }

            return Encoding.UTF8.GetString(result.ToArray());
        }

        private static bool EndsWithBlankLine(MemoryStream stream)
        {
            if (stream.Length < 4)
            {
                return false;
            }

            byte[] data = stream.GetBuffer();
            long end = stream.Length;
            return data[end - 4] == '\r' && data[end - 3] == '\n' && data[end - 2] == '\r' && data[end - 1] == '\n';
        }
    }

    public class AdbException : IOException
    {
        public AdbException(string message)
            : base(message)
        {
        }
    }
}
