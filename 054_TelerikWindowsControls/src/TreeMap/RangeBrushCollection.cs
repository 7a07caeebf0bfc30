namespace Telerik.Windows.Controls.TreeMap
{
    using Telerik.Windows.Data;

    /// <summary>
    /// Represents a DependencyObject collection of <see cref="RangeBrush"/> types.
    /// </summary>
    public sealed class RangeBrushCollection : DependencyObjectCollection<RangeBrush>
    {
    }
}
