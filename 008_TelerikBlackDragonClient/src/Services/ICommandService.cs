/*
 * Registry of commands and command groups: registering or unregistering either kind raises the
 * matching event, and the two collections expose what is registered.
 */
using System;
using System.Collections.Generic;

using Telerik.BlackDragon.Client.CommandModel;

namespace Telerik.BlackDragon.Client.Services
{
    public interface ICommandService
    {
        event EventHandler<EventArgs<Command>> CommandRegistered;
        event EventHandler<EventArgs<Command>> CommandUnregistered;

        event EventHandler<EventArgs<CommandGroup>> CommandGroupRegistered;
        event EventHandler<EventArgs<CommandGroup>> CommandGroupUnregistered;

        event EventHandler<CancelCommandEventArgs> CommandExecuting;

        IEnumerable<Command> Commands{ get; }
        IEnumerable<CommandGroup> CommandGroups { get; }
        void RegisterCommand(Command command);
        /// <summary>
        /// Command removal is by identifier and hands back a Command, whereas group removal by
        /// identifier returns nothing.
        /// </summary>
        Command UnregisterCommand(string identifier);
        void RegisterCommandGroup(CommandGroup group);
        void UnregisterCommandGroup(string identifier);
    }
}
