/*
 * Base WPF ICommand whose CanExecute polls CanStartExecuting subscribers. It raises that event
 * with an uncancelled CancelEventArgs and returns false when Cancel is true after all handlers
 * have run. With no subscribers, the result is true. Subclasses supply Execute and call
 * RaiseCanExecuteChanged so that bound controls query CanExecute again.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Telerik.BlackDragon.Client.UI
{
    public abstract class UICommand : ICommand
    {
        public abstract void Execute(object parameter);

        public event EventHandler<CancelEventArgs> CanStartExecuting;

        protected virtual void OnCanStartExecuting(CancelEventArgs e)
        {
            var canStartExecuting = this.CanStartExecuting;
            if (canStartExecuting != null)
            { 
                canStartExecuting(this, e);
            }
        }

        /// <summary>
        /// The parameter is ignored here, and every handler writes to the same args. For example,
        /// if one handler sets Cancel to true and a later one sets it back to false, the result is
        /// true.
        /// </summary>
        public virtual bool CanExecute(object parameter)
        {
            var cancelEventArgs = new CancelEventArgs(false);
            this.OnCanStartExecuting(cancelEventArgs);

            return !cancelEventArgs.Cancel;
        }

        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            var canExecuteChanged = this.CanExecuteChanged;
            if (canExecuteChanged != null)
            {
                canExecuteChanged(this, System.EventArgs.Empty);
            }
        }
    }
}
