namespace Telerik.Windows.Controls
{
    /// <summary>
    /// An item that wraps a data item of the source collection.
    /// </summary>
    public interface IDataItemContainer
    {
        object DataItem { get; set; }
    }
}
