/*
 * Serializable exception with a fixed message for a PKCS#12 store that cannot be opened; it
 * carries MessageAsReason, and the protected constructor supports deserialization.
 */
using System;
using System.Runtime.Serialization;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data.IdentityStoreService
{
    [Serializable]
    [MessageAsReason]
    public class InvalidPkcs12StoreException : Exception
    {
        public InvalidPkcs12StoreException()
            : base("Could not open the provided PKCS#12 store.")
        {
        }

        protected InvalidPkcs12StoreException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
