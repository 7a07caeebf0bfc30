/*
 * Prompts for credentials with a Windows credential dialog shown over the main window. The dialog
 * runs on the imported synchronization context, either blocking or through a task. A dialog that
 * returns credentials is handed to a CredentialToken, which reads credentials from it and later
 * confirms, discards or disposes it. A dialog that is cancelled or fails is disposed here.
 */
using Ookii.Dialogs.Wpf;
using System;
using System.ComponentModel.Composition;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Telerik.BlackDragon.Client.Shell.Services
{
	using CredentialStoreSettings = Telerik.BlackDragon.Client.Services.CredentialStoreSettings;
	using ICredentialStoreService = Telerik.BlackDragon.Client.Services.ICredentialStoreService;
	using ICredentialToken = Telerik.BlackDragon.Client.Services.ICredentialToken;

	[Export(typeof(ICredentialStoreService))]
	internal class CredentialStoreService : ICredentialStoreService
	{
		[Import]
		public SynchronizationContext SynchronizationContext { get; set; }

		[Import]
		public Application Application { get; set; }

		/// <summary>
		/// Send blocks the caller until the dialog closes, so this must not run on the context's
		/// own thread if that thread is waiting. A null result means the user cancelled.
		/// </summary>
		public ICredentialToken GetCredentials(CredentialStoreSettings credentialStoreSettings)
		{
			var dialog = this.CreateDialog(credentialStoreSettings);
			try
			{
				bool result = false;
				this.SynchronizationContext.Send(() =>
				{
					result = dialog.ShowDialog(this.Application.MainWindow);
				});

				if (result)
				{
					// On success the dialog is not disposed, because the token still reads
					// Credentials from it.
					return new CredentialToken(dialog);
				}
			}
			catch
			{
				dialog.Dispose();
				throw;
			}

			dialog.Dispose();
			return null;
		}

		/// <summary>
		/// The task completes with a token, is cancelled when the user dismisses the dialog, and
		/// faults with any exception thrown while showing it.
		/// </summary>
		public Task<ICredentialToken> GetCredentialsAsync(CredentialStoreSettings credentialStoreSettings)
		{
			var completionSource = new TaskCompletionSource<ICredentialToken>();

			this.SynchronizationContext.Post(() => this.ShowDialog(credentialStoreSettings, completionSource));

			return completionSource.Task;
		}

		private void ShowDialog(CredentialStoreSettings credentialStoreSettings, TaskCompletionSource<ICredentialToken> taskCompletionSource)
		{
			CredentialDialog credentialDialog = this.CreateDialog(credentialStoreSettings);

			try
			{
				var result = credentialDialog.ShowDialog(this.Application.MainWindow);
				if (result)
				{
					taskCompletionSource.TrySetResult(new CredentialToken(credentialDialog));
				}
				else
				{
					credentialDialog.Dispose();
					taskCompletionSource.TrySetCanceled();
				}
			}
			catch (Exception ex)
			{
				credentialDialog.Dispose();
				taskCompletionSource.TrySetException(ex);
			}
		}

		private CredentialDialog CreateDialog(CredentialStoreSettings credentialStoreSettings)
		{
			var result = new CredentialDialog()
			{
				Target = credentialStoreSettings.CredentialStoreTarget,
				WindowTitle = credentialStoreSettings.LoginDialogHeader,
				MainInstruction = credentialStoreSettings.LoginDialogHeader,
				Content = credentialStoreSettings.LoginDialogMessage,
				ShowSaveCheckBox = credentialStoreSettings.AllowSavingPasswords,
				ShowUIForSavedCredentials = credentialStoreSettings.PromptForSavedPasswods,
			};

			return result;
		}

		/// <summary>
		/// The token owns the dialog, so callers must dispose it when they are done with the
		/// credentials.
		/// </summary>
		private class CredentialToken : ICredentialToken, IDisposable
		{
			private readonly CredentialDialog dialog;

			public NetworkCredential Credentials
			{
				get
				{
					return this.dialog.Credentials;
				}
			}

			internal CredentialToken(CredentialDialog dialog)
			{
				this.dialog = dialog;
			}

			public void Confirm()
			{
				// ConfirmCredentials(true) tells the dialog the credentials worked, so a saved
				// entry is kept.
				this.dialog.ConfirmCredentials(true);
			}

			public void Discard()
			{
				// Only credentials that came from the store are deleted; freshly typed ones are
				// left alone.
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
