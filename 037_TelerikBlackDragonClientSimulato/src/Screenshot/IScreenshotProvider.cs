using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Simulator.Screenshot
{
    /// <summary>
    /// Interface that can provide a screenshot of the current view
    /// </summary>
    public interface IScreenshotProvider
    {
        /// <summary>
        /// Grabs the screenshot and returns it as a base64 encoded string.
        /// </summary>
        Task<string> GetScreenshotBase64EncodedAsync();

        /// <summary>
        /// Grabs the screenshot and writes it to a file. The screenshot is a PNG.
        /// </summary>
        /// <param name="screenshotFilePath">The file, where the screenshot will be written.</param>
        Task<bool> TakeScreenshotAsync(string screenshotFilePath);
    }
}
