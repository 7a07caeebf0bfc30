using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Net;
using System.Net.Http;
using Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Simulator.Services.ExecuteProcessors
{
    public class LocalFileUrlRequestProcessor : IRequestProcessor
    {
        [Import]
        public IFileSystemHelper FileSystemHelper
        {
            get;
            set;
        }

        [Import]
        public ICordovaFileObjectsUtils CordovaFileObjectsUtils
        {
            get;
            set;
        }

        public HttpResponseMessage HandleRequest(string requestUrl)
        {
            Stream stream;
            // NotImplemented is the status returned when this processor does not handle the URL.
            var response = new HttpResponseMessage(HttpStatusCode.NotImplemented);

            string url = requestUrl;
            if (this.TryGetLocalFileResourceStream(url, out stream))
            {
                response.StatusCode = HttpStatusCode.OK;
                response.Content = new StreamContent(stream);
            }

            return response;
        }

        private bool TryGetLocalFileResourceStream(string resourceName, out Stream stream)
        {
            stream = Stream.Null;
            Uri resourceUri = null;
            if (resourceName.StartsWith("file://"))
            {
                resourceUri = CordovaFileObjectsUtils.ReplaceSimulatedPathPrefixWithRealPath(resourceName);
            }
            else
            {
                // When parsing fails, resourceUri stays null and the existence check below rejects
                // it.
                Uri.TryCreate(resourceName, UriKind.RelativeOrAbsolute, out resourceUri);
            }

            if (resourceUri != null && File.Exists(resourceUri.LocalPath))
            {
                // A Stream.Null result from the helper counts as failure, so the response keeps
                // its NotImplemented status.
                stream = FileSystemHelper.TryOpenFileForReading(resourceUri.LocalPath, 10);
                return stream != Stream.Null;
            }

            return false;
        }
    }
}
