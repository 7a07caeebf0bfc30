/*
 * Cordova flavor of the Android app: it reports its Cordova URL protocol for LiveSync storage and
 * starts the app by launching its callback activity.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Mobile.Android
{
    internal class AndroidCordovaApplication : AndroidApplicationBase
    {
        private const string CordovaLiveSyncUrlProtocol = "welmelin://";
        private const string TelerikCallbackActivity = ".TelerikCallbackActivity";

        protected override string LiveSyncUrlProtocol
        {
            get { return CordovaLiveSyncUrlProtocol;  }
        }

        public AndroidCordovaApplication(string identifier, AndroidDevice device)
            : base(identifier, device, ProjectFramework.Cordova)
        {
        }

        public override Task StartApplicationAsync()
        {
            // The activity name begins with a dot and is handed as is to StartActivityAsync, which
            // sets the identifier as the intent's component.
            return this.StartActivityAsync(TelerikCallbackActivity);
        }
    }
}
