/*
 * Abstract event data for an intercepted resource request. It exposes the requested URL and lets a
 * handler answer with a stream and a MIME type.
 */
namespace Telerik.BlackDragon.Client.UI
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;

    public abstract class RequestResourceEventArgs : EventArgs
    {
        public abstract string Url { get; }

        /// <summary>
        /// The next two overloads add a status text and status code, then response headers as well.
        /// </summary>
        public abstract void RespondWith(Stream stream, string mimeType);

        public abstract void RespondWith(Stream stream, string mimeType, string statusText, HttpStatusCode statusCode);

        public abstract void RespondWith(Stream stream, string mimeType, string statusText, HttpStatusCode statusCode, IDictionary<string, string> responseHeaders);
    }
}
