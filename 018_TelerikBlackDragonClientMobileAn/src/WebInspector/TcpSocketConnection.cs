/*
 * Exchanges text messages over a connected socket. Each message is framed by a "Content-Length:n"
 * header line, then a blank line, then n encoded bytes of body. The constructor immediately starts
 * a background read loop that parses headers, reads each body and raises MessageReceived; sends
 * also run on the thread pool. Background work goes through RunAsync, which turns any failure
 * other than ObjectDisposedException into a disconnect plus a Faulted event. Closed is raised only
 * from Dispose, and only when the socket was still connected; this includes the peer ending the
 * stream.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Mobile.Android.WebInspector
{
    internal class TcpSocketConnection : IConnection
    {
        private const string ContentHeader = "Content-Length";
        /// <summary>
        /// UTF-8 without a byte order mark, so no preamble bytes come before the header line.
        /// </summary>
        private static readonly Encoding defaultEncoding = new UTF8Encoding(false);

        private readonly Socket socket;
        private readonly Encoding encoding;

        public event EventHandler Closed;

        public event EventHandler<EventArgs<Exception>> Faulted;

        public event EventHandler<EventArgs<string>> MessageReceived;

        public bool IsConnected => this.socket.Connected;

        public TcpSocketConnection(Socket socket)
            : this(socket, defaultEncoding)
        {
        }

        public TcpSocketConnection(Socket socket, Encoding encoding)
        {
            Argument.MustNotBeNull(socket, "socket");
            Argument.MustNotBeNull(encoding, "encoding");

            this.socket = socket;
            this.encoding = encoding;
            // The read loop task is not awaited; its failures surface only through the Faulted
            // event.
            this.ReceiveAsync();
        }

        public void Dispose()
        {
            // Closed is raised only if the socket was connected before this call, so a second
            // Dispose raises nothing.
            if (this.TryDisconnect())
            {
                this.RaiseClosed();
            }
        }

        public Task SendAsync(string message)
        {
            return this.RunAsync(() => this.SendCore(message));
        }

        private void SendCore(string message)
        {
            // Sending on a disconnected socket is silently skipped, and the returned task
            // completes normally.
            if (this.IsConnected)
            {
                var packet = this.BuildPacket(message);
                this.socket.Send(packet);
            }
        }

        private byte[] BuildPacket(string message)
        {
            using (var buffer = new MemoryStream())
            {
                // The writer is disposed before ToArray so its buffered text is flushed into the
                // stream. MemoryStream.ToArray still works after the stream is closed.
                using (var writer = new StreamWriter(buffer, this.encoding))
                {
                    // Length is counted in encoded bytes, not characters: "hé" gives
                    // Content-Length:3 in UTF-8. On Windows, "hi" is framed as
                    // "Content-Length:2\r\n\r\nhi".
                    var byteCount = this.encoding.GetByteCount(message);

                    writer.WriteLine("{0}:{1}", ContentHeader, byteCount);
                    writer.WriteLine();
                    writer.Write(message);
                }

                return buffer.ToArray();
            }
        }

        private Task ReceiveAsync()
        {
            return this.RunAsync(this.ReceiveCore);
        }

        private void ReceiveCore()
        {
            using (var stream = new NetworkStream(this.socket))
            {
                using (var reader = new StreamReader(stream, this.encoding))
                {
                    while (this.IsConnected)
                    {
                        // A header block with no positive Content-Length has no body read, and the
                        // loop moves on to the next block.
                        var contentLength = this.ReceiveHeaders(reader);
                        if (contentLength > 0)
                        {
                            var message = this.ReceiveContent(reader, contentLength);
                            this.RaiseMessageReceived(message);
                        }
                    }
                }
            }
        }

        private int ReceiveHeaders(TextReader reader)
        {
            // Stays 0 when no Content-Length header is present or its value does not parse; if the
            // header repeats, the last one parsed wins.
            var length = 0;

            while (this.IsConnected)
            {
                var headerLine = reader.ReadLine();
                // A null line means the peer closed the stream, so the connection is closed.
                if (headerLine == null)
                {
                    this.Dispose();
                    break;
                }

                // A blank line ends the header block.
                if (string.IsNullOrEmpty(headerLine))
                {
                    break;
                }

                // A line must split into exactly two parts. "Content-Length: 12" yields 12,
                // because int.TryParse accepts surrounding whitespace by default.
                var data = headerLine.Split(':');
                if (data.Length == 2)
                {
                    var header = data.First();
                    if (header.EqualsOrdinalIgnoreCase(ContentHeader))
                    {
                        var value = data.Last();
                        int.TryParse(value, out length);
                    }
                }
            }

            return length;
        }

        private string ReceiveContent(TextReader reader, int length)
        {
            // Characters are read one at a time and re-encoded into the buffer until its byte
            // count reaches the declared length. For length 3 and body "aé", 'a' adds 1 byte and
            // 'é' adds 2, then reading stops.
            using (var buffer = new MemoryStream(length))
            {
                using (var writer = new StreamWriter(buffer, this.encoding))
                {
                    writer.AutoFlush = true; // NOTE: required as read count does not flush disposed writer

                    while (buffer.Length < length)
                    {
                        var charactersRead = reader.Read();
                        // If the stream ends early, the bytes gathered so far are returned as a
                        // shorter message.
                        if (charactersRead < 0)
                        {
                            break;
                        }

                        writer.Write((char)charactersRead);
                    }
                }

                var bytes = buffer.ToArray();
                var message = this.encoding.GetString(bytes);
                return message;
            }
        }

        private Task RunAsync(Action action)
        {
            return Task.Run(() =>
                                {
                                    try
                                    {
                                        action();
                                    }
                                    catch (ObjectDisposedException)
                                    {
                                        // NOTE: expected if disconnection raced action execution - ignore
                                    }
                                    catch (Exception exception)
                                    {
                                        // An unexpected exception closes the socket before Faulted
                                        // is raised, so handlers see a disconnected connection.
                                        this.TryDisconnect();
                                        this.RaiseFaulted(exception);
                                    }
                                });
        }

        private bool TryDisconnect()
        {
            var wasConnected = this.IsConnected;
            // The socket is disposed even if it was already disconnected; the return value reports
            // only the state before this call.
            this.socket.Dispose();

            return wasConnected;
        }

        private void RaiseMessageReceived(string message)
        {
            EventHelper.RaiseEvent(this, this.MessageReceived, () => new EventArgs<string>(message));
        }

        private void RaiseFaulted(Exception exception)
        {
            EventHelper.RaiseEvent(this, this.Faulted, () => new EventArgs<Exception>(exception));
        }

        private void RaiseClosed()
        {
            EventHelper.RaiseEvent(this, this.Closed);
        }
    }
}
