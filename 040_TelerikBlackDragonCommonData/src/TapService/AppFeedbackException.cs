using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Common.Data.TapService
{
    /// <summary>
    /// Exception thrown from AppFeedback HTTP API.
    /// </summary>
    [Serializable]
    public class AppFeedbackException : TapServiceException
    {
        /// <summary>
        /// Default constructor for the exception.
        /// </summary>
        public AppFeedbackException()
        {

        }

        /// <summary>
        /// Parameterized constructor for the exception that accepts message describing the problem.
        /// </summary>
        /// <param name="message">The message describes the cause of the exception.</param>
        public AppFeedbackException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Parameterized constructor for the exception that accepts message describing the problem and an Error Code identifying the specific error from the service.
        /// </summary>
        /// <param name="message">The message describes the cause of the exception.</param>
        /// <param name="errorCode">An <see cref="string">Error Code</see> that identifies the specific error from the service.</param>
        public AppFeedbackException(string message, string errorCode)
            : base(message, errorCode)
        {
        }

        /// <summary>
        /// Creates an exception from the JSON error returned by the AppFeedback HTTP API.
        /// </summary>
        /// <param name="json">Information about exception being thrown.</param>
        /// <returns>A <see cref="AppFeedbackException"/> object constructed from the json returned from the an AppFeedback HTTP API call.</returns>
        public static AppFeedbackException FromJson(string json)
        {
            // Expects top-level "message" and "code" properties. Any parse or binding failure
            // falls back to using the raw reply as the message, with no error code.
            try
            {
                dynamic deserialized = JsonConvert.DeserializeObject(json);

                // If the fields are missing the result is null, not the fallback, since reading a
                // missing member of a parsed object does not throw.
                string message = deserialized.message;
                string errorCode = deserialized.code;

                return new AppFeedbackException(message, errorCode);
            }
            catch
            {
                // The reply text itself is preserved for diagnosis.
                return new AppFeedbackException(json);
            }
        }

        /// <summary>
        /// Serialize message on server si that it can be thrown on an request.
        /// </summary>
        /// <param name="serializationInfo">Information about exception being thrown.</param>
        /// <param name="streamingContext">Serialized stream, from server, that can be read on the client.</param>
        protected AppFeedbackException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {

        }
    }
}
