/*
 * Starts a debug session for a project by asking Visual Studio to create the debugger host
 * executable found in the extension root folder, running it in the project folder under this
 * engine's custom identifier. The class is exported through MEF and takes the extension root from
 * the imported SelnoRex.
 */
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudioTools.Project;
using System.ComponentModel.Composition;
using System.IO;
using System.Runtime.InteropServices;

namespace Telerik.BlackDragon.Client.DebuggerEngine.Services
{
    [Export(typeof(IDebugEngineService))]
    class DebugEngineService : IDebugEngineService
    {
        private const string DebuggerProcess = "Telerik.BlackDragon.Client.DebuggerProcess.exe";

        [Import]
        public ISelnoRex SelnoRex { get; set; }

        public void LaunchDebugger(ProjectNode project)
        {
            string extensionPath = this.SelnoRex.ExtensionRootFolder;

            VsDebugTargetInfo debugInfo = new VsDebugTargetInfo();
            // VsDebugTargetInfo must carry its own marshalled size in cbSize.
            debugInfo.cbSize = (uint)Marshal.SizeOf(debugInfo);
            debugInfo.dlo = DEBUG_LAUNCH_OPERATION.DLO_CreateProcess;
            debugInfo.bstrExe = Path.Combine(extensionPath, DebuggerProcess);
            debugInfo.bstrCurDir = project.ProjectFolder;
            debugInfo.clsidCustom = EngineConstants.EngineIdentifierGuid;
            debugInfo.grfLaunch = 32;

            VsShellUtilities.LaunchDebugger(project.Site, debugInfo);
        }
    }
}
