namespace Telerik.BlackDragon.Client.UI.Regions
{
    /// <summary>
    /// A named area of the shell that holds views; regions are created by an IRegionAdapter and kept in an IRegionCollection.
    /// </summary>
    public interface IRegion
    {
    }
}
