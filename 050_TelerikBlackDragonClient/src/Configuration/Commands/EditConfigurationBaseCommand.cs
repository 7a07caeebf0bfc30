/*
 * Base for menu commands that add a named item template to the project, attached to the one node
 * the user has selected. CanExecute enables the command only when there is a current project,
 * exactly one selected node, and a node the template helper accepts for this template name.
 * Execute reads the selection again through GetSelectedNode and adds the item there.
 */
using System.ComponentModel.Design;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Commands;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Client.CommandModel;
using Microsoft.VisualStudioTools;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Configuration.Commands
{
    public abstract class EditConfigurationBaseCommand : WelmelinProjectMenuCommand
    {
        private const string ExpandedFolder = "Configuration";

        protected abstract string GetTemplateName();

        private HierarchyNode GetSelectedNode()
        {
            var projectNode = SelectionService.CurrentProject<WelmelinProjectNode>();
            if (projectNode == null)
                return null;

            var nodes = projectNode.GetSelectedNodes();
            if (nodes.Count == 0 || nodes.Count > 1)
                return null;

            var selectedNode = nodes[0];

            return selectedNode;
        }

        public override bool CanExecute()
        {
            var projectNode = SelectionService.CurrentProject<WelmelinProjectNode>();
            if (projectNode == null)
                return false;

            var nodes = projectNode.GetSelectedNodes();
            if (nodes.Count == 0 || nodes.Count > 1)
                return false;

            var selectedNode = nodes[0];

            // A template name that the helper has no entry for makes this true for any single
            // selected node.
            return ConfigurationTemplateHelper.IsApplicable(this.GetTemplateName(), selectedNode);
        }

        public override void Execute()
        {
            // Assumes CanExecute has passed, since GetSelectedNode returns null unless exactly one
            // node is selected.
            HierarchyNode selectedNode = GetSelectedNode();

            selectedNode.AddItemToHierarchy(
                HierarchyAddType.AddNewItem,
                ExpandedFolder,
                this.GetTemplateName());
        }
    }
}
