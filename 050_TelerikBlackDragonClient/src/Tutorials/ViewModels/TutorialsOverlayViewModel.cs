/*
 * Tutorials view model for the overlay dialog: it takes its web view from the imported
 * ITutorialsOverlayService and otherwise inherits everything from TutorialsViewModelBase.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Tutorials.Services;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Tutorials.ViewModels
{
    [Export]
    public class TutorialsOverlayViewModel : TutorialsViewModelBase
    {
        [Import]
        public ITutorialsOverlayService TutorialsOverlayService { get; set; }

        protected override Task<IWebBrowser> GetWebViewAsync()
        {
            return this.TutorialsOverlayService.GetWebViewAsync();
        }
    }
}
