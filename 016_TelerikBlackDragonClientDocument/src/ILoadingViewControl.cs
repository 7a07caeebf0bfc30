namespace Telerik.BlackDragon.Client.Documents
{
    /// <summary>
    /// The control the host shows in place of an editor while a document loads.
    /// </summary>
    public interface ILoadingViewControl
    {
    }
}
