namespace Telerik.BlackDragon.Client
{
    using System;

    /// <summary>
    /// Provides base implementation of the <see cref="IUndoService"/> interface.
    /// </summary>
    public abstract class UndoServiceBase : IUndoService
    {
        #region Public Events

        /// <summary>
        /// Indicates that the document was changed.
        /// </summary>
        public virtual event EventHandler IsDirtyChanged;

        /// <summary>
        /// Indicates that the undo stack was changed.
        /// </summary>
        public virtual event EventHandler<UndoStackChangedEventArgs> UndoStackChanged;

        /// <summary>
        /// Indicates that the redo stack was changed.
        /// </summary>
        public virtual event EventHandler<UndoStackChangedEventArgs> RedoStackChanged;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether an action can be redone.
        /// </summary>
        public abstract bool CanRedo { get; }

        /// <summary>
        /// Gets a value indicating whether an action can be undone.
        /// </summary>
        public abstract bool CanUndo { get; }

        /// <summary>
        /// Gets a value indicating whether an undo or redo action is currently executing.
        /// </summary>
        public bool IsExecutingUndoRedo { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether there were any changes.
        /// </summary>
        public abstract bool IsDirty { get; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Add an <see cref="IUndoUnit"/> object to the undo stack.
        /// </summary>
        /// <param name="unit">
        /// The <see cref="IUndoUnit"/> object to add.  
        /// </param>
        public abstract void Add(IUndoUnit unit);

        /// <summary>
        /// Creates a new undo transaction.
        /// </summary>
        /// <returns>
        /// New undo transaction.
        /// </returns>
        public abstract IUndoTransaction CreateUndoTransaction();

        /// <summary>
        /// Undo the last action.
        /// </summary>
        public abstract void Undo();

        /// <summary>
        /// Redo the last action.
        /// </summary>
        public abstract void Redo();

        /// <summary>
        /// Sets the document to be as its last saved in the file system.
        /// </summary>
        public abstract void Clean();

        /// <summary>
        /// Clears the undo stack, the redo stack and the transaction stack.
        /// </summary>
        public abstract void ClearStacks();

        #endregion

        #region Methods

        /// <summary>
        /// Raises the <see cref="IsDirtyChanged"/> event with no event data.
        /// </summary>
        protected void RaiseIsDirtyChanged()
        {
            // EventArgs.Empty is a shared instance, so raising this event allocates nothing.
            this.OnIsDirtyChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Raises the <see cref="IsDirtyChanged"/> event with the provided EventArgs.
        /// </summary>
        /// <param name="args">
        /// The <see cref="EventArgs"/> that contains the event data.
        /// </param>
        protected virtual void OnIsDirtyChanged(EventArgs args)
        {
            // Reads this class's own event field. A derived class that overrides the virtual event
            // with custom accessors must also override this method, or its handlers are never
            // raised. The local copy keeps a handler removed on another thread between the check
            // and the call from causing NullReferenceException.
            var handler = this.IsDirtyChanged;
            if (handler != null)
            {
                // Handlers run synchronously on the caller's thread. An exception from one
                // propagates to the caller, and later handlers are skipped.
                handler(this, args);
            }
        }

        /// <summary>
        /// Raises the <see cref="RedoStackChanged"/> event with the provided EventArgs.
        /// </summary>
        /// <param name="args">
        /// The <see cref="UndoStackChangedEventArgs"/> that contains the event data.
        /// </param>
        protected virtual void OnRedoStackChanged(UndoStackChangedEventArgs args)
        {
            // Same copy-then-check pattern as OnIsDirtyChanged, with the same rule for overriding
            // the event.
            var handler = this.RedoStackChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Raises the <see cref="UndoStackChanged"/> event with the provided EventArgs.
        /// </summary>
        /// <param name="args">
        /// The <see cref="UndoStackChangedEventArgs"/> that contains the event data.
        /// </param>
        protected virtual void OnUndoStackChanged(UndoStackChangedEventArgs args)
        {
            // Same copy-then-check pattern as OnIsDirtyChanged, with the same rule for overriding
            // the event.
            var handler = this.UndoStackChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Intiates the <see cref="RedoStackChanged"/> event for the provided <see cref="UndoStackChangedAction"/>.
        /// </summary>
        /// <param name="action"> The action. </param>
        protected void OnRedoStackChanged(UndoStackChangedAction action)
        {
            // Goes through the virtual overload, so an override of
            // OnRedoStackChanged(UndoStackChangedEventArgs) also sees calls made with just an
            // action.
            this.OnRedoStackChanged(new UndoStackChangedEventArgs(action));
        }

        /// <summary>
        /// Intiates the <see cref="UndoStackChanged"/> event for the provided <see cref="UndoStackChangedAction"/>.
        /// </summary>
        /// <param name="action"> The action. </param>
        protected void OnUndoStackChanged(UndoStackChangedAction action)
        {
            // Goes through the virtual overload, so an override of
            // OnUndoStackChanged(UndoStackChangedEventArgs) also sees calls made with just an
            // action.
            this.OnUndoStackChanged(new UndoStackChangedEventArgs(action));
        }

        #endregion
    }
}
