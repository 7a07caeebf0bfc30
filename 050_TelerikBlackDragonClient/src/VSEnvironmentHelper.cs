/*
 * Parses the Visual Studio version string from the DTE object into major and minor numbers with a
 * friendly product name, and stores the result with the edition in static properties. Initialize
 * must run before VisualStudioVersion or VisualStudioEdition is read, and until then both are
 * null.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Common;

// ReSharper disable once CheckNamespace
//Visual Studio helper methods needs to be hadnled separately in dll's that are referenced by both Native Core (Visual Studio extension) and Application data (standalone)
namespace Telerik.BlackDragon.Client
{
    public static class VSEnvironment
    {
        public static VSVersion VisualStudioVersion { get; private set; }

        // Edition is not the availble on the DTE as much as other properties. Example Edition: "Microsoft Visual Studio Premium 2013", Alias: "Premium"
        public static string VisualStudioEdition { get; private set; }
        /// <summary>
        /// Reads Version and Edition from the DTE. If the version string is empty or does not start
        /// with a digit, an ArgumentException escapes and no property is set.
        /// </summary>
        internal static void Initialize(EnvDTE.DTE dte)
        {
            VisualStudioVersion = VSVersion.CreateFromOriginalVersionString(dte.Version);
            VisualStudioEdition = dte.Edition;
        }
    }

    public sealed class VSVersion
    {
        public const int VS10MajorVersion = 10;
        public const int VS11MajorVersion = 11;
        public const int VS12MajorVersion = 12;
        public const int VS14MajorVersion = 14;

        /// <summary>
        /// Major is the leading digits, an optional dot and more digits give the minor, and
        /// anything after that is ignored. For example, "12.0" gives 12 and 0, and "14" gives 14
        /// with no minor group.
        /// </summary>
        private const string VersionRegex = @"^(?<MajorVersion>[0-9]+)(\.?(?<MinorVersion>[0-9]+))?.*";
        private const string MajorVersionRegexGroup = "MajorVersion";
        private const string MinorVersionRegexGroup = "MinorVersion";

        public int MajorVersion { get; private set; }
        public int MinorVersion { get; private set; }
        public string FriendlyName { get; private set; }
        public string OriginalVersionString { get; private set; }

        private VSVersion(int majorVersion, int minorVersion, string originalVersion)
        {
            this.MajorVersion = majorVersion;
            this.MinorVersion = minorVersion;
            this.OriginalVersionString = originalVersion;
            // Only majors 10, 11 and 12 get a friendly name; any other value, including 14, gets
            // an empty string.
            switch (majorVersion)
            {
                case VS10MajorVersion:
                    this.FriendlyName = "Visual Studio 2010";
                    break;
                case VS11MajorVersion:
                    this.FriendlyName = "Visual Studio 2012";
                    break;
                case VS12MajorVersion:
                    this.FriendlyName = "Visual Studio 2013";
                    break;
                default:
                    this.FriendlyName = string.Empty;
                    break;
            }
        }

        public static VSVersion CreateFromOriginalVersionString(string originalVersionString)
        {
            Argument.MustNotBeNullOrEmpty(originalVersionString, "originalVersionString");
            Match match = Regex.Match(originalVersionString, VersionRegex);

            // The pattern is anchored at the start, so input such as "v12.0" fails here and
            // throws.
            if (!match.Success)
            {
                throw new System.ArgumentException("Version is not in the expected format. See _DTE.Version.", originalVersionString);
            }

            // Invariant culture keeps parsing independent of the user's locale. A major too large
            // for int makes int.Parse throw OverflowException.
            int major = int.Parse(match.Groups[MajorVersionRegexGroup].Value, CultureInfo.InvariantCulture);
            Group minorGroup = match.Groups[MinorVersionRegexGroup];

            // A missing minor part defaults to 0, so "10" yields 10.0.
            int minorVersion = 0;
            if (minorGroup.Success)
            {
                minorVersion = int.Parse(minorGroup.Value, CultureInfo.InvariantCulture);
            }

            return new VSVersion(major, minorVersion, originalVersionString);
        }

        public override string ToString()
        {
            // The friendly name leads, so an unknown major produces output that begins with a
            // space.
            return string.Format("{0} Major Version: {1}, Minor Version: {2}, Original: {3}",
                this.FriendlyName, this.MajorVersion, this.MinorVersion, this.OriginalVersionString);
        }
    }
}
