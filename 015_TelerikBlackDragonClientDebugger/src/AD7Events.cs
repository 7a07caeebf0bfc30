/*
 * Defines the event objects the engine raises, plus the error breakpoint some of them carry.
 * AD7Event stores attribute flags fixed by each subclass's constructor and reports them from
 * GetAttributes. Creation, destruction, breakpoint-bound and breakpoint-error events are
 * asynchronous, while load-complete, step-complete and breakpoint-hit events carry
 * EVENT_ASYNC_STOP. The remaining classes return the objects or numbers they were built with, and
 * AD7ErrorBreakpoint points back to the pending breakpoint whose binding failed.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Debugger.Interop;

    /// <summary>
    /// An event the engine sends to the session debug manager; the attributes say whether the
    /// debuggee stops with it.
    /// </summary>
    internal class AD7Event : IDebugEvent2
    {
        /// <summary>
        /// Kept as the enum and cast to uint only when asked, since the interface reports
        /// attributes as a plain bit mask.
        /// </summary>
        private readonly enum_EVENTATTRIBUTES attributes;

        /// <summary>
        /// Protected so that events are made only through a subclass, which picks the attributes.
        /// </summary>
        protected AD7Event(enum_EVENTATTRIBUTES attributes)
        {
            this.attributes = attributes;
        }

        public int GetAttributes(out uint pdwAttrib)
        {
            pdwAttrib = (uint)this.attributes;
            return VSConstants.S_OK;
        }
    }

    internal sealed class AD7EngineCreateEvent : AD7Event, IDebugEngineCreateEvent2
    {
        private readonly IDebugEngine2 engine;

        public AD7EngineCreateEvent(IDebugEngine2 engine) : base(enum_EVENTATTRIBUTES.EVENT_ASYNCHRONOUS)
        {
            this.engine = engine;
        }

        public int GetEngine(out IDebugEngine2 pEngine)
        {
            pEngine = this.engine;
            return VSConstants.S_OK;
        }
    }

    internal sealed class AD7ProgramCreateEvent : AD7Event, IDebugProgramCreateEvent2
    {
        public AD7ProgramCreateEvent() : base(enum_EVENTATTRIBUTES.EVENT_ASYNCHRONOUS)
        {
        }
    }

    internal sealed class AD7ProgramDestroyEvent : AD7Event, IDebugProgramDestroyEvent2
    {
        private readonly uint exitCode;

        public AD7ProgramDestroyEvent(uint exitCode) : base(enum_EVENTATTRIBUTES.EVENT_ASYNCHRONOUS)
        {
            this.exitCode = exitCode;
        }

        public int GetExitCode(out uint pdwExit)
        {
            pdwExit = this.exitCode;
            return VSConstants.S_OK;
        }
    }

    internal sealed class AD7ThreadCreateEvent : AD7Event, IDebugThreadCreateEvent2
    {
        public AD7ThreadCreateEvent() : base(enum_EVENTATTRIBUTES.EVENT_ASYNCHRONOUS)
        {
        }
    }

    internal sealed class AD7ThreadDestroyEvent : AD7Event, IDebugThreadDestroyEvent2
    {
        public AD7ThreadDestroyEvent() : base(enum_EVENTATTRIBUTES.EVENT_ASYNCHRONOUS)
        {
        }

        public int GetExitCode(out uint pdwExit)
        {
            // Thread exit codes are not tracked, so every thread reports 0.
            pdwExit = 0;
            return VSConstants.S_OK;
        }
    }

    /// <summary>
    /// Stops the program once it is loaded, so the debugger binds its breakpoints and then continues.
    /// </summary>
    internal sealed class AD7LoadCompleteEvent : AD7Event, IDebugLoadCompleteEvent2
    {
        public AD7LoadCompleteEvent() : base(enum_EVENTATTRIBUTES.EVENT_ASYNC_STOP)
        {
        }
    }

    internal sealed class AD7StepCompleteEvent : AD7Event, IDebugStepCompleteEvent2
    {
        public AD7StepCompleteEvent() : base(enum_EVENTATTRIBUTES.EVENT_ASYNC_STOP)
        {
        }
    }

    internal sealed class AD7BreakpointEvent : AD7Event, IDebugBreakpointEvent2
    {
        /// <summary>
        /// The caller's enumerator is handed out as is, so every EnumBreakpoints call shares its
        /// read position.
        /// </summary>
        private readonly IEnumDebugBoundBreakpoints2 boundBreakpoints;

        public AD7BreakpointEvent(IEnumDebugBoundBreakpoints2 boundBreakpoints) : base(enum_EVENTATTRIBUTES.EVENT_ASYNC_STOP)
        {
            this.boundBreakpoints = boundBreakpoints;
        }

        public int EnumBreakpoints(out IEnumDebugBoundBreakpoints2 ppEnum)
        {
            ppEnum = this.boundBreakpoints;
            return VSConstants.S_OK;
        }
    }

    internal sealed class AD7BreakpointBoundEvent : AD7Event, IDebugBreakpointBoundEvent2
    {
        private readonly IDebugPendingBreakpoint2 pendingBreakpoint;
        private readonly IDebugBoundBreakpoint2 boundBreakpoint;

        public AD7BreakpointBoundEvent(IDebugPendingBreakpoint2 pendingBreakpoint, IDebugBoundBreakpoint2 boundBreakpoint)
            : base(enum_EVENTATTRIBUTES.EVENT_ASYNCHRONOUS)
        {
            this.pendingBreakpoint = pendingBreakpoint;
            this.boundBreakpoint = boundBreakpoint;
        }

        public int EnumBoundBreakpoints(out IEnumDebugBoundBreakpoints2 ppEnum)
        {
            // Builds a fresh one-item enumerator on each call, so every caller starts at position
            // zero.
            ppEnum = new AD7BoundBreakpointsEnum(new[] { this.boundBreakpoint });
            return VSConstants.S_OK;
        }

        public int GetPendingBreakpoint(out IDebugPendingBreakpoint2 ppPendingBP)
        {
            ppPendingBP = this.pendingBreakpoint;
            return VSConstants.S_OK;
        }
    }

    internal sealed class AD7BreakpointErrorEvent : AD7Event, IDebugBreakpointErrorEvent2
    {
        private readonly IDebugErrorBreakpoint2 errorBreakpoint;

        public AD7BreakpointErrorEvent(IDebugErrorBreakpoint2 errorBreakpoint) : base(enum_EVENTATTRIBUTES.EVENT_ASYNCHRONOUS)
        {
            this.errorBreakpoint = errorBreakpoint;
        }

        public int GetErrorBreakpoint(out IDebugErrorBreakpoint2 ppErrorBP)
        {
            ppErrorBP = this.errorBreakpoint;
            return VSConstants.S_OK;
        }
    }

    /// <summary>
    /// A breakpoint that could not be bound, as the error breakpoint enumerations and events report it.
    /// </summary>
    internal sealed class AD7ErrorBreakpoint : IDebugErrorBreakpoint2
    {
        private readonly IDebugPendingBreakpoint2 pendingBreakpoint;

        public AD7ErrorBreakpoint(IDebugPendingBreakpoint2 pendingBreakpoint)
        {
            this.pendingBreakpoint = pendingBreakpoint;
        }

        public int GetBreakpointResolution(out IDebugErrorBreakpointResolution2 ppErrorResolution)
        {
            // Makes a new resolution object on each call; beyond the pending breakpoint, nothing
            // about the failure is stored here.
            ppErrorResolution = new AD7ErrorBreakpointResolution();
            return VSConstants.S_OK;
        }

        public int GetPendingBreakpoint(out IDebugPendingBreakpoint2 ppPendingBreakpoint)
        {
            ppPendingBreakpoint = this.pendingBreakpoint;
            return VSConstants.S_OK;
        }
    }
}
