/*
 * HTTP-level exception for producer service failures; the public constructor sets status 409
 * Conflict and passes null as the base's second argument.
 */
using System;
using System.Net;
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data.ITMSTransporterService
{
    [Serializable]
    public class ITunesProducerServiceException : HttpWebException
    {
        public ITunesProducerServiceException(string errorMessage)
            : base(errorMessage, null, HttpStatusCode.Conflict)
        {
        }

        protected ITunesProducerServiceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
