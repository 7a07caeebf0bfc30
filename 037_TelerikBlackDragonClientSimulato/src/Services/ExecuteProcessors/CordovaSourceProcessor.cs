/*
 * Serves a modified cordova.js to the simulated app. The deployed cordova.js is wrapped between
 * two simulator script files, and placeholders in the combined text are filled with the current
 * device's user agent, its screen size and the initial simulator data. Any other resource name is
 * declined so another source processor can try it.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Net;
using System.Text;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Simulator.Services.ExecuteProcessors
{
    public class CordovaSourceProcessor : SourceProcessorBase
    {
        [Import]
        public ISimulatorDataService SimulatorDataService { get; set; }

        public override string Identifier
        {
            get
            {
                return SourceProcessorsConstants.CordovaSourceProcessorIdentifier;
            }
        }

        /// <summary>
        /// The status bar counts as visible on iOS 7.0 and later whatever its style, and on earlier
        /// iOS only when the configured style is not Hidden; other platforms never report one.
        /// </summary>
        private bool IsiOSStatusBarVisible
        {
            get
            {
                return DeviceDefinition.DevicePlatform == DevicePlatform.iOS && (DeviceDefinition.OsInfo.Version >= VersionConstants.iOS70 || SimulatorConfiguration.StatusBarStyle != iOSStatusBarStyle.Hidden);
            }
        }

        /// <summary>
        /// Height the page may use: a 1136-pixel screen with a visible 40-pixel status bar yields
        /// 1096, and otherwise the full 1136.
        /// </summary>
        private int DeviceAvailableHeight
        {
            get 
            {
                return this.IsiOSStatusBarVisible ? DeviceDefinition.Size.ScreenHeight - DeviceDefinition.StatusBar.Height : DeviceDefinition.Size.ScreenHeight;
            }
        }

        public override bool TryProcess(string resourceName, out HttpStatusCode statusCode, out Stream content)
        {
            statusCode = HttpStatusCode.OK;
            content = Stream.Null;

            // Only the exact name cordova.js, in any case, is handled; a name with a folder prefix
            // falls through and returns false.
            if (resourceName.Equals("cordova.js", StringComparison.OrdinalIgnoreCase))
            {
                string deployJSFilepath = Path.Combine(WebBrowserResourcesHelper.DeploymentContentDirectory, "simulator-utils.js");
                string deploySuffixFilepath = Path.Combine(WebBrowserResourcesHelper.DeploymentContentDirectory, "simulator-utils-suffix.js");

                var javascript = new StringBuilder(File.ReadAllText(deployJSFilepath));
                
                // Get the original cordova.js
                Stream localContent = GetLocalContent(resourceName);
                // Disposing the reader also closes the stream returned by GetLocalContent.
                using (StreamReader streamReader = new StreamReader(localContent))
                {
                    javascript.Append(streamReader.ReadToEnd());
                }

                // The order is prefix script, original cordova.js, then suffix script, so the
                // replacements below apply to placeholders in all three parts.
                javascript.Append(File.ReadAllText(deploySuffixFilepath));

                javascript.Replace("<userAgent>", DeviceDefinition.OsInfo.UserAgent)
                .Replace("<screenHeight>", DeviceDefinition.Size.ScreenHeight.ToString())
                .Replace("<screenAvailableHeight>", this.DeviceAvailableHeight.ToString())
                .Replace("<screenWidth>", DeviceDefinition.Size.ScreenWidth.ToString());

                // Each key is matched together with its surrounding double quotes, so a
                // placeholder written as "<key>" is replaced by the raw value, and that value can
                // therefore be a JavaScript literal other than a string.
                foreach (var item in this.SimulatorDataService.GetInitialSimulatorData())
                {
                    javascript.Replace(String.Format("\"<{0}>\"", item.Key), item.Value);
                }

                content = new MemoryStream(Encoding.UTF8.GetBytes(javascript.ToString()));
                return true;
            }
            return false;
        }
    }
}
