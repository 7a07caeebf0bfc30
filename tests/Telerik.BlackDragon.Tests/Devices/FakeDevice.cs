/*
 * Stands in for a device by mapping each device port to a loopback TCP listener. Serve must be
 * called for a port before ConnectAsync uses it, and each listener serves a single connection with
 * its handler on a background task. The static helpers read and write plists framed by a 4-byte
 * big-endian length, and the usbmux tests reuse ReadExactly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using CE.iPhone.PList;
using iMobileDeviceSharp.Discovery;
using iMobileDeviceSharp.Transport;

namespace Telerik.BlackDragon.Tests.Devices
{
    /// <summary>
    /// A device whose service ports are 127.0.0.1 listeners the test starts; each accepted connection is
    /// served by the handler registered for that device port.
    /// </summary>
    internal sealed class FakeDevice : IDevice, IDisposable
    {
        private readonly Dictionary<ushort, TcpListener> listeners = new Dictionary<ushort, TcpListener>();

        public void Serve(ushort devicePort, Action<Stream> handler)
        {
            // Port 0 lets the system pick a free port, and the listener's LocalEndpoint later
            // tells ConnectAsync where to connect.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            this.listeners[devicePort] = listener;
            Task.Run(() =>
            {
                // Only one connection is accepted, so a second connect to the same device port is
                // never handed to a handler; the client and stream are closed when the handler
                // returns.
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    handler(stream);
                }
            });
        }

        public async Task<IStreamConnection> ConnectAsync(ushort port)
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // The dictionary indexer throws KeyNotFoundException for a port that Serve never
            // registered.
            await Task.Factory.FromAsync(socket.BeginConnect, socket.EndConnect, this.listeners[port].LocalEndpoint, null);
            return new SocketConnection(socket);
        }

        public void Dispose()
        {
            foreach (var listener in this.listeners.Values)
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// Reads one length-prefixed (4 bytes, big-endian) plist; null when the client closed.
        /// </summary>
        public static PListDict ReadPList(Stream stream)
        {
            var header = ReadExactly(stream, 4);
            if (header == null)
            {
                return null;
            }
            // For example, header bytes 00 00 01 2C give a length of 300 after the network-to-host
            // conversion.
            var length = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(header, 0));
            return (PListDict)PListRoot.Load(new MemoryStream(ReadExactly(stream, length))).Root;
        }

        public static void WritePList(Stream stream, PListDict dictionary)
        {
            var payload = new MemoryStream();
            new PListRoot { Root = dictionary }.Save(payload, PListFormat.Xml);
            var header = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)payload.Length));
            stream.Write(header, 0, 4);
            stream.Write(payload.ToArray(), 0, (int)payload.Length);
        }

        public static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            var total = 0;
            while (total < count)
            {
                var read = stream.Read(buffer, total, count - total);
                // A read of zero means the stream ended before count bytes arrived, so the partial
                // data is dropped and null is returned. A count of zero returns an empty array
                // without reading.
                if (read <= 0)
                {
                    return null;
                }
                total += read;
            }
            return buffer;
        }
    }
}
