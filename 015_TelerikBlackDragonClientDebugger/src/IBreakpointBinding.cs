/*
 * Describes one binding of a breakpoint, with an id, hit count, and async update and removal, and
 * enumerates the hit-count comparison kinds.
 */
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    public interface IBreakpointBinding : IDebugObject
    {
        IBreakpoint Breakpoint { get; }
        string Id { get; set; }
        int HitCount { get; set; }
        Task UpdateAsync();
        Task RemoveAsync();
    }

    public enum BreakOnKind
    {
        Always,
        Equal,
        GreaterThanOrEqual,
        Mod
    }
}
