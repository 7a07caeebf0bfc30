/*
 * Base class for menu commands. Subclasses implement Execute and may override CanExecute (true by
 * default) and GetCaption (empty by default). They call the Raise methods so listeners re-query
 * state or caption.
 */
using System;

namespace Telerik.BlackDragon.Client.Commands
{
	public abstract class MenuCommandBase
	{
		public abstract void Execute();
		public event EventHandler CanExecuteChanged;

		public event EventHandler CaptionChanged;

		public virtual bool CanExecute()
		{
			return true;
		}

		public virtual string GetCaption()
		{
			return string.Empty;
		}

		protected void RaiseCanExecuteChanged()
		{
			if (this.CanExecuteChanged != null)
			{
				this.CanExecuteChanged(this, EventArgs.Empty);
			}
		}

		protected void RaiseCaptionChanged()
		{
			if (this.CaptionChanged != null)
			{
				this.CaptionChanged(this, EventArgs.Empty);
			}
		}
	}
}
