/*
 * Menu command that, when run, asks the tool window service to show the data navigator tool
 * window. The attribute keeps the command visible in the menu but marks it as requiring
 * authentication.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.DataNavigator.Views;

namespace Telerik.BlackDragon.Client.Commands
{
    [MenuCommand(308,
        VisibilityBehavior = InteractionItemVisibilityBehavior.Visible,
        RequiresAuthentication = true)]
    [Feature(FeatureId = "DataNavigator")]
    internal class DataNavigatorCommand : MenuCommandBase
    {
        /// <summary>
        /// Filled in by composition; Execute relies on it being set first.
        /// </summary>
        [Import]
        public IToolWindowService ToolWindowService { get; set; }

        public override void Execute()
        {
            this.ToolWindowService.ShowToolWindow<DataNavigatorToolWindow>();
        }
    }
}
