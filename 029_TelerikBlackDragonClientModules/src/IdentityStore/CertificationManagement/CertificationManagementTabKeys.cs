/*
 * Page keys that identify the iOS and Android certification management tabs.
 */
namespace Telerik.BlackDragon.Client.Modules.IdentityStore.CertificationManagement
{
    public static class CertificationManagementTabKeys
    {
        public const string iOSCertificationManagementPageKey = "IOS_CERTIFICATION_MANAGEMENT";

        public const string AndroidCertificationManagementPageKey = "ANDROID_CERTIFICATION_MANAGEMENT";
    }
}
