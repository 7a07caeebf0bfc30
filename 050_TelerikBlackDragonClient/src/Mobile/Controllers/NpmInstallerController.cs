namespace Telerik.BlackDragon.Client.Mobile.Controllers {
    using System.ComponentModel.Composition;
    using Modules.PackageManagement.Services;

    class NpmInstallerController : IController {
        readonly IPackageJsonService packageJsonService;
        readonly Mobile.PackageManager.INpmInstallerService npmInstaller;

        [ImportingConstructor]
        public NpmInstallerController(IPackageJsonService packageJsonService,
                                      Mobile.PackageManager.INpmInstallerService npmInstaller) {
            this.packageJsonService = packageJsonService;
            this.packageJsonService.DependenciesChanged += OnDependenciesChanged;
            this.npmInstaller = npmInstaller;
        }

        /// <summary>
        /// Order matters here. An Invalid flag suppresses everything, even when added or removed
        /// flags are also set. A removal prunes only when no version changed. Every other
        /// combination reinstalls all dependencies.
        /// </summary>
        private void OnDependenciesChanged(object sender, DependenciesChangedEventArgs e) {
            if (e.Flags.HasFlag(PackageJsonFlags.Invalid)) {
                return;
            } else if (e.Flags.HasFlag(PackageJsonFlags.DependenciesAdded)) {
                this.npmInstaller.ScheduleInstallAllDependencies(e.PackageJsonModel, e.Project);
            } else if (e.Flags.HasFlag(PackageJsonFlags.DependenciesRemoved) && !e.Flags.HasFlag(PackageJsonFlags.DependenciesVersionChanged)) {
                this.npmInstaller.SchedulePruneNotNeededModules(e.Project);
            } else {
                this.npmInstaller.ScheduleInstallAllDependencies(e.PackageJsonModel, e.Project);
            }
        }
    }
}
