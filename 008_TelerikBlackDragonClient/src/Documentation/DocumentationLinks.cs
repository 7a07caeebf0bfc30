/*
 * Builds documentation URLs by joining the documentation domain, a per-service base path and a
 * page path; the domain and base paths are read from configuration when the object is created.
 * GetLink accepts either a service key, which gives that service's home page, or one of the known
 * page paths, which it maps to its owning service. GetLinkForPage turns a wizard page key into a
 * page path through one of two tables, picked by the custom-configurations flag, and then calls
 * GetLink.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.Ice.Client.Configuration;

namespace Telerik.BlackDragon.Client.Documentation
{
    [Export(typeof(IDocumentationLinksService))]
    public class DocumentationLinks : IDocumentationLinksService
    {
        /// <summary>
        /// Service keys: GetLink accepts them directly, they key servicePathsDictionary, and they
        /// appear as values in pathToServiceDictionary.
        /// </summary>
        public const string AppBuilder = "AppBuilder";
        public const string ScreenBuilder = "ScreenBuilder";
        public const string AppManager = "AppManager";
        public const string Analytics = "Analytics";
        public const string AppFeedback = "AppFeedback";
        public const string Backend = "Backend";

        /// <summary>
        /// Page paths appended after a service's base path; each begins with '/' and must be listed
        /// in pathToServiceDictionary, or GetLink throws.
        /// </summary>
        public const string LiveSyncUpdatesPath = "/cordova/appmanager-livesync/overview";
        public const string NativeScriptLiveSyncPath = "/nativescript/running-your-app/livesync-app";
        public const string ConfigureWebViewsPath = "/configuring-your-project/configure-web-views";
        public const string SampleAppsPath = "/sample-apps/sample-apps";
        public const string KnownIssuesPath = "/troubleshooting/known-issues/known-issues-latest";
        public const string ReleaseNotesPath = "/release-notes";
        public const string CordovaCodeSignPath = "/cordova/code-signing-your-app/code-sign-glossary";
        public const string CordovaBuildPath = "/cordova/build-configurations/overview";
        public const string CordovaEnvironmentPath = "/cordova/environment-configurations/overview";
        public const string CordovaDeployRemotePath = "/cordova/running-on-devices/deploy-remote";
        public const string CordovaDeployConnectedPath = "/cordova/running-on-devices/running-on-connected-devices/deploy-connected";
        public const string CordovaRunNativeEmulatorPath = "/cordova/running-in-emulators/native-emulators";
        public const string CordovaRunEmulatoriOSPath = "/cordova/running-in-emulators/ios-emulator";
        public const string CordovaRunCompanionAppPath = "/cordova/run-companion/using-appbuilder-companion-app";
        public const string CordovaPublishAndroidPath = "/cordova/publishing-your-app/distribute-production/publish-android";
        public const string CordovaPublishiOSPath = "/cordova/publishing-your-app/distribute-production/publish-ios";
        public const string CordovaPublishWPPath = "/cordova/publishing-your-app/distribute-production/publish-wp8";
        public const string CordovaPublishAppManagerPath = "/cordova/publishing-your-app/publish-appmanager";
        public const string CordovaPublishAppManagerLiveSyncPath = "/cordova/publishing-your-app/distribute-overview";
        public const string CordovaDebugOnDevicePath = "/cordova/debugging-your-code/debugging-on-device/prerequisites-for-debugging";
        public const string CordovaAndroidDebugOnDevicePath = "/cordova/running-on-devices/running-on-connected-devices/google-android-devices/connect-android";
        public const string CordovaiOSDebugOnDevicePath = "/cordova/running-on-devices/running-on-connected-devices/connecting-ios-devices/connect-ios-devices";
        public const string CordovaWPDebugOnDevicePath = "/cordova/running-on-devices/running-on-connected-devices/connect-wp-device";
        public const string UsingPluginsPath = "/cordova/using-plugins/using-core-plugins/enable-disable-core";
        public const string UsingLiveSyncPath = "/cordova/livesync/using-livesync";
        public const string AppFeedbackAppBuilderIntegrationPath = "/using-appbuilder-plugin";

        /// <summary>
        /// Wizard page keys for GetLinkForPage; each must be in both page tables, since either one
        /// may be in use.
        /// </summary>
        public const string BuildAndDeployWizardPageKey = "BuildAndDeployWizardPage";
        public const string BuildWizardPageKey = "BuildWizardPage";
        public const string PublishWizardPageKey = "PublishWizardPage";
        public const string PublishLivePatchWizardPageKey = "PublishAppManagerLiveSyncWizardPage";
        public const string NativeEmulatorsWizardPageKey = "NativeEmulatorsWizardPage";

        /// <summary>
        /// servicePathsDictionary maps service keys to configured base paths, and
        /// pathToServiceDictionary maps page paths to service keys. The two page tables map wizard
        /// page keys to page paths.
        /// </summary>
        private readonly IDictionary<string, string> servicePathsDictionary;
        private readonly IDictionary<string, string> pathToServiceDictionary;
        private readonly IDictionary<string, string> pageKeyToLinkPathCustomConfigurationsDictionary;
        private readonly IDictionary<string, string> pageKeyToLinkPathEnvironmentConfigurationsDictionary;

        /// <summary>
        /// docsDomainUrl is the prefix of every URL, and supportsCustomConfigurations chooses the
        /// page table in GetLinkForPage.
        /// </summary>
        private readonly string docsDomainUrl;
        private readonly bool supportsCustomConfigurations;

        [ImportingConstructor]
        public DocumentationLinks(IConfigurationService configurationService)
        {
            // Configuration is read once here, so later changes to the general section are not
            // picked up by this instance.
            var generalSection = configurationService.GeneralSection;
            this.docsDomainUrl = generalSection.DocumentationUrl;
            this.supportsCustomConfigurations = generalSection.SupportsCustomConfigurations;

            var appBuilderPath = generalSection.DocumentationAppBuilderPath;
            var screenBuilderPath = generalSection.DocumentationScreenBuilderPath;
            var appManagerPath = generalSection.DocumentationAppManagerPath;
            var analyticsPath = generalSection.DocumentationAnalyticsPath;
            var appFeedbackPath = generalSection.DocumentationAppFeedbackPath;
            var backendServicesPath = generalSection.DocumentationBackendServicesPath;

            // Collection initializers call Add, so a repeated key in any of these tables throws
            // when the object is constructed.
            this.servicePathsDictionary = new Dictionary<string, string>
            {
                { AppBuilder, appBuilderPath },
                { ScreenBuilder, screenBuilderPath },
                { AppManager, appManagerPath },
                { Analytics, analyticsPath },
                { AppFeedback, appFeedbackPath },
                { Backend, backendServicesPath },
            };

            // This dictionary is needed because it might become tricky to determine the service by looking
            // at the url. Unfortunately some urls don't contain the name of the service in them.
            this.pathToServiceDictionary = new Dictionary<string, string>
            {
                { LiveSyncUpdatesPath, AppBuilder },
                { NativeScriptLiveSyncPath, AppBuilder },
                { ConfigureWebViewsPath, AppBuilder },
                { SampleAppsPath, AppBuilder },
                { KnownIssuesPath, AppBuilder },
                { ReleaseNotesPath, AppBuilder },
                { CordovaCodeSignPath, AppBuilder },
                { CordovaBuildPath, AppBuilder },
                { CordovaEnvironmentPath, AppBuilder },
                { CordovaDeployConnectedPath, AppBuilder },
                { CordovaDeployRemotePath, AppBuilder },
                { CordovaRunNativeEmulatorPath, AppBuilder },
                { CordovaRunEmulatoriOSPath, AppBuilder },
                { CordovaRunCompanionAppPath, AppBuilder },
                { CordovaPublishAndroidPath, AppBuilder },
                { CordovaPublishiOSPath, AppBuilder },
                { CordovaPublishWPPath, AppBuilder },
                { CordovaPublishAppManagerPath, AppBuilder },
                { CordovaPublishAppManagerLiveSyncPath, AppBuilder },
                { CordovaDebugOnDevicePath, AppBuilder },
                { CordovaAndroidDebugOnDevicePath, AppBuilder },
                { CordovaiOSDebugOnDevicePath, AppBuilder },
                { CordovaWPDebugOnDevicePath, AppBuilder },
                { UsingPluginsPath, AppBuilder },
                { UsingLiveSyncPath, AppBuilder },
                { AppFeedbackAppBuilderIntegrationPath, AppFeedback }
            };

            // With custom configurations, every wizard page links to the build configurations
            // page.
            this.pageKeyToLinkPathCustomConfigurationsDictionary = new Dictionary<string, string>
            {
                { BuildAndDeployWizardPageKey, CordovaBuildPath },
                { BuildWizardPageKey, CordovaBuildPath },
                { PublishWizardPageKey, CordovaBuildPath },
                { PublishLivePatchWizardPageKey, CordovaBuildPath },
                { NativeEmulatorsWizardPageKey, CordovaBuildPath }
            };

            // Without them, each page gets its own topic; for example, both publish pages link to
            // environment configurations.
            this.pageKeyToLinkPathEnvironmentConfigurationsDictionary = new Dictionary<string, string>
            {
                { BuildAndDeployWizardPageKey, CordovaDeployConnectedPath },
                { BuildWizardPageKey, CordovaDeployRemotePath },
                { PublishWizardPageKey, CordovaEnvironmentPath },
                { PublishLivePatchWizardPageKey, CordovaEnvironmentPath },
                { NativeEmulatorsWizardPageKey, CordovaRunNativeEmulatorPath },
            };
        }

        /// <summary>
        /// Resolves a service key or page path to a full URL; a null path makes TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public string GetLink(string path)
        {
            string pathToServerBaseLink;
            if (this.servicePathsDictionary.TryGetValue(path, out pathToServerBaseLink))
            {
                // A service key resolves to the service's home page, so no page path is appended.
                path = string.Empty;
            }
            else 
            {
                string serviceName;
                // Anything that is neither a service key nor a listed page path is rejected here.
                if (!this.pathToServiceDictionary.TryGetValue(path, out serviceName))
                {
                    throw new ArgumentException("Invalid documentation path: " + path);
                }

                // Every value in pathToServiceDictionary is a key of servicePathsDictionary, so
                // this lookup succeeds.
                pathToServerBaseLink = this.servicePathsDictionary[serviceName];
            }
            
            // Example: with DocumentationUrl D and AppBuilder path P, GetLink(CordovaBuildPath)
            // returns D + P + "/cordova/build-configurations/overview", and GetLink(AppBuilder)
            // returns D + P.
            return FormatUrl(this.docsDomainUrl, pathToServerBaseLink, path);
        }

        public string GetLinkForPage(string pageKey)
        {
            string linkPath = null;
            // The configured flag picks the table; for example, PublishWizardPage gives
            // CordovaBuildPath with custom configurations and CordovaEnvironmentPath without them.
            var pageDictionary = this.supportsCustomConfigurations
                ? pageKeyToLinkPathCustomConfigurationsDictionary
                : pageKeyToLinkPathEnvironmentConfigurationsDictionary;

            // An unknown key throws ArgumentException, and a null key makes TryGetValue throw
            // ArgumentNullException first.
            if (!pageDictionary.TryGetValue(pageKey, out linkPath))
            {
                throw new ArgumentException("Invalid page key: " + pageKey);
            }

            // Every value in both tables is a listed page path owned by AppBuilder, so GetLink
            // always resolves it.
            return this.GetLink(linkPath);
        }

        /// <summary>
        /// Plain concatenation with no separator, so any slashes between the parts must come from
        /// the configured values and the page paths.
        /// </summary>
        private string FormatUrl(string docsDomainUrl, string homePath, string path = null)
        {
            // A null page path is treated as no page path.
            path = path ?? string.Empty;
            return string.Format("{0}{1}{2}", docsDomainUrl, homePath, path);
        }
    }
}
