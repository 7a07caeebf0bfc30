/*
 * Constants for the dev tools resource folder name, and for the full URL prefixes and bare name
 * prefixes of inspector and related locations.
 */
namespace Telerik.BlackDragon.Client.UI.DevTools
{
    public static class DebuggingConstants
    {
        public const string DebuggingResourcesFolderName = "DevToolsResources";

        /// <summary>
        /// Each of these full prefixes has a scheme and a trailing slash. Its host part matches one
        /// of the bare names declared below.
        /// </summary>
        public const string WebkitInspectorRequestPrefix = "http://webkit-inspector/";
        public const string NativeScriptWebkitInspectorLocationPrefix = "http://native-script-ios/";
        public const string NativeScriptNodeInspectorLocationPrefix = "http://native-script-android/";
        /// <summary>
        /// These are the bare names without scheme or slash. The additional-files name and the
        /// transpiler name have no URL counterpart above.
        /// </summary>
        public const string WebkitInspectorPrefix = "webkit-inspector";
        public const string NativeScriptiOSPrefix = "native-script-ios";
        public const string NativeScriptAndroidPrefix = "native-script-android";
        public const string iOSAdditionalFilesPrefix = "ios-additional-files";
        public const string TranspilerFilesPrefix = "transpiler";
    }
}
