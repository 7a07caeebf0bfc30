/*
 * Menu command that signs the user out; because the base class re-raises CanExecuteChanged on
 * login changes, HideDisabled shows the item only while someone is authenticated.
 */
namespace Telerik.BlackDragon.Client.Authentication.Commands
{
	using Telerik.BlackDragon.Client.Commands;
	using Telerik.BlackDragon.Client.CommandModel;
	using Telerik.BlackDragon.Client.Services;

	[MenuCommand(264, VisibilityBehavior = InteractionItemVisibilityBehavior.HideDisabled)]
	internal class LogoutMenuCommand : AuthenticationCommandBase
	{
		public override void Execute()
		{
			this.AuthenticationService.Logout();
		}

		public override bool CanExecute()
		{
			return this.AuthenticationService.IsUserAuthenticated();
		}
	}
}
