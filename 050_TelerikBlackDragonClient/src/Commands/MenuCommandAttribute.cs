using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.CommandModel;

namespace Telerik.BlackDragon.Client.Commands
{
    /// <summary>
    /// A MEF metadata attribute, so its properties become export metadata readable without creating
    /// the command.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public class MenuCommandAttribute : ExportAttribute
    {
        private readonly int commandId;

        public int CommandId
        {
            get { return this.commandId; }
        }

        public bool RequiresAuthentication { get; set; }

        public bool RequiresActiveSubscription { get; set; }

        public InteractionItemVisibilityBehavior VisibilityBehavior { get; set; }

        /// <summary>
        /// Gets or sets whether the VS context menu command should track the execution usage.
        /// </summary>
        public bool TrackUsage { get; set; }

        /// <summary>
        /// Gets or sets the category reported if TrackUsage is set to <see langword="true" />.
        /// </summary>
        public string TrackCategory { get; set; }

        public string Identifier { get; set; }

        /// <summary>
        /// Every marked class is exported under the MenuCommandBase contract, whatever its own
        /// type.
        /// </summary>
        public MenuCommandAttribute(int commandId) : base(typeof(MenuCommandBase))
        {
            this.commandId = commandId;
        }
    }
}
