using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.DebuggerEngine.V8;
using Telerik.BlackDragon.Client.DebuggerEngine.WebKit;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.SelnoRex.DebugTarget;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    /// <summary>
    /// Makes the process model for the app view the chosen device launcher found. A NativeScript
    /// app on Android is debugged over the V8 debug protocol; web views, and every app on iOS, over
    /// the WebKit remote protocol.
    /// </summary>
    [Export(typeof(IProcessFactory))]
    internal class ProcessFactory : IProcessFactory
    {
        [Import]
        public IDebugLauncherSelectionService LauncherSelectionService { get; set; }

        [Import]
        public ICompositionService CompositionService { get; set; }

        public IProcess CreateProcess()
        {
            var launcher = (IDeviceLauncher)this.LauncherSelectionService.CurrentDebugLauncher;
            var debuggable = launcher.Debuggable;

            DebugProcessBase process;
            if (debuggable.Platform == DevicePlatform.Android && debuggable.Framework == ProjectFramework.NativeScript)
            {
                process = new V8DebugProcess(debuggable);
            }
            else
            {
                process = new WebKitDebugProcess(debuggable);
            }

            this.CompositionService.SatisfyImportsOnce(process);
            return process;
        }
    }
}
