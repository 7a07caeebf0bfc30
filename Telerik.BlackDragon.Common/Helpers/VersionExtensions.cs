namespace Telerik.BlackDragon.Common.Helpers
{
    using System;

    public static class VersionExtensions
    {
        /// <summary>
        /// Major, minor and build as a semantic version; a missing build counts as 0, the revision is dropped.
        /// </summary>
        public static SemanticVersioning.Version ToSemanticVersion(this Version version)
        {
            return new SemanticVersioning.Version(version.Major, version.Minor, Math.Max(version.Build, 0));
        }
    }
}
