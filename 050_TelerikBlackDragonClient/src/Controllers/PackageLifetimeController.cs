/*
 * Ties the application service's lifetime to the package's. Once imports are set, it subscribes to
 * the package's Initialized and Disposing events. It starts the application service on the first
 * event and exits it on the second.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Controllers
{
    class PackageLifetimeController : IController, IPartImportsSatisfiedNotification
    {
        [Import]
        public ISelnoRex SelnoRex { get; set; }

        [Import]
        public IApplicationService ApplicationService { get; set; }

        public void OnImportsSatisfied()
        {
            // This happens here and not in the constructor because imported properties are still
            // null until composition completes.
            SelnoRex.Initialized += OnPackageInitialized;
            SelnoRex.Disposing += OnPackageDisposing;
        }

        private void OnPackageInitialized(object sender, System.EventArgs eventArgs)
        {
            ApplicationService.Start();
        }

        private void OnPackageDisposing(object sender, System.EventArgs eventArgs)
        {
            ApplicationService.Exit();
        }
    }
}
