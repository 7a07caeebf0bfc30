/*
 * An iOS app that always reports live sync support and can be pointed at a live sync server.
 * ConfigureLiveSyncAsync builds a binary plist holding the server host plus every query parameter
 * of the given URL. It writes that plist into the app's container over house_arrest and AFC, then
 * posts a notification so the app picks up the new server info. The connection and AFC client last
 * only for that call.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using CE.iPhone.PList;
using iMobileDeviceSharp;
using iMobileDeviceSharp.Afc;
using iMobileDeviceSharp.HouseArrest;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    internal class iOSIonApplication : iOSApplication, IIonApplication
    {
        private const string ServerInfoRelativePath = "/Library/Preferences/ServerInfo.plist";
        private const string ServerInfoNotification = "com.telerik.Welmelin.DidChangeServerInfo";
        private const string ServiceHostProperty = "Host";

        /// <summary>
        /// Ignores the plist flag, so the inherited GetLiveSyncSettingsAsync always sets protocol
        /// version 1 and a configuration.
        /// </summary>
        protected override bool SupportsLiveSync
        {
            get { return true; }
        }

        public iOSIonApplication(PListDict plist, iOSDevice device, ProjectFramework framework)
            : base(plist, device, framework)
        {
        }

        public async Task ConfigureLiveSyncAsync(string liveSyncUrl)
        {
            using (var lddouseArrestConnection = await this.Device.ConnectAsync("com.apple.mobile.house_arrest", false).OnDefaultScheduler())
            using (var housAfcClient = await HouseArrestClient.GetAfcClientForAppContainerAsync(lddouseArrestConnection, this.Identifier).OnDefaultScheduler())
            {
                // Each query parameter becomes its own string entry beside Host; a URL with
                // parameters a=1 and b=2 yields Host, a and b entries.
                var serverInfo = new PListDict();
                var serviceHost = LiveSyncHelper.GetServiceUrl(liveSyncUrl);
                serverInfo.Add(ServiceHostProperty, new PListString(serviceHost));

                var queryParameters = LiveSyncHelper.GetQueryParameters(liveSyncUrl);
                queryParameters.ForEach((queryParameter) => serverInfo.Add(queryParameter.Key, new PListString(queryParameter.Value)));

                var plist = new PListRoot();
                plist.Root = serverInfo;
                plist.Format = PListFormat.Binary;

                using (var targetStream = new MemoryStream())
                {
                    plist.Save(targetStream);
                    // Rewinds after Save so WriteFileAsync reads the plist from its first byte
                    // instead of the stream's end.
                    targetStream.Position = 0;

                    await housAfcClient.WriteFileAsync(ServerInfoRelativePath, targetStream).OnDefaultScheduler();
                }
            }

            // Posted after both using blocks have closed, so the file is already written when the
            // app is notified.
            await Device.NotificationProxy.PostNotificationAsync(ServerInfoNotification).OnDefaultScheduler();
        }
    }
}
