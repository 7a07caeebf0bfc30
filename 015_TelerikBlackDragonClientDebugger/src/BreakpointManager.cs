/*
 * Tracks breakpoints for the debug engine: pending breakpoints created from requests, the
 * IBreakpoint each one is keyed by, and the bound breakpoints made when a binding succeeds.
 * AddPendingBreakpoint must run for an IBreakpoint before AddBoundBreakpoint, GetPendingBreakpoint
 * or RemovePendingBreakpoint use it, since those read breakpointMap by indexer. The
 * unboundBreakpoints set is the work list that RebindBreakpoints walks. A successful bind takes an
 * entry out of it, and losing a binding without deleting, or clearing binding results, puts
 * entries back.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{

    [Export(typeof(IBreakpointManager))]
    public class BreakpointManager : IBreakpointManager
    {
        private HashSet<IBreakpoint> unboundBreakpoints = new HashSet<IBreakpoint>();
        private HashSet<AD7PendingBreakpoint> pendingBreakpoints = new HashSet<AD7PendingBreakpoint>();
        private Dictionary<IBreakpoint, AD7PendingBreakpoint> breakpointMap = new Dictionary<IBreakpoint, AD7PendingBreakpoint>();
        private Dictionary<IBreakpointBinding, IDebugBoundBreakpoint2> breakpointBindingMap = new Dictionary<IBreakpointBinding, IDebugBoundBreakpoint2>();

        public void AddBoundBreakpoint(IBreakpointBinding breakpointBinding, IDebugBoundBreakpoint2 boundBreakpoint)
        {
            this.breakpointBindingMap[breakpointBinding] = boundBreakpoint;
            // The indexer throws KeyNotFoundException if this breakpoint was never added as
            // pending; a successful bind clears any errors held by its pending breakpoint.
            this.breakpointMap[breakpointBinding.Breakpoint].RemoveBreakpointErrors();
            this.unboundBreakpoints.Remove(breakpointBinding.Breakpoint);
        }

        public void AddPendingBreakpoint(IBreakpoint breakpoint, AD7PendingBreakpoint pendingBreakpoint)
        {
            this.breakpointMap[breakpoint] = pendingBreakpoint;
            this.unboundBreakpoints.Add(breakpoint);
        }

        public void ClearBreakpointBindingResults()
        {
            foreach (var p in this.pendingBreakpoints)
            {
                p.ClearBreakpointBindingResults();
            }
            // Every known breakpoint becomes unbound; the map entries are kept so the set
            // shrinks again as bindings are re-added.
            this.unboundBreakpoints = new HashSet<IBreakpoint>(this.breakpointMap.Keys);
        }

        public IDebugPendingBreakpoint2 CreatePendingBreakpoint(AD7Engine engine, IDebugBreakpointRequest2 breakpointRequest)
        {
            var pendingBreakpoint = new AD7PendingBreakpoint(breakpointRequest, engine, this);
            // Tracked here so ClearBreakpointBindingResults can reach every pending breakpoint
            // created by this manager.
            this.pendingBreakpoints.Add(pendingBreakpoint);
            return pendingBreakpoint;
        }

        public IDebugBoundBreakpoint2 GetBoundBreakpoint(IBreakpointBinding breakpointBinding)
        {
            IDebugBoundBreakpoint2 boundBreakpoint;
            // Returns null for a binding that was never added or was already removed, rather than
            // throwing.
            if (!this.breakpointBindingMap.TryGetValue(breakpointBinding, out boundBreakpoint))
            {
                return null;
            }

            return boundBreakpoint;
        }

        public AD7PendingBreakpoint GetPendingBreakpoint(IBreakpoint breakpoint)
        {
            // Throws KeyNotFoundException for an unknown breakpoint, unlike GetBoundBreakpoint.
            return this.breakpointMap[breakpoint];
        }

        public void RebindBreakpoints(IModule module = null)
        {
            // Copies the set first, so calls that add to or remove from unboundBreakpoints during
            // the loop do not break the enumeration.
            foreach (var breakpoint in this.unboundBreakpoints.ToArray())
            {
                // A null module rebinds every unbound breakpoint; otherwise only breakpoints whose
                // FileName equals the module's FullName, ignoring case, are bound.
                if (module == null || string.Equals(module.FullName, breakpoint.FileName, System.StringComparison.OrdinalIgnoreCase))
                {
                    breakpoint.BindAsync();
                }
            }
        }

        public void RemoveBoundBreakpoint(IBreakpointBinding breakpointBinding, bool shouldDelete)
        {
            this.breakpointBindingMap.Remove(breakpointBinding);

            // Deleting drops all tracking for the breakpoint; otherwise it goes back into the
            // unbound set for the next RebindBreakpoints.
            if (shouldDelete)
            {
                this.RemovePendingBreakpoint(breakpointBinding.Breakpoint);
            }
            else
            {
                this.unboundBreakpoints.Add(breakpointBinding.Breakpoint);
            }
        }

        public void RemovePendingBreakpoint(IBreakpoint breakpoint)
        {
            // The breakpoint must still be in breakpointMap: the indexer throws before anything is
            // removed.
            this.pendingBreakpoints.Remove(this.breakpointMap[breakpoint]);
            this.breakpointMap.Remove(breakpoint);
            this.unboundBreakpoints.Remove(breakpoint);
        }
    }
}
