/*
 * Builds a command group from an export's metadata alone. Every metadata property forwards to the
 * ICommandGroupMetadata view, and the group starts with no children, so any items must be added
 * afterwards through AddItem.
 */
using System;

namespace Telerik.BlackDragon.Client.CommandModel
{
    internal class ImportedCommandGroup : CommandGroup
    {
        /// <summary>
        /// All properties read this view on each access instead of copying its values.
        /// </summary>
        private readonly ICommandGroupMetadata metadata;

        public override string Identifier
        {
            get
            {
                return this.metadata.Identifier;
            }
        }
        public override string Text
        {
            get
            {
                return this.metadata.Text;
            }
        }
        public override string ToolTip
        {
            get
            {
                return this.metadata.ToolTip;
            }
        }
        public override string ImageUri
        {
            get
            {
                return this.metadata.ImageUri;
            }
        }
        public override bool TrackUsage
        {
            get
            {
                return this.metadata.TrackUsage;
            }
        }
        public override string TrackCategory
        {
            get
            {
                return this.metadata.TrackCategory;
            }
        }
        /// <summary>
        /// Comes from the export metadata, which CommandGroupExportAttribute.DefaultBehavior
        /// supplies where the group is declared.
        /// </summary>
        public override DefaultCommandBehavior DefaultBehavior
        {
            get
            {
                return this.metadata.DefaultBehavior;
            }
        }
        public override InteractionItemVisibilityBehavior VisibilityBehavior
        {
            get
            {
                return this.metadata.VisibilityBehavior;
            }
        }
        public override System.Collections.Generic.IEnumerable<string> ParentGroups
        {
            get
            {
                return this.metadata.ParentGroups;
            }
        }
        public override System.Collections.Generic.IEnumerable<string> ItemsAfter
        {
            get
            {
                return this.metadata.ItemsAfter;
            }
        }
        public override System.Collections.Generic.IEnumerable<string> ItemsBefore
        {
            get
            {
                return this.metadata.ItemsBefore;
            }
        }

        /// <summary>
        /// Takes only metadata; apart from the child list inherited from CommandGroup, the group
        /// has no behavior of its own.
        /// </summary>
        public ImportedCommandGroup(ICommandGroupMetadata metadata)
        {
            this.metadata = metadata;
        }

        /// <summary>
        /// Reads only import.Metadata and never import.Value, so no CommandGroupDefinition instance
        /// is created and the exported marker serves only to carry the attribute metadata.
        /// </summary>
        public static ImportedCommandGroup FromImport(Lazy<CommandGroupDefinition, System.Collections.Generic.IDictionary<string, object>> import)
        {
            return new ImportedCommandGroup(import.Metadata.ToMetadataView<ICommandGroupMetadata>());
        }
    }
}
