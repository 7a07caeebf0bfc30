namespace Telerik.BlackDragon.Client.UI.Regions
{
    /// <summary>
    /// Arguments of IRegionViewRegistry.ContentRegistered.
    /// </summary>
    public class ViewRegisteredEventArgs : System.EventArgs
    {
    }
}
