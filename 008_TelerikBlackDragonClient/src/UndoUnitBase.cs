/*
 * Records whether a unit was last undone or redone and uses that to answer CanUndo and CanRedo.
 * Subclasses perform the change and call the base Undo or Redo to record it.
 */
using System;

namespace Telerik.BlackDragon.Client
{
    public abstract class UndoUnitBase : IUndoUnit
    {
        private enum UndoState
        {
            None,
            Undo,
            Redo,
        }

        /// <summary>
        /// Starts as None, so a new unit reports both CanUndo and CanRedo as false until its first
        /// Redo or Undo.
        /// </summary>
        private UndoState state;

        public virtual bool CanRedo
        {
            get
            {
                return this.state == UndoState.Undo;
            }
        }

        public virtual bool CanUndo
        {
            get
            {
                return this.state == UndoState.Redo;
            }
        }

        protected UndoUnitBase()
        {
            this.state = UndoState.None;
        }

        public virtual void Redo()
        {
            this.state = UndoState.Redo;
        }

        public virtual void Undo()
        {
            this.state = UndoState.Undo;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
