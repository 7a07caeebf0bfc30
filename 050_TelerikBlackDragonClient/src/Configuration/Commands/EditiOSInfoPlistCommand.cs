/*
 * Binds the Info.plist item template to the shared edit command; the helper maps this name to
 * App_Resources\iOS\ and compares it with the selected node's URL, ignoring case.
 */
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Configuration.Commands
{
    [MenuCommand(278, VisibilityBehavior = CommandModel.InteractionItemVisibilityBehavior.Visible)]
    public class EditiOSInfoPlistCommand : EditConfigurationBaseCommand
    {
        public const string TemplateName = "Info.plist configuration file";

        protected override string GetTemplateName()
        {
            return TemplateName;
        }
    }
}
