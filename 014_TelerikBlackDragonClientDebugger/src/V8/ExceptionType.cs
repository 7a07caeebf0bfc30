/*
 * Which exceptions to break on: "all" or only "uncaught" ones.
 */
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    internal enum ExceptionType
    {
        [EnumMember(Value = "all")]
        All,

        [EnumMember(Value = "uncaught")]
        Uncaught
    }
}
