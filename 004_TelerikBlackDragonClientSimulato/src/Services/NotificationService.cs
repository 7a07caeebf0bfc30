/*
 * Shows and closes simulator notification dialogs on the UI synchronization context. Showing is
 * posted asynchronously, while closing is sent synchronously. A modal notification first cancels
 * every open notification dialog and then opens its own.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using Telerik.BlackDragon.Client.Simulator.Sensors;
using Telerik.BlackDragon.Client.UI.Windows;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    [Export(typeof(INotificationService))]
    public class NotificationService : NotificationServiceBase
    {
        [Import]
        public IDialogService DialogService { get; set; }

        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        protected override void CloseAll()
        {
            this.SynchronizationContext.Send(() =>
                {
                    // ToList takes a copy first, so the loop does not enumerate OpenDialogs while
                    // the cancellations run.
                    this.DialogService.OpenDialogs
                        .OfType<NotificationDialog>()
                        .ToList()
                        .ForEach(dialog => dialog.ViewModel.Cancel());
                });
        }

        protected override void ShowNotificationDialogCore(bool isModal)
        {
            this.SynchronizationContext.Post(
                () =>
                {
                    // The view model is read when the dialog is initialized inside the posted
                    // callback, so it reflects its value at that moment rather than when this
                    // method was called.
                    var initializer = new System.Action<NotificationDialog>(dialog =>
                        dialog.ViewModel = this.NotificationDialogViewModel);

                    if (isModal)
                    {
                        // Modal notifications replace any open notification dialogs, while
                        // non-modal ones are shown alongside them.
                        this.CloseAll();
                        this.DialogService.ShowDialogAsync(initializer);
                    }
                    else
                    {
                        this.DialogService.Show(initializer);
                    }
                });
        }
    }
}
