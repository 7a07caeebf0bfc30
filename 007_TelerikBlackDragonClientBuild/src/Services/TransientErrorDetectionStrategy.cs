using System;
using System.Linq;
using System.Net;
using Microsoft.Practices.TransientFaultHandling;
using Telerik.BlackDragon.Client.ServerClient;

namespace Telerik.BlackDragon.Client.Build.Services
{
    /// <summary>
    /// Only HTTP failures carrying one of the four status codes below are retried; network errors
    /// and any other exception type fail at once.
    /// </summary>
    public class TransientErrorDetectionStrategy : ITransientErrorDetectionStrategy
    {
        // Clients should retry after receiving these connection failures:

        // 500   (Internal Server Error)        - The server encountered an unexpected condition, 
        //                                        which prevented it from fulfilling the request.
        // 502   (Bad Gateway)                  - The server encountered a temporary error, 
        //                                        and could not complete your request.
        // 503   (Service Unavailable)          - Temporary overloading or maintenance. 
        //                                        This is a temporary condition that will be  alleviated later.
        // 504   (Gateway timeout)              - This is a more specific indication that a timeout has occurred.
        //
        private static readonly HttpStatusCode[] transientExceptionsStatusCodes = new[]
            {
                HttpStatusCode.BadGateway,
                HttpStatusCode.InternalServerError,
                HttpStatusCode.ServiceUnavailable,
                HttpStatusCode.GatewayTimeout
            };

        public bool IsTransient(Exception exception)
        {
            // Any other exception type, including a null one, is treated as permanent.
            var extendedRequestException = exception as HttpRequestExtendedException;

            if (extendedRequestException != null &&
                transientExceptionsStatusCodes.Contains(extendedRequestException.StatusCode))
            {
                return true;
            }

            return false;
        }
    }
}
