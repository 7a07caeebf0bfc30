namespace Telerik.BlackDragon.Client.Simulator
{
    /// <summary>
    /// Helps to get the physical path.
    /// </summary>
    public interface IPathHelper
    {
        /// <summary>
        /// Gets the real, physical path to a file that can be accessed by IIS from a specific URI.
        /// </summary>
        /// <param name="path">The path to the file.</param>
        /// <returns>The physical path to the file.</returns>
        string GetPhysicalPath(string path);
    }
}
