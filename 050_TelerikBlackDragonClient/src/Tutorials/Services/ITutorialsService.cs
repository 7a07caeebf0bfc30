/*
 * Adds two members to the tutorials base: a sequence of available tutorial names, and an async
 * call that opens a tutorial by its index.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Tutorials.Services
{
    public interface ITutorialsService : ITutorialsServiceBase
    {
        IEnumerable<string> AvailableTutorials { get; }

        Task OpenTutorialAsync(int tutorialIndex);
    }
}
