/*
 * Shows a progress dialog for an interactive task and closes it when the task completes. Both the
 * show and the close are posted to the imported SynchronizationContext, so ShowDialog can be
 * called from any thread and returns without waiting for the dialog to appear.
 */
namespace Telerik.BlackDragon.Client.UI.Services
{
    using System.ComponentModel.Composition;
    using System.Threading;

    using Telerik.BlackDragon.Client.UI;

    [Export(typeof(IProgressDialogService))]
    public class ProgressDialogService : IProgressDialogService
    {
        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        [Import]
        public IDialogService DialogService { get; set; }

        public void ShowDialog(IInteractiveTaskDescriptor taskDescriptor)
        {
            this.SynchronizationContext.Post(
                              () =>
                              {
                                  this.DialogService.ShowDialog<IProgressDialog>(progressDialog =>
                         {
                             // The view model is built from the descriptor inside the setup
                             // callback, before the dialog is displayed.
                             progressDialog.ViewModel = TaskProgressViewModel.FromInteractiveTaskDescriptor(taskDescriptor);

                             // Completed may be raised on any thread, so the close is posted back
                             // to the same context that showed the dialog.
                             taskDescriptor.Completed += (sender, eventArgs) =>
                             {
                                this.SynchronizationContext.Post(
                                                  () =>
                                                  {
                                                      progressDialog.Close();
                                                  });

                             };
                         });
                              });
        }
    }
}
