using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Commands;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Commands
{
    /// <summary>
    /// Command for stopping the currently active debug session for the specific Everlive application.
    /// </summary>
    [CommandExport(
        Identifier,
        new[] { "DataNavigator.Everlive.DebugCloudCode" },
        Text = StopCloudCodeDebugCommand.TitleText,
        ToolTip = StopCloudCodeDebugCommand.ToolTip,
        ImageUri = StopCloudCodeDebugCommand.ImageUri,
        VisibilityBehavior = InteractionItemVisibilityBehavior.HideDisabled,
        TrackCategory = "CloudCode",
        TrackUsage = true)]
    public class StopCloudCodeDebugCommand : CloudCodeDebugCommandBase
    {
        /// <summary>
        /// The command instance unique identifier.
        /// </summary>
        public const string Identifier = "DataNavigator.Everlive.StopCloudCodeDebug";

        /// <summary>
        /// The title text of the command item.
        /// </summary>
        public const string TitleText = "Stop Debugging";

        /// <summary>
        /// The tooltip of the command item.
        /// </summary>
        public const string ToolTip = "Stop Debugging";
        
        /// <summary>
        /// The icon image URI of the command item.
        /// </summary>
        public const string ImageUri = "Stop.png";

        /// <inheritdoc/>
        protected override void ExecuteCore(ApplicationNode applicationNode)
        {
            // Not awaited. Visible only while the application has an active session, through the
            // base CanExecute.
            this.CloudCodeDebugService.StopSessionAsync(applicationNode.ApiKey);
        }
    }
}
