using System;

namespace Telerik.BlackDragon.Client.Services.SolutionBuildManager
{
    /// <summary>
    /// Keep CanonicalName and DisplayName in the same "Configuration|Platform" form, since callers
    /// may compare or show either one. The documented examples are not fully consistent: one omits
    /// the platform for Any CPU and the other keeps "Release|AnyCPU".
    /// </summary>
    public interface IProjectConfiguration
    {
        #region public properties

        /// <summary>
        /// Gets the canonical name of this IProjectConfiguration, which
        /// is a combination of the configuration name and the platform
        /// identifier (e.g., Debug|Any CPU).
        /// </summary>
        /// 
        /// <returns>
        /// The cannonical name of this IProjectConfiguration.
        /// </returns>
        String CanonicalName { get; }

        /// <summary>
        /// Gets the display name of this IProjectConfiguration, which
        /// is similar to the canonical name, but may have the platform
        /// identifier omitted if the platform is "Any CPU". for processor
        /// architectures other than Any CPU,the display name will include
        /// the platform identifier (e.g., "Debug|x86", "Release|AnyCPU").
        /// </summary>
        /// 
        /// <returns>
        /// The display name of this IProjectConfiguration.
        /// </returns>
        String DisplayName { get; }

        #endregion
    }
}
