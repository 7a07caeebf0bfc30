/*
 * Fallback source processor that serves files relative to the local content. Names starting with
 * "plugins" and the directory separator are served from the Cordova core plugins folder for the
 * configured framework version, and all other names go through GetLocalContent. A resource that is
 * found is returned with OK as the result of ToMemoryStream.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Telerik.BlackDragon.Client.Simulator.Services.ExecuteProcessors
{
    public class LocalResourcesProcessor : SourceProcessorBase
    {
        /// <summary>
        /// Built with the platform separator because LocalUrlRequestProcessor has already replaced
        /// forward slashes with it before calling source processors.
        /// </summary>
        private readonly string pluginsPrefix = string.Format("plugins{0}", Path.DirectorySeparatorChar);

        [Import]
        public CordovaCorePluginsService CordovaCorePluginsService { get; set; }

        public override string Identifier
        {
            get { return SourceProcessorsConstants.LocalResourcesProcessorIdentifier; }
        }

        /// <summary>
        /// Identifiers of the processors this one is placed after when processors are ordered. The
        /// three listed handle specific names that this generic processor would otherwise also
        /// serve.
        /// </summary>
        public override IEnumerable<string> ItemsAfter
        {
            get
            {
                yield return SourceProcessorsConstants.CordovaPluginSourceProcessorIdentifier;
                yield return SourceProcessorsConstants.CordovaSourceProcessorIdentifier;
                yield return SourceProcessorsConstants.KendoStyleSourceProcessorIdentifier;
            }
        }

        public override bool TryProcess(string resourceName, out HttpStatusCode statusCode, out Stream content)
        {
            // NotFound is preset, but every miss also returns false, so callers rely on the return
            // value rather than on this code.
            statusCode = HttpStatusCode.NotFound;
            content = Stream.Null;

            Stream localResource;
            if (resourceName.StartsWith(this.pluginsPrefix))
            {
                // For example, plugins\org.apache.cordova.device\www\device.js becomes
                // org.apache.cordova.device\www\device.js, which GetPluginAsset resolves under the
                // version folder.
                var pluginResourceName = resourceName.Substring(this.pluginsPrefix.Length);
                localResource = this.CordovaCorePluginsService.GetPluginAsset(pluginResourceName, SimulatorConfiguration.FrameworkVersion);
            }
            else
            {
                try
                {
                    localResource = this.GetLocalContent(resourceName);
                }
                catch
                {
                    return false;
                }
            }

            if (localResource != Stream.Null)
            {
                // The source stream is disposed here, and only the result of ToMemoryStream is
                // handed out.
                using (localResource)
                {
                    statusCode = HttpStatusCode.OK;
                    content = localResource.ToMemoryStream();
                }
                return true;
            }
            return false;
        }
    }
}
