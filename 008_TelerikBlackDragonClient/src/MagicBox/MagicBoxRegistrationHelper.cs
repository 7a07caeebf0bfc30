using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.MagicBox
{
    /// <summary>
    /// Helper class that provides easy way (one line of code in a module's initialializer) 
    /// to register a command group into the MagicBox.
    /// </summary>
    [Export]
    public class MagicBoxRegistrationHelper
    {
        [Import]
        internal ICommandService CommandService { get; set; }

        [Import]
        internal IMagicBoxInteractionItemRegistry MagicRegistry { get; set; }

        /// <summary>
        /// Provides a one-line registration of a command group with its commands into the MagicBox.
        /// </summary>
        /// <param name="commandGroupIdentifier"></param>
        public void RegisterCommandGroup(string commandGroupIdentifier)
        {
            // The group may be registered before or after this call; both orders are handled.
            var alredyRegisteredCommandGroup = this.CommandService.GetCommandGroup(commandGroupIdentifier);
            if (alredyRegisteredCommandGroup != null)
            {
                this.AddCommandGroupToMagicBox(alredyRegisteredCommandGroup);
            }
            else
            {
                // Declared before assignment so the lambda can unsubscribe itself.
                EventHandler<EventArgs<CommandGroup>> handler = null;
                handler = (o, e) =>
                {
                    if (e.Value.Identifier == commandGroupIdentifier)
                    {
                        this.AddCommandGroupToMagicBox(e.Value);
                        // Unsubscribes after the first match so the group is added only once; if
                        // it is never registered, the handler stays attached.
                        this.CommandService.CommandGroupRegistered -= handler;
                    }
                };
                this.CommandService.CommandGroupRegistered += handler;
            }
        }

        private void AddCommandGroupToMagicBox(CommandGroup commandGroup)
        {
            this.MagicRegistry.RegisterCommandGroup(commandGroup);
        }
    }
}
