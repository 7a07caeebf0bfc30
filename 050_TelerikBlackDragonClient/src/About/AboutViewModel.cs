/*
 * The About screen's state: the extension version, the signed-in account view model, and the
 * result of an update check. The constructor subscribes to the update service's completion event
 * and starts a check unless one is already running. Either way, the completion handler clears the
 * in-progress flag and reads whether the extension is up to date. Dispose removes the
 * subscription, and AboutDialog calls it when the window closes.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Telerik.BlackDragon.Client.Modules.AuthenticationModule.ViewModels;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Common;

namespace Telerik.BlackDragon.Client.About
{
	using System;

	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export]
	public class AboutViewModel : NotificationObject, IDisposable
	{
		private readonly IUpdateService updateService;
		private bool isCheckForUpdatesInProgress;
		private bool isUpToDate;

		public bool IsCheckForUpdatesInProgress
		{
			get
			{
				return this.isCheckForUpdatesInProgress;
			}
			set
			{
				// Notifications are raised only on an actual change, so setting the same value
				// twice does not refresh bindings.
				if (this.isCheckForUpdatesInProgress != value)
				{
					this.isCheckForUpdatesInProgress = value;
					this.RaisePropertyChanged("IsCheckForUpdatesInProgress");
				}
			}
		}
		public bool IsUpToDate
		{
			get
			{
				return this.isUpToDate;
			}
			set
			{
				if (this.isUpToDate != value)
				{
					this.isUpToDate = value;
					this.RaisePropertyChanged("IsUpToDate");
				}
			}
		}

		public UserAccountViewModel UserAccountViewModel { get; private set; }
		public string Version { get; private set; }
		public ICommand DownloadAndInstallCommand { get; private set; }

		[ImportingConstructor]
		public AboutViewModel(IUpdateService updateService, UserAccountViewModel userAccountViewModel)
		{
			Argument.MustNotBeNull(updateService, "updateService");
			Argument.MustNotBeNull(userAccountViewModel, "userAccountViewModel");

			this.updateService = updateService;
			this.UserAccountViewModel = userAccountViewModel;

			// The subscription is made before any check starts, so a check that finishes quickly
			// still reaches the handler.
			this.updateService.CheckForUpdatesCompleted += this.OnUpdateServiceCheckForUpdatesCompleted;
			this.Version = VersionHelper.ExtensionVersion.ToString();

			this.DownloadAndInstallCommand = new DelegateCommand(() =>
			{
				this.updateService.DownloadVsixAndPromptToInstallAsync();
			});

			// The flag is set to true even when another caller's check is already running; that
			// check's completion event clears it.
			this.IsCheckForUpdatesInProgress = true;
			if (!this.updateService.IsUpdateCheckInProgress())
			{
				this.updateService.CheckForUpdatesAsync();
			}
		}

		private void OnUpdateServiceCheckForUpdatesCompleted(object sender, EventArgs e)
		{
			this.IsCheckForUpdatesInProgress = false;
			// The up-to-date value is read from the service after completion, not from the event
			// arguments.
			this.IsUpToDate = this.updateService.IsUpToDate();
		}

		public void Dispose()
		{
			if (this.updateService != null)
			{
				this.updateService.CheckForUpdatesCompleted -= this.OnUpdateServiceCheckForUpdatesCompleted;
			}
		}
	}
}
