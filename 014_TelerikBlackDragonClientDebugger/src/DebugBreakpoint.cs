/*
 * Holds a breakpoint's settings: file, source span, condition, break mode and enabled flag.
 * Callers fill them in, then call BindAsync, which hands this whole object to the bridge.
 */
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    internal class DebugBreakpoint : DebugObjectBase, IBreakpoint
    {
        public string FileName { get; set; }

        public SourceSpan Location { get; set; }

        public string Condition { get; set; }

        public BreakOn BreakOn { get; set; }

        public bool IsEnabled { get; set; }

        public DebugBreakpoint(IBridgeProcess bridge)
            : base(bridge)
        {
        }

        public Task BindAsync()
        {
            return Bridge.BindBreakpointAsync(this);
        }
    }
}
