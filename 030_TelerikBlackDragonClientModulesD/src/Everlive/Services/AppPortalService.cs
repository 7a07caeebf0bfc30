/*
 * Opens backend portal pages by URL. Once MEF satisfies the configuration import,
 * OnImportsSatisfied starts loading the remote portal settings in the background. NavigateTo maps
 * the requested page type to a relative path and appends it to the portal URL and app main path.
 * It then fills in the route data and passes the result to Process.Start. Navigating before the
 * settings arrive, or after their load failed, throws InvalidOperationException.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Everlive.Configuration;
using Telerik.Ice.Client.Configuration;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services
{
    [Export(typeof(IAppPortalService))]
    public class AppPortalService : IAppPortalService, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Null until InitializeSettingsAsync completes; NavigateTo checks this field rather than
        /// the task.
        /// </summary>
        private IPortalElement portalSettings;

        private Task settingsTask;

        [Import]
        public IConfigurationService ConfigurationService
        {
            get;
            set;
        }

        public void OnImportsSatisfied()
        {
            this.settingsTask = this.InitializeSettingsAsync();
            // The continuation logs only when the task faults. The fault stays on settingsTask so
            // that NavigateTo can attach it as the inner exception.
            this.settingsTask.ContinueWith(t => Trace.TraceError("Failed to load portal settings: {0}", t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        public void NavigateTo(AppPortalPageType pageType, AppPortalPageRouteData routeData)
        {
            if (this.portalSettings == null)
            {
                // A null or still-running task gives the "not loaded yet" message. Only a faulted
                // task supplies its AggregateException as the inner exception.
                Exception loadError = this.settingsTask != null && this.settingsTask.IsFaulted ? this.settingsTask.Exception : null;
                throw new InvalidOperationException(loadError != null ? "Portal settings could not be loaded." : "Portal settings are not loaded yet.", loadError);
            }

            string relativeUrl = null;

            switch (pageType)
            {
                // Home opens the portal root without the app path or route data, so routeData is
                // not read on this path.
                case AppPortalPageType.Home:
                    Process.Start(this.portalSettings.PortalUrl);
                    return;

                case AppPortalPageType.Project:
                    relativeUrl = this.portalSettings.AppProjectPath;
                    break;

                case AppPortalPageType.Settings:
                    relativeUrl = this.portalSettings.AppSettingsPath;
                    break;

                case AppPortalPageType.CloudCodeLog:
                    relativeUrl = this.portalSettings.AppServerLogPath;
                    break;

                case AppPortalPageType.Users:
                    relativeUrl = this.portalSettings.AppUsersPath;
                    break;

                case AppPortalPageType.Roles:
                    relativeUrl = this.portalSettings.AppRolesPath;
                    break;

                case AppPortalPageType.Files:
                    relativeUrl = this.portalSettings.AppFilesPath;
                    break;

                case AppPortalPageType.Items:
                    relativeUrl = this.portalSettings.AppItemsPath;
                    break;

                case AppPortalPageType.Structure:
                    relativeUrl = this.portalSettings.AppStructurePath;
                    break;

                case AppPortalPageType.Permissions:
                    relativeUrl = this.portalSettings.AppPermissionsPath;
                    break;

                case AppPortalPageType.CloudCode:
                    relativeUrl = this.portalSettings.AppCloudCodePath;
                    break;

                // Any other enum value has no path mapping and throws.
                default:
                    throw new ArgumentException(string.Format("Unsupported page navigation type: {0}", pageType));
            }

            // AppId becomes format item {0} and DataTypeId becomes {1}; a path that uses neither
            // simply ignores the unused arguments.
            Process.Start(this.FormatUrl(relativeUrl, new object[] { routeData.AppId, routeData.DataTypeId }));
        }

        async Task InitializeSettingsAsync()
        {
            var settings = await this.ConfigurationService.GetRemoteSectionAsync<IEverliveSection>();
            // Assigned after the await, so NavigateTo sees settings only once the remote section
            // has been fetched.
            this.portalSettings = settings.PortalElement;
        }

        string FormatUrl(string relativePath, params object[] formatParameters)
        {
            // Concatenation happens before formatting, so braces in PortalUrl or AppMainPath are
            // also treated as format items.
            return string.Format(this.portalSettings.PortalUrl + this.portalSettings.AppMainPath + relativePath, formatParameters);
        }
    }
}
