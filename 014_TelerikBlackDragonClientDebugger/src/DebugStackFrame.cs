using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    /// <summary>
    /// One frame of a stopped thread, already mapped to its project file; locals and evaluation go
    /// through the bridge with this frame's id.
    /// </summary>
    internal class DebugStackFrame : DebugObjectBase, IStackFrame
    {
        public string Id { get; set; }

        public IModule Module { get; private set; }

        public IThread Thread { get; private set; }

        public string FileName { get; set; }

        public string FunctionName { get; set; }

        public SourceSpan SourceSpan { get; set; }

        public DebugStackFrame(IBridgeProcess bridge, IModule module, IThread thread)
            : base(bridge)
        {
            Module = module;
            Thread = thread;
        }

        public Task<IEvaluationResult> ExecuteAsync(string expression)
        {
            return Bridge.EvaluateAsync(this, expression);
        }

        public Task<IEnumerable<IEvaluationResult>> GetLocalsAsync()
        {
            return Bridge.GetObjectsAsync(this);
        }
    }
}
