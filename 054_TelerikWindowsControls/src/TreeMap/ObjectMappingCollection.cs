using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Represents a collection of <see cref="ObjectMappingBase"/> objects.
    /// </summary>
    public sealed class ObjectMappingCollection : DependencyObjectCollection<ObjectMappingBase>
    {
    }
}
