/*
 * Offers a hidden menu command that starts sign-in through the inherited authentication service,
 * and only while that service reports no signed-in user.
 */
using System.Windows;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Authentication.Commands
{
    [MenuCommand(263,
        VisibilityBehavior = InteractionItemVisibilityBehavior.Hidden)]
    internal class LoginMenuCommand : AuthenticationCommandBase
    {
        public override void Execute()
        {
            // Execute checks CanExecute again, so a direct call made while already signed in does
            // nothing.
            if (this.CanExecute())
            {
                this.AuthenticationService.Authenticate();
            }
        }

        public override bool CanExecute()
        {
            return !this.AuthenticationService.IsUserAuthenticated();
        }
    }
}
