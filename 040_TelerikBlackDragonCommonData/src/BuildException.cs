/*
 * Exception raised as an HTTP error. The message-only constructor reports 500 Internal Server
 * Error, the fuller one defaults to 400 Bad Request, and the protected constructor supports the
 * Serializable attribute.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data
{
  [Serializable]
  public class BuildException : HttpWebException
  {
    public BuildException(string message)
      : base(message, statusCode: HttpStatusCode.InternalServerError)
    { }

    public BuildException(string message, Exception innerException = null, HttpStatusCode statusCode = HttpStatusCode.BadRequest)
      : base(message, innerException, statusCode)
    { }

    protected BuildException(SerializationInfo serializationInfo, StreamingContext streamingContext)
      : base(serializationInfo, streamingContext)
    { }
  }
}
