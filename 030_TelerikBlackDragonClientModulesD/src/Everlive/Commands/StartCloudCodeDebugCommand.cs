using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Commands;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Commands
{
    /// <summary>
    /// Command for starting a Cloud Code debug session for the specific Everlive application.
    /// </summary>
    [CommandExport(
        Identifier,
        new[] { "DataNavigator.Everlive.DebugCloudCode" },
        Text = StartCloudCodeDebugCommand.TitleText,
        ToolTip = StartCloudCodeDebugCommand.ToolTip,
        ImageUri = StartCloudCodeDebugCommand.ImageUri,
        VisibilityBehavior = InteractionItemVisibilityBehavior.HideDisabled,
        TrackCategory = "CloudCode",
        TrackUsage = true)]
    public class StartCloudCodeDebugCommand : CloudCodeDebugCommandBase
    {
        /// <summary>
        /// The command instance unique identifier.
        /// </summary>
        public const string Identifier = "DataNavigator.Everlive.StartCloudCodeDebug";

        /// <summary>
        /// The title text of the command item.
        /// </summary>
        public const string TitleText = "Start Debugging";

        /// <summary>
        /// The tooltip of the command item.
        /// </summary>
        public const string ToolTip = "Start Debugging";

        /// <summary>
        /// The icon image URI of the command item.
        /// </summary>
        public const string ImageUri = "Start.png";

        /// <inheritdoc/>
        public override bool CanExecute(ApplicationNode applicationNode)
        {
            // Inverts the base rule, so Start is visible only when there is no session and Stop,
            // Restart and Show only when there is one.
            return !this.CloudCodeDebugService.HasActiveSession(applicationNode.ApiKey);
        }

        /// <inheritdoc/>
        protected override void ExecuteCore(ApplicationNode applicationNode)
        {
            // Not awaited; the command shows again after SessionsChanged refreshes its state once
            // the session exists.
            this.CloudCodeDebugService.StartSessionAsync(applicationNode.ApiKey);
        }
    }
}
