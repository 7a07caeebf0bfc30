/*
 * Derives from PublishException, so handlers that catch PublishException also catch it. Every
 * constructor, including the protected one used to rebuild it from serialized data, only passes
 * through to the base.
 */
using System;
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data.PublishService
{
    [Serializable]
    public class NotAuthorizedException : PublishException
    {
        public NotAuthorizedException()
        {
        }

        public NotAuthorizedException(string errorMessage)
            : base(errorMessage)
        { }

        protected NotAuthorizedException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        { }
    }
}
