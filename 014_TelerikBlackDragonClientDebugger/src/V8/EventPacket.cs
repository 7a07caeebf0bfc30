/*
 * Event messages of the V8 protocol. The base class reads the event name into EventType through a
 * converter constructed with EventType.Unknown, and the generic subclass adds a typed body.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    [JsonConverter(typeof(EventConverter))]
    internal class EventPacket : ProtocolPacket
    {
        [JsonProperty("event")]
        [JsonConverter(typeof(DefaultStringEnumConverter), EventType.Unknown)]
        public EventType EventType { get; set; }
    }

    internal class EventPacket<TEvent> : EventPacket
    {
        [JsonProperty("body")]
        public TEvent Body { get; set; }
    }
}
