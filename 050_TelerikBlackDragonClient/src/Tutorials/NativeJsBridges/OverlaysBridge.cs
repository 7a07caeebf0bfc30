/*
 * Opens tutorial overlay dialogs for the page and returns the user's answer to it as a script
 * call. UI work is posted to the imported synchronization context.
 */
namespace Telerik.BlackDragon.Client.Tutorials.NativeJsBridges
{
    using System;
    using System.ComponentModel.Composition;
    using System.Threading;
    using Services;

    [Export]
    public class OverlaysBridge
    {
        [Import]
        public ITutorialsService TutorialsService { get; set; }

        [Import]
        public ITutorialsOverlayService TutorialsOverlayService { get; set; }

        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        public void Show(string overlayId, int tutorialIndex, int lessonIndex)
        {
            // Post returns immediately, so the page's call does not wait for the dialog.
            this.SynchronizationContext.Post(
                delegate
                {
                    this.TutorialsOverlayService.ShowOverlayDialogAsync(overlayId, tutorialIndex, lessonIndex).ContinueWith(
                        dialogTask =>
                        {
                            bool? dialogResult = dialogTask.Result;

                            // Only a null result is answered here, with false. A true or false
                            // result sends nothing from this method.
                            if (dialogResult.HasValue == false)
                            {
                                // The user has closed (X) the modal window
                                this.SendResponse(overlayId, tutorialIndex, lessonIndex, false);
                            }
                        });
                });
        }

        public void SendResponse(string overlayId, int tutorialIndex, int lessonIndex, bool response)
        {
            this.SynchronizationContext.Post(this.TutorialsOverlayService.CloseOverlayWindow);
            // Backslashes are doubled before quotes are escaped, so the id stays inside the
            // single-quoted script string. For example, a'b becomes a\'b, and null becomes an
            // empty string.
            string escapedOverlayId = (overlayId ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'");
            // For ("intro", 1, 2, true) this gives app.overlaysBridge.setResponse('intro', 1, 2,
            // true); and ToLower turns True into the script literal true.
            string script = $"app.overlaysBridge.setResponse('{escapedOverlayId}', {tutorialIndex}, {lessonIndex}, {response.ToString().ToLower()});";
            this.TutorialsService.ExecuteScript(script);
        }
    }
}
