namespace Telerik.BlackDragon.Client.Modules.DataNavigator.ViewModels
{
    using System;
    using System.ComponentModel.Composition;
    using UI;
    using UI.DevTools;

    public class CloudCodeDebugViewModel : DevToolsViewModelBase, ICloudCodeDebugViewModel, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// The braces are doubled to escape them for string.Format, so the formatted script keeps
        /// single braces around the injected code.
        /// </summary>
        private const string ExecuteOnDocumentLoadPlaceholder = 
            @"document.addEventListener('DOMContentLoaded', function() {{ {0} }});";

        private readonly string webViewLocation;

        public CloudCodeDebugViewModel(string queryString)
        {
            this.Title = "Cloud Code Debug";
            this.webViewLocation = string.Format("chrome-devtools://devtools/inspector.html?{0}", queryString);
        }

        public void OnImportsSatisfied()
        {
            this.InitializeWebView(this.webViewLocation);
            this.WebView.LoadStarted += this.OnWebViewLoadStarted;
        }

        private void OnWebViewLoadStarted(object sender, LoadEventArgs e)
        {
            // Loads of any other URL get no tweaks.
            if (e.Url.StartsWith("chrome-devtools://devtools"))
            {
                var cloudCodeDebugTweaksContent = this.GetFileContent("cloud-code-tweaks.js");

                this.WebView.ExecuteScript(string.Format(ExecuteOnDocumentLoadPlaceholder, cloudCodeDebugTweaksContent));
            }
        }
    }
}
