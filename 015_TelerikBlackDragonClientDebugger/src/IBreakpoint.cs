/*
 * Describes a source breakpoint: its file and span, an editable condition, hit rule and enabled
 * flag, plus an asynchronous bind step.
 */
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    public interface IBreakpoint : IDebugObject
    {
        string FileName { get; }
        SourceSpan Location { get; }
        string Condition { get; set; }
        BreakOn BreakOn { get; set; }
        bool IsEnabled { get; set; }
        Task BindAsync();
    }
}
