/*
 * Metadata attribute placed on fields to export a command group under the CommandGroupDefinition
 * contract, adding a default behavior to the shared export properties.
 */
using System;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.CommandModel
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple=false, Inherited=false), MetadataAttribute]
    public class CommandGroupExportAttribute : InteractionItemExportAttributeBase, ICommandGroupMetadata
    {
        public DefaultCommandBehavior DefaultBehavior
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike the groups overload, this constructor leaves TrackUsage false.
        /// </summary>
        public CommandGroupExportAttribute(string identifier)
            : base(typeof(CommandGroupDefinition), identifier)
        {
        }
        public CommandGroupExportAttribute(string identifier, string[] groups)
            : base(typeof(CommandGroupDefinition), identifier, groups)
        {
        }
    }
}
