/*
 * Maps a progress task name to its display step, or returns false when the name is unknown.
 */
namespace Telerik.BlackDragon.Common.VersionControl.Providers
{
    public interface IProgressProvider
    {
        bool TryGetProgressStep(string taskIdentifier, out ProgressStep progressStep);
    }
}
