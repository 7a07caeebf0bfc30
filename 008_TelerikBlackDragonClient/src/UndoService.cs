/*
 * Implements undo and redo over stacks of unit containers. A transaction from
 * CreateUndoTransaction opens a container on openStack, and Add applies each unit and files it in
 * the innermost open container. Commit moves a non-empty container into its parent, or at top
 * level onto the undo stack after the redo history is cleared; Cancel reverts it. Undo and Redo
 * move whole containers between the two stacks and are refused while any transaction is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.BlackDragon.Client
{
    public abstract class UndoService : UndoServiceBase
    {
        /// <summary>
        /// Containers of open transactions, innermost on top. While this stack is non-empty, Undo,
        /// Redo and ClearStacks throw.
        /// </summary>
        private readonly Stack<IUndoUnitContainer> openStack;
        private readonly Stack<IUndoUnitContainer> undoStack;
        private readonly Stack<IUndoUnitContainer> redoStack;

        /// <summary>
        /// Set while a unit's Redo runs inside Add, so that Add cannot be called again during that
        /// time.
        /// </summary>
        private bool isAdding;
        /// <summary>
        /// The undo-stack top at the last Clean, or null; it is compared by reference.
        /// </summary>
        private IUndoUnitContainer cleanMarkingContainer;

        /// <summary>
        /// Dirty when the undo stack's top is not the marked container. Example: Clean with A on
        /// top marks A. Undo pops A, so the top is null and IsDirty is true; Redo pushes A back,
        /// and IsDirty is false again.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                return this.CleanMarkingContainer != this.GetUndoCleanMarkingContainer();
            }
        }

        /// <summary>
        /// CanRedo and CanUndo both stay false while any transaction is open, matching the
        /// exceptions that Undo and Redo throw then.
        /// </summary>
        public override bool CanRedo
        {
            get
            {
                return !this.IsInUndoGroup && this.redoStack.Count > 0;
            }
        }

        public override bool CanUndo
        {
            get
            {
                return !this.IsInUndoGroup && this.undoStack.Count > 0;
            }
        }

        /// <summary>
        /// Raises IsDirtyChanged only when the marked container actually changes by reference.
        /// </summary>
        private IUndoUnitContainer CleanMarkingContainer
        {
            get
            {
                return this.cleanMarkingContainer;
            }
            set
            {
                if (!ReferenceEquals(this.cleanMarkingContainer, value))
                {
                    this.cleanMarkingContainer = value;
                    this.RaiseIsDirtyChanged();
                }
            }
        }

        private bool IsInUndoGroup
        {
            get
            {
                return this.openStack.Count > 0;
            }
        }

        public UndoService()
        {
            this.openStack = new Stack<IUndoUnitContainer>();
            this.undoStack = new Stack<IUndoUnitContainer>();
            this.redoStack = new Stack<IUndoUnitContainer>();
        }

        public override void Clean()
        {
            this.CleanMarkingContainer = this.GetUndoCleanMarkingContainer();
        }

        /// <summary>
        /// Resets to an empty history: clears the clean mark, then disposes every container on both
        /// stacks and reports a StackCleared change for each stack.
        /// </summary>
        public override void ClearStacks()
        {
            if (this.IsInUndoGroup)
            {
                throw new InvalidOperationException("Cannot ClearStacks while undo transaction is in progress.");
            }

            this.CleanMarkingContainer = null;
            this.openStack.Clear();

            this.ClearRedoStack();
            this.ClearUndoStack();
        }

        /// <summary>
        /// Needs an open transaction and rejects reentrant calls. The unit is applied through its
        /// own Redo before it is recorded, so callers pass the change unapplied. If Redo throws,
        /// the unit is not recorded and isAdding is still reset.
        /// </summary>
        public override void Add(IUndoUnit unit)
        {
            if (!this.IsInUndoGroup)
            {
                throw new InvalidOperationException("Cannot add atomic unit to undo service");
            }

            if (this.isAdding)
            {
                throw new InvalidOperationException("Cannot call Add while adding is in progress.");
            }

            this.isAdding = true;

            try
            {
                unit.Redo();

                this.openStack.Peek().Add(unit);
            }
            finally
            {
                this.isAdding = false;
            }
        }

        public override IUndoTransaction CreateUndoTransaction()
        {
            return new UndoTransaction(this);
        }

        /// <summary>
        /// Pops the top container, undoes it and moves it to the redo stack. If the container's
        /// Undo throws, the container ends up on neither stack.
        /// </summary>
        public override void Undo()
        {
            if (this.IsInUndoGroup)
            {
                throw new InvalidOperationException("Cannot Undo while undo transaction is in progress.");
            }

            if (this.undoStack.Count <= 0)
            {
                throw new InvalidOperationException("Undo stack is empty");
            }

            var undoUnit = this.PopFromUndoStack();
            undoUnit.Undo();

            this.redoStack.Push(undoUnit);

            this.OnRedoStackChanged(UndoStackChangedAction.UnitAdded);
        }

        /// <summary>
        /// Works like Undo in reverse: it takes the newest redo container, reapplies it and pushes
        /// it back onto the undo stack.
        /// </summary>
        public override void Redo()
        {
            if (this.IsInUndoGroup)
            {
                throw new InvalidOperationException("Cannot Redo while undo transaction is opened.");
            }

            if (this.redoStack.Count <= 0)
            {
                throw new InvalidOperationException("Redo stack is empty");
            }

            var undoUnit = this.redoStack.Pop();
            this.OnRedoStackChanged(UndoStackChangedAction.UnitRemoved);

            undoUnit.Redo();

            this.PushToUndoStack(undoUnit);
        }

        /// <summary>
        /// IsDirty depends on the undo stack's top, so every undo-stack change also raises
        /// IsDirtyChanged, even when the dirty state stays the same.
        /// </summary>
        protected override void OnUndoStackChanged(UndoStackChangedEventArgs args)
        {
            base.OnUndoStackChanged(args);
            this.RaiseIsDirtyChanged();
        }

        protected virtual IUndoUnitContainer BeginUndoGroup()
        {
            var container = new UndoUnitContainer();
            this.openStack.Push(container);

            return container;
        }

        /// <summary>
        /// Empty groups are dropped. A nested group becomes one unit of its parent, so cancelling
        /// the parent also reverts it. A top-level group becomes a single undo step, and the redo
        /// history is disposed first.
        /// </summary>
        protected virtual void EndUndoGroup(IUndoUnitContainer container)
        {
            this.PopFromOpenStackAndVerify(container);

            if (!container.IsEmpty)
            {
                if (this.IsInUndoGroup)
                {
                    this.openStack.Peek().Add(container);
                }
                else
                {
                    this.ClearRedoStack();
                    this.PushToUndoStack(container);
                }
            }
        }

        /// <summary>
        /// Reverts the units already applied through Add, newest first.
        /// </summary>
        protected virtual void CancelUndoGroup(IUndoUnitContainer container)
        {
            this.PopFromOpenStackAndVerify(container);
            container.Undo();
        }

        private IUndoUnitContainer GetUndoCleanMarkingContainer()
        {
            if (this.undoStack.Count > 0)
            {
                return this.undoStack.Peek();
            }

            return null;
        }

        private void PushToUndoStack(IUndoUnitContainer container)
        {
            this.undoStack.Push(container);
            this.OnUndoStackChanged(UndoStackChangedAction.UnitAdded);
        }

        private IUndoUnitContainer PopFromUndoStack()
        {
            var unit = this.undoStack.Pop();
            this.OnUndoStackChanged(UndoStackChangedAction.UnitRemoved);

            return unit;
        }

        private void ClearRedoStack()
        {
            DisposeStack(this.redoStack);
            this.OnRedoStackChanged(UndoStackChangedAction.StackCleared);
        }

        private void ClearUndoStack()
        {
            DisposeStack(this.undoStack);
            this.OnUndoStackChanged(UndoStackChangedAction.StackCleared);
        }

        private static void DisposeStack(Stack<IUndoUnitContainer> stack)
        {
            while (stack.Count > 0)
            {
                stack.Pop().Dispose();
            }
        }

        /// <summary>
        /// Pops whatever group is innermost, so transactions have to end in the reverse order of
        /// their creation.
        /// </summary>
        private void PopFromOpenStackAndVerify(IUndoUnitContainer container)
        {
            this.openStack.Pop();
        }

        /// <summary>
        /// Holds the units of one transaction in a stack, with the newest unit on top.
        /// </summary>
        private class UndoUnitContainer : UndoUnitBase, IUndoUnitContainer
        {
            private readonly Stack<IUndoUnit> units;

            public bool IsEmpty
            {
                get
                {
                    return this.units.Count == 0;
                }
            }

            public UndoUnitContainer()
            {
                this.units = new Stack<IUndoUnit>();
            }

            public void Add(IUndoUnit unit)
            {
                this.units.Push(unit);
            }

            /// <summary>
            /// Enumerating a stack runs newest first. After adding A then B, Undo runs B, then A.
            /// </summary>
            public override void Undo()
            {
                foreach (var unit in this.units)
                {
                    unit.Undo();
                }

                base.Undo();
            }

            /// <summary>
            /// Reverse yields the order of adding, so Redo replays A, then B.
            /// </summary>
            public override void Redo()
            {
                foreach (var unit in this.units.Reverse())
                {
                    unit.Redo();
                }

                base.Redo();
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    while (this.units.Count > 0)
                    {
                        this.units.Pop().Dispose();
                    }
                }

                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Opens its group in the constructor and ends that same group on Commit or Cancel.
        /// </summary>
        private class UndoTransaction : UndoTransactionBase
        {
            private readonly UndoService undoService;
            private IUndoUnitContainer container;

            public UndoTransaction(UndoService undoService)
            {
                this.undoService = undoService;
                this.container = undoService.BeginUndoGroup();
            }

            protected override void CommitCore()
            {
                this.undoService.EndUndoGroup(this.container);
            }

            protected override void CancelCore()
            {
                this.undoService.CancelUndoGroup(this.container);
            }
        }
    }
}
