/*
 * Base for menu commands that open a platform configuration file in the current project, creating
 * it from a template zip first if it is missing. Subclasses give only the folder under the app
 * resources directory, the file name and the template zip for a framework. Execute joins these
 * into one path, for example the resources path, then Android\xml\, then config.xml.
 */
using System.ComponentModel.Design;
using System.IO;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Commands;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Client.CommandModel;
using Microsoft.VisualStudioTools;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Configuration.Commands
{
    public abstract class ConfigurationCommandBase : WelmelinProjectMenuCommand
    {
        public abstract string DestinationFolder { get; }
        public abstract string FileName { get; }

        public abstract string GetTemplateZipFileName(ProjectFramework framework);

        public override void Execute()
        {
            var projectNode = SelectionService.CurrentProject<WelmelinProjectNode>();
            var appDirectory = projectNode.GetAppResourcesFolder();
            string outputPath = Path.Combine(appDirectory.Path, DestinationFolder, FileName);
            
            // An existing file is only opened, never replaced by the template.
            if (projectNode.ItemExists(outputPath))
            {
                projectNode.OpenItem(outputPath);
            }
            else
            {
                var framework = projectNode.Metadata.GetFramework();
                string templateZipFileName = GetTemplateZipFileName(framework);

                projectNode.AddItemFromTemplate(templateZipFileName, CommonUtils.GetAbsoluteDirectoryPath(appDirectory.Path, DestinationFolder), FileName);
            }
        }
    }
}
