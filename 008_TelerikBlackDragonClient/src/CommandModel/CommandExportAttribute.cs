/*
 * MEF metadata attribute that exports a class under the CommandBase contract and supplies its
 * command metadata, adding key bindings and a command target name to the shared export properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.CommandModel
{
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class CommandExportAttribute : InteractionItemExportAttributeBase, ICommandMetadata
    {
        public IEnumerable<string> KeyBindings
        {
            get;
            private set;
        }
        public string CommandTargetName
        {
            get;
            set;
        }

        /// <summary>
        /// Every constructor ends at the three-argument one, whose base call sets TrackUsage to
        /// true; omitted key bindings and groups become empty arrays.
        /// </summary>
        public CommandExportAttribute(string identifier)
            : this(identifier, new string[0], new string[0])
        {
        }
        public CommandExportAttribute(string identifier, string[] parentGroups)
            : this(identifier, new string[0], parentGroups)
        {
        }
        public CommandExportAttribute(string identifier, string[] keyBindings, string[] parentGroups)
            : base(typeof(CommandBase), identifier, parentGroups)
        {
            this.KeyBindings = keyBindings;
        }
    }
}
