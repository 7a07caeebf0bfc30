using System;
using System.Windows.Input;

namespace Telerik.Windows.Controls.Data {
    /// <summary>
    /// Defines the methods which inheritors must use to provide a method delegate.
    /// This method delegate can be triggered, so the following action will be executed.
    /// </summary>
    public abstract class DelegateCommandWrapper {
        /// <summary>
        /// Gets or sets the delay time to be applied before invoking the wanted action.
        /// </summary>
        public int Delay { get; protected set; }

        /// <summary>
        /// Gets or sets the key which will execute this wrapper.
        /// </summary>
        public Key InvocationKey { get; set; }

        /// <summary>
        /// Gets or sets an action which will be executed if the execute method was called.
        /// </summary>
        protected Action ExecuteAction { get; set; }

        /// <summary>
        /// Gets or sets a command of which execute method will be invoked when the wanted action is executed.
        /// </summary>
        protected ICommand ExecuteCommand { get; set; }

        /// <summary>
        /// Initializes a new instance of the DelegateCommandWrapper class.
        /// </summary>
        /// <param name="action">The action which will be executed if the ExecuteAction method is called.</param>
        public DelegateCommandWrapper(Action action) {
            // Only one of ExecuteAction and ExecuteCommand is set by each constructor, and
            // GetExecuteAction checks the action first.
            this.ExecuteAction = action;
        }

        /// <summary>
        /// Initializes a new instance of the DelegateCommandWrapper class.
        /// </summary>
        /// <param name="command">The command, which execute method will be invoked when the ExecuteAction method is called.</param>
        public DelegateCommandWrapper(ICommand command) {
            this.ExecuteCommand = command;
        }

        /// <summary>
        /// Initializes a new instance of the DelegateCommandWrapper class.
        /// </summary>
        /// <param name="action">The action which will be executed if the ExecuteAction method is called.</param>
        /// <param name="delay">The delay time to be applied before invoking the wanted action.</param>
        public DelegateCommandWrapper(Action action, int delay) {
            this.ExecuteAction = action;
            this.Delay = delay;
        }

        /// <summary>
        /// Initializes a new instance of the DelegateCommandWrapper class.
        /// </summary>
        /// <param name="command">The command, which execute method will be invoked when the ExecuteAction method is called.</param>
        /// <param name="delay">The delay time to be applied before invoking the wanted action.</param>
        public DelegateCommandWrapper(ICommand command, int delay) {
            this.ExecuteCommand = command;
            this.Delay = delay;
        }

        /// <summary>
        /// Returns an action which if is executed will invokate its own execution, or invokate execute method of the command it contains.
        /// </summary>
        /// <returns>An action which if is executed will invokate its own execution, or invokate execute method of the command it contains.</returns>
        public virtual Action GetExecuteAction() {
            if (this.ExecuteAction != null) {
                return this.ExecuteAction;
            } else if (this.ExecuteCommand != null) {
                // The command is executed with a null parameter, and CanExecute is not checked
                // here.
                return () => this.ExecuteCommand.Execute(null);
            }
            // With neither an action nor a command set, null is returned, and callers that start
            // it as a task will throw.
            return null;
        }
    }
}
