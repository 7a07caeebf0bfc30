/*
 * Adds two members to the tutorials base: showing an overlay dialog for a tutorial and lesson,
 * with a nullable boolean result, and closing it.
 */
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Tutorials.Services
{
    public interface ITutorialsOverlayService : ITutorialsServiceBase
    {
        Task<bool?> ShowOverlayDialogAsync(string overlayId, int tutorialIndex, int lessonIndex);

        void CloseOverlayWindow();
    }
}
