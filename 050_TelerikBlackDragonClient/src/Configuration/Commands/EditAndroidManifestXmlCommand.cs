/*
 * Binds the AndroidManifest item template to the shared edit command; this name is the key that
 * ConfigurationTemplateHelper maps to the App_Resources\Android\ folder.
 */
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Configuration.Commands
{
    [MenuCommand(276, VisibilityBehavior = CommandModel.InteractionItemVisibilityBehavior.Visible)]
    public class EditAndroidManifestXmlCommand : EditConfigurationBaseCommand
    {
        public const string TemplateName = "AndroidManifest configuration file";

        protected override string GetTemplateName()
        {
            return TemplateName;
        }
    }
}
