/*
 * Closes every view except the active one, from the document tab context menu, placed after the
 * Close item.
 */
namespace Telerik.BlackDragon.Client.Documents.Commands
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;

    using Telerik.BlackDragon.Client.CommandModel;
    using Telerik.BlackDragon.Client.Services;

    [CommandExport(
        "CloseAllInactiveViews", 
        new[] { "DocumentTabsContextMenu" }, 
        Text = "Close Other Tabs", 
        ToolTip = "Close other tabs", 
        CommandTargetName = "SolutionSpace", 
        After = "CloseCurrentView")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CloseAllInactiveViewsCommand : CloseViewsCommandBase
    {
        [ImportingConstructor]
        public CloseAllInactiveViewsCommand(IViewService viewService)
            : base(viewService)
        {
        }

        protected override IEnumerable<IView> GetViewsToClose()
        {
            // Except also drops duplicates. When no view is active it removes only null, which
            // leaves every view to be closed.
            return this.ViewService.Views.Except(new[] { this.ViewService.ActiveView });
        }

        public override bool CanExecute()
        {
            // Counts all views, the active one included. With two views, for example, the command
            // is enabled because one other view is left to close.
            return this.ViewService.Views.Count() > 1;
        }
    }
}
