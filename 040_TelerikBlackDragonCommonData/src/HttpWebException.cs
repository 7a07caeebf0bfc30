/*
 * Exception carrying an HTTP status code, which defaults to 500 InternalServerError when none is
 * given. StatusCode has a private setter, so only the constructors set it.
 */
using System;
using System.Net;
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data
{
    [Serializable]
    public class HttpWebException : Exception
    {
        public HttpWebException()
        {
            this.StatusCode = HttpStatusCode.InternalServerError;
        }

        /// <summary>
        /// Message and inner exception go to the base Exception; the status code is stored
        /// separately.
        /// </summary>
        public HttpWebException(string message, Exception innerException = null, HttpStatusCode statusCode = HttpStatusCode.InternalServerError)
            : base(message, innerException)
        {
            this.StatusCode = statusCode;
        }

        protected HttpWebException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }

        public HttpStatusCode StatusCode { get; private set; }
    }
}
