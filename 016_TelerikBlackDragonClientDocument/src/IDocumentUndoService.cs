namespace Telerik.BlackDragon.Client.Documents
{
    /// <summary>
    /// The undo service shared by all open documents, used by the undo and redo commands.
    /// </summary>
    public interface IDocumentUndoService : IUndoServiceProvider
    {
    }
}
