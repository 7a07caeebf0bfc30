/*
 * Carries the project hierarchy whose active configuration changed to subscribers of the build
 * manager service's ActiveProjectConfigurationChange event.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace Telerik.BlackDragon.Client.Services.SolutionBuildManager
{
    public class ActiveProjectConfigurationChangeEventArgs : EventArgs
    {
        public IVsHierarchy Hierarchy { get; private set; }

        public ActiveProjectConfigurationChangeEventArgs(IVsHierarchy hierarchy)
        {
            Hierarchy = hierarchy;
        }
    }
}
