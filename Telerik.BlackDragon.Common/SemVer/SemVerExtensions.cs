namespace Telerik.BlackDragon.Common.SemVer
{
    /// <summary>
    /// Reads version strings as semantic versions and compares them.
    /// </summary>
    public static class SemVerExtensions
    {
        /// <summary>
        /// Reads loosely, so "1.2" is 1.2.0 and "v1.2.3" is 1.2.3; null (no version, e.g. not installed) stays
        /// null; other text that is no version throws.
        /// </summary>
        public static SemanticVersioning.Version ToSemVer(this string version)
        {
            return version == null ? null : new SemanticVersioning.Version(version, true);
        }

        /// <summary>
        /// Nothing is newer than a missing version: with no other version there is nothing to update.
        /// </summary>
        public static bool IsNewerThan(this SemanticVersioning.Version version, SemanticVersioning.Version other)
        {
            return other != null && version.CompareTo(other) > 0;
        }
    }
}
