/*
 * One binding of a breakpoint, holding its id, hit count and the breakpoint it came from. Updating
 * and removing both pass the binding itself to the bridge, and nothing here changes local state.
 */
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    internal class DebugBreakpointBinding : DebugObjectBase, IBreakpointBinding
    {
        public string Id { get; set; }

        public int HitCount { get; set; }
        
        /// <summary>
        /// Set only in the constructor.
        /// </summary>
        public IBreakpoint Breakpoint { get; private set; }

        public DebugBreakpointBinding(IBridgeProcess bridge, IBreakpoint breakpoint)
            : base(bridge)
        {
            Breakpoint = breakpoint;
        }

        public Task UpdateAsync()
        {
            return Bridge.UpdateBreakpointAsync(this);
        }

        public Task RemoveAsync()
        {
            return Bridge.RemoveBreakpointAsync(this);
        }
    }
}
