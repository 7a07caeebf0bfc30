/*
 * HttpRequestException that keeps the status code and reason phrase of a failed response and
 * builds its message from them. For example, a 404 response with reason "Not Found" gives "Status
 * code not successful: (404) Not Found".
 */
using System.Net;
using System.Net.Http;

namespace Telerik.BlackDragon.Client.ServerClient
{
    public class HttpRequestExtendedException : HttpRequestException
    {
        private readonly HttpStatusCode statusCode;

        private readonly string reasonPhrase;

        public HttpStatusCode StatusCode
        {
            get
            {
                return this.statusCode;
            }
        }

        public string ReasonPhrase
        {
            get
            {
                return this.reasonPhrase;
            }
        }

        public HttpRequestExtendedException(HttpResponseMessage httpResponseMessage)
            : base(FormatErrorMessage(httpResponseMessage))
        {
            this.statusCode = httpResponseMessage.StatusCode;
            this.reasonPhrase = httpResponseMessage.ReasonPhrase;
        }

        /// <summary>
        /// Static so it can run in the base constructor call, before any fields are set.
        /// </summary>
        private static string FormatErrorMessage(HttpResponseMessage httpResponseMessage)
        {
            return string.Format("Status code not successful: ({0}) {1}",
                (int)httpResponseMessage.StatusCode, httpResponseMessage.ReasonPhrase);
        }
    }
}
