/*
 * Supplies the WMAppManifest.xml target in the app resources WP8\ folder for the shared
 * open-or-create configuration command. It shares that folder with the WP8 config.xml command, and
 * its template zip does not change with the project framework.
 */
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Configuration.Commands
{
    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9")]
    [MenuCommand(304, VisibilityBehavior = CommandModel.InteractionItemVisibilityBehavior.Visible)]
    public class WP8ManifestXmlCommand : ConfigurationCommandBase
    {
        public override string DestinationFolder
        {
            get
            {
                return "WP8\\";
            }
        }

        public override string FileName
        {
            get
            {
                return "WMAppManifest.xml";
            }
        }

        public override string GetTemplateZipFileName(ProjectFramework framework)
        {
            return "Mobile.WP8.WMAppManifestXml.zip";
        }
    }
}
