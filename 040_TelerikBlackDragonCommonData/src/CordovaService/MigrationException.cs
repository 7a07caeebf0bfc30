/*
 * Serializable exception for a failed migration that carries the MessageAsReason attribute; the
 * protected constructor rebuilds it when it is deserialized.
 */
using System;
using System.Runtime.Serialization;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data.CordovaService
{
    [Serializable]
    [MessageAsReason]
    public class MigrationException : Exception
    {
        public MigrationException()
        {
        }

        public MigrationException(string errorMessage)
            : base(errorMessage)
        {
        }

        protected MigrationException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
