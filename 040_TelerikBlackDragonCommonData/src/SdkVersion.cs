/*
 * Describes an SDK version and the framework version it requires, with equality and hashing based
 * on Version alone.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System;

    public class SdkVersion : IEquatable<SdkVersion>
    {
        public Version Version { get; set; }

        public Version RequiredFrameworkVersion { get; set; }

        public bool Equals(SdkVersion other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (ReferenceEquals(null, other))
            {
                return false;
            }

            // RequiredFrameworkVersion is ignored, so two instances with the same Version are
            // equal whatever their framework requirement; the Version operator compares values,
            // and two null versions are equal.
            return this.Version == other.Version;
        }

        public override bool Equals(object other)
        {
            return this.Equals(other as SdkVersion);
        }

        public override int GetHashCode()
        {
            // Matches Equals: an equal Version gives an equal hash, and a null Version gives zero.
            if (this.Version != null)
            {
                return this.Version.GetHashCode();
            }

            return 0;
        }

        public override string ToString()
        {
            if (this.Version != null)
            {
                return this.Version.ToString();
            }

            // A null Version prints as an empty string rather than null.
            return String.Empty;
        }
    }
}
