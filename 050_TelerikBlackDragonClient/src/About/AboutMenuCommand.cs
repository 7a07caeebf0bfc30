/*
 * When the About menu command runs, it asks the imported dialog service to show AboutDialog,
 * passing "MainWindow" as the owner name.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Commands;

namespace Telerik.BlackDragon.Client.About
{
	using MenuCommandBase = Telerik.BlackDragon.Client.Commands.MenuCommandBase;

	[MenuCommand(291, VisibilityBehavior = InteractionItemVisibilityBehavior.HideDisabled)]
	public class AboutMenuCommand : MenuCommandBase
	{
		[Import]
		public IDialogService DialogService { get; set; }

		public override void Execute()
		{
			this.DialogService.ShowDialogAsync<AboutDialog>("MainWindow");
		}
	}
}
