namespace Telerik.Windows.Controls.TreeMap
{
    using System.Windows.Media;
    using Telerik.Windows.Data;

    /// <summary>
    /// Represents a DependencyObject collection of <see cref="System.Windows.Media.Brush"/>es.
    /// </summary>
    public sealed class PaletteBrushes : DependencyObjectCollection<Brush>
    {
    }
}
