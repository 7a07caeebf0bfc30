/*
 * Wraps one breakpoint binding as a Visual Studio bound breakpoint. Enable, condition, hit count
 * and pass count changes are passed on to the binding and its breakpoint, and state queries are
 * answered from them. The pending breakpoint and resolution given at construction are handed back
 * unchanged, so the debugger can walk from a bound breakpoint back to its pending one and to its
 * location. A local deleted flag takes precedence over the breakpoint's enabled flag when state is
 * reported.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    using System;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Debugger.Interop;

    internal class AD7BoundBreakpoint : IDebugBoundBreakpoint2
    {
        private readonly AD7Engine engine;
        private readonly AD7PendingBreakpoint pendingBreakpoint;
        private readonly IDebugBreakpointResolution2 breakpointResolution;
        private readonly IBreakpointBinding breakpointBinding;
        /// <summary>
        /// Set once by Delete and never cleared; once true, GetState reports deleted whatever the
        /// breakpoint's enabled flag says.
        /// </summary>
        private bool isDeleted;

        internal AD7BoundBreakpoint(AD7Engine engine, IBreakpointBinding breakpointBinding, AD7PendingBreakpoint pendingBreakpoint, IDebugBreakpointResolution2 breakpointResolution)
        {
            this.engine = engine;
            this.breakpointBinding = breakpointBinding;
            this.pendingBreakpoint = pendingBreakpoint;
            this.breakpointResolution = breakpointResolution;
            this.isDeleted = false;
        }

        public int Delete()
        {
            // The guard makes repeated Delete calls return S_OK without asking the binding to
            // remove itself again.
            if (!isDeleted)
            {
                isDeleted = true;
                // Removal is requested only while the debugged process is still running; after it
                // has exited, the flag alone marks the breakpoint deleted. RemoveAsync is started
                // and not awaited, so Delete returns before the removal finishes.
                if (!engine.Process.HasExited)
                {
                    breakpointBinding.RemoveAsync();
                }
            }
            return VSConstants.S_OK;
        }

        public int Enable(int fEnable)
        {
            // Any nonzero fEnable becomes true and zero becomes false.
            breakpointBinding.Breakpoint.IsEnabled = Convert.ToBoolean(fEnable);
            return VSConstants.S_OK;
        }

        public int GetBreakpointResolution(out IDebugBreakpointResolution2 ppBPResolution)
        {
            ppBPResolution = breakpointResolution;
            return VSConstants.S_OK;
        }

        public int GetHitCount(out uint pdwHitCount)
        {
            // The binding keeps the count as an int; SetHitCount stores the debugger's uint by
            // casting, and this cast turns it back.
            pdwHitCount = (uint)breakpointBinding.HitCount;
            return VSConstants.S_OK;
        }

        public int GetPendingBreakpoint(out IDebugPendingBreakpoint2 ppPendingBreakpoint)
        {
            ppPendingBreakpoint = pendingBreakpoint;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Only the first element of pState is written, so the caller must pass an array of at
        /// least one element.
        /// </summary>
        public int GetState(enum_BP_STATE[] pState)
        {
            if (isDeleted)
            {
                pState[0] = enum_BP_STATE.BPS_DELETED;
            }
            else if (breakpointBinding.Breakpoint.IsEnabled)
            {
                pState[0] = enum_BP_STATE.BPS_ENABLED;
            }
            else
            {
                pState[0] = enum_BP_STATE.BPS_DISABLED;
            }
            return VSConstants.S_OK;
        }

        public int SetCondition(BP_CONDITION bpCondition)
        {
            breakpointBinding.Breakpoint.Condition = bpCondition.bstrCondition;
            // After the new condition text is set, UpdateAsync is started so the binding picks it
            // up; SetHitCount and SetPassCount only assign values and start no update.
            breakpointBinding.UpdateAsync();
            return VSConstants.S_OK;
        }

        public int SetHitCount(uint dwHitCount)
        {
            breakpointBinding.HitCount = (int)dwHitCount;
            return VSConstants.S_OK;
        }

        public int SetPassCount(BP_PASSCOUNT bpPassCount)
        {
            breakpointBinding.Breakpoint.BreakOn = GetBreakOnForPassCount(bpPassCount);
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Maps the debugger's pass-count style onto a BreakOn kind and always carries dwPassCount
        /// along. For example, EQUAL with 3 gives BreakOn(Equal, 3). NONE and any unlisted style
        /// both give Always, still carrying the count.
        /// </summary>
        public static BreakOn GetBreakOnForPassCount(BP_PASSCOUNT bpPassCount)
        {
            BreakOn breakOn;
            switch (bpPassCount.stylePassCount)
            {
                case enum_BP_PASSCOUNT_STYLE.BP_PASSCOUNT_NONE:
                    breakOn = new BreakOn(BreakOnKind.Always, bpPassCount.dwPassCount);
                    break;
                case enum_BP_PASSCOUNT_STYLE.BP_PASSCOUNT_EQUAL:
                    breakOn = new BreakOn(BreakOnKind.Equal, bpPassCount.dwPassCount);
                    break;
                case enum_BP_PASSCOUNT_STYLE.BP_PASSCOUNT_EQUAL_OR_GREATER:
                    breakOn = new BreakOn(BreakOnKind.GreaterThanOrEqual, bpPassCount.dwPassCount);
                    break;
                case enum_BP_PASSCOUNT_STYLE.BP_PASSCOUNT_MOD:
                    breakOn = new BreakOn(BreakOnKind.Mod, bpPassCount.dwPassCount);
                    break;
                default:
                    breakOn = new BreakOn(BreakOnKind.Always, bpPassCount.dwPassCount);
                    break;
            }
            return breakOn;
        }
    }
}
