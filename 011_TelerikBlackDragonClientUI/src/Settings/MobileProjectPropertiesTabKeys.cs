/*
 * String keys for the iOS and Android project property tabs and for the iOS pages.
 */
namespace Telerik.BlackDragon.Client.UI.Settings
{
    public static class MobileProjectPropertiesTabKeys
    {
        public const string iOSPropertiesIdentifier = "IOS_PROPERTIES";
        public const string AndroidPropertiesIdentifier = "ANDROID_PROPERTIES";

        /// <summary>
        /// Page keys for the iOS mobile and pairing pages, kept separate from the two tab
        /// identifiers above.
        /// </summary>
        public const string iOSMobilePageKey = "IOS_MOBILE";
        public const string iOSPairingPageKey = "IOS_PAIRING";
    }
}
