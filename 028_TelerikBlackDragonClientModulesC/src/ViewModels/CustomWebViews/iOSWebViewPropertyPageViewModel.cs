/*
 * Supplies the iOS-specific values for the shared custom WebView property page. Unlike the Android
 * page, the plugin identifier is not fixed: it is chosen from the project's current Cordova
 * framework version. As a result, the base class's installed check, marketplace lookup and removal
 * all follow whichever identifier applies to that version.
 */
namespace Telerik.BlackDragon.Client.Modules.Cordova.ViewModels.CustomWebViews
{
    using System;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.iOS.ViewModels;
    using Telerik.BlackDragon.Client.Modules.Cordova.Properties;
    using Telerik.BlackDragon.Client.Project;

    [Export(typeof(ICustomiOSWebViewPropertyPageViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class iOSWebViewPropertyPageViewModel : CustomWebViewPropertyPageViewModel, ICustomiOSWebViewPropertyPageViewModel
    {
        private const string OfficialPluginIdentifier = "cordova-plugin-wkwebview-engine";
        /// <summary>
        /// This identifier applies to supported projects below 5.0.0, from 3.7.0 up to but not
        /// including 5.0.0.
        /// </summary>
        private const string LegacyPluginIdentifier = "com.telerik.plugins.wkwebview";

        private static readonly Version officialSupportedVersion = new Version(5, 0, 0);
        /// <summary>
        /// This is the minimum version for enabling the custom choice, and it is lower than the
        /// 5.0.0 threshold for the official plugin.
        /// </summary>
        private static readonly Version cordovaSupportedVersion = new Version(3, 7, 0);

        public override string WebViewDescription
        {
            get { return Resources.WebViewiOSDescription; }
        }

        protected override string DefaultWebViewName
        {
            get { return Resources.WebViewiOSDefault; }
        }

        protected override string WebViewName
        {
            get { return Resources.WebViewiOSCustom; }
        }

        protected override string WebViewPluginIdentifier
        {
            get
            {
                // The version is re-read on each access. After a migration from 4.1.0 to 5.0.0,
                // the identifier moves from the legacy one to the official one without recreating
                // the view model.
                var targetFrameworkVersion = this.ProjectMetadata.GetFrameworkVersion();
                return targetFrameworkVersion >= officialSupportedVersion
                    ? OfficialPluginIdentifier
                    : LegacyPluginIdentifier;
            }
        }

        protected override string WebViewPlatform
        {
            get { return Telerik.BlackDragon.Client.Mobile.iOS.Properties.Resources.Platform; }
        }

        protected override Version CordovaSupportedVersion
        {
            get { return cordovaSupportedVersion; }
        }
    }
}
