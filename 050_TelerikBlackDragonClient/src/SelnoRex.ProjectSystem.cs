using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudioTools.Project;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Simulator;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.SelnoRex.DebugTarget;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// The package's project types: one factory per project type id, each composed from the
    /// package's container before the shell gets it.
    /// </summary>
    [ProvideProjectFactory(typeof(DefaultWelmelinProjectFactory), null, "BlackDragon project files (*.iceproj;*.abproject);*.iceproj;*.abproject", "iceproj", "iceproj;abproject", null)]
    public sealed partial class SelnoRex
    {
        [Import]
        internal IDebugLauncherSelectionService DebugLauncherSelectionService { get; set; }

        /// <summary>
        /// The launcher that starts or debugs a project with the debug target chosen in the IDE.
        /// </summary>
        public IProjectLauncher GetLauncher(WelmelinProjectNode project)
        {
            return new WelmelinProjectLauncher(this.DebugLauncherSelectionService);
        }

        partial void RegisterProjectFactories()
        {
            this.RegisterProjectFactory(this.Compose(new DefaultWelmelinProjectFactory(this)));
            this.RegisterFrameworkProjectFactories();
        }

        /// <summary>
        /// The frameworks' project types are registered from their own file.
        /// </summary>
        partial void RegisterFrameworkProjectFactories();

        private ProjectFactory Compose(ProjectFactory factory)
        {
            this.bootstrapper.Container.SatisfyImportsOnce(factory);
            return factory;
        }
    }
}
