/*
 * Ties project synchronization to sign-in state. When imports are satisfied, it syncs every active
 * WelmelinProjectNode if the user is already signed in, then follows newly registered projects. It
 * always subscribes to login and logout. Login syncs all active projects and starts following
 * registrations. Logout stops following them and marks each active project as not synchronized.
 */
namespace Telerik.BlackDragon.Client.CloudProjects.Controllers
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;

    using Telerik.BlackDragon.Client;
    using Telerik.BlackDragon.Client.CloudProjects.Services;
    using Telerik.BlackDragon.Client.WelmelinProject;
    using Telerik.BlackDragon.Client.Services;

    public class InitialSynchronizationController : IController, IPartImportsSatisfiedNotification
    {
        [Import]
        public IWelmelinProjectRegistry ProjectRegistry { get; set; }

        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        [Import]
        public ISolutionExplorerSelectionService SelectionService { get; set; }

        [Import]
        public IProjectSynchronizationService ProjectSynchronizationService { get; set; }

        public void OnImportsSatisfied()
        {
            // Registered is followed only while signed in. Projects opened while signed out are
            // picked up by the full sync on the next login.
            if (this.AuthenticationService.IsUserAuthenticated())
            {
                this.SynchronizeAll();
                this.ProjectRegistry.Registered += this.OnProjectRegistered;
            }

            // Registered is also subscribed inside OnLoggedIn, so projects opened after a later
            // sign-in are synced per project.
            this.AuthenticationService.LoggedIn += this.OnLoggedIn;
            this.AuthenticationService.LoggedOut += this.OnLoggedOut;
        }

        private void OnLoggedOut(object sender, System.EventArgs e)
        {
            // Once the handler is removed, projects registered while signed out stay unsynced
            // until the next login.
            this.ProjectRegistry.Registered -= this.OnProjectRegistered;

            this.GetAllProjects().ForEach(project => project.IsSynchronized = false);
        }

        private void OnLoggedIn(object sender, System.EventArgs e)
        {
            // This sync catches projects that were opened while the registry handler was detached.
            this.SynchronizeAll();
            this.ProjectRegistry.Registered += this.OnProjectRegistered;
        }

        private void SynchronizeAll()
        {
            var allProjects = this.GetAllProjects();
            this.ProjectSynchronizationService.Synchronize(allProjects);
        }

        private void OnProjectRegistered(object sender, System.EventArgs<WelmelinProjectNode> e)
        {
            // Only the newly registered project is synced, not the whole active set.
            this.ProjectSynchronizationService.Synchronize(e.Value);
        }

        /// <summary>
        /// Only the active projects that are WelmelinProjectNode instances take part. Other project
        /// types are ignored.
        /// </summary>
        private IEnumerable<WelmelinProjectNode> GetAllProjects()
        {
            // OfType is lazy, so each caller sees the projects active at the moment it enumerates.
            return this.SelectionService.ActiveProjects.OfType<WelmelinProjectNode>();
        }
    }
}
