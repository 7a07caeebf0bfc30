/*
 * Saves the active view on Ctrl+S or from the header save menu, and is enabled only when the
 * active view's document has unsaved changes. It tracks a single document at a time. Each
 * active-view change moves the IsDirtyChanged subscription from the old document to the new one,
 * so only dirty-state changes of the active document re-raise CanExecuteChanged.
 */
namespace Telerik.BlackDragon.Client.Documents.Commands
{
    using System.ComponentModel.Composition;

    using Telerik.BlackDragon.Client.CommandModel;
    using Telerik.BlackDragon.Client.Documents;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Common;

    [CommandExport(
        "SaveActiveDocument", 
        new[] { "Ctrl+S" }, 
        new[] { "HeaderMenuSave" }, 
        Text = "Save", 
        ToolTip = "Save the current file", 
        ImageUri = "/Telerik.BlackDragon.Client.Documents.Core;component/Resources/Save.png", 
        CommandTargetName = "SolutionSpace", 
        After = "CodeEditorDeleteLine")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SaveActiveDocumentCommand : ParameterlessCommandBase
    {
        public const string Identifier = "SaveActiveDocument";

        private readonly IViewService viewService;

        [ImportingConstructor]
        public SaveActiveDocumentCommand(IViewService viewService)
        {
            Argument.MustNotBeNull(viewService, "documentService");
            this.viewService = viewService;

            this.viewService.ActiveViewChanged += this.OnActiveViewChanged;
            IDocument activeDocument;
            // Hooks the document that is already active at construction. No ActiveViewChanged
            // event has announced it, so without this step its first edit would not update the
            // command.
            if (this.viewService.TryGetActiveDocument(out activeDocument))
            {
                activeDocument.IsDirtyChanged += this.OnIsDirtyChanged;
            }
        }

        private void OnIsDirtyChanged(object sender, System.EventArgs eventArgs)
        {
            this.RaiseCanExecuteChanged();
        }

        private void OnActiveViewChanged(object sender, ViewChangedEventArgs eventArgs)
        {
            // Views that are not document views carry no dirty state, so they are skipped on both
            // the old and the new side.
            var oldDocumentView = eventArgs.OldView as IDocumentView;
            if (oldDocumentView != null)
            {
                oldDocumentView.Document.IsDirtyChanged -= this.OnIsDirtyChanged;
            }

            var newDocumentView = eventArgs.NewView as IDocumentView;
            if (newDocumentView != null)
            {
                newDocumentView.Document.IsDirtyChanged += this.OnIsDirtyChanged;
            }

            // Raised on every active-view change, because the new document's dirty state may
            // differ from the old one's.
            this.RaiseCanExecuteChanged();
        }

        public override bool CanExecute()
        {
            IDocument activeDocument;
            return this.viewService.TryGetActiveDocument(out activeDocument) && activeDocument.IsDirty;
        }

        protected override void ExecuteCore()
        {
            this.viewService.SaveViews(new[] { this.viewService.ActiveView });
        }
    }
}
