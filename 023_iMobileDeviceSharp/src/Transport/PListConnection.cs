/*
 * Sends and receives plist dictionaries inside length-prefixed frames. Outgoing data is written in
 * the format chosen at construction, which is binary unless another is given, and each incoming
 * payload is read with PListRoot.Load.
 */
using CE.iPhone.PList.Extensions;
using CE.iPhone.PList;
using System.IO;

namespace iMobileDeviceSharp.Transport
{
    internal class PListConnection : LengthPrefixedConnectionBase<PListDict>
    {
        public PListFormat PListFormat { get; private set; }

        public PListConnection(IStreamConnection innerConnection, PListFormat plistFormat = PListFormat.Binary)
            : base(innerConnection)
        {
            PListFormat = plistFormat;
        }

        protected override void StoreData(PListDict data, Stream stream)
        {
            var plistRoot = new PListRoot() { Root = data };
            plistRoot.Save(stream, PListFormat);
        }

        protected override PListDict RetrieveData(Stream stream)
        {
            var plistRoot = PListRoot.Load(stream);
            // A root that is not a dictionary yields null rather than an exception.
            return plistRoot.Root as PListDict;
        }
    }
}
