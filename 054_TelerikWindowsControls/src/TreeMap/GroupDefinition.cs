namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Specifies a group definition.
    /// </summary>
    public sealed class GroupDefinition : PivotMapGroupDefinitionBase
    {
    }
}
