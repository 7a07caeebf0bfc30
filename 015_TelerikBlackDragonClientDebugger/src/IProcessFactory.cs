/*
 * Creates IProcess instances so callers need no concrete process type.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    public interface IProcessFactory
    {
        IProcess CreateProcess();
    }
}
