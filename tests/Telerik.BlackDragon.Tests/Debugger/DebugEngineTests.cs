/*
 * Drives the AD7 debug engine through a whole session against an in-memory process and records
 * every event it sends to the IDE callback. The test swaps the global ServiceLocator for a MEF
 * container holding a factory that returns one shared Process, a BreakpointManager and a
 * synchronous deadlock-mitigation service. It restores the previous locator in finally. Process
 * raises its events by invoking them directly, so each must already have a handler when raised;
 * launching comes before any simulated device event for that reason. Breakpoint is its own binding
 * and binds at once through the process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Debugger.Interop;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.DebuggerEngine;
using Telerik.BlackDragon.Common.ServiceLocation;
using Xunit;

namespace Telerik.BlackDragon.Tests.Debugger
{
    /// <summary>
    /// The debug engine as the IDE's debugger drives it: launch, attach, a breakpoint set in a file,
    /// a hit on it, continue, and the end of the program, seen through the events the engine sends.
    /// </summary>
    public class DebugEngineTests
    {
        [Fact]
        public void EngineTurnsTheSessionIntoDebuggerEvents()
        {
            var process = new Process();
            // These three exports are what code resolving services through the locator can get
            // during the test.
            var container = new CompositionContainer();
            container.ComposeExportedValue<IProcessFactory>(new ProcessFactory(process));
            container.ComposeExportedValue<IBreakpointManager>(new BreakpointManager());
            container.ComposeExportedValue<IDeadlocksMitigationService>(new DeadlocksMitigationService());
            var previousLocator = ServiceLocator.Current;
            ServiceLocator.Current = new CompositionServiceLocator(container);
            try
            {
                var events = new Callback();
                var engine = new AD7Engine();
                IDebugProcess2 debugProcess;
                // LaunchSuspended returns 0 (S_OK) and, as FileName shows, has started the shared
                // Process with the executable path; Start also raises ThreadCreated.
                Assert.Equal(0, engine.LaunchSuspended(null, new Port(), "host.exe", null, "/project", null, null, 0, 0, 0, 0, events, out debugProcess));
                Assert.Equal("host.exe", process.FileName);

                // The engine itself is passed as the program to attach to; the events that follow
                // are expected in exactly this order: engine create, program create, thread
                // create, load complete.
                Assert.Equal(0, engine.Attach(new IDebugProgram2[] { engine }, null, 1, events, enum_ATTACH_REASON.ATTACH_REASON_LAUNCH));
                // Events are identified by interface GUID, the value the callback receives in
                // riidEvent.
                Assert.Equal(new[] { typeof(IDebugEngineCreateEvent2), typeof(IDebugProgramCreateEvent2), typeof(IDebugThreadCreateEvent2), typeof(IDebugLoadCompleteEvent2) }.Select(type => type.GUID), events.Received);

                // The program was never stopped at the load event, so going on does not resume it.
                engine.Execute();
                // Resumed counts ResumeAsync calls on the one thread, so 0 here and 1 after
                // Continue tell the two cases apart.
                Assert.Equal(0, process.Thread.Resumed);

                IDebugPendingBreakpoint2 pendingBreakpoint;
                engine.CreatePendingBreakpoint(new BreakpointRequest("/project/app/main.js", 4), out pendingBreakpoint);
                Assert.Equal(0, pendingBreakpoint.Bind());
                Assert.Equal("/project/app/main.js", process.Breakpoint.FileName);
                // The line given to the request comes back unchanged as the position's Line.
                Assert.Equal(4, process.Breakpoint.Position.Line);
                Assert.Equal(typeof(IDebugBreakpointBoundEvent2).GUID, events.Received.Last());

                // Simulates the device hitting the breakpoint; the engine should report a
                // breakpoint event whose thread is an AD7Thread, the object Continue then takes.
                process.Hit();
                Assert.Equal(typeof(IDebugBreakpointEvent2).GUID, events.Received.Last());
                Assert.IsType<AD7Thread>(events.Threads.Last());
                engine.Continue(events.Threads.Last());
                Assert.Equal(1, process.Thread.Resumed);

                // Exit marks the process exited and raises ProcessExited with code 3, which should
                // come back through the program destroy event's GetExitCode.
                process.Exit(3);
                Assert.Equal(typeof(IDebugProgramDestroyEvent2).GUID, events.Received.Last());
                uint exitCode;
                ((IDebugProgramDestroyEvent2)events.Events.Last()).GetExitCode(out exitCode);
                Assert.Equal(3u, exitCode);
            }
            finally
            {
                // Restores the saved locator even when an assertion fails, since
                // ServiceLocator.Current is process-wide.
                ServiceLocator.Current = previousLocator;
            }
        }

        /// <summary>
        /// Records each event in three parallel lists, one entry per call, so the same index in
        /// Received, Events and Threads describes the same event, and Last() on each refers to the
        /// latest one.
        /// </summary>
        private class Callback : IDebugEventCallback2
        {
            public List<Guid> Received { get; } = new List<Guid>();

            public List<IDebugEvent2> Events { get; } = new List<IDebugEvent2>();

            public List<IDebugThread2> Threads { get; } = new List<IDebugThread2>();

            public int Event(IDebugEngine2 pEngine, IDebugProcess2 pProcess, IDebugProgram2 pProgram, IDebugThread2 pThread, IDebugEvent2 pEvent, ref Guid riidEvent, uint dwAttrib)
            {
                this.Received.Add(riidEvent);
                this.Events.Add(pEvent);
                this.Threads.Add(pThread);
                return 0;
            }
        }

        /// <summary>
        /// Port that answers every query with 0 and a null or empty result; LaunchSuspended is
        /// expected to succeed with it.
        /// </summary>
        private class Port : IDebugPort2
        {
            public int GetPortName(out string pbstrName) { pbstrName = null; return 0; }

            public int GetPortId(out Guid pguidPort) { pguidPort = Guid.Empty; return 0; }

            public int GetPortRequest(out IDebugPortRequest2 ppRequest) { ppRequest = null; return 0; }

            public int GetPortSupplier(out IDebugPortSupplier2 ppSupplier) { ppSupplier = null; return 0; }

            public int GetProcess(AD_PROCESS_ID ProcessId, out IDebugProcess2 ppProcess) { ppProcess = null; return 0; }

            public int EnumProcesses(out IEnumDebugProcesses2 ppEnum) { ppEnum = null; return 0; }
        }

        /// <summary>
        /// A breakpoint set on a line of a file, as the IDE asks for it.
        /// </summary>
        private class BreakpointRequest : IDebugBreakpointRequest2, IDebugDocumentPosition2
        {
            private readonly string fileName;
            private readonly uint line;

            public BreakpointRequest(string fileName, uint line)
            {
                this.fileName = fileName;
                this.line = line;
            }

            /// <summary>
            /// Reports the request as a file-and-line breakpoint, the only kind this class
            /// describes.
            /// </summary>
            public int GetLocationType(enum_BP_LOCATION_TYPE[] pBPLocationType)
            {
                pBPLocationType[0] = enum_BP_LOCATION_TYPE.BPLT_CODE_FILE_LINE;
                return 0;
            }

            public int GetRequestInfo(enum_BPREQI_FIELDS dwFields, BP_REQUEST_INFO[] pBPRequestInfo)
            {
                pBPRequestInfo[0].bpLocation.bpLocationType = (uint)enum_BP_LOCATION_TYPE.BPLT_CODE_FILE_LINE;
                // The location's union member carries a COM IUnknown pointer to this object, which
                // also implements IDebugDocumentPosition2, so the file name and range are
                // reachable through it.
                pBPRequestInfo[0].bpLocation.unionmember2 = Marshal.GetIUnknownForObject(this);
                return 0;
            }

            public int GetFileName(out string pbstrFileName) { pbstrFileName = this.fileName; return 0; }

            public int GetDocument(out IDebugDocument2 ppDoc) { ppDoc = null; return 0; }

            public int IsPositionInDocument(IDebugDocument2 pDoc) { return 0; }

            public int GetRange(TEXT_POSITION[] pBegPosition, TEXT_POSITION[] pEndPosition)
            {
                // Only the line fields of begin and end are written, both with the same line, so
                // the request names one line; the uint 4 passes through as given.
                pBegPosition[0].dwLine = pEndPosition[0].dwLine = this.line;
                return 0;
            }
        }

        /// <summary>
        /// Runs each async method to completion on the calling thread and treats the main thread as
        /// already reached, so work handed to Run has finished when Run returns and the test can
        /// assert right after.
        /// </summary>
        private class DeadlocksMitigationService : IDeadlocksMitigationService
        {
            public void Run(Func<Task> asyncMethod)
            {
                asyncMethod().GetAwaiter().GetResult();
            }

            public Task SwitchToMainThreadAsync()
            {
                return Task.FromResult(0);
            }
        }

        /// <summary>
        /// Returns the same Process on every call, so the test observes the very instance the
        /// engine drives.
        /// </summary>
        private class ProcessFactory : IProcessFactory
        {
            private readonly IProcess process;

            public ProcessFactory(IProcess process)
            {
                this.process = process;
            }

            public IProcess CreateProcess()
            {
                return this.process;
            }
        }

        /// <summary>
        /// The process model of a device session, raising what the device would report.
        /// </summary>
        private class Process : IProcess
        {
            /// <summary>
            /// Only ThreadCreated, BreakpointBound, BreakpointHit and ProcessExited are raised
            /// here; the rest satisfy IProcess.
            /// </summary>
            public event EventHandler ProcessLoaded;
            public event EventHandler<EventArgs<int>> ProcessExited;
            public event EventHandler<EventArgs<IModule>> ModuleLoaded;
            public event EventHandler ModulesUnloaded;
            public event EventHandler<EventArgs<IBreakpointBinding>> BreakpointBound;
            public event EventHandler<EventArgs<IBreakpointBinding>> BreakpointUnbound;
            public event EventHandler<EventArgs<IBreakpoint>> BreakpointBindFailure;
            public event EventHandler<EventArgs<IBreakpointBinding>> BreakpointHit;
            public event EventHandler<EventArgs<IThread>> ThreadCreated;
            public event EventHandler<EventArgs<IThread>> ThreadExited;
            public event EventHandler<EventArgs<IThread>> StepComplete;

            public int Id => 42;

            public bool HasExited { get; private set; }

            public string FileName { get; private set; }

            public Thread Thread { get; private set; }

            public Breakpoint Breakpoint { get; private set; }

            /// <summary>
            /// Records the file name, creates the single thread and announces it before reporting
            /// success.
            /// </summary>
            public bool Start(string fileName, string workPath)
            {
                this.FileName = fileName;
                this.Thread = new Thread(this);
                this.ThreadCreated(this, new EventArgs<IThread>(this.Thread));
                return true;
            }

            public void Terminate(bool killProcess)
            {
            }

            /// <summary>
            /// Replaces any earlier breakpoint, so only the latest one is tracked; the returned
            /// object is also its own binding.
            /// </summary>
            public IBreakpoint AddBreakpoint(string fileName, SourcePosition position)
            {
                this.Breakpoint = new Breakpoint(this) { FileName = fileName, Position = position };
                return this.Breakpoint;
            }

            /// <summary>
            /// Called back from Breakpoint.BindAsync; the binding raised is the breakpoint itself.
            /// </summary>
            public void Bind(Breakpoint breakpoint)
            {
                this.BreakpointBound(this, new EventArgs<IBreakpointBinding>(breakpoint.Binding));
            }

            /// <summary>
            /// Raises a hit on the last added breakpoint, so a breakpoint must have been added
            /// first.
            /// </summary>
            public void Hit()
            {
                this.BreakpointHit(this, new EventArgs<IBreakpointBinding>(this.Breakpoint.Binding));
            }

            /// <summary>
            /// HasExited is set before the event is raised, so handlers already see the process as
            /// exited.
            /// </summary>
            public void Exit(int exitCode)
            {
                this.HasExited = true;
                this.ProcessExited(this, new EventArgs<int>(exitCode));
            }
        }

        /// <summary>
        /// Main thread with id 1 and no stack frames; only ResumeAsync has an effect, counting
        /// calls in Resumed.
        /// </summary>
        private class Thread : IThread
        {
            public Thread(IProcess process)
            {
                this.Process = process;
            }

            public object Data => null;

            public int Id => 1;

            public string Name => "Main";

            public bool IsWorker => false;

            public IProcess Process { get; }

            public int Resumed { get; private set; }

            public Task<IEnumerable<IStackFrame>> GetFramesAsync() => Task.FromResult(Enumerable.Empty<IStackFrame>());

            public Task ResumeAsync()
            {
                this.Resumed++;
                return Task.FromResult(0);
            }

            public Task StepIntoAsync() => Task.FromResult(0);

            public Task StepOverAsync() => Task.FromResult(0);

            public Task StepOutAsync() => Task.FromResult(0);
        }

        /// <summary>
        /// Breakpoint that serves as its own binding: Binding and the explicit
        /// IBreakpointBinding.Breakpoint both return this, so one object carries both the request
        /// and the bound state.
        /// </summary>
        private class Breakpoint : IBreakpoint, IBreakpointBinding
        {
            private readonly Process process;

            public Breakpoint(Process process)
            {
                this.process = process;
            }

            public object Data => null;

            public string FileName { get; set; }

            public SourcePosition Position { get; set; }

            /// <summary>
            /// A zero-width span from Position to Position, marked zero-based.
            /// </summary>
            public SourceSpan Location => new SourceSpan(this.Position, this.Position, SourcePositionType.ZeroBased);

            public string Condition { get; set; }

            public BreakOn BreakOn { get; set; }

            public bool IsEnabled { get; set; }

            public IBreakpointBinding Binding => this;

            IBreakpoint IBreakpointBinding.Breakpoint => this;

            public string Id { get; set; }

            public int HitCount { get; set; }

            /// <summary>
            /// The device binds it at once.
            /// </summary>
            public Task BindAsync()
            {
                this.process.Bind(this);
                return Task.FromResult(0);
            }

            public Task UpdateAsync() => Task.FromResult(0);

            public Task RemoveAsync() => Task.FromResult(0);
        }
    }
}
