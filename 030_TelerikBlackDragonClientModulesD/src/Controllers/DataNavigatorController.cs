/*
 * Keeps the data navigator's node tree in step with login state and with invalidation of its view.
 * Once composition has set all four imports, OnImportsSatisfied subscribes to the login, logout
 * and content-invalidated events. It also loads nodes at once if a user is already signed in,
 * because that session produces no LoggedIn event. Logging in reloads the nodes and logging out
 * clears them. Invalidation resets the account connection and then reloads.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Services;
using Telerik.BlackDragon.Client.Modules.DataNavigator.ViewModels;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Controllers
{
	class DataNavigatorController : IController, IPartImportsSatisfiedNotification
	{
		[Import]
		public IAuthenticationService AuthenticationService { get; set; }
		
		[Import]
		public IDataNavigatorService DataNavigatorService { get; set; }
		
		[Import]
		public DataNavigatorViewModel DataNavigatorViewModel { get; set; }

		[Import]
		public EverliveConnectionProvider EverliveConnectionProvider { get; set; }

		public void OnImportsSatisfied()
		{
			AuthenticationService.LoggedIn += OnLoggedIn;
			AuthenticationService.LoggedOut += OnLoggedOut;
			DataNavigatorViewModel.ContentInvalidated += OnContentInvalidated;

			if (AuthenticationService.IsUserAuthenticated())
			{
				DataNavigatorService.LoadNavigatorNodesAsync();
			}
		}

		void OnContentInvalidated(object sender, EventArgs eventArgs)
		{
			// The reset comes before the reload so that the load does not reuse the earlier
			// account connection.
			EverliveConnectionProvider.ResetAccountConnection();
			DataNavigatorService.LoadNavigatorNodesAsync();
		}

		void OnLoggedIn(object sender, EventArgs eventArgs)
		{
			DataNavigatorService.LoadNavigatorNodesAsync();
		}

		void OnLoggedOut(object sender, EventArgs eventArgs)
		{
			DataNavigatorService.ClearNavigatorNodes();
		}
	}
}
