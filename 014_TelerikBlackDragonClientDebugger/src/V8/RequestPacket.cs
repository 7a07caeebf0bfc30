/*
 * Request packets add a command, written as its enum name, to the shared header. The generic
 * subclass carries that command's arguments object under the key arguments.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    internal class RequestPacket : ProtocolPacket
    {
        [JsonProperty("command")]
        [JsonConverter(typeof(StringEnumConverter))]
        public CommandType CommandType { get; set; }
    }


    internal class RequestPacket<TRequest> : RequestPacket
    {
        [JsonProperty("arguments")]
        public TRequest Arguments { get; set; }
    }
}
