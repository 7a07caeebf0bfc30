/*
 * How a breakpoint target is given: as a function, a script name, a script id, or a script regular
 * expression.
 */
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    internal enum TargetType
    {
        [EnumMember(Value = "function")]
        Function,

        [EnumMember(Value = "script")]
        Script,

        [EnumMember(Value = "scriptId")]
        ScriptId,

        [EnumMember(Value = "scriptRegExp")]
        ScriptRegExp
    }
}
