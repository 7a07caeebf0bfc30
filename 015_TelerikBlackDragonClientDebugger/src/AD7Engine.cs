/*
 * Bridges the IDE's debug-engine COM interfaces to the process model. LaunchSuspended creates and
 * starts the process with event handlers already attached. ResumeProcess then registers this
 * engine as a program node, and the debugger answers by calling Attach. Attach sends the engine,
 * program and load events and replays any threads collected before it. Model events are turned
 * into debugger events through the single callback, and run, step and resume requests go through
 * the deadlock-mitigation service. Two flags are shared across these methods: isAttached decides
 * whether thread and program events are forwarded, and isStopped decides whether a continue really
 * resumes.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Debugger.Interop;
    using Telerik.BlackDragon.Client.Mobile;
    using Telerik.BlackDragon.Common.ServiceLocation;

    /// <summary>
    /// The debug engine the IDE launches for a device debug session (engine id
    /// <see cref="EngineConstants.EngineIdentifier"/>). It starts the process model made by
    /// <see cref="IProcessFactory"/>, is the program the session debugs, and turns the model's events
    /// into debugger events. The IDE creates it outside the composition, so its services come from
    /// the process-wide service locator.
    /// </summary>
    [ComVisible(true)]
    [Guid(EngineConstants.EngineClassId)]
    public class AD7Engine : IDebugEngine2, IDebugEngineLaunch2, IDebugProgram3, IDebugProgramNode2
    {
        /// <summary>
        /// Maps each model thread to its one AD7 wrapper, which GetOrAdd and TryRemove maintain.
        /// Threads added here before Attach are announced from this map.
        /// </summary>
        private readonly ConcurrentDictionary<IThread, AD7Thread> threads = new ConcurrentDictionary<IThread, AD7Thread>();
        /// <summary>
        /// Set at launch and replaced in Attach. Send uses it for every event, so no event can be
        /// sent before LaunchSuspended.
        /// </summary>
        private IDebugEventCallback2 callback;
        private Guid programId;
        /// <summary>
        /// Becomes true in Attach, after the engine and program create events. Before that, thread
        /// and program-destroy events are only recorded, not sent.
        /// </summary>
        private bool isAttached;

        /// <summary>
        /// Set while the program is stopped at a breakpoint or step, so a continue after the load
        /// event (where the program was never stopped) does not resume it.
        /// </summary>
        private bool isStopped;

        /// <summary>
        /// ServiceLocator.Current must already be set up when the IDE constructs the engine,
        /// because both services are resolved here.
        /// </summary>
        public AD7Engine()
        {
            this.DeadlocksMitigationService = ServiceLocator.Current.GetInstance<IDeadlocksMitigationService>();
            this.BreakpointManager = ServiceLocator.Current.GetInstance<IBreakpointManager>();
        }

        public IProcess Process { get; private set; }

        public IDeadlocksMitigationService DeadlocksMitigationService { get; private set; }

        public IBreakpointManager BreakpointManager { get; private set; }

        #region IDebugEngineLaunch2 Members

        /// <summary>
        /// All model events are subscribed before Start, so events raised while starting are not
        /// lost. If Start fails, the method returns E_FAIL and ppProcess stays null.
        /// </summary>
        public int LaunchSuspended(string pszServer, IDebugPort2 pPort, string pszExe, string pszArgs, string pszDir, string bstrEnv, string pszOptions, enum_LAUNCH_FLAGS dwLaunchFlags, uint hStdInput, uint hStdOutput, uint hStdError, IDebugEventCallback2 pCallback, out IDebugProcess2 ppProcess)
        {
            ppProcess = null;
            this.callback = pCallback;
            this.Process = ServiceLocator.Current.GetInstance<IProcessFactory>().CreateProcess();
            this.Process.ThreadCreated += this.OnThreadCreated;
            this.Process.ThreadExited += this.OnThreadExited;
            this.Process.ProcessExited += this.OnProcessExited;
            this.Process.BreakpointBound += this.OnBreakpointBound;
            this.Process.BreakpointUnbound += this.OnBreakpointUnbound;
            this.Process.BreakpointBindFailure += this.OnBreakpointBindFailure;
            this.Process.BreakpointHit += this.OnBreakpointHit;
            this.Process.StepComplete += this.OnStepComplete;

            if (!this.Process.Start(pszExe, pszDir))
            {
                return VSConstants.E_FAIL;
            }

            var processId = new AD_PROCESS_ID
            {
                ProcessIdType = (uint)enum_AD_PROCESS_ID.AD_PROCESS_ID_SYSTEM,
                dwProcessId = (uint)this.Process.Id
            };
            // The model's process id is handed to the port as a system process id, and the port
            // returns the matching IDebugProcess2.
            return pPort.GetProcess(processId, out ppProcess);
        }

        /// <summary>
        /// Announces this engine's program on the process's port; the debugger then attaches to it.
        /// </summary>
        public int ResumeProcess(IDebugProcess2 pProcess)
        {
            IDebugPort2 port;
            EngineUtils.RequireOk(pProcess.GetPort(out port));
            IDebugPortNotify2 portNotify;
            // The cast requires the port to implement IDebugDefaultPort2.
            EngineUtils.RequireOk(((IDebugDefaultPort2)port).GetPortNotify(out portNotify));
            return portNotify.AddProgramNode(this);
        }

        public int CanTerminateProcess(IDebugProcess2 pProcess)
        {
            return VSConstants.S_OK;
        }

        public int TerminateProcess(IDebugProcess2 pProcess)
        {
            return this.Terminate();
        }

        #endregion

        #region IDebugEngine2 Members

        /// <summary>
        /// Only the first program's id is kept. The engine create event is sent before the program
        /// create event. The load-complete event carries the first known thread, or null if no
        /// thread exists yet.
        /// </summary>
        public int Attach(IDebugProgram2[] rgpPrograms, IDebugProgramNode2[] rgpProgramNodes, uint celtPrograms, IDebugEventCallback2 pCallback, enum_ATTACH_REASON dwReason)
        {
            EngineUtils.RequireOk(rgpPrograms[0].GetProgramId(out this.programId));
            this.callback = pCallback;

            this.Send(new AD7EngineCreateEvent(this), typeof(IDebugEngineCreateEvent2).GUID, null);
            this.Send(new AD7ProgramCreateEvent(), typeof(IDebugProgramCreateEvent2).GUID, null);
            this.isAttached = true;
            foreach (var thread in this.threads.Values)
            {
                this.Send(new AD7ThreadCreateEvent(), typeof(IDebugThreadCreateEvent2).GUID, thread);
            }

            this.Send(new AD7LoadCompleteEvent(), typeof(IDebugLoadCompleteEvent2).GUID, this.threads.Values.FirstOrDefault());
            return VSConstants.S_OK;
        }

        public int CreatePendingBreakpoint(IDebugBreakpointRequest2 pBPRequest, out IDebugPendingBreakpoint2 ppPendingBP)
        {
            // Creating and tracking breakpoints is left entirely to the breakpoint manager, which
            // receives this engine.
            ppPendingBP = this.BreakpointManager.CreatePendingBreakpoint(this, pBPRequest);
            return VSConstants.S_OK;
        }

        public int EnumPrograms(out IEnumDebugPrograms2 ppEnum)
        {
            ppEnum = null;
            return VSConstants.E_NOTIMPL;
        }

        /// <summary>
        /// Exception settings are accepted and ignored, so they never change how the program stops.
        /// </summary>
        public int SetException(EXCEPTION_INFO[] pException)
        {
            return VSConstants.S_OK;
        }

        public int RemoveSetException(EXCEPTION_INFO[] pException)
        {
            return VSConstants.S_OK;
        }

        public int RemoveAllSetExceptions(ref Guid guidType)
        {
            return VSConstants.S_OK;
        }

        public int GetEngineId(out Guid pguidEngine)
        {
            pguidEngine = EngineConstants.EngineIdentifierGuid;
            return VSConstants.S_OK;
        }

        public int DestroyProgram(IDebugProgram2 pProgram)
        {
            return VSConstants.S_OK;
        }

        public int ContinueFromSynchronousEvent(IDebugEvent2 pEvent)
        {
            return VSConstants.S_OK;
        }

        public int SetLocale(ushort wLangID)
        {
            return VSConstants.S_OK;
        }

        public int SetRegistryRoot(string pszRegistryRoot)
        {
            return VSConstants.S_OK;
        }

        public int SetMetric(string pszMetric, object varValue)
        {
            return VSConstants.S_OK;
        }

        public int CauseBreak()
        {
            return VSConstants.E_NOTIMPL;
        }

        #endregion

        #region IDebugProgram3 Members

        public int EnumThreads(out IEnumDebugThreads2 ppEnum)
        {
            // The enumerator receives a snapshot array, so threads added or removed later do not
            // change it.
            ppEnum = new AD7ThreadEnum(this.threads.Values.ToArray());
            return VSConstants.S_OK;
        }

        public int GetName(out string pbstrName)
        {
            pbstrName = EngineConstants.EngineName;
            return VSConstants.S_OK;
        }

        public int GetProcess(out IDebugProcess2 ppProcess)
        {
            ppProcess = null;
            return VSConstants.E_NOTIMPL;
        }

        /// <summary>
        /// This is reached both from IDebugProgram3 and through TerminateProcess. Passing true
        /// tells the model to end the app as well, while Detach passes false.
        /// </summary>
        public int Terminate()
        {
            this.Process.Terminate(true);
            return VSConstants.S_OK;
        }

        public int Attach(IDebugEventCallback2 pCallback)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int CanDetach()
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Ends the session but leaves the app running on the device.
        /// </summary>
        public int Detach()
        {
            this.Process.Terminate(false);
            return VSConstants.S_OK;
        }

        public int GetProgramId(out Guid pguidProgramId)
        {
            pguidProgramId = this.programId;
            return VSConstants.S_OK;
        }

        public int GetDebugProperty(out IDebugProperty2 ppProperty)
        {
            ppProperty = null;
            return VSConstants.E_NOTIMPL;
        }

        public int Execute()
        {
            return this.Continue(null);
        }

        public int ExecuteOnThread(IDebugThread2 pThread)
        {
            return this.Continue(pThread);
        }

        /// <summary>
        /// pThread is ignored and the first known thread is resumed. Example: after the
        /// load-complete event, isStopped is still false, so the IDE's continue does nothing. After
        /// a breakpoint hit sets it to true, the same call clears the flag and resumes.
        /// </summary>
        public int Continue(IDebugThread2 pThread)
        {
            var thread = this.threads.Values.FirstOrDefault();
            if (this.isStopped && thread != null)
            {
                this.isStopped = false;
                this.DeadlocksMitigationService.Run(() => thread.Thread.ResumeAsync());
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// pThread must be a thread from this engine, because of the cast. The step unit is not
        /// used, and an unsupported step kind returns before isStopped is touched.
        /// </summary>
        public int Step(IDebugThread2 pThread, enum_STEPKIND sk, enum_STEPUNIT Step)
        {
            var thread = ((AD7Thread)pThread).Thread;
            Func<Task> step;
            switch (sk)
            {
                case enum_STEPKIND.STEP_INTO:
                    step = thread.StepIntoAsync;
                    break;
                case enum_STEPKIND.STEP_OUT:
                    step = thread.StepOutAsync;
                    break;
                case enum_STEPKIND.STEP_OVER:
                    step = thread.StepOverAsync;
                    break;
                default:
                    return VSConstants.E_NOTIMPL;
            }

            // The flag is cleared before the step runs, and OnStepComplete sets it again when the
            // program stops.
            this.isStopped = false;
            this.DeadlocksMitigationService.Run(step);
            return VSConstants.S_OK;
        }

        public int GetEngineInfo(out string pbstrEngine, out Guid pguidEngine)
        {
            pbstrEngine = EngineConstants.EngineName;
            pguidEngine = EngineConstants.EngineIdentifierGuid;
            return VSConstants.S_OK;
        }

        public int EnumCodeContexts(IDebugDocumentPosition2 pDocPos, out IEnumDebugCodeContexts2 ppEnum)
        {
            ppEnum = null;
            return VSConstants.E_NOTIMPL;
        }

        public int GetMemoryBytes(out IDebugMemoryBytes2 ppMemoryBytes)
        {
            ppMemoryBytes = null;
            return VSConstants.E_NOTIMPL;
        }

        public int GetDisassemblyStream(enum_DISASSEMBLY_STREAM_SCOPE dwScope, IDebugCodeContext2 pCodeContext, out IDebugDisassemblyStream2 ppDisassemblyStream)
        {
            ppDisassemblyStream = null;
            return VSConstants.E_NOTIMPL;
        }

        public int EnumModules(out IEnumDebugModules2 ppEnum)
        {
            ppEnum = null;
            return VSConstants.E_NOTIMPL;
        }

        public int GetENCUpdate(out object ppUpdate)
        {
            ppUpdate = null;
            return VSConstants.E_NOTIMPL;
        }

        public int EnumCodePaths(string pszHint, IDebugCodeContext2 pStart, IDebugStackFrame2 pFrame, int fSource, out IEnumCodePaths2 ppEnum, out IDebugCodeContext2 ppSafety)
        {
            ppEnum = null;
            ppSafety = null;
            return VSConstants.E_NOTIMPL;
        }

        public int WriteDump(enum_DUMPTYPE DUMPTYPE, string pszDumpUrl)
        {
            return VSConstants.E_NOTIMPL;
        }

        #endregion

        #region IDebugProgramNode2 Members

        public int GetProgramName(out string pbstrProgramName)
        {
            pbstrProgramName = null;
            return VSConstants.E_NOTIMPL;
        }

        public int GetHostName(enum_GETHOSTNAME_TYPE dwHostNameType, out string pbstrHostName)
        {
            pbstrHostName = null;
            return VSConstants.E_NOTIMPL;
        }

        public int GetHostPid(AD_PROCESS_ID[] pHostProcessId)
        {
            // Only the first element of the array is written, so the caller must pass at least
            // one.
            pHostProcessId[0].ProcessIdType = (uint)enum_AD_PROCESS_ID.AD_PROCESS_ID_SYSTEM;
            pHostProcessId[0].dwProcessId = (uint)this.Process.Id;
            return VSConstants.S_OK;
        }

        public int GetHostMachineName_V7(out string pbstrHostMachineName)
        {
            pbstrHostMachineName = null;
            return VSConstants.E_NOTIMPL;
        }

        public int Attach_V7(IDebugProgram2 pMDMProgram, IDebugEventCallback2 pCallback, uint dwReason)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int DetachDebugger_V7()
        {
            return VSConstants.E_NOTIMPL;
        }

        #endregion

        #region Process model events

        private void OnThreadCreated(object sender, EventArgs<IThread> eventArgs)
        {
            // A repeated created event for the same model thread reuses the existing wrapper
            // instead of making a second one.
            var thread = this.threads.GetOrAdd(eventArgs.Value, value => new AD7Thread(this, value));
            if (this.isAttached)
            {
                this.Send(new AD7ThreadCreateEvent(), typeof(IDebugThreadCreateEvent2).GUID, thread);
            }
        }

        private void OnThreadExited(object sender, EventArgs<IThread> eventArgs)
        {
            AD7Thread thread;
            // A destroy event is sent only for a thread this engine knew about, and only once the
            // engine is attached.
            if (this.threads.TryRemove(eventArgs.Value, out thread) && this.isAttached)
            {
                this.Send(new AD7ThreadDestroyEvent(), typeof(IDebugThreadDestroyEvent2).GUID, thread);
            }
        }

        private void OnProcessExited(object sender, EventArgs<int> eventArgs)
        {
            // Binding results are cleared even if the engine never attached. The exit code from
            // the model becomes the program destroy event's argument.
            this.BreakpointManager.ClearBreakpointBindingResults();
            if (this.isAttached)
            {
                this.Send(new AD7ProgramDestroyEvent((uint)eventArgs.Value), typeof(IDebugProgramDestroyEvent2).GUID, null);
            }
        }

        /// <summary>
        /// A bound event is forwarded whether or not the engine is attached. The manager must
        /// already hold a pending breakpoint for the binding's breakpoint.
        /// </summary>
        private void OnBreakpointBound(object sender, EventArgs<IBreakpointBinding> eventArgs)
        {
            var pendingBreakpoint = this.BreakpointManager.GetPendingBreakpoint(eventArgs.Value.Breakpoint);
            var boundBreakpoint = pendingBreakpoint.AddBinding(eventArgs.Value);
            this.Send(new AD7BreakpointBoundEvent(pendingBreakpoint, boundBreakpoint), typeof(IDebugBreakpointBoundEvent2).GUID, null);
        }

        /// <summary>
        /// A binding removed because its pending breakpoint was deleted takes the pending breakpoint
        /// out of the manager as well.
        /// </summary>
        private void OnBreakpointUnbound(object sender, EventArgs<IBreakpointBinding> eventArgs)
        {
            // The manager removes the bound breakpoint. It also removes the pending one only when
            // that one is marked deleted.
            var pendingBreakpoint = this.BreakpointManager.GetPendingBreakpoint(eventArgs.Value.Breakpoint);
            this.BreakpointManager.RemoveBoundBreakpoint(eventArgs.Value, pendingBreakpoint.IsDeleted);
        }

        private void OnBreakpointBindFailure(object sender, EventArgs<IBreakpoint> eventArgs)
        {
            // Each bind failure adds one error breakpoint to the pending breakpoint and reports it
            // to the IDE.
            var pendingBreakpoint = this.BreakpointManager.GetPendingBreakpoint(eventArgs.Value);
            var errorBreakpoint = pendingBreakpoint.AddError();
            this.Send(new AD7BreakpointErrorEvent(errorBreakpoint), typeof(IDebugBreakpointErrorEvent2).GUID, null);
        }

        private void OnBreakpointHit(object sender, EventArgs<IBreakpointBinding> eventArgs)
        {
            var boundBreakpoint = this.BreakpointManager.GetBoundBreakpoint(eventArgs.Value);
            // The stopped flag is set before the event is sent, so a continue the IDE issues in
            // response will really resume. The hit is reported on the first known thread.
            this.isStopped = true;
            var boundBreakpoints = new AD7BoundBreakpointsEnum(new[] { boundBreakpoint });
            this.Send(new AD7BreakpointEvent(boundBreakpoints), typeof(IDebugBreakpointEvent2).GUID, this.threads.Values.FirstOrDefault());
        }

        private void OnStepComplete(object sender, EventArgs<IThread> eventArgs)
        {
            AD7Thread thread;
            // If the thread is unknown, the wrapper stays null and the event is sent without a
            // thread.
            this.threads.TryGetValue(eventArgs.Value, out thread);
            this.isStopped = true;
            this.Send(new AD7StepCompleteEvent(), typeof(IDebugStepCompleteEvent2).GUID, thread);
        }

        #endregion

        private void Send(AD7Event debugEvent, Guid eventId, IDebugThread2 thread)
        {
            uint attributes;
            // The event's own attributes, such as whether it is synchronous or stopping, go to the
            // IDE with it. The engine is passed as both engine and program, and the process is
            // passed as null.
            debugEvent.GetAttributes(out attributes);
            this.callback.Event(this, null, this, thread, debugEvent, ref eventId, attributes);
        }
    }
}
