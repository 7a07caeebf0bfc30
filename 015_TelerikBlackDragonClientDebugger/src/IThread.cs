using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    /// <summary>
    /// Represents a thread which is part of executing <see cref="IProcess"/>.
    /// </summary>
    public interface IThread : IDebugObject
    {
        int Id { get; }

        string Name { get; }

        /// <summary>
        /// Marks a worker thread rather than the main script thread.
        /// </summary>
        bool IsWorker { get; }

        IProcess Process { get; }

        /// <summary>
        /// Frames are fetched asynchronously, and only while the thread is stopped.
        /// </summary>
        Task<IEnumerable<IStackFrame>> GetFramesAsync();

        Task ResumeAsync();

        Task StepIntoAsync();

        Task StepOverAsync();

        Task StepOutAsync();
    }
}
