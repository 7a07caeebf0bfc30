/*
 * Lets a subscriber answer a request for a URL with its own response. The URL is fixed at
 * construction. RespondWith stores the stream, MIME type, status and headers and sets CanProcess,
 * and the internal getters let the browser control copy them into an HTTP response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Welmelin.CefGlue.WPF
{
    public class RequestResourceEventArgs : EventArgs
    {
        private readonly string url;
        private string mimeType;
        private string statusText;
        private HttpStatusCode statusCode;
        private IDictionary<string, string> headers;
        private Stream stream;

        internal string MimeType
        {
            get { return this.mimeType; }
        }

        internal string StatusText
        {
            get { return this.statusText; }
        }

        internal HttpStatusCode StatusCode
        {
            get { return this.statusCode; }
        }

        internal Stream Stream
        {
            get { return this.stream; }
        }

        internal IDictionary<string, string> Headers
        {
            get { return this.headers; }
        }

        internal bool CanProcess { get; private set; }

        public string Url
        {
            get { return this.url; }
        }

        public RequestResourceEventArgs(string url)
        {
            this.url = url;
        }

        /// <summary>
        /// Until this is called, CanProcess stays false and no response is built from these values.
        /// The header dictionary is enumerated later, so it must not be null. A second call
        /// replaces every value.
        /// </summary>
        public void RespondWith(Stream stream, string mimeType, string statusText, HttpStatusCode statusCode, IDictionary<string, string> responseHeaders)
        {
            this.stream = stream;
            this.mimeType = mimeType;
            this.statusText = statusText;
            this.statusCode = statusCode;
            this.headers = responseHeaders;
            this.CanProcess = true;
        }
    }
}
