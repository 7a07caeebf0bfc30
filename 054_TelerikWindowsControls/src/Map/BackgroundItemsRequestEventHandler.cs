namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Handles a request of a virtualization layer for the items of a region.
    /// </summary>
    public delegate void BackgroundItemsRequestEventHandler(object sender, BackgroundItemsRequestEventArgs e);
}
