/*
 * Each test binds a Unix stream socket at a fresh temp path, points USBMUXD_SOCKET_ADDRESS at it
 * and lets the real UsbmuxDeviceListener connect. Meanwhile ServeListen, on a background task,
 * plays usbmuxd: it reads the Listen request, answers it, reports one attached device and waits
 * for the client to hang up. DeviceFound completes a TaskCompletionSource, and the test waits up
 * to ten seconds for it. The collection attribute keeps these tests from running alongside others
 * that touch process-wide state such as the environment variable.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using CE.iPhone.PList;
using iMobileDeviceSharp;
using iMobileDeviceSharp.Discovery.USB;
using Mono.Unix;
using Xunit;

namespace Telerik.BlackDragon.Tests.Devices
{
    /// <summary>
    /// iOS devices on USB as usbmuxd reports them, from a usbmuxd on a local socket that USBMUXD_SOCKET_ADDRESS names.
    /// </summary>
    [Collection("Process-wide state")]
    public class UsbmuxDeviceListenerTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance keeps the socket path unique; binding creates the file, so
        /// Dispose deletes it and clears the variable.
        /// </summary>
        private readonly string socketPath = Path.Combine(Path.GetTempPath(), "usbmuxd-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("USBMUXD_SOCKET_ADDRESS", null);
            File.Delete(this.socketPath);
        }

        [Fact]
        public async Task AListenAnsweredWithResultNumberZeroFindsTheAttachedDevice()
        {
            using (var usbmuxd = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.IP))
            {
                usbmuxd.Bind(new UnixEndPoint(this.socketPath));
                usbmuxd.Listen(1);
                // Bind and Listen come first, so the listener's connection is queued even if
                // Accept on the background task has not started yet.
                var request = Task.Run(() => ServeListen(usbmuxd.Accept()));
                Environment.SetEnvironmentVariable("USBMUXD_SOCKET_ADDRESS", "UNIX:" + this.socketPath);
                var found = new TaskCompletionSource<UsbmuxDevice>();

                using (var listener = new UsbmuxDeviceListener())
                {
                    // TrySetResult ignores any later DeviceFound, so only the first reported
                    // device counts.
                    listener.DeviceFound += device => found.TrySetResult(device);
                    await listener.StartListeningAsync();
                    // WhenAny returns found.Task only if a device was reported within ten seconds;
                    // otherwise the delay wins and the assertion fails.
                    Assert.Same(found.Task, await Task.WhenAny(found.Task, Task.Delay(10000)));
                }

                // ServeListen returns the request only after the client has closed the connection,
                // which is expected once the listener has been disposed above.
                Assert.Equal("Listen", (await request).GetValue<string>("MessageType"));
                Assert.Equal("f00d", found.Task.Result.SerialNumber);
                Assert.True(found.Task.Result.IsConnected);
            }
        }

        [Fact]
        public async Task AnAttachedMessageArrivingInTwoPiecesStillFindsTheDevice()
        {
            using (var usbmuxd = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.IP))
            {
                usbmuxd.Bind(new UnixEndPoint(this.socketPath));
                usbmuxd.Listen(1);
                var request = Task.Run(() => ServeListen(usbmuxd.Accept(), attachedInTwoPieces: true));
                Environment.SetEnvironmentVariable("USBMUXD_SOCKET_ADDRESS", "UNIX:" + this.socketPath);
                var found = new TaskCompletionSource<UsbmuxDevice>();

                using (var listener = new UsbmuxDeviceListener())
                {
                    listener.DeviceFound += device => found.TrySetResult(device);
                    await listener.StartListeningAsync();
                    Assert.Same(found.Task, await Task.WhenAny(found.Task, Task.Delay(10000)));
                }

                await request;
                Assert.Equal("f00d", found.Task.Result.SerialNumber);
            }
        }

        /// <summary>
        /// Answers the first request with a Result of Number 0, then tells of one attached device; returns the
        /// request once the client has closed.
        /// </summary>
        private static PListDict ServeListen(Socket client, bool attachedInTwoPieces = false)
        {
            using (var stream = new NetworkStream(client, true))
            {
                var header = FakeDevice.ReadExactly(stream, 16);
                // The header's first field is the message length including the 16 header bytes,
                // read in the machine's byte order; for example, 316 leaves 300 bytes of plist.
                var request = (PListDict)PListRoot.Load(new MemoryStream(FakeDevice.ReadExactly(stream, BitConverter.ToInt32(header, 0) - 16))).Root;
                Write(stream, new PListDict { { "MessageType", "Result" }, { "Number", new PListInteger(0) } });
                var properties = new PListDict { { "DeviceID", new PListInteger(7) }, { "ConnectionType", "USB" }, { "SerialNumber", "f00d" } };
                Write(stream, new PListDict { { "MessageType", "Attached" }, { "DeviceID", new PListInteger(7) }, { "Properties", properties } }, attachedInTwoPieces);
                // Blocks until the client sends a byte or closes, which keeps the connection open
                // while the listener handles the Attached message.
                stream.Read(new byte[1], 0, 1);
                return request;
            }
        }

        /// <summary>
        /// One usbmux plist message, in one write as usbmuxd sends it: its 16-byte header (length with the header,
        /// version 1, type 8, tag) and the XML; or in two writes a moment apart, as a large message may come.
        /// </summary>
        private static void Write(Stream stream, PListDict message, bool inTwoPieces = false)
        {
            var payload = new MemoryStream();
            new PListRoot { Root = message }.Save(payload, PListFormat.Xml);
            var frame = new MemoryStream();
            var writer = new BinaryWriter(frame);
            // For example, a 250-byte XML payload makes the length field 266; BinaryWriter writes
            // each field little-endian.
            writer.Write((uint)payload.Length + 16);
            writer.Write(1u);
            writer.Write(8u);
            writer.Write(0u);
            writer.Write(payload.ToArray());
            var bytes = frame.ToArray();
            // A 500-byte frame is sent as 250 bytes, a 200 ms pause, then the other 250, so the
            // listener has to wait for the rest of a message it has already begun reading.
            var first = inTwoPieces ? bytes.Length / 2 : bytes.Length;
            stream.Write(bytes, 0, first);
            if (inTwoPieces)
            {
                System.Threading.Thread.Sleep(200);
                stream.Write(bytes, first, bytes.Length - first);
            }
        }
    }
}
