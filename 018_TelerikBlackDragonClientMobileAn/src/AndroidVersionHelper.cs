/*
 * Turns an Android release letter into its version string and passes anything else through
 * unchanged.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Mobile.Android
{
    internal static class AndroidVersionHelper
    {
        private static readonly Dictionary<string, string> codeNameToVersion = new Dictionary<string, string>()
        {
            {"K", "4.0"},
            {"L", "5.0"},
            {"M", "6.0"},
            {"N", "7.0"},
            {"O", "8.0"},
            {"P", "9.0"},
            {"Q", "10.0"},
            {"R", "11.0"},
            {"S", "12.0"},
            {"T", "13.0"},
            {"U", "14.0"},
            {"V", "15.0"},
            {"W", "16.0"},
            {"X", "17.0"},
            {"Y", "18.0"},
            {"Z", "19.0"}
        };

        public static string CodeNameToVersion(string version)
        {
            string versionFromCodeName;

            // The lookup is exact and case-sensitive: "M" gives "6.0", while "m" or "6.0.1" come
            // back as given. A null argument makes TryGetValue throw.
            if (codeNameToVersion.TryGetValue(version, out versionFromCodeName))
            {
                return versionFromCodeName;
            }

            return version;
        }
    }
}
