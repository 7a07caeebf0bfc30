/*
 * Holds GUID strings and an element id in the same string and uint shapes that
 * ProvideFrameControlAttribute and FrameControlFactory take.
 */
namespace Telerik.BlackDragon.Client.Identifiers
{
    public static class SelnoRexIdentifiers
    {
        public const string SelnoRexGuid = "86424477-88c2-4c60-994d-cfc40e158ffb";

        public const string PlatformNotificationsFactoryGuid = "65eb0b1d-a6a3-4026-9a09-d0fb276cf331";
        public const string PlatformNotificationsFactoryName = "Telerik Platform Notifications";
        public const uint PlatformNotificationsElementId = 100;
    }
}
