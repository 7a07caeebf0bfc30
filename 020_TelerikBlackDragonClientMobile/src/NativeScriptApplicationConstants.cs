/*
 * NativeScript application constants: a reverse-domain application identifier and a display title
 * marked experimental.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    public static class NativeScriptApplicationConstants
    {
        public const string IonIdentifier = "com.telerik.NativeScript";
        public const string DebuggableAppTitle = "[Experimental] NativeScript";
    }
}
