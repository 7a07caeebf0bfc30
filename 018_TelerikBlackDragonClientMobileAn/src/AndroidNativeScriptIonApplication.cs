/*
 * Android ion application for NativeScript projects under identifier com.telerik.NativeScript; it
 * overrides only the remote path format, which points at a files folder under /data/data.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android
{
    using Client.Project;

    internal class AndroidNativeScriptIonApplication : AndroidIonApplicationBase
    {
        protected override string RemotePathFormat
        {
            get
            {
                return "/data/data/{0}/files";
            }
        }

        public AndroidNativeScriptIonApplication(AndroidDevice device)
            : base("com.telerik.NativeScript", device, ProjectFramework.NativeScript)
        {
        }
    }
}
