/*
 * Exposes the current solution space as a string.
 */
namespace Telerik.BlackDragon.Client.Services
{
    public interface ISolutionSpaceService
    {
        string CurrentSolutionSpace { get; }		
    }
}
