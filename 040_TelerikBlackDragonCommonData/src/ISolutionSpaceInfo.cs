namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// Exposes the name of a solution space as a read-only string.
    /// </summary>
    public interface ISolutionSpaceInfo
    {
        string SolutionSpaceName { get; }
    }
}
