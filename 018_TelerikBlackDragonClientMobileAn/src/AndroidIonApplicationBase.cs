/*
 * Base for Android ion applications, which need no start step of their own. They receive the live
 * sync URL in one of two ways, chosen from the application's live sync protocol version: either it
 * is stored and exposed through LiveSyncUrlProtocol, or it is sent to the app in a broadcast
 * intent.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android
{
    using System;
    using System.Threading.Tasks;
    using Client.Project;
    using Common.Data.MobileService;
    using MadBee;
    using Telerik.BlackDragon.Common.Tasks;

    internal abstract class AndroidIonApplicationBase : AndroidApplicationBase, IIonApplication
    {
        private const string LiveSyncUrlAction = "com.telerik.ChangeLiveSyncUrl";
        private const string LiveSyncUrlParameter = "liveSyncUrl";
        private string liveSyncUrlProtocol;
        
        protected AndroidIonApplicationBase(string applicationIdentifier, AndroidDevice device, ProjectFramework framework)
            : base(applicationIdentifier, device, framework)
        {
        }

        protected override string LiveSyncUrlProtocol
        {
            get
            {
                return this.liveSyncUrlProtocol;
            }
        }

        public override Task StartApplicationAsync()
        {
            return TaskHelpers.Completed();
        }

        public async Task ConfigureLiveSyncAsync(string liveSyncUrl)
        {
            ILiveSyncSettings liveSyncSettings = await this.GetLiveSyncSettingsAsync().OnDefaultScheduler();
            // Version 2 or later keeps the URL locally; older versions instead broadcast the
            // com.telerik.ChangeLiveSyncUrl action with the URL as the liveSyncUrl extra, without
            // changing LiveSyncUrlProtocol.
            if (liveSyncSettings.ProtocolVersion >= 2)
            {
                this.liveSyncUrlProtocol = liveSyncUrl;
            }
            else
            {
                Action<Intent> sendBroadcastAction = (intent) =>
                {
                    intent.ExtraStringValues.Add(LiveSyncUrlParameter, liveSyncUrl);
                };

                await this.SendBroadcastAsync(LiveSyncUrlAction, sendBroadcastAction).OnDefaultScheduler();
            }
        }
    }
}
