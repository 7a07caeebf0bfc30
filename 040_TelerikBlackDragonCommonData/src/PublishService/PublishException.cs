/*
 * Base exception for publishing errors, marked serializable. Its protected constructor lets the
 * runtime rebuild it, and its subclasses, from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data.PublishService
{
    [Serializable]
    public class PublishException : Exception
    {
        public PublishException()
        {
        }

        public PublishException(string message) : base(message)
        {
        }

        protected PublishException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        {
        }
    }
}
