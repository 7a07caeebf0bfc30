namespace Telerik.BlackDragon.Client.UI.Regions
{
    /// <summary>
    /// Passed to the navigation participants (INavigationAware, IConfirmNavigationRequest, IRegionNavigationContentLoader) during a region navigation.
    /// </summary>
    public class NavigationContext
    {
    }
}
