using System;

namespace Telerik.BlackDragon.Client.UI.Commands
{
    public class DelegateCommand<T> : DelegateCommandBase
    {
        /// <summary>
        /// Without a predicate, CanExecute always reports true.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, o => true)
        {
        }

        public bool CanExecute(T parameter)
        {
            return base.CanExecute(parameter);
        }

        public void Execute(T parameter)
        {
            base.Execute(parameter);
        }
    }

    public class DelegateCommand : DelegateCommandBase
    {
        public DelegateCommand(Action executeMethod)
            : this(executeMethod, () => true)
        {
        }

        public void Execute()
        {
            // This form takes no parameter, so null is passed through.
            this.Execute(null);
        }

        public bool CanExecute()
        {
            return this.CanExecute(null);
        }
    }
}
