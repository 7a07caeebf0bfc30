/*
 * Closes the active view from Ctrl+F4 or the document tab context menu, and is enabled only while
 * an active view exists.
 */
namespace Telerik.BlackDragon.Client.Documents.Commands
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;

    using Telerik.BlackDragon.Client.CommandModel;
    using Telerik.BlackDragon.Client.Services;

    [CommandExport(
         "CloseCurrentView",
         new[] { "Ctrl+F4" },
         new[] { "DocumentTabsContextMenu" },
         Text = "Close",
         ToolTip = "Close the current tab",
         CommandTargetName = "SolutionSpace")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CloseActiveViewCommand : CloseViewsCommandBase
    {
        [ImportingConstructor]
        public CloseActiveViewCommand(IViewService viewService)
            : base(viewService)
        {
            // The base class already re-raises CanExecuteChanged on view open and close; this
            // handler adds changes of the active view itself.
            viewService.ActiveViewChanged += this.OnActiveViewChanged;
        }

        public override bool CanExecute()
        {
            return this.ViewService.ActiveView != null;
        }

        protected override IEnumerable<IView> GetViewsToClose()
        {
            yield return this.ViewService.ActiveView;
        }

        private void OnActiveViewChanged(object sender, ViewChangedEventArgs e)
        {
            // Only a change between having an active view and having none can alter CanExecute.
            // Switching from one non-null view to another raises nothing here.
            if (e.OldView != null && e.NewView == null || e.OldView == null && e.NewView != null)
            {
                this.RaiseCanExecuteChanged();
            }
        }
    }
}
