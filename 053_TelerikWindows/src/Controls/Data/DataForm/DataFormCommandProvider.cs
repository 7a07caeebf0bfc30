using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using System.Windows.Threading;
using Telerik.Windows.Controls.Data.DataForm;

namespace Telerik.Windows.Controls.Data.DataForm {
    /// <summary>
    /// Defines the methods that relay a command execution.
    /// </summary>
    public class DataFormCommandProvider : DependencyObject, ICommandProvider, IKeyboardCommandExecutor {
        /// <summary>
        /// Initializes a new instance of the DataFormCommandProvider class.
        /// </summary>
        public DataFormCommandProvider() { }

        /// <summary>
        /// Initializes a new instance of the DataFormCommandProvider class.
        /// </summary>
        /// <param name="dataForm">RadDataForm</param>
        public DataFormCommandProvider(RadDataForm dataForm) {
            this.DataForm = dataForm;
        }

        #region Command methods

        /// <summary>
        /// Move the CurrentItem to the first item in the collection view.
        /// </summary>
        /// <remarks>The CanMoveCurrentToFirst property must be true.</remarks>
        protected internal virtual void MoveCurrentToFirst() {
            // Navigation runs only when the current item passes validation, so an invalid record
            // keeps the user on it.
            if (this.DataForm != null && this.DataForm.ValidateItem()) {
                this.DataForm.MoveCurrentToFirst();
            }
        }

        /// <summary>
        /// Returns true if the MoveToFirstCommand can be executed.
        /// </summary>
        /// <returns>True if the command can be executed, false otherwise.</returns>
        protected internal virtual bool CanMoveCurrentToFirstExecute() {
            return this.DataForm != null && this.DataForm.CanMoveCurrentToFirst;
        }

        /// <summary>
        /// Move the CurrentItem to the last item in the collection view.
        /// </summary>
        /// <remarks>The CanMoveCurrentToLast property must be true.</remarks>
        protected internal virtual void MoveCurrentToLast() {
            if (this.DataForm != null && this.DataForm.ValidateItem()) {
                this.DataForm.MoveCurrentToLast();
            }
        }

        /// <summary>
        /// Returns true if the MoveToLastCommand can be executed.
        /// </summary>
        /// <returns>True if the command can be executed, false otherwise.</returns>
        protected internal virtual bool CanMoveCurrentToLastExecute() {
            return this.DataForm != null && this.DataForm.CanMoveCurrentToLast;
        }

        /// <summary>
        /// Move the CurrentItem to the next item in the collection view.
        /// </summary>
        /// <remarks>The CanMoveCurrentToNext property must be true.</remarks>
        protected internal virtual void MoveCurrentToNext() {
            if (this.DataForm != null && this.DataForm.ValidateItem()) {
                this.DataForm.MoveCurrentToNext();
            }
        }

        /// <summary>
        /// Returns true if the MoveToNextCommand can be executed.
        /// </summary>
        /// <returns>True if the command can be executed, false otherwise.</returns>
        protected internal virtual bool CanMoveCurrentToNextExecute() {
            return this.DataForm != null && this.DataForm.CanMoveCurrentToNext;
        }

        /// <summary>
        /// Move the CurrentItem to the previous item in the collection view.
        /// </summary>
        /// <remarks>The CanMoveCurrentToPrevious property must be true.</remarks>
        protected internal virtual void MoveCurrentToPrevious() {
            if (this.DataForm != null && this.DataForm.ValidateItem()) {
                this.DataForm.MoveCurrentToPrevious();
            }            
        }

        /// <summary>
        /// Returns true if the MoveToPreviousCommand can be executed.
        /// </summary>
        /// <returns>True if the command can be executed, false otherwise.</returns>
        protected internal virtual bool CanMoveCurrentToPreviousExecute() {
            return this.DataForm != null && this.DataForm.CanMoveCurrentToPrevious;
        }

        /// <summary>
        /// Puts the RadDataForm into edit mode or makes it ready to accept a new item.
        /// </summary>
        /// <remarks>The CanBeginEdit property must be true.</remarks>
        protected internal virtual void BeginEdit() {
            if (this.DataForm != null) {
                this.DataForm.BeginEdit();
            }
        }

        /// <summary>
        /// Returns true if the EditCommand can be executed.
        /// </summary>
        /// <returns>True if the command can be executed, false otherwise.</returns>
        protected internal virtual bool CanBeginEditExecute() {
            return this.DataForm != null && this.DataForm.CanBeginEdit;
        }

        /// <summary>
        /// Commits the changes in the currently edited item, if any.
        /// </summary>
        /// <remarks>The CanCommitEdit property must be true.</remarks>
        protected internal virtual void CommitEdit() {
            if (this.DataForm != null) {
                this.DataForm.CommitEdit();
            }           
        }

        /// <summary>
        /// Returns true if the CommitEditCommand can be executed.
        /// </summary>
        /// <returns>True if the command can be executed, false otherwise.</returns>
        protected internal virtual bool CanCommitEditExecute() {
            return this.DataForm != null && this.DataForm.CanCommitEdit;
        }

        /// <summary>
        /// Deletes the current item.
        /// </summary>
        /// <remarks>The CanDeleteItems property must be true.</remarks>
        protected internal virtual void Delete() {
            // Validation errors are cleared after the delete so errors from the removed item do
            // not stay on view.
            if (this.DataForm != null) {
                this.DataForm.DeleteItem();
                this.DataForm.ClearValidationErrors();
            }
        }

        /// <summary>
        /// Returns true if the DeleteCommand can be executed.
        /// </summary>
        /// <returns>True if the command can be executed, false otherwise.</returns>
        protected internal virtual bool CanDeleteExecute() {
            return this.DataForm != null && this.DataForm.CanDeleteItems;
        }

        /// <summary>
        /// Rolls back the changes in the currently edited item, if any.
        /// </summary>
        /// <remarks>The CanCancelEdit property must be true.</remarks>
        protected internal virtual void CancelEdit() {
            if (this.DataForm != null) {
                this.DataForm.CancelEdit();
                // The summary errors are cleared after cancelling, because the reverted values no
                // longer match them.
                this.DataForm.ValidationSummary.Errors.Clear();
            }
        }

        /// <summary>
        /// Returns true if the CancelEditCommand can be executed.
        /// </summary>
        /// <returns>True if the command can be executed, false otherwise.</returns>
        protected internal virtual bool CanCancelEditExecute() {
            return this.DataForm != null && this.DataForm.CanCancelEdit;
        }

        /// <summary>
        /// Creates a new item in the collection view.
        /// </summary>
        /// <remarks>The CanAddItems property must be true.</remarks>
        protected internal virtual void AddNew() {
            // A new item is added only when the current one validates, in the same way as
            // navigation.
            if (this.DataForm != null && this.DataForm.ValidateItem()) {
                this.DataForm.AddNewItem();
            }
        }

        /// <summary>
        /// Returns true if the AddNewCommand can be executed.
        /// </summary>
        /// <returns>True if the command can be executed, false otherwise.</returns>
        protected internal virtual bool CanAddNewExecute() {
            return this.DataForm != null && this.DataForm.CanAddItems;
        }

        /// <summary>
        /// Registers all commands that will be used by the RadDataForm.
        /// </summary>
        public void RegisterCommandBindings() {
            // This registers commands on RadDataForm as a static call, regardless of the DataForm
            // set on this provider.
            RadDataForm.RegisterCommands();            
        }

        #endregion

        #region Dependency properties

        /// <summary>
        /// Represents the RadDataForm which will execute the commands and will use the command provider.
        /// </summary>
        public static readonly DependencyProperty DataFormProperty =
            DependencyProperty.Register("DataForm", typeof(RadDataForm), typeof(DataFormCommandProvider),
            new PropertyMetadata());

        #endregion

        #region Public members    
    
        /// <summary>
        /// Represents the RadDataForm which will execute the commands and will use the command provider.
        /// </summary>
        public RadDataForm DataForm {
            get { return (RadDataForm)GetValue(DataFormProperty); }
            set { SetValue(DataFormProperty, value); }
        }

        /// <summary>
        /// Interprets keyboard input and looks for a matching command. If a match is found, it executes it.
        /// After doing it, it will set the KeyEventArgs.Handled property to true to stop the event route.
        /// </summary>
        /// <param name="args">The event arguments passed from the KeyDown event.</param>
        /// <remarks>Enter, Escape, Insert, Delete, F2, Home, End, Left and Right are intercepted and handled if possible.</remarks>
        public virtual void HandleKeyDown(KeyEventArgs args) {
            // Building the list can mark the event handled, and the commands then run
            // asynchronously in list order.
            List<DelegateCommandWrapper> keyWrappers = this.ProvideCommandsForKey(args);
            this.ExceuteCommandActions(keyWrappers);
        }

        /// <summary>
        /// Provides a set of method delegates which invocation will execute the wanted command.
        /// </summary>
        /// <param name="args">The event arguments passed from the KeyDown event.</param>
        /// <returns>A list of method delegates which invocation will execute the wanted command.</returns>
        public virtual List<DelegateCommandWrapper> ProvideCommandsForKey(KeyEventArgs args) {
            List<DelegateCommandWrapper> keyWrappers = new List<DelegateCommandWrapper>();
            switch (args.Key) {                
                case Key.Return:
                    // The focus moves to the scroll viewer before the commit or cancel is queued,
                    // so the editor that has focus loses it first.
                    if (this.DataForm.CanCommitEdit) {
                        this.DataForm.TrySetFocusOnScrollViewer();
                        keyWrappers.Add(new DataFormDelegateCommandWrapper(RadDataFormCommands.CommitEdit, this.DataForm) { InvocationKey = Key.Return });                        
                    }
                    break;
                case Key.Escape:
                    if (this.DataForm.CanCancelEdit) {
                        this.DataForm.TrySetFocusOnScrollViewer();
                        keyWrappers.Add(new DataFormDelegateCommandWrapper(RadDataFormCommands.CancelEdit, this.DataForm) { InvocationKey = Key.Escape });                        
                    }
                    break;
                case Key.Insert:
                    if (this.DataForm.CanAddItems) {
                        keyWrappers.Add(new DataFormDelegateCommandWrapper(RadDataFormCommands.AddNew, this.DataForm) { InvocationKey = Key.Insert });                        
                    }
                    break;
                case Key.Delete:
                    // Delete is ignored while editing or adding, so the key can still delete text
                    // inside an editor.
                    if (this.DataForm.CanDeleteItems && !this.DataForm.IsEditing && !this.DataForm.IsAddingNew) {
                        keyWrappers.Add(new DataFormDelegateCommandWrapper(RadDataFormCommands.Delete, this.DataForm) { InvocationKey = Key.Delete });                        
                    }
                    break;
                case Key.F2:
                    if (this.DataForm.CanBeginEdit) {
                        keyWrappers.Add(new DataFormDelegateCommandWrapper(RadDataFormCommands.BeginEdit, this.DataForm) { InvocationKey = Key.F2 });                        
                    }
                    break;
                case Key.Home:
                    // Home and End navigate only when Control is the sole modifier held.
                    if (Keyboard.Modifiers == ModifierKeys.Control && this.DataForm.CanMoveCurrentToFirst) {
                        keyWrappers.Add(new DataFormDelegateCommandWrapper(RadDataFormCommands.MoveCurrentToFirst, this.DataForm) { InvocationKey = Key.Home });                        
                    }
                    break;
                case Key.End:
                    if (Keyboard.Modifiers == ModifierKeys.Control && this.DataForm.CanMoveCurrentToLast) {
                        keyWrappers.Add(new DataFormDelegateCommandWrapper(RadDataFormCommands.MoveCurrentToLast, this.DataForm) { InvocationKey = Key.End });                        
                    }
                    break;
                case Key.Left:
                    // Left and Right are left to the editors while editing or adding a new item.
                    if (this.DataForm.IsEditing || this.DataForm.IsAddingNew) {
                        break;
                    }

                    // Ctrl+Left jumps to the first record, and with Ctrl but no first move
                    // available it falls through to previous.
                    if (Keyboard.Modifiers == ModifierKeys.Control && this.DataForm.CanMoveCurrentToFirst) {
                        keyWrappers.Add(new DataFormDelegateCommandWrapper(RadDataFormCommands.MoveCurrentToFirst, this.DataForm) { InvocationKey = Key.Left });                        
                    }
                    else if (this.DataForm.CanMoveCurrentToPrevious) {
                        keyWrappers.Add(new DataFormDelegateCommandWrapper(RadDataFormCommands.MoveCurrentToPrevious, this.DataForm) { InvocationKey = Key.Left });                        
                    }
                    break;
                case Key.Right:
                    if (this.DataForm.IsEditing || this.DataForm.IsAddingNew) {
                        break;
                    }

                    if (Keyboard.Modifiers == ModifierKeys.Control && this.DataForm.CanMoveCurrentToLast) {
                        keyWrappers.Add(new DataFormDelegateCommandWrapper(RadDataFormCommands.MoveCurrentToLast, this.DataForm) { InvocationKey = Key.Right });                        
                    }
                    else if (this.DataForm.CanMoveCurrentToNext) {
                        keyWrappers.Add(new DataFormDelegateCommandWrapper(RadDataFormCommands.MoveCurrentToNext, this.DataForm) { InvocationKey = Key.Right });                        
                    }
                    break;
            }

            // When any command matched, a focus step 100 ms later is added last so focus returns
            // to the form after the command, and only then is the key marked handled.
            if (keyWrappers.Count > 0) {
                keyWrappers.Add(new DataFormDelegateCommandWrapper(() => this.DataForm.AcquireFocus(), 100, this.DataForm));                
                args.Handled = true;
            }

            return keyWrappers;
        }

        private TaskScheduler CurrentSynchronizationContextSceduler {
            get {
                // This captures the context of the calling thread, so the property must be read on
                // the UI thread.
                return TaskScheduler.FromCurrentSynchronizationContext();
            }
        }

        /// <summary>
        /// Chains the actions so each one starts only after the previous one, a dispatcher pass and
        /// its own delay; the first action runs at once on the UI scheduler.
        /// </summary>
        private void ExceuteCommandActions(List<DelegateCommandWrapper> commandActions) {
            Task previousTask = null;
            commandActions.ForEach(
                a => {
                    Queue<Task> prerequisiteTasks = new Queue<Task>();

                    if (previousTask != null) {
                        // Add the previous command
                        prerequisiteTasks.Enqueue(previousTask);

                        // Add the UI thread synchronization task
                        this.SynchronizeWithUIThread(prerequisiteTasks);

                        // Add delay if requested
                        this.EnqueueDelay(prerequisiteTasks, a.Delay);

                        // Continue execution with a new task when all prerequisite tasks are executed
                        previousTask = Task.Factory.ContinueWhenAll(
                            prerequisiteTasks.ToArray(),
                            (tasks) => new Task(a.GetExecuteAction()).Start(),
                            new CancellationToken(),
                            TaskContinuationOptions.None,
                            this.CurrentSynchronizationContextSceduler);
                    } else {
                        // Create a new task for the previous command
                        previousTask = Task.Factory.StartNew(a.GetExecuteAction(), new CancellationToken(), TaskCreationOptions.None, this.CurrentSynchronizationContextSceduler);
                    }
                });
        }

        private void EnqueueDelay(Queue<Task> prerequisiteTasks, int delay) {
            // The sleep runs on a pool thread, so the UI thread is not blocked while waiting; a
            // delay of 0 adds only the task overhead.
            prerequisiteTasks.Enqueue(Task.Factory.StartNew(() => Thread.Sleep(delay)));
        }

        /// <summary>
        /// The empty BeginInvoke at Loaded priority does not wait for the dispatcher to reach it;
        /// the task ends as soon as the item is queued.
        /// </summary>
        private void SynchronizeWithUIThread(Queue<Task> prerequisiteTasks) {
            // Queue additional task for synchronization with the UI thread. This task will always be executed on the UI thread because of the scheduler.
            prerequisiteTasks.Enqueue(
                Task.Factory.StartNew(
                    () => this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => {}))));
        }

        #endregion
    }
}
