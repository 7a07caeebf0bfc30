/*
 * Menu command that opens the change-accounts dialog and is offered only while a user is signed
 * in. With HideDisabled it is hidden otherwise, and the login and logout handlers raise
 * CanExecuteChanged so that state is re-checked.
 */
namespace Telerik.BlackDragon.Client.Authentication.Commands
{
	using System.ComponentModel.Composition;
	using Telerik.BlackDragon.Client.Authentication.Views;
	using Telerik.BlackDragon.Client.Commands;
	using Telerik.BlackDragon.Client.CommandModel;
	using Telerik.BlackDragon.Client.Services;

	[MenuCommand(320, VisibilityBehavior = InteractionItemVisibilityBehavior.HideDisabled)]
	internal class ChangeAccountsCommand : MenuCommandBase, IPartImportsSatisfiedNotification
	{
		[Import]
		public IAuthenticationService AuthenticationService { get; set; }

		[Import]
		public IDialogService DialogService { get; set; }

		public void OnImportsSatisfied()
		{
			this.AuthenticationService.LoggedIn += (s, e) => this.RaiseCanExecuteChanged();
			this.AuthenticationService.LoggedOut += (s, e) => this.RaiseCanExecuteChanged();
		}

		public override bool CanExecute()
		{
			return this.AuthenticationService.IsUserAuthenticated();
		}

		public override void Execute()
		{
			// The returned task is not awaited, so Execute returns as soon as the dialog is
			// requested.
			this.DialogService.ShowDialogAsync<ChangeAccountsDialog>("MainWindow");
		}
	}
}
