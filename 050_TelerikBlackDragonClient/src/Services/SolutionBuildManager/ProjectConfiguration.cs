/*
 * Settable canonical and display names implementing IProjectConfiguration, with no checks on
 * either.
 */
namespace Telerik.BlackDragon.Client.Services.SolutionBuildManager
{
    public class ProjectConfiguration : IProjectConfiguration
    {
        public string CanonicalName { get; set; }

        public string DisplayName { get; set; }
    }
}
