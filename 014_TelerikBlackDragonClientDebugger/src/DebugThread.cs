/*
 * Presents the bridged process as a debugger thread whose operations are all delegated to that
 * bridge. Getting frames, resuming and the three step kinds carry no thread id, so they act on
 * whatever the bridge holds. Id, Name and IsWorker are only stored here for whoever creates the
 * thread.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    /// <summary>
    /// The script thread of a bridged process; its frames and stepping are the bridge's.
    /// </summary>
    internal class DebugThread : DebugObjectBase, IThread
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsWorker { get; set; }

        /// <summary>
        /// The owning process is the bridge object itself.
        /// </summary>
        public IProcess Process
        {
            get { return Bridge; }
        }

        public DebugThread(IBridgeProcess bridge)
            : base(bridge)
        {
        }

        public Task<IEnumerable<IStackFrame>> GetFramesAsync()
        {
            return Bridge.GetFramesAsync();
        }

        public Task ResumeAsync()
        {
            return Bridge.ResumeAsync();
        }

        public Task StepIntoAsync()
        {
            return Bridge.StepIntoAsync();
        }

        public Task StepOverAsync()
        {
            return Bridge.StepOverAsync();
        }

        public Task StepOutAsync()
        {
            return Bridge.StepOutAsync();
        }
    }
}
