/*
 * Navigation target hooks: being navigated to, being navigated from, and whether the target
 * handles a given context.
 */
namespace Telerik.BlackDragon.Client.UI.Regions
{
    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);
        bool IsNavigationTarget(NavigationContext navigationContext);
        void OnNavigatedFrom(NavigationContext navigationContext);
    }
}
