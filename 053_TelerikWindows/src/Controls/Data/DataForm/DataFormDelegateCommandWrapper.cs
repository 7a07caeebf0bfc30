using System;
using System.Windows.Input;
using Telerik.Windows.Controls.Data;

namespace Telerik.Windows.Controls.Data.DataForm {
    /// <summary>
    /// Represents a method delegate which invocation will trigger the execution of a wanted action.
    /// </summary>
    public class DataFormDelegateCommandWrapper : DelegateCommandWrapper {
        /// <summary>
        /// The form is kept for derived use only; the base execution path does not read it.
        /// </summary>
        RadDataForm dataForm;
        /// <summary>
        /// Initializes a wrapper instance.        
        /// </summary>
        /// <param name="action">An action which will be executed if the command is processed.</param>
        /// <param name="dataForm">Instance of RadDataFrom</param>
        public DataFormDelegateCommandWrapper(Action action, RadDataForm dataForm)
            : base(action) {
                this.dataForm = dataForm;
        }        

        /// <summary>
        /// Initializes a wrapper instance.
        /// </summary>
        /// <param name="command">A command which will be executed if the command is processed.</param>
        /// <param name="dataForm">Instance of RadDataFrom</param>
        public DataFormDelegateCommandWrapper(ICommand command, RadDataForm dataForm)
            : base(command) {
                this.dataForm = dataForm;
        }

        /// <summary>
        /// Initializes a wrapper instance.
        /// </summary>
        /// <param name="action">An action which will be executed if the command is processed.</param>
        /// <param name="delay">A delay time to wait before execution.</param>
        /// <param name="dataForm">Instance of RadDataFrom</param>
        public DataFormDelegateCommandWrapper(Action action, int delay, RadDataForm dataForm)
            : base(action, delay) {
                // The delay is passed to the base wrapper, where the executor sleeps for that many
                // milliseconds before running this wrapper.
                this.dataForm = dataForm;
        }

        /// <summary>
        /// Initializes a wrapper instance.
        /// </summary>
        /// <param name="command">A command which will be executed if the command is processed.</param>
        /// <param name="delay">A delay time to wait before execution.</param>
        /// <param name="dataForm">Instance of RadDataFrom</param>
        public DataFormDelegateCommandWrapper(ICommand command, int delay, RadDataForm dataForm)
            : base(command, delay) {
                this.dataForm = dataForm;
        }
    }
}
