/*
 * Event data for undo and redo stack changes. It carries a fixed action: a unit added, a unit
 * removed or the stack cleared.
 */
using System;

namespace Telerik.BlackDragon.Client
{
    public class UndoStackChangedEventArgs : EventArgs
    {
        private readonly UndoStackChangedAction action;

        public UndoStackChangedAction Action
        {
            get
            {
                return this.action;
            }
        }

        public UndoStackChangedEventArgs(UndoStackChangedAction action)
        {
            this.action = action;
        }
    }
}
