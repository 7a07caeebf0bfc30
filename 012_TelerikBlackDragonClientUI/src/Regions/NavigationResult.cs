namespace Telerik.BlackDragon.Client.UI.Regions
{
    /// <summary>
    /// Handed to the callback of INavigateAsync.RequestNavigate when a navigation ends.
    /// </summary>
    public class NavigationResult
    {
    }
}
