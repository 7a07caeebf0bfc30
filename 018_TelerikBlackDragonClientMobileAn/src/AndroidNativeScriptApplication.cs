using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Mobile.Android
{
    internal class AndroidNativeScriptApplication : AndroidApplicationBase
    {
        private const string NativeScriptLiveSyncUrlProtocol = "nativescript://";
        private const string NativeScriptCallbackActivity = "com.tns.NativeScriptActivity";

        protected override string LiveSyncUrlProtocol
        {
            get { return NativeScriptLiveSyncUrlProtocol;  }
        }

        public AndroidNativeScriptApplication(string identifier, AndroidDevice device)
            : base(identifier, device, ProjectFramework.NativeScript)
        {
        }

        public override Task StartApplicationAsync()
        {
            // Unlike the Cordova app, the activity here is given by its fully qualified class
            // name.
            return this.StartActivityAsync(NativeScriptCallbackActivity);
        }
    }
}
