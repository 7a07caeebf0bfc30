/*
 * Groups configuration files under virtual nodes: an item with a .json extension gets an app
 * settings group node. The target handler is built from the configuration names in the project's
 * metadata.
 */
namespace Telerik.BlackDragon.Client.WelmelinProject.CustomNodes
{
    using Microsoft.VisualStudioTools.Project;
    using Telerik.BlackDragon.Client.Project;
    using Telerik.BlackDragon.Common.Settings;

    internal class ConfigurationVirtualNodeProvider : VirtualNodeProviderBase
    {
        public override int Priority
        {
            get
            {
                return 30;
            }
        }

        protected override HierarchyNode CreateParentNode(WelmelinProjectNode project, string itemName)
        {
            var extension = System.IO.Path.GetExtension(itemName);
            // The extension check ignores case, so "app.JSON" and "app.json" both get the app
            // settings group. Any other extension, such as ".xml", falls back to the base node.
            if (extension.EqualsOrdinalIgnoreCase(".json"))
            {
                return new AppSettingsFileGroupNode(project, itemName);
            }

            return base.CreateParentNode(project, itemName);
        }

        protected override ITargetHandler GetTargetHandler(WelmelinProjectNode project)
        {
            // Configurations are read each time a handler is requested, so the handler reflects
            // the metadata's current list.
            var configurations = project.Metadata.GetConfigurations();

            return new TargetHandler(configurations);
        }
    }
}
