/*
 * Undoes the last change through whatever undo service IDocumentUndoService currently exposes, on
 * Ctrl+Z in the code editor. Redo is ordered after it.
 */
namespace Telerik.BlackDragon.Client.Documents.Commands
{
    using System.ComponentModel.Composition;

    using Telerik.BlackDragon.Client.CommandModel;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.UI.Editor;

    [CommandExport(
        "UndoDocument", 
        new[] { "Ctrl+Z" }, 
        new string[] { }, 
        Text = "Undo", 
        ToolTip = "Undo last changes", 
        CommandTargetName = "CodeEditor")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class UndoDocumentCommand : ParameterlessCommandBase
    {
        [Import]
        public IDocumentUndoService DocumentUndoService { get; set; }

        protected override void ExecuteCore()
        {
            this.DocumentUndoService.UndoService.Undo();
        }

        public override bool CanExecute()
        {
            // Evaluated on each query. The command raises CanExecuteChanged nowhere itself, so it
            // reflects the undo service only when queried again.
            return this.DocumentUndoService.UndoService.CanUndo;
        }
    }
}
