using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
    public interface ILiveSyncService
    {
        /// <summary>
        /// Gets the live sync token for a project.
        /// </summary>
        /// <param name="projectInfo">Info of the project for which to get the token.</param>
        /// <returns>The live sync token</returns>
        Task<string> GetLiveSyncToken(ApplicationProjectInfo projectInfo);

        /// <summary>
        /// Gets a shorter version of a long live sync URL.
        /// </summary>
        /// <param name="longUrl">Url, containing a live sync token.</param>
        /// <returns>A shortened live sync URL.</returns>
        Task<string> GetLiveSyncUrl(string longUrl);
    }
}
