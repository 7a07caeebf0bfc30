/*
 * Backs the first page of the plugin-integration dialog: it sizes the page and, once loaded,
 * decides where the wizard goes next. With an app id, the service resolves a project key.
 * Navigation then goes to the variables page if the service can auto-configure, otherwise to the
 * code snippets page, and passes the key along either way. Without an app id, it navigates to the
 * project wizard page. Navigation is requested by raising NavigationRequested rather than by
 * calling the wizard directly.
 */
namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels
{
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Client.UI.ViewModels;
    using Telerik.BlackDragon.Client.UI.Wizard;
    using Telerik.BlackDragon.Common.Helpers;

    public class PluginIntegrationDefaultPageViewModel : ViewModelBase, INavigationEventSource
    {
        private readonly string appId;

        private readonly IPluginIntegrationService pluginIntegrationService;

        private bool? dialogResultOnClose;

        private int pageWidth;

        private int pageHeight;

        public PluginIntegrationDefaultPageViewModel(IPluginIntegrationService pluginIntegrationService, int pageWidth, int pageHeight, int configureVariablesDialogWidth, int configureVariablesDialogHeight, string appId = null)
        {
            this.pluginIntegrationService = pluginIntegrationService;
            this.appId = appId;

            // The configure-variables size is used only when an app id is given and the service
            // can auto-configure, which is the same case in which OnPageLoaded goes to the
            // variables page. For example, appId "x" with CanAutoConfigure false keeps pageWidth
            // and pageHeight.
            var isConfigureVariablesDialog = this.appId != null && this.pluginIntegrationService.CanAutoConfigure;

            this.PageWidth = isConfigureVariablesDialog ? configureVariablesDialogWidth : pageWidth;
            this.PageHeight = isConfigureVariablesDialog ? configureVariablesDialogHeight : pageHeight;
        }

        /// <summary>
        /// On page load ask the service for a valid bd project and notify for page navigation
        /// </summary>
        /// <returns>A task indicating the work is done.</returns>
        public async Task OnPageLoaded()
        {
            var isGetProjectKey = this.appId != null;
            if (isGetProjectKey)
            {
                // The resolved key becomes the navigation data, and the configure-variables page
                // reads that data as a string project key.
                var projectKey = await this.pluginIntegrationService.GetProjectKeyAsync(this.appId, false);

                string navigationIdentifier = this.pluginIntegrationService.CanAutoConfigure
                    ? "PluginIntegrationConfigureVariablesPage"
                    : "PluginIntegrationCodeSnippetsPage";

                this.RequestNavigation(navigationIdentifier, projectKey);
            }
            else
            {
                this.RequestNavigation("PluginIntegrationProjectWizardPage");
            }
        }

        public bool? DialogResultOnClose
        {
            get
            {
                return this.dialogResultOnClose;
            }

            set
            {
                if (this.dialogResultOnClose != value)
                {
                    this.dialogResultOnClose = value;
                    this.RaisePropertyChanged("DialogResultOnClose");
                }
            }
        }

        public int PageWidth
        {
            get
            {
                return this.pageWidth;
            }

            set
            {
                if (this.pageWidth != value)
                {
                    this.pageWidth = value;
                    this.RaisePropertyChanged("PageWidth");
                }
            }
        }

        public int PageHeight
        {
            get
            {
                return this.pageHeight;
            }

            set
            {
                if (this.pageHeight != value)
                {
                    this.pageHeight = value;
                    this.RaisePropertyChanged("PageHeight");
                }
            }
        }

        public event System.EventHandler<NavigationEventArgs> NavigationRequested;

        private void RequestNavigation(string identifier, object data = null)
        {
            // Each request carries the target identifier, optional data and true as the third
            // NavigationEventArgs argument, built inside the lambda handed to EventHelper.
            EventHelper.RaiseEvent(this, this.NavigationRequested, () => new NavigationEventArgs(identifier, data, true));
        }
    }
}
