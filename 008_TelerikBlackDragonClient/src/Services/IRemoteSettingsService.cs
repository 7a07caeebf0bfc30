using System.IO;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Settings;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Stores user settings and solution settings on the server as raw streams; callers parse and
    /// serialize them.
    /// </summary>
    public interface IRemoteSettingsService
    {
        /// <summary>
        /// Gets the user settings.
        /// </summary>
        /// <param name="file">The file name of the user settings.</param>
        Task<Stream> GetUserSettings(string file);

        /// <summary>
        /// Saves the settings of the user.
        /// </summary>
        /// <param name="file">The file name of the setting.</param>
        /// <param name="content">Stream containing the settings data.</param>
        Task SaveUserSettings(string file, Stream content);

        /// <summary>
        /// Gets the settings for the solution space.
        /// This is the setting files on the root folder of the solution space.
        /// </summary>
        /// <param name="applicationInfo">The application information.</param>
        Task<Stream> GetSolutionUserSettings(ApplicationInfo applicationInfo);

        /// <summary>
        /// Saves the user settings for the solution space.
        /// This is the setting files on the root folder of the solution space.
        /// </summary>
        /// <param name="applicationInfo">The application information.</param>
        /// <param name="content">The settings to be saved.</param>
        Task SaveSolutionUserSettings(ApplicationInfo applicationInfo, Stream content);
    }
}
