/*
 * A Windows Phone 8 application that supports LiveSync. It configures LiveSync by turning a
 * LiveSync URL into a JSON server-info file that it sends to the device.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.Connectivity;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone
{
    internal sealed class WP8IonApplication : WP8Application, IIonApplication
    {
        private const string ServiceHostProperty = "host";

        public static readonly string ApplicationID = "{9155af5b-e7ed-486d-bc6b-35087fb59ecc}";

        private static readonly string liveSyncServerInfoFile = Path.Combine("LiveSync", ".livesync.serverinfo");

        public WP8IonApplication(WP8RemoteApplication application, IDevice device, ProjectFramework framework)
            : base(application, device, framework)
        {
        }

        protected override bool SupportsLiveSync
        {
            get { return true; }
        }

        /// <summary>
        /// The resulting JSON is a flat object of string pairs: the "host" key holds the service
        /// URL taken from the LiveSync URL, plus one key for each query-string parameter.
        /// </summary>
        public Task ConfigureLiveSyncAsync(string liveSyncUrl)
        {
            var liveSyncConfig = new Dictionary<string, string>();

            // process host property
            var serviceUrl = LiveSyncHelper.GetServiceUrl(liveSyncUrl);
            liveSyncConfig.Add(ServiceHostProperty, serviceUrl);

            // process query string properties
            var queryParameters = LiveSyncHelper.GetQueryParameters(liveSyncUrl);
            liveSyncConfig.AddRange(queryParameters);

            var ionFileContents = JsonConvert.SerializeObject(liveSyncConfig);

            // The path is relative and the same on every call, so each configuration writes to the
            // same device file, and the returned task is the one from SendFileAsync.
            return this.SendFileAsync(liveSyncServerInfoFile, ionFileContents);
        }
    }
}
