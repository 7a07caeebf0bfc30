/*
 * A concrete, sealed TreeMapTypeDefinitionBase that adds no members.
 */
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.TreeMap
{
    public sealed class TypeDefinition : TreeMapTypeDefinitionBase
    {
        public TypeDefinition()
        {
        }
    }
}
