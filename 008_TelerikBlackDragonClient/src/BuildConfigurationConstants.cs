using System.Collections.Generic;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// The build configurations every project has, used when a project names none of its own.
    /// </summary>
    public static class BuildConfigurationConstants
    {
        public static readonly IEnumerable<string> Configurations = new[] { "Debug", "Release" };
    }
}
