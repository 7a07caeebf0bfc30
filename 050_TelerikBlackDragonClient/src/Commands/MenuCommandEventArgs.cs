/*
 * Event data that carries a menu command and its metadata; both are set once in the constructor
 * and exposed through read-only properties.
 */
using System;

namespace Telerik.BlackDragon.Client.Commands
{
    public class MenuCommandEventArgs : EventArgs
    {
        private readonly MenuCommandBase command;
        private readonly IMenuCommandMetadata metadata;

        public MenuCommandBase Command => this.command;
        public IMenuCommandMetadata Metadata => this.metadata;

        public MenuCommandEventArgs(MenuCommandBase command, IMenuCommandMetadata metadata)
        {
            this.command = command;
            this.metadata = metadata;
        }
    }
}
