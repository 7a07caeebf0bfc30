/*
 * Limits the cloud apps offered for linking to those the tap service lists as "appbuilder" service
 * applications for the current tenant. It then imports the chosen app's code into a local project
 * and links the two. Both steps override base class hooks, and the link step reads SelectedItem,
 * so an app must be selected before it runs.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Client.Properties;

namespace Telerik.BlackDragon.Client.CloudProjects.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CloudAppsSelectionViewModel : CloudAppCreationViewModelBase
    {
        [Import]
        public ITapService TapService { get; set; }

        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        public CloudAppsSelectionViewModel()
        {
            this.HintsTitle = Resources.SelectExistingCloudAppHintTitle;
            this.Hints.Add(Resources.SelectExistingCloudAppDescriptionHint);
            this.Hints.Add(Resources.SelectExistingCloudAppEnabledCodeHint);
        }

        protected async override Task<IEnumerable<TapApplication>> FilterApps(IEnumerable<TapApplication> apps)
        {
            var tenant = AuthenticationService.GetTenant();

            var applicationsWithCode = await this.TapService.GetServiceApplications("appbuilder", tenant.Id);

            // Apps are matched by Id only, and each app appears as often as it does in apps. The
            // query is deferred, so it runs when the caller enumerates the returned sequence.
            var validApps = apps.Where(item => applicationsWithCode.Any(c => c.Id == item.Id));

            return validApps;
        }

        protected async override Task LinkWithCloudAppCore(WelmelinProjectNode project)
        {
            var projectName = this.SelectedItem.Name;
            var appId = this.SelectedItem.Id;
            var success = await this.CloudProjectsService.TryImportCode(appId, projectName, project);
            // The project is linked and the dialog result set to true only when the import
            // succeeds; on failure the project stays unlinked and DialogResultOnClose keeps its
            // previous value.
            if(success)
            {
                project.LinkWithCloudApp(appId, projectName);
                this.DialogResultOnClose = true;
            }
        }
    }
}
