/*
 * Menu command, gated by the GettingStartedPage feature, that opens the start page through the
 * imported start page service each time it is executed.
 */
namespace Telerik.BlackDragon.Client.StartPage.Commands
{
	using System.ComponentModel.Composition;
	using Telerik.BlackDragon.Client.CommandModel;
	using Telerik.BlackDragon.Client.Commands;
	using Telerik.BlackDragon.Client.ComponentModel;
	using Telerik.BlackDragon.Client.StartPage.Services;

	/// <summary>
	/// Represents the command for viewing Telerik Platform welcome page.
	/// </summary>
	[MenuCommand(337, VisibilityBehavior = InteractionItemVisibilityBehavior.Visible)]
	[Feature(FeatureId = "GettingStartedPage")]
	public class ViewStartPageCommand : MenuCommandBase
	{
		[Import]
		public IStartPageService StartPageService { get; set; }

		/// <inheritdoc />
		public override void Execute()
		{
			// Calls Show, not the ShowIfEnabled that StartPageController uses at startup.
			this.StartPageService.Show();
		}
	}
}
