namespace Telerik.BlackDragon.Common.Data.TapService
{
    using System;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    [Serializable]
    public class TapException : TapServiceException
    {
        public TapException()
        {
        }

        public TapException(string message)
            : base(message)
        {
        }

        public TapException(string message, string errorCode)
            : base(message, errorCode)
        {
        }

        /// <summary>
        /// Always returns an exception. Non-JSON input or a mismatched shape falls back to the raw
        /// text as the message.
        /// </summary>
        public static TapException FromJson(string json)
        {
            try
            {
                // Parse [{"Message":"Account is not active","ErrorCode":"-30011"}] which is What TAP returns.
                dynamic item = JsonConvert.DeserializeObject(json);
                if (item is JArray)
                {
                    item = item[0];
                }

                // Reads Message and ErrorCode from a single object, or from the first element
                // of the commented array form.
                string message = item.Message;
                string errorCode = item.ErrorCode;
                return new TapException(message, errorCode);
            }
            catch
            {
                return new TapException(json);
            }
        }

        protected TapException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
