/*
 * Step kinds: "in", "out", or "next" to step over.
 */
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    internal enum StepType
    {
        [EnumMember(Value = "in")]
        In,

        [EnumMember(Value = "out")]
        Out,

        [EnumMember(Value = "next")]
        Next
    }
}
