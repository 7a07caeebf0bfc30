using System.Xml.Serialization;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Represents the collection of <see cref="GroupDefinition"/>s.
    /// </summary>
    public sealed class GroupDefinitionCollection : DependencyObjectCollection<PivotMapGroupDefinitionBase>
    {
    }
}
