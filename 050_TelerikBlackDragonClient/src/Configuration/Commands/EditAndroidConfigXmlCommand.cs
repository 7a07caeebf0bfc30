/*
 * Binds the Android config.xml item template to the shared edit command, which enables it only on
 * one selected node whose URL ends with App_Resources\Android\xml\.
 */
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Configuration.Commands
{
    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9")]
    [MenuCommand(277, VisibilityBehavior = CommandModel.InteractionItemVisibilityBehavior.Visible)]
    public class EditAndroidConfigXmlCommand : EditConfigurationBaseCommand
    {
        public const string TemplateName = "Android Config.xml file";

        protected override string GetTemplateName()
        {
            return TemplateName;
        }
    }
}
