/*
 * Shows a credential dialog built from credential store settings and returns the result as a token
 * that owns the dialog. GetCredentials runs the dialog synchronously through the synchronization
 * context and returns null on cancel. GetCredentialsAsync posts the dialog instead and completes a
 * task with a token, a cancellation or the thrown exception. Afterwards the token lets the caller
 * confirm, discard or dispose the dialog.
 */
namespace Telerik.BlackDragon.Client.Shell.Services
{
    using System;
    using System.ComponentModel.Composition;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using Ookii.Dialogs.Wpf;
    using Telerik.BlackDragon.Client.Services;

    [Export(typeof(ICredentialStoreService))]
    internal class CredentialStoreService : ICredentialStoreService
    {
        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        [Import]
        public Application Application { get; set; }

        public ICredentialToken GetCredentials(CredentialStoreSettings credentialStoreSettings)
        {
            var dialog = CreateDialog(credentialStoreSettings);
            try
            {
                var result = false;
                // Send blocks the calling thread until the dialog closes on the context's thread,
                // so result is read only after the user has answered.
                this.SynchronizationContext.Send(() =>
                {
                    result = dialog.ShowDialog(this.Application.MainWindow);
                });

                if (result)
                {
                    // From here the token owns the dialog and the caller releases it by disposing
                    // the token.
                    return new CredentialToken(dialog);
                }
            }
            catch
            {
                // Disposed here only on failure; the exception is then rethrown unchanged.
                dialog.Dispose();

                throw;
            }

            return null;
        }

        public Task<ICredentialToken> GetCredentialsAsync(CredentialStoreSettings credentialStoreSettings)
        {
            var completionSource = new TaskCompletionSource<ICredentialToken>();
            // Post returns at once; the task completes later, when ShowDialog runs on the
            // context's thread.
            this.SynchronizationContext.Post(() =>
            {
                this.ShowDialog(credentialStoreSettings, completionSource);
            });
            return completionSource.Task;
        }

        private void ShowDialog(CredentialStoreSettings credentialStoreSettings, TaskCompletionSource<ICredentialToken> taskCompletionSource)
        {
            var dialog = CreateDialog(credentialStoreSettings);
            try
            {
                var result = dialog.ShowDialog(this.Application.MainWindow);

                if (result)
                {
                    taskCompletionSource.TrySetResult(new CredentialToken(dialog));
                }
                else
                {
                    // A cancelled dialog is disposed at once and the task ends cancelled rather
                    // than with a null result.
                    dialog.Dispose();
                    taskCompletionSource.TrySetCanceled();
                }
            }
            catch (Exception exc)
            {
                dialog.Dispose();
                taskCompletionSource.TrySetException(exc);
            }
        }

        /// <summary>
        /// The header text serves as both the window title and the main instruction.
        /// </summary>
        private static CredentialDialog CreateDialog(CredentialStoreSettings credentialStoreSettings)
        {
            var dialog = new CredentialDialog
            {
                Target = credentialStoreSettings.CredentialStoreTarget,
                WindowTitle = credentialStoreSettings.LoginDialogHeader,
                MainInstruction = credentialStoreSettings.LoginDialogHeader,
                Content = credentialStoreSettings.LoginDialogMessage,
                ShowSaveCheckBox = credentialStoreSettings.AllowSavingPasswords,
                ShowUIForSavedCredentials = credentialStoreSettings.PromptForSavedPasswods,
            };

            return dialog;
        }

        /// <summary>
        /// Keeps the dialog alive after it closes, because Credentials, Confirm and Discard all
        /// read from it.
        /// </summary>
        private class CredentialToken : ICredentialToken, IDisposable
        {
            private readonly CredentialDialog dialog;

            public NetworkCredential Credentials
            {
                get { return this.dialog.Credentials; }
            }

            internal CredentialToken(CredentialDialog dialog)
            {
                this.dialog = dialog;
            }

            public void Confirm()
            {
                // Passing true confirms that the entered credentials are valid, which lets the
                // dialog store them if the user chose to save them.
                this.dialog.ConfirmCredentials(true);
            }

            public void Discard()
            {
                // Only a credential that was read from the store is deleted, looked up by its
                // target; freshly typed credentials leave the store untouched.
                if (this.dialog.IsStoredCredential)
                {
                    CredentialDialog.DeleteCredential(this.dialog.Target);
                }
            }

            public void Dispose()
            {
                this.dialog.Dispose();
            }
        }
    }
}
