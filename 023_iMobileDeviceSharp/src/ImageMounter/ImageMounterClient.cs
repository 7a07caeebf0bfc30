/*
 * Sends mobile image mounter commands over an XML plist connection, each as a dictionary keyed by
 * Command. Lookup and mount each send one dictionary and return the next reply dictionary. Hangup
 * only writes its command. Disposing the client disposes the plist connection it created.
 */
using System;
using System.Threading.Tasks;

using CE.iPhone.PList;

using iMobileDeviceSharp.Transport;

namespace iMobileDeviceSharp.ImageMounter
{
    public class ImageMounterClient : IDisposable
    {
        private readonly PListConnection connection;

        public ImageMounterClient(IStreamConnection innerConnection)
        {
            // XML format is requested here, while HouseArrestClient builds its PListConnection
            // with the default format.
            this.connection = new PListConnection(innerConnection, PListFormat.Xml);
        }

        public Task<PListDict> LookupImageAsync(string imageType)
        {
            var command = new PListDict
            {
                { "Command", new PListString("LookupImage") },
                { "ImageType", new PListString(imageType) }
            };

            return this.connection.SendAndReceiveAsync(command);
        }

        public Task<PListDict> MountImageAsync(string imagePath, byte[] imageSignature, string imageType)
        {
            var command = new PListDict
            {
                { "Command", new PListString("MountImage") },
                { "ImagePath", new PListString(imagePath) },
                { "ImageSignature", new PListData(imageSignature) },
                { "ImageType", new PListString(imageType) }
            };

            return this.connection.SendAndReceiveAsync(command);
        }

        public Task HangupAsync()
        {
            var command = new PListDict
            {
                { "Command", new PListString("Hangup") }
            };

            // Only SendAsync is used, so the returned task completes once the command is written
            // and no reply is read.
            return this.connection.SendAsync(command);
        }

        public void Dispose()
        {
            this.connection.Dispose();
        }
    }
}
