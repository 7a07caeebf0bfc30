/*
 * Supplies the Android-specific values for the shared custom WebView property page. The base class
 * uses the two names to build its two selectable items. It uses the plugin identifier to detect,
 * add or remove the custom WebView in the project's plugin list. It also uses the platform name in
 * its more-information text and the version as the minimum Cordova framework version.
 */
namespace Telerik.BlackDragon.Client.Modules.Cordova.ViewModels.CustomWebViews
{
    using System;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.Android.ViewModels;
    using Telerik.BlackDragon.Client.Modules.Cordova.Properties;

    [Export(typeof(ICustomAndroidWebViewPropertyPageViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AndroidWebViewPropertyPageViewModel : CustomWebViewPropertyPageViewModel, ICustomAndroidWebViewPropertyPageViewModel
    {
        /// <summary>
        /// When the custom item is chosen, the base adds this as "identifier@defaultVersion" from
        /// the marketplace data. Otherwise it removes the first installed entry that starts with
        /// it.
        /// </summary>
        private const string PluginIdentifier = "cordova-plugin-crosswalk-webview";

        /// <summary>
        /// The custom choice is enabled only for Cordova projects at 4.0.0 or later. A 3.7.0
        /// project has the built-in WebView forced back.
        /// </summary>
        private static readonly Version cordovaSupportedVersion = new Version(4, 0, 0);

        public override string WebViewDescription
        {
            get { return Resources.WebViewAndroidDesciption; }
        }

        protected override string DefaultWebViewName
        {
            get { return Resources.WebViewAndroidDefault; }
        }

        protected override string WebViewName
        {
            get { return Resources.WebViewAndroidCustom; }
        }

        protected override string WebViewPluginIdentifier
        {
            get { return PluginIdentifier; }
        }

        protected override string WebViewPlatform
        {
            get { return Telerik.BlackDragon.Client.Mobile.Android.Properties.Resources.Platform; }
        }

        protected override Version CordovaSupportedVersion
        {
            get { return cordovaSupportedVersion; }
        }
    }
}
