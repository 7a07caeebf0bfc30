/*
 * Drives the AFC client against a fake device peer that parses each request's 40-byte header and
 * payload, logs it as operation:path and answers with a reply chosen by the test. Each test then
 * compares the logged requests with what the client call should have sent. In this way both the
 * replies the client accepts and the exact requests it issues are checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using iMobileDeviceSharp.Afc;
using Xunit;

namespace Telerik.BlackDragon.Tests.Devices
{
    public class AfcClientTests
    {
        /// <summary>
        /// The port Serve listens on and ConnectAsync opens in each test.
        /// </summary>
        private const ushort AfcPort = 49300;

        /// <summary>
        /// An AFC peer: for each 40-byte-header request it records the operation and path and answers with
        /// the (operation, payload) the reply function gives.
        /// </summary>
        private static void ServeAfc(FakeDevice device, List<string> requests, Func<long, string, Tuple<long, byte[]>> reply)
        {
            device.Serve(AfcPort, stream =>
            {
                byte[] header;
                // A null from ReadExactly ends the loop and with it the serving.
                while ((header = FakeDevice.ReadExactly(stream, 40)) != null)
                {
                    Assert.Equal("CFA6LPAA", Encoding.ASCII.GetString(header, 0, 8));
                    // The 8 bytes at offset 8 give the whole packet length, header included, so
                    // the payload is that length minus 40; the operation sits at offset 32.
                    var payload = FakeDevice.ReadExactly(stream, (int)(BitConverter.ToInt64(header, 8) - 40));
                    var operation = BitConverter.ToInt64(header, 32);
                    // A file open carries an 8-byte mode before the path; file operations carry the handle.
                    var path = operation == 13 ? BitConverter.ToInt64(payload, 0) + " " + Encoding.UTF8.GetString(payload, 8, payload.Length - 8).TrimEnd('\0')
                        : operation >= 15 && operation <= 20 ? BitConverter.ToInt64(payload, 0) + " " + Encoding.UTF8.GetString(payload, 8, payload.Length - 8)
                        : Encoding.UTF8.GetString(payload).TrimEnd('\0');
                    // Entries read as the tests expect them: 13:3 PublicStaging/app.ipa for an
                    // open, 16:7 package bytes for a handle with its data, and 10:/Documents/www
                    // for a plain path; opens and plain paths lose trailing NULs, while handle
                    // operations keep their data untrimmed.
                    lock (requests) { requests.Add(operation + ":" + path); }

                    var answer = reply(operation, path);
                    var response = new MemoryStream();
                    var writer = new BinaryWriter(response);
                    writer.Write(Encoding.ASCII.GetBytes("CFA6LPAA"));
                    // Both length fields carry the whole reply size, 40 plus the payload, so an
                    // 8-byte status gives 48.
                    writer.Write(40L + answer.Item2.Length);
                    writer.Write(40L + answer.Item2.Length);
                    // The request's 8 bytes at offset 24 are copied back unchanged into the reply.
                    writer.Write(BitConverter.ToInt64(header, 24));
                    // The reply's operation comes from the test's function, for example 1 for a
                    // status or 14 for an open's handle.
                    writer.Write(answer.Item1);
                    writer.Write(answer.Item2);
                    stream.Write(response.ToArray(), 0, (int)response.Length);
                }
            });
        }

        private static Tuple<long, byte[]> Status(long code)
        {
            // A status reply carries operation 1 with the code as 8 bytes; in these tests 0 lets a
            // call succeed, 8 makes PathExistsAsync return false and 10 becomes an AfcException
            // with PermDenied.
            return Tuple.Create(1L, BitConverter.GetBytes(code));
        }

        [Fact]
        public async Task ListsADirectoryAndReadsFileInfo()
        {
            var requests = new List<string>();
            using (var device = new FakeDevice())
            {
                // Operation 3, the listing, gets NUL-separated names, and every other request gets
                // NUL-separated key and value pairs giving size 42 and kind S_IFDIR; both come
                // back as operation 2.
                ServeAfc(device, requests, (operation, path) =>
                    operation == 3 ? Tuple.Create(2L, Encoding.UTF8.GetBytes(".\0..\0www\0index.html\0"))
                    : Tuple.Create(2L, Encoding.UTF8.GetBytes("st_size\0" + "42\0st_ifmt\0S_IFDIR\0")));

                using (var afc = new AfcClient(await device.ConnectAsync(AfcPort)))
                {
                    // The dot entries come back as listed, so the client does not filter them out.
                    Assert.Equal(new[] { ".", "..", "www", "index.html" }, await afc.GetDirectoryContentsAsync("/Documents"));
                    var stat = await afc.GetFileInfoAsync("/Documents/www");
                    Assert.Equal(42, stat.Size);
                    Assert.Equal(AfcFileKind.Directory, stat.Kind);
                }
            }

            // Each call sends exactly one request, with its path.
            Assert.Equal(new[] { "3:/Documents", "10:/Documents/www" }, requests);
        }

        [Fact]
        public async Task StatusRepliesMapToExistenceAndErrors()
        {
            var requests = new List<string>();
            using (var device = new FakeDevice())
            {
                ServeAfc(device, requests, (operation, path) =>
                    path == "/missing" ? Status(8)
                    : path == "/private" ? Status(10)
                    : Status(0));

                using (var afc = new AfcClient(await device.ConnectAsync(AfcPort)))
                {
                    // Status 8 turns into false rather than an exception, while status 10 below
                    // throws with its code.
                    Assert.False(await afc.PathExistsAsync("/missing"));
                    var denied = await Assert.ThrowsAsync<AfcException>(() => afc.PathExistsAsync("/private"));
                    Assert.Equal(AfcErrorCode.PermDenied, denied.ErrorCode);
                    await afc.CreateDirectoryAsync("/PublicStaging");
                }
            }

            // CreateDirectoryAsync sends one request with operation 9 and the path.
            Assert.Equal("9:/PublicStaging", requests.Last());
        }

        [Fact]
        public async Task UploadsANewFileThroughAWriteOnlyStream()
        {
            var requests = new List<string>();
            using (var device = new FakeDevice())
            {
                // A stat request would hear that the path is missing, the open gets handle 7 back
                // as operation 14, and the other requests get status 0.
                ServeAfc(device, requests, (operation, path) =>
                    operation == 10 ? Status(8)
                    : operation == 13 ? Tuple.Create(14L, BitConverter.GetBytes(7L))
                    : Status(0));

                using (var afc = new AfcClient(await device.ConnectAsync(AfcPort)))
                using (var local = new MemoryStream(Encoding.ASCII.GetBytes("package bytes")))
                {
                    await afc.WriteFileAsync("PublicStaging/app.ipa", local);
                }
            }

            // The file is opened with mode 3, all 13 bytes of the local stream go out in one
            // request with handle 7, and a last request carries handle 7 with no data.
            Assert.Equal(new[] { "13:3 PublicStaging/app.ipa", "16:7 package bytes", "20:7 " }, requests);
        }

        [Fact]
        public async Task ReadsAFileThroughAReadOnlyOpen()
        {
            var requests = new List<string>();
            using (var device = new FakeDevice())
            {
                // The stat reports a 5-byte regular file, the open gets handle 7, and operation 15
                // gets back the five bytes notes.
                ServeAfc(device, requests, (operation, path) =>
                    operation == 10 ? Tuple.Create(2L, Encoding.UTF8.GetBytes("st_size\0" + "5\0st_ifmt\0S_IFREG\0"))
                    : operation == 13 ? Tuple.Create(14L, BitConverter.GetBytes(7L))
                    : operation == 15 ? Tuple.Create(2L, Encoding.ASCII.GetBytes("notes"))
                    : Status(0));

                using (var afc = new AfcClient(await device.ConnectAsync(AfcPort)))
                using (var file = await afc.ReadFileAsync("Documents/notes.txt"))
                {
                    Assert.Equal("notes", Encoding.ASCII.GetString(file.ToArray()));
                }
            }

            // Mode 1 opens the file read-only, so a file the app may not write can still be read.
            Assert.Equal("13:1 Documents/notes.txt", requests[1]);
        }

        [Fact]
        public async Task SeekingAndResizingAnOpenFileSendASeekFromTheStartAndASetSize()
        {
            var requests = new List<string>();
            using (var device = new FakeDevice())
            {
                // The stat reports 9 bytes, so a length of 3 can only come from the SetLength
                // call.
                ServeAfc(device, requests, (operation, path) =>
                    operation == 10 ? Tuple.Create(2L, Encoding.UTF8.GetBytes("st_size\0" + "9\0st_ifmt\0S_IFREG\0"))
                    : operation == 13 ? Tuple.Create(14L, BitConverter.GetBytes(7L))
                    : Status(0));

                using (var afc = new AfcClient(await device.ConnectAsync(AfcPort)))
                using (var file = await afc.OpenFileAsync("Documents/notes.txt", FileAccess.ReadWrite))
                {
                    // Setting Position sends one request that carries 0 and then 5 after handle 7.
                    file.Position = 5;
                    file.SetLength(3);
                    // The length reads 3 with no further request to the fake, which would still
                    // report 9; the three requests checked below show that no stat was sent.
                    Assert.Equal(3, file.Length);
                }
            }

            // The size request is not a file operation to the fake, so its whole payload (handle, size) is the path.
            // The payloads are binary, so they are compared as character codes.
            Func<long[], string> packed = values => Encoding.UTF8.GetString(values.SelectMany(BitConverter.GetBytes).ToArray());
            // Comparing lists of character codes keeps NUL and control bytes readable when the
            // assertion fails; each byte below 128 decodes to one character with the same code.
            Func<string, string> codes = text => string.Join(",", text.Select(c => (int)c));
            // Skip(2) drops the two requests before the seek; packed({7, 3}) is 7 and 3, each
            // followed by seven zero bytes, and the trim matches the fake's own, leaving the codes
            // 7,0,0,0,0,0,0,0,3.
            Assert.Equal(new[] { "17:7 " + packed(new[] { 0L, 5L }), "21:" + packed(new[] { 7L, 3L }).TrimEnd('\0'), "20:7 " }.Select(codes), requests.Skip(2).Select(codes));
        }
    }
}
