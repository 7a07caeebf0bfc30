using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Common.Data.TapService
{
    /// <summary>
    /// Exception thrown from Analytics HTTP API.
    /// </summary>
    [Serializable]
    public class AnalyticsException : TapServiceException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsException"/> class.
        /// </summary>
        public AnalyticsException()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsException"/> class that specifies an error message.
        /// </summary>
        /// <param name="message">The message that indicates the reason why the exception was thrown.</param>
        public AnalyticsException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsException"/> class that specifies a reason and an error code that beased the exception.
        /// </summary>
        /// <param name="message">The message that indicates the reason why the exception was thrown.</param>
        /// <param name="errorCode">An error code, that identifies what went wrong on the service.</param>
        public AnalyticsException(string message, string errorCode)
            : base(message, errorCode)
        {
        }

        /// <summary>
        /// Creates an exception from the JSON error returned by the Analytics HTTP API.
        /// </summary>
        /// <param name="json">Information about exception being thrown.</param>
        /// <returns>A <see cref="AnalyticsException"/> object constructed from the message and the error code returned by Analytics.</returns>
        public static AnalyticsException FromJson(string json)
        {
            // Expects {"ResponseStatus":{"Message":...,"ErrorCode":...}}. Any failure, such as
            // invalid JSON or a missing ResponseStatus, is caught. The raw text then becomes the
            // message, and no error code is set.
            try
            {
                dynamic deserialized = JsonConvert.DeserializeObject(json);

                // If the property exists but its fields are absent, message and code become null
                // rather than falling back.
                string message = deserialized.ResponseStatus.Message;
                string errorCode = deserialized.ResponseStatus.ErrorCode;

                return new AnalyticsException(message, errorCode);
            }
            catch
            {
                // Keeps the service's reply readable even when it is not in the expected shape.
                return new AnalyticsException(json);
            }
        }

        /// <summary>
        /// Deserialize message on client si that it can be read.
        /// </summary>
        /// <param name="serializationInfo">Information about exception being thrown.</param>
        /// <param name="streamingContext">Serialized stream, from server, that can be read on the client.</param>
        protected AnalyticsException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
