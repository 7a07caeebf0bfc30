/*
 * Carries strings as UTF-16 little-endian text inside length-prefixed frames, so a frame holds two
 * bytes per UTF-16 code unit and GetBytes writes no byte-order mark.
 */
using System.Text;
using CE.iPhone.PList.Extensions;
using CE.iPhone.PList;
using System.IO;

namespace iMobileDeviceSharp.Transport
{
    public class RemoteDebuggingConnection : LengthPrefixedConnectionBase<string>
    {
        public RemoteDebuggingConnection(IStreamConnection innerConnection)
            : base(innerConnection)
        {
        }

        protected override void StoreData(string data, Stream stream)
        {
            var bytes = Encoding.Unicode.GetBytes(data);
            stream.Write(bytes, 0, bytes.Length);
        }

        protected override string RetrieveData(Stream stream)
        {
            // Disposing the reader also disposes the in-memory payload stream.
            using (var reader = new StreamReader(stream, Encoding.Unicode))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
