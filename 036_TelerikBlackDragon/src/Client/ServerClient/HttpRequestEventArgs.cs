/*
 * Event payloads for an HTTP exchange: one carries the request and its response, the derived one
 * adds the exception raised for it. The constructors set every value, and the properties cannot be
 * changed afterwards.
 */
using System;
using System.Net.Http;
 
namespace Telerik.BlackDragon.Client.ServerClient
{
    public class HttpRequestEventArgs : EventArgs
    {
        public HttpRequestMessage Request { get; private set; }

        public HttpResponseMessage Response { get; private set; }

        public HttpRequestEventArgs(HttpRequestMessage request, HttpResponseMessage response)
        {
            this.Request = request;
            this.Response = response;
        }
    }

    public class HttpRequestErrorEventArgs : HttpRequestEventArgs
    { 
        public Exception Error { get; private set; }

        public HttpRequestErrorEventArgs(HttpRequestMessage request, HttpResponseMessage response, Exception error)
            : base(request, response)
        {
            this.Error = error;
        }
    }
}
