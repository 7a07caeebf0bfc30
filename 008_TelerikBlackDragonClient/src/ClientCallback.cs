using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Common.Data.ClientCallback;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.UI.Services;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client
{
	/// <summary>
	/// A Black Dragon client callback.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export]
	public class ClientCallback : IClientCallback, IDisposable
	{
		/// <summary>
		/// NonShared creation gives every importer its own instance, so this token and progress
		/// state are never shared between operations.
		/// </summary>
		private ICredentialToken credentialToken;
		private IInteractiveTaskDescriptor taskDescriptor;
		private IInteractiveTaskDescriptor subtaskDescriptor;
		private int overallUnitsCount;
		private int completedUnitsCount;

		[Import]
		public ICredentialStoreService CredentialStoreService { get; set; }

		[Import]
		public IMessageDisplayService MessageDisplayService { get; set; }

		/// <summary>
		/// Gets or sets the progress dialog service.
		/// </summary>
		/// <value>The progress dialog service.</value>
		[Import]
		public IProgressDialogService ProgressDialogService { get; set; }

		/// <summary>
		/// Gets or sets the progress monitor.
		/// </summary>
		/// <value>The progress monitor.</value>
		[Import]
		public IProgressMonitor ProgressMonitor { get; set; }

		/// <summary>
		/// Populates the credentials asynchronously.
		/// </summary>
		/// <returns>A <see cref="Task"/> that represents the asynchronous operation. Contains the credentials.</returns>
		/// <param name="remoteUrl">The remote URL.</param>
		public async Task<CredentialData> PopulateCredentials(string remoteUrl)
		{
			var credentialStoreSettings = CredentialStoreSettings.CreateDefaultSettings(remoteUrl);
			// The token is kept for a later ConfirmCredentials, DiscardCredentials or Dispose. A
			// second call overwrites it, and only the latest token is acted on.
			this.credentialToken = await this.CredentialStoreService.GetCredentialsAsync(
				credentialStoreSettings);

			return new CredentialData
			{
				Username = this.credentialToken.Credentials.UserName,
				Password = this.credentialToken.Credentials.Password
			};
		}

		public void ConfirmCredentials()
		{
			// This does nothing if PopulateCredentials has not completed.
			if(this.credentialToken != null)
			{
				this.credentialToken.Confirm();
			}
		}

		public void DiscardCredentials()
		{
			if(this.credentialToken != null)
			{
				this.credentialToken.Discard();
			}
		}

		/// <summary>
		/// Shows a message.
		/// </summary>
		/// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
		/// <param name="messageText">The message text to be displayed.</param>
		public async Task ShowMessage(string messageText)
		{
			// Messages appear only between BeginProgress and Dispose. At any other time they are
			// dropped without a dialog.
			if(this.taskDescriptor != null)
			{
				await this.MessageDisplayService.ShowMessage(messageText, taskDescriptor.Identifier,
					MessageBoxButton.OK, NotificationImage.Information);
			}
		}

		/// <summary>
		/// Shows a yes/no question box.
		/// </summary>
		/// <returns>A <see cref="Task"/> that represents the asynchronous operation. Contains <c>true</c> if the user pressed "Yes", <c>false</c> if the user pressed "No" and <c>null</c> if the user didn't make any choice.</returns>
		/// <param name="questionText">The question text to be displayed.</param>
		public async Task<bool?> ShowQuestion(string questionText)
		{
			// Without a running task no dialog is shown and null is returned. Any result other
			// than Yes maps to false.
			if(this.taskDescriptor != null)
			{
				var result = await this.MessageDisplayService.ShowMessage(questionText,
					taskDescriptor.Identifier, MessageBoxButton.YesNo, NotificationImage.Question);

				var confirmArchive = result;
				return confirmArchive == MessageBoxResult.Yes;
			}

			return null;
		}

		public void BeginProgress(string taskIdentifier)
		{
			this.taskDescriptor = this.ProgressMonitor.BeginDeterminateTask(taskIdentifier);
			this.ProgressDialogService.ShowDialog(this.taskDescriptor);
		}

		public void BeginSubtask(string taskIdentifier, int overallUnitsCount, double progressWeight)
		{
			// The counters reset even when no task exists. In that case no subtask is created and
			// later updates report nothing.
			this.overallUnitsCount = overallUnitsCount;
			this.completedUnitsCount = 0;
			if(this.taskDescriptor != null)
			{
				this.subtaskDescriptor = this.taskDescriptor.BeginSubtask(taskIdentifier, progressWeight);
			}
		}

		public void UpdateProgress(int completedUnitsCount)
		{
			// Arguments are increments, not totals. For example, calls with 3 and then 2 give 5
			// completed units.
			this.completedUnitsCount += completedUnitsCount;

			if(this.subtaskDescriptor != null)
			{
				// Once completed units reach the overall count, MaxValue is reported. This also
				// covers an overall count of zero, which avoids a division by zero. For example, 2
				// of 8 units reports a quarter of MaxValue.
				Percentage compeltedProgress = Percentage.MaxValue;
				if(this.overallUnitsCount > this.completedUnitsCount)
				{
					compeltedProgress =
						(Percentage)(((double)Percentage.MaxValue) * this.completedUnitsCount / this.overallUnitsCount);
				}
				this.subtaskDescriptor.Report(compeltedProgress);
			}
		}

		public void EndSubtask()
		{
			if(this.subtaskDescriptor != null)
			{
				// The subtask is forced to full, whatever units were actually reported.
				this.subtaskDescriptor.Report(Percentage.MaxValue);
				this.subtaskDescriptor.Dispose();
				this.subtaskDescriptor = null;
			}
		}

		/// <inheritdoc />
		public void Dispose()
		{
			// The subtask is disposed before its parent without a final report, and then the
			// parent is set to full. Nulling each field makes repeat calls do nothing.
			if(this.subtaskDescriptor != null)
			{
				this.subtaskDescriptor.Dispose();
				this.subtaskDescriptor = null;
			}

			if(this.taskDescriptor != null)
			{
				this.taskDescriptor.Report(Percentage.MaxValue);
				this.taskDescriptor.Dispose();
				this.taskDescriptor = null;
			}

			if (this.credentialToken != null)
			{
				this.credentialToken.Dispose();
				this.credentialToken = null;
			}
		}
	}
}
