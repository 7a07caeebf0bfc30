/*
 * Commands of the V8 debugger protocol, each paired by EnumMember with the lowercase command name
 * that stands for it when the enum is written or read as a string. Members that also carry
 * ObjectType are paired with the ResponsePacket type their reply is read into. ChangeBreakpoint,
 * ClearBreakpoint, SetExceptionBreak, Continue and Disconnect carry no such pairing.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    internal enum CommandType
    {
        /// <summary>
        /// The setbreakpoint command's reply is paired with
        /// ResponsePacket&lt;SetBreakpointResponse&gt;.
        /// </summary>
        [EnumMember(Value = "setbreakpoint")]
        [ObjectType(typeof(ResponsePacket<SetBreakpointResponse>))]
        SetBreakpoint,

        [EnumMember(Value = "changebreakpoint")]
        ChangeBreakpoint,

        [EnumMember(Value = "clearbreakpoint")]
        ClearBreakpoint,

        [EnumMember(Value = "setexceptionbreak")]
        SetExceptionBreak,

        [EnumMember(Value = "scripts")]
        [ObjectType(typeof(ResponsePacket<ScriptsResponse>))]
        Scripts,

        [EnumMember(Value = "continue")]
        Continue,

        [EnumMember(Value = "backtrace")]
        [ObjectType(typeof(ResponsePacket<BacktraceResponse>))]
        Backtrace,

        [EnumMember(Value = "frame")]
        [ObjectType(typeof(ResponsePacket<FrameDescriptor>))]
        Frame,

        [EnumMember(Value = "scopes")]
        [ObjectType(typeof(ResponsePacket<ScopesResponse>))]
        Scopes,

        [EnumMember(Value = "scope")]
        [ObjectType(typeof(ResponsePacket<ScopeDescriptor>))]
        Scope,

        [EnumMember(Value = "lookup")]
        [ObjectType(typeof(ResponsePacket<LookupResponse>))]
        Lookup,

        [EnumMember(Value = "evaluate")]
        [ObjectType(typeof(ResponsePacket<ContentDescriptor>))]
        Evaluate,

        [EnumMember(Value = "disconnect")]
        Disconnect
    }
}
