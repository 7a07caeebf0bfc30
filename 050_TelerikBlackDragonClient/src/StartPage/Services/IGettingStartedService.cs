using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.StartPage.Services
{
    /// <summary>
    /// Provides information about the basics of the development using Telerik AppBuilder.
    /// </summary>
    public interface IGettingStartedService
    {
        /// <summary>
        /// Returns the links as raw JSON text, or an empty string when it cannot be loaded.
        /// </summary>
        Task<string> GetDocumentationLinksJson();
    }
}
