namespace Telerik.BlackDragon.Common.SemVer
{
    /// <summary>
    /// Reads version strings as semantic versions and compares them.
    /// </summary>
    public static class SemVerExtensions
    {
        /// <summary>
        /// Reads loosely, so "1.2" is 1.2.0 and "v1.2.3" is 1.2.3; text that is no version throws.
        /// </summary>
        public static SemanticVersioning.Version ToSemVer(this string version)
        {
            return new SemanticVersioning.Version(version, true);
        }

        public static bool IsNewerThan(this SemanticVersioning.Version version, SemanticVersioning.Version other)
        {
            return version.CompareTo(other) > 0;
        }
    }
}
