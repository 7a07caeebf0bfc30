/*
 * Event data that carries a menu command and its metadata, both fixed at construction, along with
 * the inherited Cancel flag that handlers may set.
 */
using System.ComponentModel;

namespace Telerik.BlackDragon.Client.Commands
{
    public class CancelMenuCommandEventArgs : CancelEventArgs
    {
        private readonly MenuCommandBase command;
        private readonly IMenuCommandMetadata metadata;

        public MenuCommandBase Command => this.command;
        public IMenuCommandMetadata Metadata => this.metadata;

        public CancelMenuCommandEventArgs(MenuCommandBase command, IMenuCommandMetadata metadata)
        {
            this.command = command;
            this.metadata = metadata;
        }
    }
}
