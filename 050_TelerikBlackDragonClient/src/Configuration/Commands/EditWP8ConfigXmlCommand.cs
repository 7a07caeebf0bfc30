/*
 * Binds the Windows Phone config.xml item template to the shared edit command, enabled on one
 * selected node whose URL ends with App_Resources\WP8\, the folder the WP8 manifest template also
 * uses.
 */
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Configuration.Commands
{
    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9")]
    [MenuCommand(307, VisibilityBehavior = CommandModel.InteractionItemVisibilityBehavior.Visible)]
    public class EditWP8ConfigXmlCommand : EditConfigurationBaseCommand
    {
        public const string TemplateName = "Windows Phone Config.xml file";

        protected override string GetTemplateName()
        {
            return TemplateName;
        }
    }
}
