/*
 * Builds the sidebar's list of recent projects as action links that reopen a project when invoked.
 * The list is built when imports are satisfied and rebuilt in full on every RecentProjectsChanged
 * event.
 */
namespace Telerik.BlackDragon.Client.StartPage.ViewModels.Sidebar
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.UI.Commands;

    [Export]
    public class SidebarRecentAppsViewModel : NotificationObject, IPartImportsSatisfiedNotification
    {
        private IEnumerable<ActionLink<RecentProject>> appLinks;

        public IEnumerable<ActionLink<RecentProject>> AppLinks
        {
            get
            {
                return this.appLinks;
            }

            set
            {
                if (this.appLinks != value)
                {
                    this.appLinks = value;
                    this.RaisePropertyChanged("AppLinks");
                }
            }
        }

        [Import]
        public IRecentProjectsService RecentProjectsService { get; set; }

        public SidebarRecentAppsViewModel()
        {
            // Starts empty so bindings see a non-null list before imports are satisfied.
            this.appLinks = Enumerable.Empty<ActionLink<RecentProject>>();
        }

        public void OnImportsSatisfied()
        {
            this.Refresh();
            this.RecentProjectsService.RecentProjectsChanged += (s, e) =>
            {
                this.Refresh();
            };
        }

        private void Refresh()
        {
            // ToArray takes a snapshot, so each refresh produces a new array and always raises the
            // AppLinks change notification.
            this.AppLinks = this.RecentProjectsService.GetRecentProjects().Select(this.GetAppLink).ToArray();
        }

        private ActionLink<RecentProject> GetAppLink(RecentProject recentProject)
        {
            // Tag holds the project itself, and the command forwards a RecentProject argument to
            // OpenApp, which passes it to the service.
            return new ActionLink<RecentProject>()
            {
                Name = recentProject.Name,
                Tag = recentProject,
                Value = new DelegateCommand<RecentProject>(this.OpenApp)
            };
        }

        private void OpenApp(RecentProject app)
        {
            this.RecentProjectsService.OpenRecentProject(app);
        }
    }
}
