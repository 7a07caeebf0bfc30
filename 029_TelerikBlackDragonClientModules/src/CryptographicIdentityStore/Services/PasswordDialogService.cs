/*
 * Turns a password dialog's Closed event into a task. The imported dialog service shows the
 * dialog, and the task completes with the entered SecureString or is cancelled. Both public
 * methods share one generic path and differ only in the dialog type they request: a plain dialog
 * or a confirmation dialog.
 */
using System;
using System.Security;
using System.Threading.Tasks;

using Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore.Services;
using Telerik.BlackDragon.Client.Security;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore.Services
{
    using System.ComponentModel.Composition;

    [Export(typeof(IPasswordDialogService))]
    internal class PasswordDialogService : IPasswordDialogService
    {
        [Import]
        public IDialogService DialogService { get; set; }

        public Task<SecureString> PromptPassword()
        {
            return this.PromptPasswordCore<IPasswordDialog>();
        }

        public Task<SecureString> ConfirmPassword()
        {
            return this.PromptPasswordCore<IPasswordConfirmationDialog>();
        }

        /// <summary>
        /// The task completes only after the callback passed to ShowDialogAsync has run and the
        /// dialog has closed; if that callback is never invoked, the returned task never finishes.
        /// </summary>
        private Task<SecureString> PromptPasswordCore<TPasswordDialog>() where TPasswordDialog : IPasswordDialog
        {
            var taskSource = new TaskCompletionSource<SecureString>();
            this.DialogService.ShowDialogAsync<TPasswordDialog>(passwordDialog =>
                {
                    EventHandler<EventArgs<bool?>> eventHandler = (sender, eventArgs) =>
                        {
                            // A null dialog result counts as cancellation, just like false, so an
                            // awaiting caller gets a TaskCanceledException instead of a password.
                            if (eventArgs.Value.GetValueOrDefault())
                            {
                                taskSource.SetResult(passwordDialog.SecurePassword);
                            }
                            else
                            {
                                taskSource.SetCanceled();
                            }
                        };
                    // The handler goes to HandleOnce with matching add and remove delegates for
                    // Closed, so the helper can detach it as well as attach it.
                    EventHelper.HandleOnce(eventHandler,
                        h => ((IDialog)passwordDialog).Closed += h,
                        h => ((IDialog)passwordDialog).Closed -= h);
                });

            return taskSource.Task;
        }
    }
}
