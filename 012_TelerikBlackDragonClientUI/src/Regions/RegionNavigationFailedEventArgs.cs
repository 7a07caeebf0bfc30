namespace Telerik.BlackDragon.Client.UI.Regions
{
    /// <summary>
    /// Arguments of IRegionNavigationService.NavigationFailed.
    /// </summary>
    public class RegionNavigationFailedEventArgs : System.EventArgs
    {
    }
}
