/*
 * Kinds of undo or redo stack change reported by UndoStackChangedEventArgs.
 */
namespace Telerik.BlackDragon.Client
{
    public enum UndoStackChangedAction
    {
        UnitAdded,
        UnitRemoved,
        StackCleared
    }
}
