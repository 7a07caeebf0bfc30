using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    /// <summary>
    /// An upgrade runs in two phases around closing the solution. PreSolutionCloseUpgrade still
    /// receives the IDE hierarchy, while PostSolutionCloseUpgrade gets only the file name.
    /// CanUpgrade and Mandatory decide whether either phase runs.
    /// </summary>
    public interface IProjectUpgrader
    {
        /// <summary>
        /// Project GUIDs to check if are generated through that upgrader.
        /// </summary>
        IEnumerable<Guid> ProjectTypeGuids { get; }

        /// <summary>
        /// Determins whether the upgrade is mandatory or not.
        /// </summary>
        bool Mandatory { get; }

        /// <summary>
        /// Determins whether the upgrader can handle upgrades for this solution/project.
        /// </summary>
        /// <param name="projectFileName">Path to a solution/project file to determine the upgrader's status.</param>
        bool CanUpgrade(string projectFileName);

        /// <summary>
        /// Upgrades the project and, if needed, the solution before the solution gets closed.
        /// </summary>
        /// <param name="projectFileName">Path to the project file to be upgraded.</param>
        /// <param name="hierarchy">Project hierarchy provided by the IDE.</param>
        /// <returns>True is the project was successfully upgraded, false otherwise.</returns>
        bool PreSolutionCloseUpgrade(string projectFileName, IVsHierarchy hierarchy);

        /// <summary>
        /// Reloads the project after the solution is closed.
        /// </summary>
        /// <param name="projectFileName">Path to the project file to be reloaded.</param>
        void PostSolutionCloseUpgrade(string projectFileName);

        /// <summary>
        /// Returns upgrade details if any.
        /// </summary>
        WorkspaceUpgradeInfo GetUpgradeDetails(string projectFileName);
    }
}
