using System;
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data.TapService
{
    /// <summary>
    /// Exception encapsulating error information returned by Analytics HTTP Endpoint.
    /// </summary>
    public class TapServiceException : Exception
    {
        /// <summary>
        /// Key for ErrorCode in SerializationInfo. GetObjectData and the serialization constructor
        /// must both use this same key, or the code is lost.
        /// </summary>
        const string ErrorCodePropertyName = "TapServiceExceptionBase.ErrorCode";

        /// <summary>
        /// Represents every specific error code thrown by the Analytics service.
        /// </summary>
        public string ErrorCode
        {
            // ErrorCode is set only through the constructors, so it is null unless one of them
            // supplies it.
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TapServiceException"/> class.
        /// </summary>
        public TapServiceException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TapServiceException"/> class with a specified message, that describes the event.
        /// </summary>
        /// <param name="message">A message describing the event.</param>
        public TapServiceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TapServiceException"/> class with a specified message, that describes the event and an error code, that appeared.
        /// </summary>
        /// <param name="message">A message describing the event.</param>
        /// <param name="errorCode">An Error Code describing what went wrong.</param>
        public TapServiceException(string message, string errorCode)
            : base(message)
        {
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// Serialize message on server si that it can be thrown on an request.
        /// </summary>
        /// <param name="serializationInfo">Information about exception being thrown.</param>
        /// <param name="streamingContext">Serialized stream, from server, that can be read on the client.</param>
        protected TapServiceException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
            // Reads back the value that GetObjectData stored under the same key.
            this.ErrorCode = serializationInfo.GetString(ErrorCodePropertyName);
        }

        /// <summary>
        /// Sets the <see cref="SerializationInfo"/> with information about the exception.
        /// </summary>
        /// <param name="serializationInfo">Information about exception being thrown.</param>
        /// <param name="streamingContext">Serialized stream, from server, that can be read on the client.</param>
        public override void GetObjectData(SerializationInfo serializationInfo, StreamingContext streamingContext)
        {
            // Base data is written first so that message and stack trace are kept alongside the
            // code.
            base.GetObjectData(serializationInfo, streamingContext);
            serializationInfo.AddValue(ErrorCodePropertyName, this.ErrorCode);
        }
    }
}
