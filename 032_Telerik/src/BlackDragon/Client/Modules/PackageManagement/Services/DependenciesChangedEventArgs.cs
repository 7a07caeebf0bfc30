/*
 * Event data for a dependency change: the project, its package.json model and a PackageJsonFlags
 * value. All three are set once in the constructor and cannot be changed from outside afterwards.
 */
using System;
using Telerik.BlackDragon.Client.Mobile;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.Services
{
    public class DependenciesChangedEventArgs : EventArgs
    {
        public IWelmelinProject Project { get; private set; }

        public IPackageJsonModel PackageJsonModel { get; private set; }

        public PackageJsonFlags Flags { get; private set; }

        public DependenciesChangedEventArgs(IWelmelinProject project, IPackageJsonModel packageJsonModel, PackageJsonFlags flags)
        {
            this.Project = project;
            this.PackageJsonModel = packageJsonModel;
            this.Flags = flags;
        }
    }
}
