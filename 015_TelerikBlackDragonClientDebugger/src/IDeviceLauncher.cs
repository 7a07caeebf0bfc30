/*
 * Extends a debug launcher with the targeted mobile device and a remote debuggable endpoint.
 */
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.SelnoRex.DebugTarget;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    public interface IDeviceLauncher : IDebugLauncher
    {
        IMobileDevice Device { get; }

        IRemoteDebuggable Debuggable { get; }
    }
}
