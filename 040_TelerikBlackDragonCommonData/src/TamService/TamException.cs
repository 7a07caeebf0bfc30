namespace Telerik.BlackDragon.Common.Data.TamService
{
    using System;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    [Serializable]
    public class TamException : Exception
    {
        public TamException()
        {
        }

        public TamException(string message)
            : base(message)
        {
        }

        protected TamException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }

        /// <summary>
        /// Always returns an exception and never throws. Any parse failure falls back to using the
        /// raw text as the message.
        /// </summary>
        public static TamException FromJson(string json)
        {
            try
            {
                // Parse [{"responseStatus": {"message": "Account is not active", "errorCode": "InvalidOperationException" ...}] which is What TAM returns.
                dynamic item = JsonConvert.DeserializeObject(json);
                if (item is JArray)
                {
                    item = item[0];
                }

                // Reads responseStatus.message from a single object, or from the first element
                // of the commented array form. A missing responseStatus leads to the fallback.
                string message = item.responseStatus.message;
                return new TamException(message);
            }
            catch 
            {
                return new TamException(json);
            }
        }
    }
}
