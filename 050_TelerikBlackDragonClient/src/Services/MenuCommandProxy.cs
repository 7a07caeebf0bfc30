/*
 * Wraps a MenuCommandBase handler as a Visual Studio OleMenuCommand and mirrors the handler's
 * state onto the menu item. The shell invokes the static OnExecute, which routes to
 * ExecuteCommand: it checks CanExecute, lets Executing subscribers cancel, runs the handler, then
 * raises Executed. The handler's CanExecuteChanged event refreshes Enabled or Visible and is
 * forwarded to this proxy's own subscribers. Its CaptionChanged event updates Text. IsSupported is
 * an extra gate combined with the handler's CanExecute.
 */
using System;
using Microsoft.VisualStudio.Shell;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Services
{
	internal class MenuCommandProxy : OleMenuCommand
	{
		private readonly Commands.MenuCommandBase commandHandler;
		private readonly Commands.IMenuCommandMetadata commandMetadata;
		private bool isSupported;

		public bool IsSupported
		{
			get { return this.isSupported; }
			set
			{
				// Status is re-evaluated only when the value actually changes, so repeated
				// assignments of the same value do nothing.
				if (this.isSupported != value)
				{
					this.isSupported = value;
					this.UpdateStatus();
				}
			}
		}

		public MenuCommandProxy(Commands.MenuCommandBase commandHandler, Commands.IMenuCommandMetadata commandMetadata)
			: base(OnExecute, commandMetadata.GetCommandId())
		{
			this.commandHandler = commandHandler;
			this.commandMetadata = commandMetadata;

			this.commandHandler.CanExecuteChanged += this.OnCanExecuteChanged;
			this.commandHandler.CaptionChanged += this.OnCaptionChanged;

			// The field is set directly and UpdateStatus is then called once, so the initial
			// Enabled or Visible state is applied at construction.
			this.isSupported = true;
			this.UpdateStatus();
		}

		public bool CanExecute()
		{
			return this.IsSupported && this.commandHandler.CanExecute();
		}

		public string GetCaption()
		{
			return this.commandHandler.GetCaption();
		}

		private static void OnExecute(object sender, EventArgs eventArgs)
		{
			// MenuCommand passes itself as the sender, so the cast recovers the proxy whose
			// handler should run.
			var proxy = (MenuCommandProxy)sender;
			proxy.ExecuteCommand();
		}

		public void ExecuteCommand()
		{
			// Short-circuiting means Executing is raised only when the command can execute. A
			// cancel skips both the handler and Executed.
			if (this.CanExecute() && this.RaiseExecuting())
			{
				this.commandHandler.Execute();

				this.RaiseExecuted();
			}
		}

		public event EventHandler<Commands.CancelMenuCommandEventArgs> Executing;

		public event EventHandler<Commands.MenuCommandEventArgs> Executed;

		/// <summary>
		/// All subscribers share one args object, so the final Cancel value after every handler has
		/// run decides. With no subscribers the result is true.
		/// </summary>
		private bool RaiseExecuting()
		{
			var handler = this.Executing;
			if (handler != null)
			{
				var args = new Commands.CancelMenuCommandEventArgs(this.commandHandler, this.commandMetadata);
				handler(this, args);
				if (args.Cancel)
				{
					return false;
				}
			}

			return true;
		}

		private void RaiseExecuted()
		{
			EventHelper.RaiseEvent(this, this.Executed, () => new Commands.MenuCommandEventArgs(this.commandHandler, this.commandMetadata));
		}

		public event EventHandler<Commands.MenuCommandEventArgs> CanExecuteChanged;

		/// <summary>
		/// Status is refreshed before the event is forwarded, so listeners already see the updated
		/// Enabled or Visible value.
		/// </summary>
		private void OnCanExecuteChanged(object sender, EventArgs eventArgs)
		{
			this.UpdateStatus();

			this.OnCanExecuteChanged();
		}

		private void OnCanExecuteChanged()
		{
			EventHelper.RaiseEvent(this, this.CanExecuteChanged, () => new Commands.MenuCommandEventArgs(this.commandHandler, this.commandMetadata));
		}

		private void UpdateStatus()
		{
			// Hidden and HideDisabled both show the command only while it can execute.
			switch (this.commandMetadata.VisibilityBehavior)
			{
				// The item stays shown and is only greyed out. Behaviours not listed leave Enabled
				// and Visible untouched.
				case InteractionItemVisibilityBehavior.Visible:
					base.Enabled = this.CanExecute();
					break;
				case InteractionItemVisibilityBehavior.Hidden:
				case InteractionItemVisibilityBehavior.HideDisabled:
					base.Visible = this.CanExecute();
					break;
			}
		}

		private void OnCaptionChanged(object sender, EventArgs eventArgs)
		{
			this.UpdateCaption();
		}

		private void UpdateCaption()
		{
			base.Text = this.commandHandler.GetCaption();
		}
	}
}
