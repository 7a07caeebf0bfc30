/*
 * Downloadable package entry with download and release-note metadata, ordered by version.
 */
using System;

namespace Telerik.BlackDragon.Common.Data.KendoService
{
    public class KendoDownloadablePackageData : KendoPackageData, IComparable<KendoDownloadablePackageData>
    {
        public Guid Id { get; set; }
        public string DownloadUrl { get; set; }
        public string ReleaseNotesUrl { get; set; }
        public bool NeedPurchase { get; set; }
        public string[] VersionTags { get; set; }
        public bool HasReleaseNotes { get; set; }

        public int CompareTo(KendoDownloadablePackageData other)
        {
            Version thisVersion;
            Version otherVersion;

            // When both versions parse, they are compared numerically part by part, so "10.0"
            // sorts after "9.0"; otherwise a plain string comparison applies, under which "10.0"
            // would come first.
            if (System.Version.TryParse(this.Version, out thisVersion) && System.Version.TryParse(other.Version, out otherVersion))
            {
                return thisVersion.CompareTo(otherVersion);
            }

            return String.Compare(this.Version, other.Version);
        }
    }
}
