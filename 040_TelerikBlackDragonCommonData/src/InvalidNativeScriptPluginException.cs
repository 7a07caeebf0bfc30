/*
 * Exception for an invalid NativeScript plugin, marked with the HTTP service model's
 * MessageAsReason attribute. It also has a protected constructor used when the exception is
 * deserialized.
 */
using System;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data
{
  [Serializable]
  [MessageAsReason]
  public class InvalidNativeScriptPluginException : Exception
  {
    public InvalidNativeScriptPluginException()
    {
    }

    public InvalidNativeScriptPluginException(string errorMessage) : base(errorMessage)
    {
    }

    protected InvalidNativeScriptPluginException(System.Runtime.Serialization.SerializationInfo serializationInfo, System.Runtime.Serialization.StreamingContext streamingContext) : base(serializationInfo, streamingContext)
    {
    }
  }
}
