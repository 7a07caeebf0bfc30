/*
 * Redoes the last undone change through whatever undo service IDocumentUndoService currently
 * exposes, on Ctrl+Y or Ctrl+Shift+Z in the code editor.
 */
namespace Telerik.BlackDragon.Client.Documents.Commands
{
    using System.ComponentModel.Composition;

    using Telerik.BlackDragon.Client.CommandModel;

    [CommandExport(
        "RedoDocument", 
        new[] { "Ctrl+Y", "Ctrl+Shift+Z" }, 
        new string[] { }, 
        Text = "Redo", 
        ToolTip = "Redo last changes", 
        CommandTargetName = "CodeEditor", 
        After = "UndoDocument")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class RedoDocumentCommand : ParameterlessCommandBase
    {
        [Import]
        public IDocumentUndoService DocumentUndoService { get; set; }

        protected override void ExecuteCore()
        {
            this.DocumentUndoService.UndoService.Redo();
        }

        public override bool CanExecute()
        {
            // CanRedo is read fresh on each call; this command raises no CanExecuteChanged of its
            // own.
            return this.DocumentUndoService.UndoService.CanRedo;
        }
    }
}
