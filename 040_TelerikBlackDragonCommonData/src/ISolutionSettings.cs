namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// Read-only solution settings: the names of the start-up project and the build configuration.
    /// </summary>
    public interface ISolutionSettings
    {
        string StartUpProject { get; }

        string BuildConfiguration { get; }
    }
}
