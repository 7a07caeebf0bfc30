using System;
using Telerik.BlackDragon.Client.CommandModel;

namespace Telerik.BlackDragon.Client.MagicBox.Commands
{
    /// <summary>
    /// Serves as adapter between <see cref="Command"/> and <see cref="IMagicBoxInteractionItem"/>.
    /// <remarks>
    /// Its purpose is to allow adding <see cref="Command"/>s to the MagicBox without having to add the 
    /// MagicBox namespace to the Common project, which is the place that command infrastructure should go to
    /// due to the fact that there will be server side commands as well.
    /// </remarks>
    /// </summary>
    internal class CommandAdapter : InteractionItemAdapterBase, IMagicBoxInteractionItem
    {
        private readonly Command command;
        private readonly CommandGroupAdapter commandGroupAdapter;

        /// <summary>
        /// Initialized with an empty handler so raising it needs no null check.
        /// </summary>
        public event EventHandler CanExecuteChanged = (o, e) => { };

        public IMagicBoxInteractionCategory Category
        {
            get { return this.commandGroupAdapter; }
        }

        public bool CanExecute
        {
            // Commands are queried and executed with a null parameter.
            get { return this.command.CanExecute(null); }
        }

        public CommandAdapter(Command command, CommandGroup commandGroup)
            : base(command)
        {
            this.command = command;
            // Each adapter creates its own group adapter, so commands of one group do not share a
            // category instance.
            this.commandGroupAdapter = new CommandGroupAdapter(commandGroup);
            // The lambda subscribes this adapter to the command and is never removed, so the
            // command keeps the adapter alive.
            this.command.CanExecuteChanged += (o, e) => this.RaiseCanExecuteChanged();
        }

        public void Execute()
        {
            this.command.Execute(null);
        }

        private void RaiseCanExecuteChanged()
        {
            this.CanExecuteChanged(this, EventArgs.Empty);
        }
    }
}
