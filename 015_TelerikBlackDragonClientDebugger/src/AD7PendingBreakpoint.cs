/*
 * Manages one user breakpoint from request to deletion. The constructor reads the request's
 * location, condition and pass count once. Bind turns the file position into a process breakpoint,
 * applies those settings and registers it with the breakpoint manager before starting the
 * asynchronous bind. As results arrive, AddBinding and AddError record bound and error breakpoints
 * in two lists, each touched only under its own lock. Enable and SetCondition push changes to
 * existing bindings, and Delete marks the object deleted and removes its bound breakpoints.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Debugger.Interop;

    /// <summary>
    /// A breakpoint the user set in a file. Binding adds it to the process model, which binds it
    /// once its script is loaded; the bindings and failures come back through the engine.
    /// </summary>
    public class AD7PendingBreakpoint : IDebugPendingBreakpoint2
    {
        private readonly IDebugBreakpointRequest2 breakpointRequest;
        private readonly BP_REQUEST_INFO requestInfo;
        private readonly AD7Engine engine;
        private readonly IBreakpointManager breakpointManager;
        /// <summary>
        /// Bindings reported for this breakpoint; the manager maps each one to its bound breakpoint
        /// object.
        /// </summary>
        private readonly List<IBreakpointBinding> bindings = new List<IBreakpointBinding>();
        private readonly List<IDebugErrorBreakpoint2> errors = new List<IDebugErrorBreakpoint2>();
        /// <summary>
        /// Null until Bind runs. Before that, Enable only records its flag, and SetCondition and
        /// SetPassCount have no effect.
        /// </summary>
        private IBreakpoint breakpoint;
        /// <summary>
        /// Kept separately so that an Enable call made before Bind still applies when Bind creates
        /// the process breakpoint.
        /// </summary>
        private bool isEnabled = true;

        public AD7PendingBreakpoint(IDebugBreakpointRequest2 breakpointRequest, AD7Engine engine, IBreakpointManager breakpointManager)
        {
            this.breakpointRequest = breakpointRequest;
            this.engine = engine;
            this.breakpointManager = breakpointManager;

            var requestInfo = new BP_REQUEST_INFO[1];
            // Only location, condition and pass count are requested; other request fields are left
            // unread.
            EngineUtils.CheckOk(breakpointRequest.GetRequestInfo(enum_BPREQI_FIELDS.BPREQI_BPLOCATION | enum_BPREQI_FIELDS.BPREQI_CONDITION | enum_BPREQI_FIELDS.BPREQI_PASSCOUNT, requestInfo));
            this.requestInfo = requestInfo[0];
        }

        public bool IsDeleted { get; private set; }

        /// <summary>
        /// Only breakpoints on a line of a file can be bound.
        /// </summary>
        public int CanBind(out IEnumDebugErrorBreakpoints2 ppErrorEnum)
        {
            ppErrorEnum = null;
            if (this.IsDeleted)
            {
                // A deleted breakpoint can never bind again; any location kind other than a file
                // line yields S_FALSE.
                return VSConstants.E_FAIL;
            }

            return this.requestInfo.bpLocation.bpLocationType == (uint)enum_BP_LOCATION_TYPE.BPLT_CODE_FILE_LINE ? VSConstants.S_OK : VSConstants.S_FALSE;
        }

        public int Bind()
        {
            IEnumDebugErrorBreakpoints2 errorEnum;
            if (this.CanBind(out errorEnum) != VSConstants.S_OK)
            {
                // Both the deleted case and the unsupported-location case end here with S_FALSE,
                // not the E_FAIL that CanBind gives for deletion.
                return VSConstants.S_FALSE;
            }

            // For a file-line location, the second union member is an IUnknown pointer to the
            // document position, turned into a managed object here.
            var documentPosition = (IDebugDocumentPosition2)Marshal.GetObjectForIUnknown(this.requestInfo.bpLocation.unionmember2);
            string fileName;
            EngineUtils.CheckOk(documentPosition.GetFileName(out fileName));
            var start = new TEXT_POSITION[1];
            var end = new TEXT_POSITION[1];
            EngineUtils.CheckOk(documentPosition.GetRange(start, end));

            // Only the start of the range is used; TEXT_POSITION lines and columns are zero-based,
            // hence the ZeroBased tag.
            var position = new SourcePosition((int)start[0].dwLine, (int)start[0].dwColumn, SourcePositionType.ZeroBased);
            this.breakpoint = this.engine.Process.AddBreakpoint(fileName, position);
            // Settings are applied before the manager registration and BindAsync, so the
            // breakpoint already carries the condition, pass-count rule and enabled state when
            // binding starts.
            this.breakpoint.Condition = GetCondition(this.requestInfo.bpCondition);
            this.breakpoint.BreakOn = AD7BoundBreakpoint.GetBreakOnForPassCount(this.requestInfo.bpPassCount);
            this.breakpoint.IsEnabled = this.isEnabled;
            // Registered before BindAsync so that results reported for this process breakpoint can
            // be matched back to this object.
            this.breakpointManager.AddPendingBreakpoint(this.breakpoint, this);
            this.breakpoint.BindAsync();
            return VSConstants.S_OK;
        }

        public int GetState(PENDING_BP_STATE_INFO[] pState)
        {
            if (this.IsDeleted)
            {
                pState[0].state = enum_PENDING_BP_STATE.PBPS_DELETED;
            }
            else
            {
                pState[0].state = this.isEnabled ? enum_PENDING_BP_STATE.PBPS_ENABLED : enum_PENDING_BP_STATE.PBPS_DISABLED;
            }

            return VSConstants.S_OK;
        }

        public int GetBreakpointRequest(out IDebugBreakpointRequest2 ppBPRequest)
        {
            ppBPRequest = this.breakpointRequest;
            return VSConstants.S_OK;
        }

        public int Virtualize(int fVirtualize)
        {
            return VSConstants.S_OK;
        }

        public int Enable(int fEnable)
        {
            // Any nonzero value enables, following the COM BOOL convention.
            this.isEnabled = fEnable != 0;
            if (this.breakpoint != null)
            {
                this.breakpoint.IsEnabled = this.isEnabled;
                this.UpdateBindings();
            }

            return VSConstants.S_OK;
        }

        public int SetCondition(BP_CONDITION bpCondition)
        {
            if (this.breakpoint != null)
            {
                this.breakpoint.Condition = GetCondition(bpCondition);
                this.UpdateBindings();
            }

            return VSConstants.S_OK;
        }

        public int SetPassCount(BP_PASSCOUNT bpPassCount)
        {
            if (this.breakpoint != null)
            {
                this.breakpoint.BreakOn = AD7BoundBreakpoint.GetBreakOnForPassCount(bpPassCount);
            }

            return VSConstants.S_OK;
        }

        public int EnumBoundBreakpoints(out IEnumDebugBoundBreakpoints2 ppEnum)
        {
            // The list is copied under the lock, so the enumerator is a snapshot unaffected by
            // later bindings.
            lock (this.bindings)
            {
                ppEnum = new AD7BoundBreakpointsEnum(this.bindings.Select(this.breakpointManager.GetBoundBreakpoint).ToArray());
            }

            return VSConstants.S_OK;
        }

        public int EnumErrorBreakpoints(enum_BP_ERROR_TYPE bpErrorType, out IEnumDebugErrorBreakpoints2 ppEnum)
        {
            lock (this.errors)
            {
                // bpErrorType is not used: all recorded errors are returned, as a snapshot.
                ppEnum = new AD7ErrorBreakpointsEnum(this.errors.ToArray());
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Bound breakpoints are removed from the device first; the manager forgets this breakpoint
        /// when their removal is confirmed, or at once when there are none.
        /// </summary>
        public int Delete()
        {
            // Repeated calls do nothing after the first.
            if (!this.IsDeleted)
            {
                this.IsDeleted = true;
                IDebugBoundBreakpoint2[] boundBreakpoints;
                lock (this.bindings)
                {
                    // Bindings with no bound breakpoint in the manager are dropped. The snapshot
                    // is taken under the lock, and the deletes run after the lock is released.
                    boundBreakpoints = this.bindings.Select(this.breakpointManager.GetBoundBreakpoint).Where(bound => bound != null).ToArray();
                }

                // With no bound breakpoints, the manager forgets this one here; if Bind never ran,
                // there is nothing to remove.
                if (boundBreakpoints.Length == 0 && this.breakpoint != null)
                {
                    this.breakpointManager.RemovePendingBreakpoint(this.breakpoint);
                }

                foreach (var boundBreakpoint in boundBreakpoints)
                {
                    boundBreakpoint.Delete();
                }
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Makes the bound breakpoint for a binding the process model reports and registers it with
        /// the manager.
        /// </summary>
        internal IDebugBoundBreakpoint2 AddBinding(IBreakpointBinding binding)
        {
            // The code context and resolution use the location that the binding's breakpoint
            // reports, not the position in the original request.
            var location = binding.Breakpoint.Location;
            var codeContext = new AD7MemoryAddress(this.engine, binding.Breakpoint.FileName, location);
            var resolution = new AD7BreakpointResolution(this.engine, binding, new AD7DocumentContext(codeContext, location));
            var boundBreakpoint = new AD7BoundBreakpoint(this.engine, binding, this, resolution);
            lock (this.bindings)
            {
                this.bindings.Add(binding);
            }

            // The manager keeps the binding-to-bound-breakpoint map that EnumBoundBreakpoints and
            // Delete read from.
            this.breakpointManager.AddBoundBreakpoint(binding, boundBreakpoint);
            return boundBreakpoint;
        }

        internal IDebugErrorBreakpoint2 AddError()
        {
            var errorBreakpoint = new AD7ErrorBreakpoint(this);
            lock (this.errors)
            {
                this.errors.Add(errorBreakpoint);
            }

            return errorBreakpoint;
        }

        public void RemoveBreakpointErrors()
        {
            lock (this.errors)
            {
                this.errors.Clear();
            }
        }

        /// <summary>
        /// Clears only this object's records; bound breakpoints registered with the manager and the
        /// process breakpoint are left as they are.
        /// </summary>
        public void ClearBreakpointBindingResults()
        {
            lock (this.bindings)
            {
                this.bindings.Clear();
            }

            this.RemoveBreakpointErrors();
        }

        private void UpdateBindings()
        {
            lock (this.bindings)
            {
                // Each binding is asked to refresh so it picks up the breakpoint's new enabled
                // state or condition; the returned work is not awaited.
                this.bindings.ForEach(binding => binding.UpdateAsync());
            }
        }

        /// <summary>
        /// Only a break-when-true condition is passed on; the others break unconditionally.
        /// </summary>
        private static string GetCondition(BP_CONDITION condition)
        {
            // For example, BP_COND_NONE and BP_COND_WHEN_CHANGED both yield null.
            return condition.styleCondition == enum_BP_COND_STYLE.BP_COND_WHEN_TRUE ? condition.bstrCondition : null;
        }
    }
}
