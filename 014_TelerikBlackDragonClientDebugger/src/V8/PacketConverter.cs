/*
 * Refines a ProtocolPacket into the class tagged on its PacketType member by re-reading the
 * buffered JSON as that type. An untagged packet type keeps the base packet.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    internal class PacketConverter : ObjectConverter<ProtocolPacket>
    {
        protected override object ConvertCore(ProtocolPacket packet, JToken token)
        {
            Type type;
            if (TryGetType(packet.PacketType, out type))
            {
                return token.ToObject(type);
            }
            return packet;
        }
    }
}
