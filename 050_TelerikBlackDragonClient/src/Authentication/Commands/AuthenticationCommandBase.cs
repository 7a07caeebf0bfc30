/*
 * Base for menu commands whose availability follows sign-in state and update checks. Once MEF has
 * set both imported services, it hooks LoggedIn, LoggedOut and CheckForUpdatesCompleted so that
 * each one raises CanExecuteChanged and the menu asks CanExecute again.
 */
namespace Telerik.BlackDragon.Client.Authentication.Commands
{
	using System;
	using System.ComponentModel.Composition;
	using Telerik.BlackDragon.Client.Commands;
	using Telerik.BlackDragon.Client.CommandModel;
	using Telerik.BlackDragon.Client.Services;
	using Telerik.BlackDragon.Client.Services.Implementation;

	internal abstract class AuthenticationCommandBase : MenuCommandBase, IPartImportsSatisfiedNotification
	{
		[Import]
		public AuthenticationService AuthenticationService { get; set; }

		[Import]
		public IUpdateService UpdateService { get; set; }

		/// <summary>
		/// Runs only after both imports are assigned; subscribing any earlier would reach null
		/// services.
		/// </summary>
		public void OnImportsSatisfied()
		{
			this.AuthenticationService.LoggedIn += this.OnLoginChanged;
			this.AuthenticationService.LoggedOut += this.OnLoginChanged;
			this.UpdateService.CheckForUpdatesCompleted += this.OnUpdateServiceCheckForUpdatesCompleted;
		}

		private void OnUpdateServiceCheckForUpdatesCompleted(object sender, EventArgs e)
		{
			this.RaiseCanExecuteChanged();
		}

		private void OnLoginChanged(object sender, EventArgs eventArgs)
		{
			this.RaiseCanExecuteChanged();
		}
	}
}
