using System.Threading;

namespace Telerik.BlackDragon.Client.DebuggerProcess
{
    /// <summary>
    /// The process a device debug session runs as on this machine: the debug engine starts it and
    /// watches it, so the session lasts while it runs. It does no work of its own; the app being
    /// debugged runs on the device, and the engine ends this process when the session stops.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
