namespace Telerik.BlackDragon.Client.Services.Implementation
{
    /// <summary>
    /// Provides settings path for client settings.
    /// </summary>
    public interface IClientSettingsPathProvider
    {
        /// <summary>
        /// Takes a path and returns the path to use for client settings.
        /// </summary>
        string GetClientPath(string path);
    }
}
