/*
 * Declares delegate types for map events; each takes the sender as object and a dedicated
 * event-args type, and returns nothing.
 */
namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// This delegate and the next are internal, so only this assembly can declare events of these
    /// types.
    /// </summary>
    internal delegate void ItemsRequestEventHandler(object sender, ItemsRequestEventArgs e);

    internal delegate void MapItemsRequestEventArgsEventHandler(object sender, MapItemsRequestEventArgs e);

    public delegate void MouseRoutedEventHandler(object sender, MapMouseRoutedEventArgs eventArgs);

    public delegate void PreviewReadShapeDataCompletedEventHandler(object sender, PreviewReadShapeDataCompletedEventArgs e);

    public delegate void PreviewReadShapesCompletedEventHandler(object sender, PreviewReadShapesCompletedEventArgs e);

    public delegate void ReadShapeDataCompletedEventHandler(object sender, ReadShapeDataCompletedEventArgs e);

    public delegate void ReadShapesCompletedEventHandler(object sender, ReadShapesCompletedEventArgs e);
}
