using Telerik.BlackDragon.Client.Mobile;
using System;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    /// <summary>
    /// Represents a process with threads under control of the diagnostics model.
    /// </summary>
    public interface IProcess
    {
        /// <summary>
        /// Gets the unique identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        int Id { get; }

        /// <summary>
        /// Gets a value indicating whether this process has exited.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this process has exited; otherwise, <c>false</c>.
        /// </value>
        bool HasExited { get; }

        /// <summary>
        /// Raised once the process has loaded, before any work on it is expected.
        /// </summary>
        event EventHandler ProcessLoaded;

        /// <summary>
        /// Occurs when [process exited].
        /// </summary>
        event EventHandler<EventArgs<int>> ProcessExited;

        /// <summary>
        /// Module events drive breakpoint rebinding: breakpoints can bind only once their module is
        /// loaded.
        /// </summary>
        event EventHandler<EventArgs<IModule>> ModuleLoaded;

        event EventHandler ModulesUnloaded;

        event EventHandler<EventArgs<IBreakpointBinding>> BreakpointBound;

        event EventHandler<EventArgs<IBreakpointBinding>> BreakpointUnbound;

        /// <summary>
        /// Raised when a breakpoint could not be bound to any code.
        /// </summary>
        event EventHandler<EventArgs<IBreakpoint>> BreakpointBindFailure;

        event EventHandler<EventArgs<IBreakpointBinding>> BreakpointHit;

        event EventHandler<EventArgs<IThread>> ThreadCreated;

        event EventHandler<EventArgs<IThread>> ThreadExited;

        /// <summary>
        /// Raised when a step into, over or out on the thread finishes.
        /// </summary>
        event EventHandler<EventArgs<IThread>> StepComplete;

        /// <summary>
        /// Starts process execution on the device
        /// </summary>
        /// <param name="fileName">
        /// The file to start debugging</param>
        /// <param name="workPath">
        /// The working directory</param>
        /// <returns>
        /// True if successfull, otherwise false</returns>
        bool Start(string fileName, string workPath);

        /// <summary>
        /// killProcess chooses between ending the process and only detaching from it.
        /// </summary>
        void Terminate(bool killProcess);

        /// <summary>
        /// Adds the breakpoint.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="position">The position.</param>
        IBreakpoint AddBreakpoint(string fileName, SourcePosition position);
    }
}
