namespace Telerik.BlackDragon.Common.Data
{
    using System;

    public static class VersionExtensions
    {
        public static FrameworkVersion ToFrameworkVersion(this Version version)
        {
            return new FrameworkVersion(version.Major, version.Minor, version.Build);
        }
    }
}
