/*
 * A reversible change that can undo and redo itself and reports which of the two is allowed.
 */
using System;

namespace Telerik.BlackDragon.Client
{
    public interface IUndoUnit : IDisposable
    {
        bool CanRedo { get; }
        bool CanUndo { get; }

        void Undo();
        void Redo();
    }
}
