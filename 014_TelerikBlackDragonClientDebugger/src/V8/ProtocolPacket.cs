/*
 * Header shared by V8 protocol packets: the seq number under JSON key seq and the packet type,
 * written as its enum name string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    [JsonConverter(typeof(PacketConverter))]
    internal class ProtocolPacket
    {
        [JsonProperty("seq")]
        public int PacketId { get; set; }
        
        [JsonProperty("type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PacketType PacketType { get; set; }
    }
}
