/*
 * V8 debugger event kinds, keyed by their protocol name, each paired with the EventPacket type its
 * body is read into.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    internal enum EventType
    {
        /// <summary>
        /// Unknown is the default value 0 and has no string name.
        /// </summary>
        Unknown,

        [EnumMember(Value = "afterCompile")]
        [ObjectType(typeof(EventPacket<AfterCompileEvent>))]
        AfterCompile,

        [EnumMember(Value = "break")]
        [ObjectType(typeof(EventPacket<BreakpointBreakEvent>))]
        BreakpointBreak,

        [EnumMember(Value = "exception")]
        [ObjectType(typeof(EventPacket<ExceptionBreakEvent>))]
        ExceptionBreak
    }
}
