using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Commands;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Commands
{
    /// <summary>
    /// Command for showing the debug session window for the specific Everlive application.
    /// </summary>
    [CommandExport(
        Identifier,
        new[] { "DataNavigator.Everlive.DebugCloudCode" },
        Text = ShowCloudCodeDebugWindowCommand.TitleText,
        ToolTip = ShowCloudCodeDebugWindowCommand.ToolTip,
        ImageUri = ShowCloudCodeDebugWindowCommand.ImageUri,
        VisibilityBehavior = InteractionItemVisibilityBehavior.HideDisabled,
        TrackCategory = "CloudCode",
        TrackUsage = true)]
    public class ShowCloudCodeDebugWindowCommand : CloudCodeDebugCommandBase
    {
        /// <summary>
        /// The command instance unique identifier.
        /// </summary>
        public const string Identifier = "DataNavigator.Everlive.ShowCloudCodeDebugWindow";
        
        /// <summary>
        /// The title text of the command item.
        /// </summary>
        public const string TitleText = "Show Debug Window";

        /// <summary>
        /// The tooltip of the command item.
        /// </summary>
        public const string ToolTip = "Show Debug Window";

        /// <summary>
        /// The icon image URI of the command item.
        /// </summary>
        public const string ImageUri = "Show.png";

        /// <inheritdoc/>
        protected override void ExecuteCore(ApplicationNode applicationNode)
        {
            // Not awaited. Uses the base CanExecute, so it is visible only while the application's
            // session is active.
            this.CloudCodeDebugService.ShowActiveSessionAsync(applicationNode.ApiKey);
        }
    }
}
