/*
 * Supplies the AndroidManifest.xml target for the shared open-or-create configuration command; it
 * lives in the Android\ folder under the app resources folder.
 */
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Configuration.Commands
{
    [MenuCommand(281, VisibilityBehavior = CommandModel.InteractionItemVisibilityBehavior.Visible)]
    public class AndroidManifestXmlCommand : ConfigurationCommandBase
    {
        public override string DestinationFolder
        {
            get
            {
                return "Android\\";
            }
        }

        public override string FileName
        {
            get
            {
                return "AndroidManifest.xml";
            }
        }

        public override string GetTemplateZipFileName(ProjectFramework framework)
        {
            // The template depends on the framework, unlike the config.xml commands; a framework
            // that formats as Cordova gives Mobile.Cordova.Android.ManifestXml.zip.
            return string.Format("Mobile.{0}.Android.ManifestXml.zip", framework);
        }
    }
}
