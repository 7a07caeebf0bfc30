/*
 * Serves the two Cordova plugin manifest resources for the simulated page. Names are compared
 * without regard to case. cordova_plugins.json is answered with an empty stream.
 * cordova_plugins.js is answered with UTF-8 script that CordovaCorePluginsService selects for the
 * current device platform and configured framework version. Any other name returns false, meaning
 * this processor does not handle it.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using Newtonsoft.Json;
using Telerik.BlackDragon.Client.Logging;

namespace Telerik.BlackDragon.Client.Simulator.Services.ExecuteProcessors
{
    public class CordovaPluginsSourceProcessor : SourceProcessorBase
    {
        private const string CordovaPluginsJS = "cordova_plugins.js";
        private const string CordovaPluginsJson = "cordova_plugins.json";

        [Import]
        public CordovaCorePluginsService CordovaCorePluginsService { get; set; }

        public override string Identifier
        {
            get
            {
                return SourceProcessorsConstants.CordovaPluginSourceProcessorIdentifier;
            }
        }

        public override bool TryProcess(string resourceName, out HttpStatusCode statusCode, out Stream content)
        {
            content = Stream.Null;
            statusCode = HttpStatusCode.OK;

            if (resourceName.Equals(CordovaPluginsJson, StringComparison.OrdinalIgnoreCase))
            {
                content = Stream.Null;
                // Status stays OK and true is returned, so the JSON manifest request succeeds with
                // an empty body.
                return true;
            }

            if (resourceName.Equals(CordovaPluginsJS, StringComparison.OrdinalIgnoreCase))
            {
                string contents = string.Empty;
                // The Boolean result is ignored; the contents returned through the out parameter
                // are served as they are.
                this.CordovaCorePluginsService.TryGetCordovaPluginsJS(this.DeviceDefinition.DevicePlatform, this.SimulatorConfiguration.FrameworkVersion, out contents);
                var bytes = Encoding.UTF8.GetBytes(contents);
                content = new MemoryStream(bytes);
                return true;
            }

            return false;
        }
    }
}
