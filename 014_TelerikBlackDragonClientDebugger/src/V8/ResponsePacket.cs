/*
 * V8 response packets: after the header they carry the answered command, running and success
 * flags, a message and the referenced objects from refs. The generic subclass adds a typed body.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    [JsonConverter(typeof(ResponseConverter))]
    internal class ResponsePacket : ProtocolPacket, IObjectLookup
    {
        /// <summary>
        /// Under the V8 protocol this is the seq of the request being answered, which is what pairs
        /// a response with its request.
        /// </summary>
        [JsonProperty("request_seq")]
        public int RequestId { get; set; }

        [JsonProperty("command")]
        [JsonConverter(typeof(StringEnumConverter))]
        public CommandType CommandType { get; set; }

        [JsonProperty("running")]
        public bool IsRunning { get; set; }

        [JsonProperty("success")]
        public bool IsSuccess { get; set; }
        
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("refs")]
        public IEnumerable<ContentDescriptor> Objects { get; set; }
    }

    internal class ResponsePacket<TResponse> : ResponsePacket
    {
        [JsonProperty("body")]
        public TResponse Body { get; set; }
    }
}
