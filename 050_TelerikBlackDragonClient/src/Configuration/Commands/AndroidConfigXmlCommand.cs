/*
 * Supplies the Android config.xml target for the shared open-or-create configuration command: the
 * file lives at Android\xml\config.xml inside the project's app resources folder. The framework
 * argument is ignored, so every project gets the same Cordova template zip.
 */
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Configuration.Commands
{
    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9")]
    [MenuCommand(288, VisibilityBehavior = CommandModel.InteractionItemVisibilityBehavior.Visible)]
    public class AndroidConfigXmlCommand : ConfigurationCommandBase
    {
        public override string DestinationFolder
        {
            get
            {
                return "Android\\xml\\";
            }
        }

        public override string FileName
        {
            get
            {
                return "config.xml";
            }
        }

        public override string GetTemplateZipFileName(ProjectFramework framework)
        {
            return "Mobile.Cordova.Android.ConfigXml.zip";
        }
    }
}
