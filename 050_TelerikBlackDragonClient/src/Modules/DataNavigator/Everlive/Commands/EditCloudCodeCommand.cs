/*
 * Context command on Data Navigator type nodes that opens the node's cloud code page. Its menu
 * position is set between the permissions-page command and the item properties command.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Commands;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Commands
{
    [CommandExport("DataNavigator.Everlive.EditCloudCode", Before = "DataNavigator.OpenDataItemProperties", After = "DataNavigator.Everlive.NavigateToPermissionsPage", Text = "Edit Cloud Code", ToolTip = "Open the cloud code for editing", ImageUri = "Code.png")]
    internal class EditCloudCodeCommand : DataNavigatorNodeCommandBase<TypeNode>
    {
        [Import]
        public IViewService ViewService { get; set; }

        /// <summary>
        /// Opening the page is left to the TypeNode passed in by the base class.
        /// </summary>
        protected override void ExecuteCore(TypeNode typeNode)
        {
            typeNode.NavigateToCloudCodePage();
        }
    }
}
