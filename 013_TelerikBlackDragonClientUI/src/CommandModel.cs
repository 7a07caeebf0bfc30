/*
 * Wraps a command-model Command as a bindable UI item that exposes a WPF ICommand, visibility,
 * executability, key-binding text and tooltip. The UI-facing wrapper is built lazily on the first
 * read of UICommand, which happens through Command, IsVisible or CanExecute. From then on, its
 * CanBeExecutedChanged event is relayed as property-change notifications and as this class's own
 * CanExecuteChanged. The source command's Executed event is relayed as CommandExecuted from
 * construction onward. Dispose removes both subscriptions.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

using Telerik.BlackDragon.Client.CommandModel;

namespace Telerik.BlackDragon.Client.UI
{
    public class CommandModel : InteractionItemModelBase, ICommandModel
    {
        private readonly Command command;
        /// <summary>
        /// Stays null until UICommand is first read, which is why Dispose checks it instead of
        /// reading UICommand.
        /// </summary>
        private UICommandWrapper uiCommand;

        public System.Windows.Input.ICommand Command
        {
            get
            {
                return this.UICommand;
            }
        }

        internal UICommandWrapper UICommand
        {
            get
            {
                if (this.uiCommand == null)
                {
                    // The wrapper is created and subscribed in this one place, so the change
                    // handler is attached once per model.
                    this.uiCommand = this.command.ToUICommand();
                    this.uiCommand.CanBeExecutedChanged += this.OnCanBeExecutedChanged;
                }

                return this.uiCommand;
            }
        }

        public override bool IsVisible 
        {
            get
            {
                // With HideDisabled the item shows only while the command can run, so
                // visibility changes together with CanExecute.
                if (this.command.VisibilityBehavior == InteractionItemVisibilityBehavior.HideDisabled)
                {
                    return this.UICommand.CanBeExecuted;
                }

                // Any behavior other than HideDisabled and Visible yields hidden.
                return this.command.VisibilityBehavior == InteractionItemVisibilityBehavior.Visible;
            }
        }

        public bool CanExecute
        {
            get
            {
                return this.UICommand.CanBeExecuted;
            }
        }

        public string KeyBindingsInfo
        {
            get
            {
                // The result is " | ". For example, two bindings A and B give "A | B", one binding
                // gives just its text, and no bindings give an empty string.
                string delimiter = " " + '|' + " ";
                return string.Join(delimiter, this.command.KeyBindings.Select(KeyBindingHelper.ConvertFromKeyGesture));
            }
        }

        public string ToolTip
        {
            get
            {
                return this.command.ToolTip;
            }
        }

        public event System.EventHandler<System.EventArgs<CommandModel>> CanExecuteChanged;

        public event System.EventHandler<System.EventArgs<CommandModel>> CommandExecuted;

        public CommandModel(Command command)
            : base(command)
        {
            this.command = command;
            // This is subscribed here rather than with the wrapper, so CommandExecuted is
            // forwarded even if UICommand is never read.
            this.command.Executed += this.OnCommandExecuted;
        }

        /// <summary>
        /// Dispose method.
        /// </summary>
        /// <param name="disposing">Bool to indicate if the container is disposing.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.command.Executed -= this.OnCommandExecuted;
                // Reading UICommand here would create a wrapper only to unsubscribe from it, so
                // the field is tested directly.
                if (this.uiCommand != null)
                {
                    this.uiCommand.CanBeExecutedChanged -= this.OnCanBeExecutedChanged;
                }
            }

            base.Dispose(disposing);
        }

        private void OnCanBeExecutedChanged(object sender, EventArgs eventArgs)
        {
            // IsVisible depends on CanBeExecuted under HideDisabled, so both properties are
            // refreshed before listeners get CanExecuteChanged.
            this.RaisePropertyChanged(() => this.IsVisible);
            this.RaisePropertyChanged(() => this.CanExecute);
            this.RaiseCanExecuteChanged();
        }

        private void RaiseCanExecuteChanged()
        {
            // Copying to a local means the null check and the call see the same handler list.
            var handlers = this.CanExecuteChanged;
            if (handlers != null)
            {
                var eventArgs = new System.EventArgs<CommandModel>(this);
                handlers(this, eventArgs);
            }
        }
        
        /// <summary>
        /// Converts the plain event into one whose payload carries this model, so listeners learn
        /// which item ran.
        /// </summary>
        private void OnCommandExecuted(object sender, System.EventArgs eventArgs)
        {
            this.RaiseCommandExecuted();
        }

        private void RaiseCommandExecuted()
        {
            var handlers = this.CommandExecuted;
            if (handlers != null)
            {
                var eventArgs = new System.EventArgs<CommandModel>(this);
                handlers(this, eventArgs);
            }
        }
    }
}
