using System;
using System.Diagnostics.CodeAnalysis;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Common;

namespace Telerik.BlackDragon.Client.UI
{
    /// <summary>
    /// Represents a command, by wrapping a <see cref="CommandBase"/> model object.
    /// </summary>
    public class UICommandWrapper : UICommand
    {
        private readonly CommandBase command;
        private readonly CanExecuteChangedWeakEventSource weakEventSource;

        /// <summary>
        /// Null means not yet asked; the first read of CanBeExecuted fills it from CanExecute(null)
        /// and later reads reuse that answer.
        /// </summary>
        private bool? canBeExecuted;

        /// <summary>
        /// Raised when the value of the <see cref="CanBeExecuted"/> property has changed.
        /// </summary>
        public event EventHandler CanBeExecutedChanged;

        /// <summary>
        /// Gets or sets a value indicating whether the command can execute.
        /// </summary>
        public bool CanBeExecuted
        {
            get
            {
                if (!this.canBeExecuted.HasValue)
                {
                    // Asked with a null parameter, so the cached answer can differ from one that
                    // CanExecute would give for a real parameter.
                    this.canBeExecuted = this.command.CanExecute(null);
                }

                return this.canBeExecuted.Value;
            }

            set
            {
                // The event fires only when the value changes, so repeated equal answers from
                // CanExecute raise nothing.
                if (this.canBeExecuted != value)
                {
                    this.canBeExecuted = value;
                    this.OnCanBeExecuteChanged();
                }
            }
        }

        internal CommandBase Command
        {
            get { return this.command; }
        }

        private void OnCanBeExecuteChanged()
        {
            this.OnCanBeExecuteChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Raises the <see cref="CanBeExecutedChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance.</param>
        protected virtual void OnCanBeExecuteChanged(EventArgs e)
        {
            var handler = this.CanBeExecutedChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private UICommandWrapper(CommandBase command)
        {
            this.weakEventSource = new CanExecuteChangedWeakEventSource();
            // The model's CanExecuteChanged reaches this wrapper through the weak event source,
            // re-raised as this command's own CanExecuteChanged.
            this.weakEventSource.CanExecuteChanged += (sender, e) => this.RaiseCanExecuteChanged();
            // Subscription is set up before the command field is stored; the handler only raises
            // an event and never reads the field.
            this.weakEventSource.SetEventSource(command);

            this.command = command;
        }

        /// <inheritdoc/>
        public override bool CanExecute(object parameter)
        {
            // Every CanExecute call also refreshes CanBeExecuted, so listeners to
            // CanBeExecutedChanged follow the latest answer for whatever parameter was passed.
            return this.CanBeExecuted = this.command.CanExecute(parameter);
        }

        /// <inheritdoc/>
        public override void Execute(object parameter)
        {
            this.command.Execute(parameter);
        }

        /// <summary>
        /// Creates a new <see cref="UICommandWrapper"/> instance, wrapping the specified <paramref name="command"/>.
        /// </summary>
        /// <param name="command">The command model instance which hold the logic.</param>
        /// <returns>A new <see cref="UICommandWrapper"/> instance, wrapping the specified <paramref name="command"/>.</returns>
        public static UICommandWrapper Create(CommandBase command)
        {
            Argument.MustNotBeNull(command, "command");
            // Creation goes only through this factory, which rejects a null command before the
            // constructor runs.
            return new UICommandWrapper(command);
        }
    }
}
