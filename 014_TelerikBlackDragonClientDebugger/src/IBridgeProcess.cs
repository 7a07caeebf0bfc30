/*
 * Contract for a debuggee process, extending IProcess, whose operations are all asynchronous:
 * binding, updating and removing breakpoints, reading frames, objects, children and evaluations,
 * and resuming or stepping execution.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    internal interface IBridgeProcess : IProcess
    {
        Task BindBreakpointAsync(IBreakpoint breakpoint);

        Task UpdateBreakpointAsync(IBreakpointBinding binding);

        Task RemoveBreakpointAsync(IBreakpointBinding binding);

        Task<IEnumerable<IStackFrame>> GetFramesAsync();

        Task<IEnumerable<IEvaluationResult>> GetObjectsAsync(IStackFrame frame);

        Task<IEnumerable<IEvaluationResult>> GetChildrenAsync(IEvaluationResult result);

        Task<IEvaluationResult> EvaluateAsync(IStackFrame frame, string expression);

        Task ResumeAsync();

        Task StepIntoAsync();

        Task StepOutAsync();

        Task StepOverAsync();
    }
}
