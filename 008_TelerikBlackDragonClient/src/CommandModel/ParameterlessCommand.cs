/*
 * Lets derived commands ignore the parameter: the object-taking ExecuteCore and CanExecute pass to
 * parameterless overloads, and CanExecute returns true unless overridden.
 */
namespace Telerik.BlackDragon.Client.CommandModel
{
	using System.ComponentModel.Composition;
	using Telerik.BlackDragon.Client.ComponentModel;

	public abstract class ParameterlessCommand : Command
	{
		protected override void ExecuteCore(object parameter)
		{
			this.ExecuteCore();
		}

		protected abstract void ExecuteCore();

		/// <summary>
		/// Runs ExecuteCore directly, without checking CanExecute first.
		/// </summary>
		public virtual void Execute()
		{
			this.ExecuteCore();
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
