namespace Telerik.BlackDragon.Client.UI.Regions
{
    /// <summary>
    /// Arguments of IRegionNavigationService.Navigating and Navigated.
    /// </summary>
    public class RegionNavigationEventArgs : System.EventArgs
    {
    }
}
