using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a strongly typed collection of <see cref="RuleBase"/> descendants.
    /// </summary>
    /// <typeparam name="T">A class that represents a single rule.</typeparam>
    public class RuleCollection<T> : DependencyObjectCollection<T> where T : RuleBase
    {
    }
}
