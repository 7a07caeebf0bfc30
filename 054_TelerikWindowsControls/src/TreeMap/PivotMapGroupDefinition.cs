using System.Windows;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Specifies a pivot group definition.
    /// </summary>
    public sealed class PivotMapGroupDefinition : PivotMapGroupDefinitionBase
    {
    }
}
