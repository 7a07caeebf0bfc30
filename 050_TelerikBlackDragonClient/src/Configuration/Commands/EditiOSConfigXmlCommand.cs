/*
 * Binds the iOS config.xml item template to the shared edit command, which enables it on one
 * selected node whose URL ends with App_Resources\iOS\, the folder Info.plist also uses.
 */
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Configuration.Commands
{
    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9")]
    [MenuCommand(279, VisibilityBehavior = CommandModel.InteractionItemVisibilityBehavior.Visible)]
    public class EditiOSConfigXmlCommand : EditConfigurationBaseCommand
    {
        public const string TemplateName = "iOS config.xml configuration file";

        protected override string GetTemplateName()
        {
            return TemplateName;
        }
    }
}
