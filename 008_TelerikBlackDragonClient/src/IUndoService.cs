/*
 * The contract for undo and redo. Units are added, transactions group changes, and Clean marks the
 * state that IsDirty compares against. Events report changes to the stacks and to the dirty state.
 */
using System;

namespace Telerik.BlackDragon.Client
{
    public interface IUndoService
    {
        event EventHandler IsDirtyChanged;
        event EventHandler<UndoStackChangedEventArgs> UndoStackChanged;
        event EventHandler<UndoStackChangedEventArgs> RedoStackChanged;

        bool CanRedo { get; }
        bool CanUndo { get; }
        bool IsDirty { get; }
        bool IsExecutingUndoRedo { get; }

        void Add(IUndoUnit unit);
        IUndoTransaction CreateUndoTransaction();
        void Undo();
        void Redo();
        void Clean();
        void ClearStacks();
    }
}
