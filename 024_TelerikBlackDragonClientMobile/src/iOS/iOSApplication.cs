/*
 * Represents an app installed on an iOS device, built from a plist dictionary whose
 * CFBundleIdentifier value becomes the base identifier. Live sync support and the build
 * configuration are read from the same dictionary. GetStorageAsync opens the device's house_arrest
 * service, gets an AFC client for this app's container and wraps it in a HouseArrestStorage. That
 * storage is handed RefreshAsync as its callback, which posts a framework-specific notification
 * through the device's notification proxy so the running app reloads.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CE.iPhone.PList;
using iMobileDeviceSharp;
using iMobileDeviceSharp.Afc;
using System.Runtime.CompilerServices;
using iMobileDeviceSharp.HouseArrest;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.IO;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Common.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    internal class iOSApplication : MobileApplicationBase
    {
        /// <summary>
        /// Plist keys this class reads: the bundle identifier, the live sync flag and the build
        /// configuration.
        /// </summary>
        internal static readonly string[] RequiredAttributes = new string[] { "CFBundleIdentifier", "WelmelinLiveSyncEnabled", "configuration" };

        private readonly bool supportsLiveSync;
        private readonly PListDict pListDict;

        /// <summary>
        /// Hides the base Device with the iOS-specific type so the connection and notification
        /// proxy members are reachable; the cast assumes the base was given an iOSDevice.
        /// </summary>
        public new iOSDevice Device
        {
            get { return (iOSDevice)base.Device; }
        }

        /// <summary>
        /// Virtual so a subclass can report support regardless of the plist flag.
        /// </summary>
        protected virtual bool SupportsLiveSync
        {
            get { return this.supportsLiveSync; }
        }

        internal iOSApplication(PListDict plist, iOSDevice device, ProjectFramework framework)
            : base(plist.GetValue<string>("CFBundleIdentifier"), device, framework)
        {
            this.pListDict = plist;
            // A missing flag means the app does not support live sync.
            this.supportsLiveSync = pListDict.GetValueOrDefault<bool>("WelmelinLiveSyncEnabled", false);
        }

        public override Task<ILiveSyncSettings> GetLiveSyncSettingsAsync()
        {
            var settings = new LiveSyncSettings();
            // Without live sync support the settings keep the LiveSyncSettings defaults, so no
            // protocol version or configuration is set.
            if (this.SupportsLiveSync)
            {
                settings.ProtocolVersion = 1;
                // Falls back to "Debug" when the plist has no configuration entry.
                settings.Configuration = pListDict.GetValueOrDefault<string>("configuration", "Debug");
            }

            return Task.FromResult((ILiveSyncSettings)settings);
        }

        public override async Task<IRemoteStorage> GetStorageAsync(ILiveSyncContext liveSyncContext, ILiveSyncSettings liveSyncSettings)
        {
            var lddouseArrestConnection = await this.Device.ConnectAsync("com.apple.mobile.house_arrest", false).OnDefaultScheduler();
            // The AFC client is rooted at the container of the app matching this Identifier, so
            // storage paths are relative to that container.
            var houseAfcClient = await HouseArrestClient.GetAfcClientForAppContainerAsync(lddouseArrestConnection, this.Identifier).OnDefaultScheduler();

            var storage = new HouseArrestStorage(liveSyncContext, liveSyncSettings.Configuration, houseAfcClient, this.RefreshAsync);
            return storage;
        }

        public override Task StartApplicationAsync()
        {
            // Nothing is launched; callers get an already completed task.
            return TaskCompletionSource.CompletedTask;
        }

        private Task RefreshAsync()
        {
            // Only Cordova and NativeScript apps get a refresh notification; every other framework
            // completes at once without contacting the device.
            switch (this.Framework)
            {
                case ProjectFramework.Cordova: return PostNotificationAsync("com.telerik.app.refreshWebView");
                case ProjectFramework.NativeScript: return PostNotificationAsync("com.telerik.app.refreshApp");
                default:
                    return TaskHelpers.Completed();
            }
        }

        private Task PostNotificationAsync(string notificationName)
        {
            return this.Device.NotificationProxy.PostNotificationAsync(notificationName);
        }
    }
}
