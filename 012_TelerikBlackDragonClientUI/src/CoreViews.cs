/*
 * Shared name string for the app dashboard home view.
 */
namespace Telerik.BlackDragon.Client.UI {
	public static class CoreViews {
		public const string AppDashboardHomeView = "AppDashboardHomeView";
	}
}
