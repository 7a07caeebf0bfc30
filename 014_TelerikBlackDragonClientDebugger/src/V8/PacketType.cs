/*
 * The three V8 packet kinds, each mapped to its protocol name and to the packet class it is read
 * into.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    internal enum PacketType
    {
        [EnumMember(Value = "request")]
        [ObjectType(typeof(RequestPacket))]
        Request,

        [EnumMember(Value = "response")]
        [ObjectType(typeof(ResponsePacket))]
        Response,

        [EnumMember(Value = "event")]
        [ObjectType(typeof(EventPacket))]
        Event
    }
}
