/*
 * Contract for tracking breakpoints against debugger interop objects, pairing each IBreakpoint
 * with a pending breakpoint and each IBreakpointBinding with a bound one so either can be created,
 * looked up, added or removed, plus rebinding for a loaded module and clearing binding results.
 */
using Microsoft.VisualStudio.Debugger.Interop;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    public interface IBreakpointManager
    {
        IDebugBoundBreakpoint2 GetBoundBreakpoint(IBreakpointBinding breakpointBinding);
        AD7PendingBreakpoint GetPendingBreakpoint(IBreakpoint breakpoint);
        IDebugPendingBreakpoint2 CreatePendingBreakpoint(AD7Engine engine, IDebugBreakpointRequest2 breakpointRequest);
        void AddBoundBreakpoint(IBreakpointBinding breakpointBinding, IDebugBoundBreakpoint2 boundBreakpoint);
        void AddPendingBreakpoint(IBreakpoint breakpoint, AD7PendingBreakpoint pendingBreakpoint);
        void RebindBreakpoints(IModule module);
        void RemoveBoundBreakpoint(IBreakpointBinding breakpointBinding, bool shouldDelete);
        void RemovePendingBreakpoint(IBreakpoint breakpoint);
        void ClearBreakpointBindingResults();
    }
}
