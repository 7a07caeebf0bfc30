/*
 * Each method passes filtering or selection on a packages tab view to the same call on its
 * ViewModel and returns the selection task unchanged.
 */
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Mobile
{
	public static class PackagesTabViewExtensions
	{
		public static void ApplyItemsFilter(this IPackagesTabView view, string filter)
		{
			view.ViewModel.ApplyItemsFilter(filter);
		}

		public static void ClearItemsFilter(this IPackagesTabView view)
		{
			view.ViewModel.ClearItemsFilter();
		}

		public static Task SelectItemAsync(this IPackagesTabView view, string identifier)
		{
			return view.ViewModel.SelectItemAsync(identifier);
		}
	}
}
