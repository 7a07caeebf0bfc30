/*
 * Base class for the simulator's notification dialogs. Show fills the shared
 * NotificationDialogViewModel, subscribes once to its Dismissed event and calls the subclass's
 * ShowNotificationDialogCore. It returns a task that completes with the user's result or is
 * canceled. Subclasses define how a dialog is shown and how all dialogs are closed, and Reset
 * re-enables notifications before closing them. Vibrate only raises the Vibrating event.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Extensions;
using Telerik.BlackDragon.Client.Simulator.Sensors;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.Tasks;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    public abstract class NotificationServiceBase : INotificationService
    {
        public event EventHandler Vibrating;

        [Import]
        public NotificationDialogViewModel NotificationDialogViewModel { get; set; }

        public void Vibrate()
        {
            this.RaiseVibrating();
        }

        public Task<NotificationDialogResult> Show(string title, string message, string inputBoxText, bool isModal, bool isPrompt,
            params string[] buttonLabels)
        {
            // While notifications are disabled, callers get an already-canceled task and no dialog
            // appears.
            if (NotificationDialogViewModel.DisableNotifications)
            {
                return TaskHelpers.Canceled<NotificationDialogResult>();
            }

            NotificationDialogViewModel.InitializeNotificationDialog(title, message, inputBoxText, isPrompt, buttonLabels);

            return this.ShowNotificationDialog(isModal);
        }

        public void Reset()
        {
            // The flag is cleared first, then open dialogs are closed.
            NotificationDialogViewModel.DisableNotifications = false;
            this.CloseAll();
        }

        private Task<NotificationDialogResult> ShowNotificationDialog(bool isModal)
        {
            // Turns the event-based dialog into a Task for the caller.
            var notificationDialogCompletionSource = new TaskCompletionSource<NotificationDialogResult>();

            // The subscription is made before the dialog is shown, so a dismissal raised during
            // ShowNotificationDialogCore is caught. The add and remove delegates let the helper
            // detach the handler after it runs.
            EventHelper.HandleOnce<System.EventArgs<NotificationDialogResult>>(
                (_, args) =>
                    {
                        var result = args.Value;
                        // A canceled result becomes a canceled task, so callers awaiting it get
                        // TaskCanceledException instead of a result.
                        if (result.Canceled)
                        {
                            notificationDialogCompletionSource.SetCanceled();
                        }
                        else
                        {
                            notificationDialogCompletionSource.SetResult(result);
                        }
                    },
                handler => NotificationDialogViewModel.Dismissed += handler,
                handler => NotificationDialogViewModel.Dismissed -= handler);

            this.ShowNotificationDialogCore(isModal);

            return notificationDialogCompletionSource.Task;
        }

        protected abstract void CloseAll();

        protected abstract void ShowNotificationDialogCore(bool isModal);

        private void RaiseVibrating()
        {
            var handler = this.Vibrating;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
