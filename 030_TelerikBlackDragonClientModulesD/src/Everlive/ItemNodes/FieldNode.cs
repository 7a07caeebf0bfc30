/*
 * Represents a single field of a data type as a leaf in the navigator tree. It shows the field's
 * Title, or its Name when the Title is empty, with an icon chosen by the field's data type. It
 * never enables load on demand, so the flag keeps its default of false and the base load handler
 * just completes with no children. Its menu offers the properties command and a fields-page
 * command that delegates to the parent type node.
 */
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Descriptors;
using Telerik.BlackDragon.Client.Modules.DataNavigator.ItemNodes;
using Telerik.Everlive.Sdk.Core.Model.System.Metadata;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes
{
    public class FieldNode : DataNavigatorNode
    {
        private readonly Field fieldMetadata;
        private readonly FieldDescriptor fieldDescriptor;

        public override object DataItem
        {
            get
            {
                return this.fieldDescriptor;
            }
        }

        public override string DisplayName
        {
            get
            {
                if (string.IsNullOrEmpty(this.fieldMetadata.Title))
                {
                    return this.fieldMetadata.Name;
                }

                return this.fieldMetadata.Title;
            }
        }

        public override string ToolTip
        {
            get
            {
                return this.fieldMetadata.Name;
            }
        }

        /// <summary>
        /// Only the closed icon depends on DataType; an expanded node shows the base default opened
        /// image.
        /// </summary>
        protected override string ClosedImageUri
        {
            get
            {
                var everliveFieldDataType = this.fieldMetadata.DataType;
                var imageUri = EverliveResources.GetImageUri(everliveFieldDataType);

                return imageUri;
            }
        }

        public FieldNode(System.IServiceProvider serviceProvider, Field fieldMetadata) : base(serviceProvider)
        {
            this.fieldMetadata = fieldMetadata;

            this.fieldDescriptor = new FieldDescriptor(fieldMetadata);
        }

        public void NavigateToFieldsPage()
        {
            // Requires the parent to be a TypeNode. Any other parent type makes this cast throw
            // InvalidCastException, and a null parent causes a NullReferenceException on the next
            // line.
            var typeNode = (TypeNode)this.Parent;

            typeNode.NavigateToStructurePage();
        }

        protected override void RegisterContextMenuItems(ICommandBuilder commandBuilder)
        {
            commandBuilder.AddCommand("DataNavigator.Everlive.NavigateToFieldsPage");
            commandBuilder.AddCommand("DataNavigator.OpenDataItemProperties");
        }
    }
}
