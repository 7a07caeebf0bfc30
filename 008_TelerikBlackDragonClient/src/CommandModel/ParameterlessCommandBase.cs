/*
 * Applies the same parameter-dropping adaptation to CommandBase. Execute() runs ExecuteCore and
 * then RaiseExecuted, and Execute(object) goes through it, so both public paths raise the
 * notification.
 */
namespace Telerik.BlackDragon.Client.CommandModel
{
	using System.ComponentModel.Composition;
	using System.Reactive;
	using System.Reactive.Linq;
	using System.Reactive.Subjects;
	using Telerik.BlackDragon.Client.ComponentModel;

	public abstract class ParameterlessCommandBase : CommandBase
	{
		/// <summary>
		/// Reaching this override directly skips RaiseExecuted; only Execute() raises it.
		/// </summary>
		protected override void ExecuteCore(object parameter)
		{
			this.ExecuteCore();
		}

		protected abstract void ExecuteCore();

		public virtual void Execute()
		{
			this.ExecuteCore();

			this.RaiseExecuted();
		}

		public override void Execute(object parameter)
		{
			this.Execute();
		}

		public override bool CanExecute(object parameter)
		{
			return this.CanExecute();
		}

		public virtual bool CanExecute()
		{
			return true;
		}
	}
}
