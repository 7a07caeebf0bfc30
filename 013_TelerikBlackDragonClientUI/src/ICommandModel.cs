using System;

namespace Telerik.BlackDragon.Client.UI
{
    /// <summary>
    /// Identifies a command.
    /// </summary>
    public interface ICommandModel
    {
        /// <summary>
        /// Represents the event fired when the command can execute changed.
        /// </summary>
        event EventHandler<EventArgs<CommandModel>> CanExecuteChanged;

        /// <summary>
        /// Represents the event fired when a command is executed.
        /// </summary>
        event EventHandler<EventArgs<CommandModel>> CommandExecuted;
    }
}
