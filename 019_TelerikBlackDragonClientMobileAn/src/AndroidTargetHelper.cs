using System.Text.RegularExpressions;
using Telerik.BlackDragon.Common;

namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator
{
    internal static class AndroidTargetHelper
    {
        private static readonly Regex platformTargetRegex = new Regex(@"^android-([0-9]+)$", RegexOptions.Compiled);
        private static readonly Regex addonTargetRegex = new Regex(@"^.+:.+:\s*([0-9]+\s*)$", RegexOptions.Compiled);

        /// <summary>
        /// Returns the API level, such as "17" for "android-17" or "16" for "Google Inc.:Google
        /// APIs:16". Returns null when neither form matches.
        /// </summary>
        public static string ExtractApiLevel(string target)
        {
            Argument.MustNotBeNullOrEmpty(target, "target");

            // regex for android-17
            var windowsMatch = platformTargetRegex.Match(target);
            if (windowsMatch.Success)
            {
                return windowsMatch.Groups[1].Value;
            }

            // regex for some addon (we don't use Regex.IsMatch here so the code will run faster)
            // for example Google Inc.:Google APIs:16
            var addonMatch = addonTargetRegex.Match(target);
            if (!addonMatch.Success)
            {
                return null;
            }

            // The group may keep trailing whitespace, because the pattern puts "\s*" inside the
            // capture.
            return addonMatch.Groups[1].Value;
        }
    }
}
