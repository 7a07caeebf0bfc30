/*
 * Supplies the Info.plist target in the app resources iOS\ folder for the shared open-or-create
 * configuration command. That folder is shared with iOS config.xml, and the template zip is the
 * same for every framework.
 */
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Configuration.Commands
{
    [MenuCommand(289, VisibilityBehavior = CommandModel.InteractionItemVisibilityBehavior.Visible)]
    public class iOSInfoPListCommand : ConfigurationCommandBase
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
                return "Info.plist";
            }
        }

        public override string GetTemplateZipFileName(ProjectFramework framework)
        {
            return "Mobile.iOS.InfoPlist.zip";
        }
    }
}
