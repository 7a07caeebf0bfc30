using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Commands;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Commands
{
    /// <summary>
    /// Command for stopping the currently active debug session and immediately starting a new one for the specific Everlive application.
    /// </summary>
    [CommandExport(
        Identifier,
        new[] { "DataNavigator.Everlive.DebugCloudCode" },
        Text = RestartCloudCodeDebugCommand.TitleText,
        ToolTip = RestartCloudCodeDebugCommand.ToolTip,
        ImageUri = RestartCloudCodeDebugCommand.ImageUri,
        VisibilityBehavior = InteractionItemVisibilityBehavior.HideDisabled,
        TrackCategory = "CloudCode",
        TrackUsage = true)]
    public class RestartCloudCodeDebugCommand : CloudCodeDebugCommandBase
    {
        /// <summary>
        /// The command instance unique identifier.
        /// </summary>
        public const string Identifier = "DataNavigator.Everlive.RestartCloudCodeDebug";
        
        /// <summary>
        /// The title text of the command item.
        /// </summary>
        public const string TitleText = "Restart Debugging";

        /// <summary>
        /// The tooltip of the command item.
        /// </summary>
        public const string ToolTip = "Restart Debugging";

        /// <summary>
        /// The icon image URI of the command item.
        /// </summary>
        public const string ImageUri = "RestartDebug.png";

        /// <inheritdoc/>
        protected override void ExecuteCore(ApplicationNode applicationNode)
        {
            // Not awaited: the command returns before the restart finishes, and failures are not
            // seen here. Availability comes from the base CanExecute, so it shows only when the
            // application already has an active session.
            this.CloudCodeDebugService.RestartSessionAsync(applicationNode.ApiKey);
        }
    }
}
