/*
 * Exception whose message is built from a service name. For example, "Storage" yields "No Storage
 * integration client found". The class is serializable and marked MessageAsReason.
 */
namespace Telerik.BlackDragon.Common.Data.TapService
{
    using ServiceModel.Http;
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    [MessageAsReason]
    public class TapServiceIntegrationClientNotFoundException : Exception
    {
        public TapServiceIntegrationClientNotFoundException(string serviceName)
            : base($"No {serviceName} integration client found")
        {
        }

        protected TapServiceIntegrationClientNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
