/*
 * Shared base for Android apps driven over adb. It asks the installed app for its LiveSync
 * settings by broadcast, picks a remote storage implementation by protocol version, and starts the
 * app through an activity intent. Every broadcast carries the app identifier as the app-id extra.
 * Subclasses supply the URL protocol and the activity to launch.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.IO;
using Telerik.BlackDragon.Client.Mobile.MadBee;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.IO;
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Client.Mobile.Android
{
    internal abstract class AndroidApplicationBase : MobileApplicationBase
    {
        protected const int LiveSyncCommandFileProtocolVersion = 2;

        private const string LiveSyncSupportAction = "com.telerik.IsLiveSyncSupported";
        private const string RefreshWebViewAction = "com.telerik.RefreshWebView";
        private const string AppIdentifierParameter = "app-id";
        private readonly MadBee.IDevice madBeeDevice;

        protected abstract string LiveSyncUrlProtocol { get; }

        protected MadBee.IDevice MadBeeDevice
        {
            get { return this.madBeeDevice; }
        }

        protected virtual string RemotePathFormat
        {
            get { return "/mnt/sdcard/Welmelin/{0}"; }
        }

        protected AndroidApplicationBase(string identifier, AndroidDevice device, ProjectFramework framework)
            : base(identifier, device, framework)
        {
            this.madBeeDevice = device.Device;
        }

        /// <summary>
        /// When the app answers, the reply's Data holds JSON settings. Otherwise the intent's
        /// result code itself becomes the protocol version, with a Debug configuration.
        /// </summary>
        public override async Task<ILiveSyncSettings> GetLiveSyncSettingsAsync()
        {
            var intentResult =  await this.SendBroadcastAsync(LiveSyncSupportAction).OnDefaultScheduler();
            
            // Support for old protocol, where the platform does not respond to the intent.
            if (string.IsNullOrEmpty(intentResult.Data))
            {
                return new LiveSyncSettings { ProtocolVersion = intentResult.Code, Configuration = "Debug" };
            }

            return JsonConvert.DeserializeObject<LiveSyncSettings>(intentResult.Data);
        }

        public override Task<IRemoteStorage> GetStorageAsync(ILiveSyncContext liveSyncContext, ILiveSyncSettings liveSyncSettings)
        {
            var storage = this.CreateStorage(liveSyncContext, liveSyncSettings);
            return Task.FromResult(storage);
        }

        private IRemoteStorage CreateStorage(ILiveSyncContext liveSyncContext, ILiveSyncSettings liveSyncSettings)
        {
            // Protocol version 2 and above use the command-file storage, which gets the URL
            // protocol and version. Older versions get a remote path made from RemotePathFormat
            // with {0} replaced by the identifier, plus RefreshAsync to refresh the web view by
            // broadcast.
            if (liveSyncSettings.ProtocolVersion >= LiveSyncCommandFileProtocolVersion)
            {
                return new AndroidApplicationRemoteStorage(liveSyncContext, this.MadBeeDevice, liveSyncSettings.Configuration, this.Identifier, this.LiveSyncUrlProtocol, liveSyncSettings.ProtocolVersion);
            }

            var remotePath = string.Format(this.RemotePathFormat, this.Identifier);
            return new AndroidRemoteStorage(liveSyncContext, this.MadBeeDevice, liveSyncSettings.Configuration, remotePath, this.RefreshAsync);
        }

        /// <summary>
        /// The intent targets the app by setting Component to the identifier, and the activity name
        /// goes to the start call.
        /// </summary>
        protected Task<IntentResult> StartActivityAsync(string activity)
        {
            var intent = new Intent(this.MadBeeDevice)
            {
                Component = this.Identifier
            };
            return intent.StartActivityAsync(activity);
        }

        /// <summary>
        /// The app-id extra is added before the optional initializer runs, so the initializer can
        /// add more extras or change the action.
        /// </summary>
        protected Task<IntentResult> SendBroadcastAsync(string action, Action<Intent> initializer = null)
        {
            var intent = new Intent(this.MadBeeDevice)
            {
                Action = action
            };

            intent.ExtraStringValues.Add(AppIdentifierParameter, this.Identifier);

            if (initializer != null)
            {
                initializer(intent);
            }

            return intent.SendBroadcastAsync();
        }

        private Task RefreshAsync()
        {
            return this.SendBroadcastAsync(RefreshWebViewAction);
        }
    }
}
