using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Represents a collection of <see cref="IntervalBase"/> objects.
    /// </summary>
    public class IntervalCollection : DependencyObjectCollection<IntervalBase>
    {
    }
}
