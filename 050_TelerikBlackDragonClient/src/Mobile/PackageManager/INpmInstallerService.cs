/*
 * Schedules npm installs of all package.json dependencies and the pruning of unneeded modules for
 * a project, and raises an event carrying npm output text.
 */
using System;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;

namespace Telerik.BlackDragon.Client.Mobile.PackageManager
{
    public interface INpmInstallerService
    {
        void ScheduleInstallAllDependencies(IPackageJsonModel packageJsonModel, IWelmelinProject project);

        void SchedulePruneNotNeededModules(IWelmelinProject project);

        event EventHandler<EventArgs<string>> NpmOutputReceived;
    }
}
