/*
 * Closes every open view from the document tab context menu, placed after Close Other Tabs, and is
 * enabled whenever at least one view exists.
 */
namespace Telerik.BlackDragon.Client.Documents.Commands
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;

    using Telerik.BlackDragon.Client.CommandModel;
    using Telerik.BlackDragon.Client.Services;

    [CommandExport(
        "CloseAllViews", 
        new[] { "DocumentTabsContextMenu" }, 
        Text = "Close All Tabs", 
        ToolTip = "Close all tabs", 
        CommandTargetName = "SolutionSpace", 
        After = "CloseAllInactiveViews")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CloseAllViewsCommand : CloseViewsCommandBase
    {
        [ImportingConstructor]
        public CloseAllViewsCommand(IViewService viewService) : base(viewService)
        {
        }

        protected override IEnumerable<IView> GetViewsToClose()
        {
            return this.ViewService.Views;
        }

        public override bool CanExecute()
        {
            // The base class re-raises CanExecuteChanged on every view opened or closed, which
            // keeps this check current.
            return this.ViewService.Views.Any();
        }
    }
}
