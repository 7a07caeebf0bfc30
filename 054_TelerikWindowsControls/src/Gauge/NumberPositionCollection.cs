namespace Telerik.Windows.Controls.Gauge
{
    using System.Windows;

    /// <summary>
    /// Represents a collection of number position settings.
    /// </summary>
    public class NumberPositionCollection : FreezableCollection<NumberPosition>
    {
    }
}
