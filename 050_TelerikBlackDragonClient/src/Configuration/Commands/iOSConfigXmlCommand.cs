/*
 * Supplies the iOS config.xml target for the shared open-or-create configuration command:
 * iOS\config.xml inside the app resources folder. The framework is ignored, so every project uses
 * the same Cordova iOS template zip.
 */
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Configuration.Commands
{
    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9")]
    [MenuCommand(290, VisibilityBehavior = CommandModel.InteractionItemVisibilityBehavior.Visible)]
    public class iOSConfigXmlCommand : ConfigurationCommandBase
    {
        public override string DestinationFolder
        {
            get
            {
                return "iOS\\";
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
            return "Mobile.Cordova.iOS.ConfigXml.zip";
        }
    }
}
