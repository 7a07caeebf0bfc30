/*
 * A serializable exception with only the standard constructors; the protected one restores its
 * state through the base Exception when an instance is deserialized.
 */
using System;
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.ServiceModel.Http.Duplex
{
    [Serializable]
    public class PaymentRequiredException : Exception
    {
        public PaymentRequiredException()
        {
        }

        public PaymentRequiredException(string message)
            : base(message)
        {
        }

        protected PaymentRequiredException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
