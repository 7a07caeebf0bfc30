/*
 * Metadata contract that carries the project framework a component targets.
 */
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Mobile
{
    public interface ITargetFrameworkMetadata
    {
        ProjectFramework TargetFramework { get; }
    }
}
