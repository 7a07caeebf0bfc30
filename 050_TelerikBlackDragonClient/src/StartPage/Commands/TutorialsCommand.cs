/*
 * Registers a menu command that is hidden whenever it is disabled and is tied to the Tutorials
 * feature. Running it opens the tutorials tool window through the imported tool window service.
 */
namespace Telerik.BlackDragon.Client.StartPage.Commands
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Commands;
    using Telerik.BlackDragon.Client.ComponentModel;
    using Telerik.BlackDragon.Client.CommandModel;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.Tutorials.Views;

    [MenuCommand(342, VisibilityBehavior = InteractionItemVisibilityBehavior.HideDisabled)]
    [Feature(FeatureId = "Tutorials")]
    public class TutorialsCommand : MenuCommandBase
    {
        [Import]
        public IToolWindowService ToolWindowService { get; set; }

        public override void Execute()
        {
            this.ToolWindowService.ShowToolWindow<TutorialsToolWindow>();
        }
    }
}
