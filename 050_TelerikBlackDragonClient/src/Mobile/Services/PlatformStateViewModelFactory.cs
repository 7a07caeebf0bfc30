/*
 * A shared MEF factory that builds a platform state view model for a given device platform. Each
 * view model is tied to the Welmelin project active in Solution Explorer at the time of the call
 * and to the imported SynchronizationContext.
 */
using System.ComponentModel.Composition;
using System.Threading;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
    [Export(typeof(IPlatformStateViewModelFactory)), PartCreationPolicy(CreationPolicy.Shared)]
    internal class PlatformStateViewModelFactory : IPlatformStateViewModelFactory
    {
        [Import]
        public ISolutionExplorerSelectionService SolutionExplorerSelectionService { get; set; }

        /// <summary>
        /// The factory never uses this itself; it passes it on to each view model it creates.
        /// </summary>
        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        /// <summary>
        /// The active project is looked up anew on each call and wrapped in a new ProjectContext.
        /// Every call returns a new PlatformStateViewModel even though the factory itself is one
        /// shared instance.
        /// </summary>
        public IPlatformStateViewModel Create(DevicePlatform platform)
        {
            WelmelinProject.WelmelinProjectNode activeProject = SolutionExplorerSelectionService.ActiveProject<WelmelinProject.WelmelinProjectNode>();
            var projectContext = new ProjectContext(activeProject);

            return new PlatformStateViewModel(platform, projectContext, this.SynchronizationContext);
        }
    }
}
