/*
 * Saves all modified documents on Ctrl+Shift+S or from the header save menu, and is enabled while
 * any opened document is dirty. It subscribes to IsDirtyChanged on documents already open at
 * construction and on each document view as it opens, and unsubscribes as a document view closes.
 * Any dirty-state change of a tracked document therefore re-raises CanExecuteChanged.
 */
namespace Telerik.BlackDragon.Client.Documents.Commands
{
    using System.ComponentModel.Composition;
    using System.Linq;

    using Telerik.BlackDragon.Client.CommandModel;
    using Telerik.BlackDragon.Client.Documents;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Common;

    [CommandExport(
        "SaveAllDocuments", 
        new[] { "Ctrl+Shift+S" }, 
        new[] { "HeaderMenuSave" }, 
        Text = "Save All", 
        After = "SaveActiveDocument", 
        ToolTip = "Save all modified files", 
        ImageUri = "/Telerik.BlackDragon.Client.Documents.Core;component/Resources/SaveAll.png", 
        CommandTargetName = "SolutionSpace")]
    public class SaveAllDocumentsCommand : ParameterlessCommandBase
    {
        private readonly IViewService viewService;

        [ImportingConstructor]
        public SaveAllDocumentsCommand(IViewService viewService)
        {
            Argument.MustNotBeNull(viewService, "viewService");
            this.viewService = viewService;

            this.viewService.ViewOpened += this.OnViewOpened;
            this.viewService.ViewClosed += this.OnViewClosed;

            // Covers documents opened before this command was composed, since their ViewOpened
            // events have already fired.
            foreach (var document in this.viewService.GetOpenedDocuments())
            {
                document.IsDirtyChanged += this.OnIsDirtyChanged;
            }
        }

        private void OnViewClosed(object sender, ViewEventArgs e)
        {
            // Only document views carry a document. Closing any other kind of view neither
            // unsubscribes nor raises CanExecuteChanged.
            var documentView = e.View as IDocumentView;
            if (documentView != null)
            {
                var document = documentView.Document;
                document.IsDirtyChanged -= this.OnIsDirtyChanged;
                this.RaiseCanExecuteChanged();
            }
        }

        private void OnViewOpened(object sender, ViewChangedEventArgs e)
        {
            var documentView = e.NewView as IDocumentView;
            if (documentView != null)
            {
                var document = documentView.Document;
                document.IsDirtyChanged += this.OnIsDirtyChanged;
                this.RaiseCanExecuteChanged();
            }
        }

        private void OnIsDirtyChanged(object sender, System.EventArgs eventArgs)
        {
            this.RaiseCanExecuteChanged();
        }

        public override bool CanExecute()
        {
            // Queries the view service on each call, so the result does not depend on the
            // subscriptions being complete.
            return this.viewService.GetOpenedDocuments().Any(document => document.IsDirty);
        }

        protected override void ExecuteCore()
        {
            this.viewService.SaveDirtyViews();
        }
    }
}
