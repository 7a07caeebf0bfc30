/*
 * Enumerates variable scope kinds: global, local, with, closure, catch, other.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    public enum ScopeType
    {
        Global,
        Local,
        With,
        Closure,
        Catch,
        Other
    }
}
