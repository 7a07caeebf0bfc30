using System.Windows;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents the definition of GridView's nested table.
    /// </summary>
    public class GridViewTableDefinition : Telerik.Windows.Data.TableDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewTableDefinition"/> class.
        /// </summary>
        public GridViewTableDefinition()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewTableDefinition"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        internal GridViewTableDefinition(DependencyObject owner)
        {
            this.Owner = owner;
        }

        /// <summary>
        /// Copies the child table definitions from specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        public override void CopyChildTableDefinitionsFrom(Telerik.Windows.Data.TableDefinition source)
        {
            // The base copy runs first; the additions below are made after it.
            base.CopyChildTableDefinitionsFrom(source);

            //self reference - detail collection
            var sourceRelation = source.Relation as Telerik.Windows.Data.RelationBase;
            // A self-referencing relation gets one child that shares the source's relation, data
            // source and owner, so each level can nest again; its own child definitions are not
            // copied.
            if (sourceRelation != null && sourceRelation.IsSelfReference)
            {
                var selfReferencingChildDefinition = new GridViewTableDefinition();
                selfReferencingChildDefinition.Relation = source.Relation;
                selfReferencingChildDefinition.DataSource = source.DataSource;
                selfReferencingChildDefinition.Owner = source.Owner;

                this.ChildTableDefinitions.Add(selfReferencingChildDefinition);

                return;
            }

            //normal relation-detail collection
            foreach (Telerik.Windows.Data.TableDefinition childDefinition in source.ChildTableDefinitions)
            {
                var childDefinitionCopy = new GridViewTableDefinition();
                // Each ordinary child gets a new definition with copied properties and its data
                // source set directly.
                childDefinitionCopy.CopyPropertiesFrom(childDefinition);
                childDefinitionCopy.DataSource = childDefinition.DataSource;
                
                this.ChildTableDefinitions.Add(childDefinitionCopy);
            }
        }

        /// <summary>
        /// Creates the <see cref="Telerik.Windows.Data.TableDefinition"/>.
        /// </summary>
        protected override Telerik.Windows.Data.TableDefinition CreateChildTableDefinition()
        {
            // The owner is passed as null; CopyChildTableDefinitionsFrom sets it only for
            // self-referencing children.
            return new GridViewTableDefinition(null);
        }
    }
}
