/*
 * Shows the tutorial overlay dialog, whose web view loads overlays-index.html instead of the base
 * default page. Each call first sends a load script for the requested overlay, then opens a new
 * dialog and keeps it so CloseOverlayWindow can close it.
 */
namespace Telerik.BlackDragon.Client.Tutorials.Services
{
    using System.ComponentModel.Composition;
    using System.Threading.Tasks;
    using Extensions;
    using UI;
    using UI.ViewModels;
    using System.Windows;

    [Export(typeof(ITutorialsOverlayService))]
    public class TutorialsOverlayService : TutorialsServiceBase, ITutorialsOverlayService
    {
        private Views.TutorialsOverlayDialog dialog;

        [Import]
        public IDialogService DialogService { get; set; }

        protected override string WebViewDefaultFile
        {
            get
            {
                return "overlays-index.html";
            }
        }

        public Task<bool?> ShowOverlayDialogAsync(string overlayId, int tutorialIndex, int lessonIndex)
        {
            // For example, overlay "intro", tutorial 2, lesson 0 yield app.overlays.load('intro',
            // 2, 0).
            var scriptToInitializeOverlays = string.Format("app.overlays.load('{0}', {1}, {2})", overlayId, tutorialIndex, lessonIndex);
            ExecuteScript(scriptToInitializeOverlays);

            this.dialog = new Views.TutorialsOverlayDialog();
            return this.DialogService.ShowDialogAsync(this.dialog);
        }

        public void CloseOverlayWindow()
        {
            if (this.dialog != null && this.dialog.IsOpen())
            {
                this.dialog.Close(true);
            }

            // Cleared even when the dialog was already closed, so a second close call does
            // nothing.
            this.dialog = null;
        }
    }
}
