/*
 * Refines a ResponsePacket into the class tagged on its CommandType member by deserializing the
 * whole token again. Untagged commands keep the plain ResponsePacket.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    internal class ResponseConverter : ObjectConverter<ResponsePacket>
    {
        protected override object ConvertCore(ResponsePacket packet, JToken token)
        {
            Type type;
            if (TryGetType(packet.CommandType, out type))
            {
                return token.ToObject(type);
            }
            return packet;
        }
    }
}
