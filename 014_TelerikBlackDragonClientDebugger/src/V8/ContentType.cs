/*
 * Kinds of value a V8 reply can describe, keyed by the lowercase type name given in EnumMember.
 * Each ObjectType names the descriptor class a value of that kind is read into, such as
 * ValueDescriptor<double> for numbers. Map, Context and Regexp name no descriptor.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    internal enum ContentType
    {
        /// <summary>
        /// Unknown is the first member, so it is the default value 0, and it has no string name.
        /// </summary>
        Unknown,

        [EnumMember(Value = "undefined")]
        Undefined,

        [EnumMember(Value = "null")]
        Null,

        [EnumMember(Value = "boolean")]
        [ObjectType(typeof(ValueDescriptor<bool>))]
        Boolean,

        [EnumMember(Value = "number")]
        [ObjectType(typeof(ValueDescriptor<double>))]
        Number,

        [EnumMember(Value = "string")]
        [ObjectType(typeof(ValueDescriptor<string>))]
        String,

        [EnumMember(Value = "object")]
        [ObjectType(typeof(ObjectDescriptor))]
        Object,

        [EnumMember(Value = "function")]
        [ObjectType(typeof(FunctionDescriptor))]
        Function,

        [EnumMember(Value = "frame")]
        [ObjectType(typeof(FrameDescriptor))]
        Frame,

        [EnumMember(Value = "script")]
        [ObjectType(typeof(ScriptDescriptor))]
        Script,

        [EnumMember(Value = "map")]
        Map,

        [EnumMember(Value = "context")]
        Context,

        [EnumMember(Value = "regexp")]
        Regexp
    }
}
