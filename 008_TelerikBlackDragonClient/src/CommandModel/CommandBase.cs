/*
 * Base for commands: Execute runs the subclass's ExecuteCore and then raises Executed, and
 * CanExecute returns true unless overridden. The generic variant casts the object parameter to T
 * before passing it to typed overloads.
 */
using System;

namespace Telerik.BlackDragon.Client.CommandModel
{
    public abstract class CommandBase
    {
        public event EventHandler CanExecuteChanged;
        public event EventHandler Executed;

        public virtual void Execute(object parameter)
        {
            // Executed is raised only when ExecuteCore returns without throwing.
            this.ExecuteCore(parameter);

            this.RaiseExecuted();
        }

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        protected abstract void ExecuteCore(object parameter);

        /// <summary>
        /// Only subclasses can raise this, to signal that CanExecute may now give a different
        /// answer.
        /// </summary>
        protected void RaiseCanExecuteChanged()
        {
            var handler = this.CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected void RaiseExecuted()
        {
            var handler = this.Executed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    public abstract class CommandBase<T> : CommandBase
    {
        protected override void ExecuteCore(object parameter)
        {
            // A parameter of the wrong type throws InvalidCastException; null throws
            // NullReferenceException when T is a value type.
            this.ExecuteCore((T)parameter);
        }

        protected abstract void ExecuteCore(T parameter);

        public override bool CanExecute(object parameter)
        {
            return this.CanExecute((T)parameter);
        }

        public virtual bool CanExecute(T parameter)
        {
            return true;
        }
    }
}
