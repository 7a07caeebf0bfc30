/*
 * Serializable exception raised when an archive's uncompressed size is too large. The
 * MessageAsReason attribute marks it for the HTTP layer, and the protected constructor rebuilds it
 * during deserialization.
 */
namespace Telerik.BlackDragon.Common.Data.ServerProjectService
{
    using System;
    using System.Runtime.Serialization;
    using Telerik.BlackDragon.Common.ServiceModel.Http;

    [Serializable]
    [MessageAsReason]
    public class UncompressedArchiveSizeTooLargeException : Exception
    {
        public UncompressedArchiveSizeTooLargeException(string message)
            : base(message)
        {
        }

        protected UncompressedArchiveSizeTooLargeException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
