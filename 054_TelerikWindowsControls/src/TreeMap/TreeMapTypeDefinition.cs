using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    ///     Represents a typed definition that describes a class type - mapping, 
    ///     layout, style and template.
    /// </summary>
    public sealed class TreeMapTypeDefinition : TreeMapTypeDefinitionBase
    {
    }
}
