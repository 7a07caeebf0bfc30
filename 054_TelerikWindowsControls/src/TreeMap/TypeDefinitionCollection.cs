/*
 * A collection type holding TreeMapTypeDefinitionBase instances, such as TypeDefinition, with no
 * behaviour of its own.
 */
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.TreeMap
{
    public sealed class TypeDefinitionCollection : DependencyObjectCollection<TreeMapTypeDefinitionBase>
    {
        public TypeDefinitionCollection()
        {
        }
    }
}
