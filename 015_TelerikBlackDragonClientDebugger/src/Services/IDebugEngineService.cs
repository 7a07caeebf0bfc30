/*
 * Contract for starting a debugger session for a given project.
 */
using Microsoft.VisualStudioTools.Project;

namespace Telerik.BlackDragon.Client.DebuggerEngine.Services
{
    public interface IDebugEngineService
    {
        void LaunchDebugger(ProjectNode project);
    }
}
