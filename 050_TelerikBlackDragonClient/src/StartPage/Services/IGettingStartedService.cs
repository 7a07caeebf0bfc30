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
        /// Documentation links come back as raw JSON that the caller must parse.
        /// </summary>
        Task<string> GetDocumentationLinksJson();
    }
}
