/*
 * Binds the Cordova framework to the Android ion application with identifier
 * com.telerik.AppBuilder, inheriting all live sync behaviour from AndroidIonApplicationBase.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android
{
    using Client.Project;
    using Common.Data.MobileService;

    internal class AndroidCordovaIonApplication : AndroidIonApplicationBase
    {
        public const string ApplicationIdentifier = "com.telerik.AppBuilder";

        public AndroidCordovaIonApplication(AndroidDevice device)
            : base(AndroidCordovaIonApplication.ApplicationIdentifier, device, ProjectFramework.Cordova)
        {
        }
    }
}
