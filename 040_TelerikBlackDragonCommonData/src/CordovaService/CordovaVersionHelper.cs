using System;
using System.Linq;

namespace Telerik.BlackDragon.Common.Data.CordovaService
{
    /// <summary>
    /// Not DataContract class, helper methods.
    /// </summary>
    public static class CordovaVersionHelper
    {
        /// <summary>
        /// Prefix used in both directions of the conversion.
        /// </summary>
        private const string Cordova = "Cordova";

        /// <summary>
        /// Converts cordova Version object to string.
        /// </summary>
        /// <param name="version">Cordova version.</param>
        /// <returns>Serialized version string.</returns>
        public static string ToVersionString(Version version)
        {
            // Version parts are joined with no separator, e.g. 3.5.0 gives "Cordova350". Two-digit
            // parts make this ambiguous, and an unset Build (-1) gives "-1".
            return Cordova + version.Major + version.Minor + version.Build;
        }

        /// <summary>
        /// Converts string to cordova Version object.
        /// </summary>
        /// <param name="versionString">Serialized version of cordova.</param>
        /// <returns>System.Version object.</returns>
        public static Version FromVersionString(string versionString)
        {
            // Fails when the string lacks the prefix; a null string throws before this check.
            Argument.Assert(versionString.StartsWith(Cordova), "Version string must begin with \"Cordova\".", "versionString");

            versionString = versionString.Substring(Cordova.Length);
            // The string is split into its characters, so each character becomes
            // one part: "350" gives "3.5.0". This only round-trips single-digit parts.
            return new Version(String.Join(".", versionString.Select(c => c.ToString()).ToArray()));
        }
    }
}
