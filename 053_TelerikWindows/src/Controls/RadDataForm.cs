/*
 * Shows and edits one data record at a time, taken either from an ItemsSource collection or from a
 * single CurrentItem, and lets the user move between records, add, delete, commit and cancel. The
 * records live in FormViewModel.Items, which tracks the current position; the CurrentItem and
 * CurrentIndex dependency properties are kept in step with it in both directions. The IsEditing
 * and IsAddingNew flags set Mode, and Mode picks the template that is shown. Routed commands are
 * bound once for the whole class and passed to the form's command provider, which reads the
 * read-only Can* properties that SetAllCanProperties recomputes after each state change. For items
 * that raise PropertyChanged, a snapshot of their property values lets CancelEdit write the old
 * values back, and binding errors and DataAnnotations errors are gathered into one list for the
 * validation summary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.Data;
using Telerik.Windows.Controls.Data.DataForm;
using Telerik.Windows.Data;
using DataForm = Telerik.Windows.Controls.Data.DataForm;
using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a generic container that automatically generates, lays out, and manages input controls for a data record.
    /// </summary>
    [TelerikToolboxCategory("Data")]
    public class RadDataForm : Control, IDisposable, IThemable
    {
        /// <summary>
        /// Identifies the <see cref="ValidationSummary"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValidationSummaryProperty =
            DependencyProperty.Register(
                "ValidationSummary",
                typeof(DataFormValidationSummary),
                typeof(RadDataForm),
                new PropertyMetadata(OnValidationSummaryChanged));

        /// <summary>
        /// Identifies the <see cref="ValidationSummaryStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValidationSummaryStyleProperty =
            DependencyProperty.Register(
                "ValidationSummaryStyle",
                typeof(Style),
                typeof(RadDataForm),
                new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="ValidationSummaryVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValidationSummaryVisibilityProperty =
            DependencyProperty.Register(
                "ValidationSummaryVisibility",
                typeof(Visibility),
                typeof(RadDataForm),
                new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Identifies the <see cref="CommandProvider"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CommandProviderProperty =
            DependencyProperty.Register(
                "CommandProvider",
                typeof(ICommandProvider),
                typeof(RadDataForm),
                new PropertyMetadata(OnCommandProviderPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="DataFieldStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DataFieldStyleProperty =
            DependencyProperty.Register(
                "DataFieldStyle",
                typeof(Style),
                typeof(RadDataForm),
                new PropertyMetadata(null));

        /// <summary>
        /// Backing delegate for the AutoGeneratingField event accessors; OnAutoGeneratingField
        /// raises it and is internal, so code that builds fields can let handlers change or cancel
        /// each generated field.
        /// </summary>
        EventHandler<DataForm.AutoGeneratingFieldEventArgs> autoGeneratingField;

        /// <summary>
        /// Backing delegates for the add sequence, raised in this order by AddNewItem:
        /// addingNewItem can cancel the add, initializingNewItem can supply the new object, and
        /// addedNewItem reports the object that was created.
        /// </summary>
        EventHandler<DataForm.AddingNewItemEventArgs> addingNewItem;
        EventHandler<DataForm.InitializingNewItemEventArgs> initializingNewItem;
        EventHandler<DataForm.AddedNewItemEventArgs> addedNewItem;

        /// <summary>
        /// Backing delegates for the edit, navigation, delete and validation events; each is raised
        /// by a matching On* method that invokes it only when at least one handler is attached.
        /// </summary>
        EventHandler<CancelEventArgs> beginningEdit;
        EventHandler<EventArgs> currentItemChanged;
        EventHandler<CancelEventArgs> deletingItem;
        EventHandler<DataForm.ItemDeletedEventArgs> deletedItem;
        EventHandler<DataForm.EditEndedEventArgs> editEnded;
        EventHandler<DataForm.EditEndingEventArgs> editEnding;
        EventHandler<CancelEventArgs> validatingItem;

        /// <summary>
        /// The static constructor runs once per AppDomain, before the first RadDataForm is created.
        /// </summary>
        static RadDataForm()
        {
            // Overriding the default style key makes WPF look up the theme style keyed by the
            // RadDataForm type rather than by a base Control type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadDataForm), new FrameworkPropertyMetadata(typeof(RadDataForm)));
        }

        /// <summary>
        /// A class command binding applies to every RadDataForm instance, so each handler gets the
        /// form as sender and must cast it rather than capture an instance.
        /// </summary>
        private static void RegisterCommand(ICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            CommandManager.RegisterClassCommandBinding(typeof(RadDataForm), new CommandBinding(command, executed, canExecute));
        }

        /// <summary>
        /// Binds all ten navigation and edit commands. Every CanExecute handler, except the one for
        /// MoveCurrentToPosition, asks the form's command provider, so a provider that is not a
        /// DataFormCommandProvider disables those commands.
        /// </summary>
        internal static void RegisterCommands()
        {
            RegisterCommand(RadDataFormCommands.MoveCurrentToFirst, OnMoveCurrentToFirst, CanMoveCurrentToFirstExecute);
            RegisterCommand(RadDataFormCommands.MoveCurrentToLast, OnMoveCurrentToLast, CanMoveCurrentToLastExecute);
            RegisterCommand(RadDataFormCommands.MoveCurrentToNext, OnMoveCurrentToNext, CanMoveCurrentToNextExecute);
            RegisterCommand(RadDataFormCommands.MoveCurrentToPosition, OnMoveCurrentToPosition, CanMoveCurrentToPositionExecute);
            RegisterCommand(RadDataFormCommands.MoveCurrentToPrevious, OnMoveCurrentToPrevious, CanMoveCurrentToPreviousExecute);
            RegisterCommand(RadDataFormCommands.BeginEdit, OnBeginEdit, CanBeginEditExecute);
            RegisterCommand(RadDataFormCommands.CommitEdit, OnCommitEdit, CanCommitEditExecute);
            RegisterCommand(RadDataFormCommands.CancelEdit, OnCancelEdit, CanCancelEditExecute);
            RegisterCommand(RadDataFormCommands.AddNew, OnAddNew, CanAddNewExecute);
            RegisterCommand(RadDataFormCommands.Delete, OnDelete, CanDeleteExecute);
        }

        /// <summary>
        /// CanExecute stays at its default of false when the provider is missing or is another
        /// ICommandProvider type; if the sender is not a RadDataForm, e is left untouched.
        /// </summary>
        private static void CanDeleteExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                DataFormCommandProvider provider = dataForm.CommandProvider as DataFormCommandProvider;
                e.CanExecute = provider != null && provider.CanDeleteExecute();
            }
        }

        /// <summary>
        /// Same pattern as CanDeleteExecute: the answer comes from the provider, so swapping
        /// CommandProvider changes whether adding is allowed without touching the form.
        /// </summary>
        private static void CanAddNewExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                DataFormCommandProvider provider = dataForm.CommandProvider as DataFormCommandProvider;
                e.CanExecute = provider != null && provider.CanAddNewExecute();
            }
        }

        /// <summary>
        /// Commit availability is decided by the provider; the form's own CanCommitEdit property is
        /// what SetCanCommitEdit keeps current for it.
        /// </summary>
        private static void CanCommitEditExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                DataFormCommandProvider provider = dataForm.CommandProvider as DataFormCommandProvider;
                e.CanExecute = provider != null && provider.CanCommitEditExecute();
            }
        }

        /// <summary>
        /// Cancel availability is likewise left to the provider.
        /// </summary>
        private static void CanCancelEditExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                DataFormCommandProvider provider = dataForm.CommandProvider as DataFormCommandProvider;
                e.CanExecute = provider != null && provider.CanCancelEditExecute();
            }
        }

        /// <summary>
        /// Execution is delegated too; if the provider is null or of another type, the command does
        /// nothing and raises no error.
        /// </summary>
        private static void OnAddNew(object sender, ExecutedRoutedEventArgs e)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                DataFormCommandProvider provider = dataForm.CommandProvider as DataFormCommandProvider;

                if (provider != null)
                {
                    provider.AddNew();
                }
            }
        }

        /// <summary>
        /// Deletion runs through the provider, which lets a custom DataFormCommandProvider subclass
        /// change what Delete does.
        /// </summary>
        private static void OnDelete(object sender, ExecutedRoutedEventArgs e)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                DataFormCommandProvider provider = dataForm.CommandProvider as DataFormCommandProvider;

                if (provider != null)
                {
                    provider.Delete();
                }
            }
        }

        /// <summary>
        /// Commit is routed through the provider in the same way as the other execute handlers.
        /// </summary>
        private static void OnCommitEdit(object sender, ExecutedRoutedEventArgs e)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                DataFormCommandProvider provider = dataForm.CommandProvider as DataFormCommandProvider;

                if (provider != null)
                {
                    provider.CommitEdit();
                }
            }
        }

        /// <summary>
        /// Cancel is routed through the provider in the same way.
        /// </summary>
        private static void OnCancelEdit(object sender, ExecutedRoutedEventArgs e)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                DataFormCommandProvider provider = dataForm.CommandProvider as DataFormCommandProvider;

                if (provider != null)
                {
                    provider.CancelEdit();
                }
            }
        }

        /// <summary>
        /// Move commands reach the provider, which can then call the public Move* methods below.
        /// </summary>
        private static void OnMoveCurrentToFirst(object sender, ExecutedRoutedEventArgs e)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                DataFormCommandProvider provider = dataForm.CommandProvider as DataFormCommandProvider;

                if (provider != null)
                {
                    provider.MoveCurrentToFirst();
                }
            }
        }

        /// <summary>
        /// Moves the current position to the first item.
        /// </summary>
        public void MoveCurrentToFirst()
        {
            // Ends the pending edit before leaving the item: with AutoCommit it is committed,
            // otherwise it is cancelled, so no edit transaction stays open on the item being left.
            this.VerifyCommitEdit();
            this.FormViewModel.Items.MoveCurrentToFirst();
        }

        private static void CanMoveCurrentToFirstExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                DataFormCommandProvider provider = dataForm.CommandProvider as DataFormCommandProvider;
                e.CanExecute = provider != null && provider.CanMoveCurrentToFirstExecute();
            }
        }

        /// <summary>
        /// Delegates MoveCurrentToLast to the provider when it is a DataFormCommandProvider.
        /// </summary>
        private static void OnMoveCurrentToLast(object sender, ExecutedRoutedEventArgs e)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                DataFormCommandProvider provider = dataForm.CommandProvider as DataFormCommandProvider;

                if (provider != null)
                {
                    provider.MoveCurrentToLast();
                }
            }
        }

        /// <summary>
        /// Moves the current position to the last item.
        /// </summary>
        public void MoveCurrentToLast()
        {
            // Same commit-or-cancel step as MoveCurrentToFirst, run before the position changes.
            this.VerifyCommitEdit();
            this.FormViewModel.Items.MoveCurrentToLast();
        }

        private static void CanMoveCurrentToLastExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                DataFormCommandProvider provider = dataForm.CommandProvider as DataFormCommandProvider;
                e.CanExecute = provider != null && provider.CanMoveCurrentToLastExecute();
            }
        }

        /// <summary>
        /// Delegates MoveCurrentToNext to the provider when it is a DataFormCommandProvider.
        /// </summary>
        private static void OnMoveCurrentToNext(object sender, ExecutedRoutedEventArgs e)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                DataFormCommandProvider provider = dataForm.CommandProvider as DataFormCommandProvider;

                if (provider != null)
                {
                    provider.MoveCurrentToNext();
                }
            }
        }

        /// <summary>
        /// Moves the current position to the next item.
        /// </summary>
        public void MoveCurrentToNext()
        {
            // Ends or commits the pending edit first; the move on the collection then raises
            // CurrentChanged, which updates CurrentItem and CurrentIndex.
            this.VerifyCommitEdit();
            this.FormViewModel.Items.MoveCurrentToNext();
        }

        private static void CanMoveCurrentToNextExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                DataFormCommandProvider provider = dataForm.CommandProvider as DataFormCommandProvider;
                e.CanExecute = provider != null && provider.CanMoveCurrentToNextExecute();
            }
        }

        /// <summary>
        /// Unlike the other execute handlers, this one goes straight to the form: it runs
        /// ValidateItem first and moves only when the item is valid, so a failing item keeps the
        /// user on it.
        /// </summary>
        private static void OnMoveCurrentToPosition(object sender, ExecutedRoutedEventArgs e)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null && dataForm.ValidateItem())
            {
                int position;

                // The parameter may be an int or a numeric string: both 3 and "3" give position 3.
                // Text such as "abc" throws ArgumentException, and a null parameter fails on the
                // ToString call.
                if (!int.TryParse(e.Parameter.ToString(), out position))
                {
                    throw new ArgumentException("The parameter of the MoveCurrentToPosition command should be an integer.");
                }

                // The public method then ends or commits the pending edit before moving.
                dataForm.MoveCurrentToPosition(position);
            }
        }

        /// <summary>
        /// Moves the current position to the item at the specified position.
        /// </summary>
        /// <param name="position">The position to move to.</param>
        public void MoveCurrentToPosition(int position)
        {
            // Ends or commits the pending edit before the move, as the other Move* methods do.
            this.VerifyCommitEdit();
            // The collection decides what an out-of-range position does; bounds are checked only
            // by CanMoveCurrentToPosition.
            this.FormViewModel.Items.MoveCurrentToPosition(position);
        }

        /// <summary>
        /// The answer depends on the command parameter, so it is computed here for each query
        /// instead of in SetAllCanProperties. The parameter is parsed the same way as in the
        /// execute handler and raises the same exceptions.
        /// </summary>
        private static void CanMoveCurrentToPositionExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                int position;

                if (!int.TryParse(e.Parameter.ToString(), out position))
                {
                    throw new ArgumentException("The parameter of the MoveCurrentToPosition command should be an integer.");
                }

                // Stores the result in the CanMoveCurrentToPosition property, so that property
                // reflects the last parameter queried. With 3 items, parameter 2 gives true, while
                // 3 or -1 gives false.
                dataForm.SetCanMoveCurrentToPosition(position);
                e.CanExecute = dataForm.CanMoveCurrentToPosition;
            }
        }

        private static void OnMoveCurrentToPrevious(object sender, ExecutedRoutedEventArgs e)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                DataFormCommandProvider provider = dataForm.CommandProvider as DataFormCommandProvider;

                if (provider != null)
                {
                    provider.MoveCurrentToPrevious();
                }
            }
        }

        /// <summary>
        /// Moves the current position to the previous item.
        /// </summary>
        public void MoveCurrentToPrevious()
        {
            this.VerifyCommitEdit();
            this.FormViewModel.Items.MoveCurrentToPrevious();
        }

        private static void CanMoveCurrentToPreviousExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                DataFormCommandProvider provider = dataForm.CommandProvider as DataFormCommandProvider;
                e.CanExecute = provider != null && provider.CanMoveCurrentToPreviousExecute();
            }
        }

        /// <summary>
        /// Delegates BeginEdit to the provider when it is a DataFormCommandProvider.
        /// </summary>
        private static void OnBeginEdit(object sender, ExecutedRoutedEventArgs e)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                DataFormCommandProvider provider = dataForm.CommandProvider as DataFormCommandProvider;

                if (provider != null)
                {
                    provider.BeginEdit();
                }
            }
        }

        /// <summary>
        /// CanBeginEdit on the form turns true once there is a current item and no edit is under
        /// way.
        /// </summary>
        private static void CanBeginEditExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                DataFormCommandProvider provider = dataForm.CommandProvider as DataFormCommandProvider;
                e.CanExecute = provider != null && provider.CanBeginEditExecute();
            }
        }

        /// <summary>
        /// Used by every public Move* method. Both branches call methods that return false at once
        /// when their Can* property is false, so with nothing pending this does nothing. With
        /// AutoCommit off, the else branch throws away edits instead of saving them.
        /// </summary>
        private void VerifyCommitEdit()
        {
            if (this.AutoCommit)
            {
                // The parameterless CommitEdit clears the tracked edits, takes a new snapshot and
                // commits with exitEditMode equal to !AutoEdit.
                this.CommitEdit();
            }
            else if (this.FormViewModel.Items != null)
            {
                this.CancelEdit();
            }
        }

        /// <summary>
        /// Gets the validation summary of the <see cref="RadDataForm"/>.
        /// </summary>
        public DataFormValidationSummary ValidationSummary
        {
            get
            {
                return (DataFormValidationSummary)this.GetValue(ValidationSummaryProperty);
            }
            internal set
            {
                this.SetValue(ValidationSummaryProperty, value);
            }
        }

        /// <summary>
        /// PrepareValidationSummary sets this property again to the same template part; setting a
        /// dependency property to the value it already holds raises no change, so this callback
        /// does not loop.
        /// </summary>
        private static void OnValidationSummaryChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as RadDataForm).PrepareValidationSummary();
        }

        /// <summary>
        /// Gets or sets the style of the validation summary.
        /// </summary>
        public Style ValidationSummaryStyle
        {
            get
            {
                return (Style)this.GetValue(ValidationSummaryStyleProperty);
            }
            set
            {
                this.SetValue(ValidationSummaryStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the validation summary.
        /// </summary>
        public Visibility ValidationSummaryVisibility
        {
            get
            {
                return (Visibility)this.GetValue(ValidationSummaryVisibilityProperty);
            }
            set
            {
                this.SetValue(ValidationSummaryVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the command provider of the <see cref="RadDataForm"/>.
        /// </summary>
        public ICommandProvider CommandProvider
        {
            get
            {
                return (ICommandProvider)this.GetValue(CommandProviderProperty);
            }
            set
            {
                this.SetValue(CommandProviderProperty, value);
            }
        }

        /// <summary>
        /// Attaching a DataFormCommandProvider points it at this form and lets it register its own
        /// bindings; a provider of another ICommandProvider type is stored but gets neither step.
        /// The constructor's assignment runs through this path as well.
        /// </summary>
        private static void OnCommandProviderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataFormCommandProvider provider = e.NewValue as DataFormCommandProvider;

            if (provider != null)
            {
                provider.DataForm = d as RadDataForm;
                provider.RegisterCommandBindings();
            }
        }

        /// <summary>
        /// Gets or sets the style shared by all data fields in the <see cref="RadDataForm"/>.
        /// </summary>
        public Style DataFieldStyle
        {
            get
            {
                return (Style)this.GetValue(DataFieldStyleProperty);
            }
            set
            {
                this.SetValue(DataFieldStyleProperty, value);
            }
        }

        /// <summary>
        /// Occurs when a field is auto-generated.
        /// </summary>
        public event EventHandler<DataForm.AutoGeneratingFieldEventArgs> AutoGeneratingField
        {
            // Each event uses explicit add and remove accessors over a private delegate field; the
            // matching On* method copies nothing and invokes the field only when it is not null.
            add { autoGeneratingField += value; }
            remove { autoGeneratingField -= value; }
        }

        /// <summary>
        /// Occurs when a new item is being added.
        /// </summary>
        public event EventHandler<DataForm.AddingNewItemEventArgs> AddingNewItem
        {
            add { addingNewItem += value; }
            remove { addingNewItem -= value; }
        }

        /// <summary>
        /// Occurs before a new item is about to be added.
        /// </summary>
        public event EventHandler<DataForm.InitializingNewItemEventArgs> InitializingNewItem
        {
            add { initializingNewItem += value; }
            remove { initializingNewItem -= value; }
        }

        /// <summary>
        /// Occurs after a new item has been added.
        /// </summary>
        public event EventHandler<DataForm.AddedNewItemEventArgs> AddedNewItem
        {
            add { addedNewItem += value; }
            remove { addedNewItem -= value; }
        }

        /// <summary>
        /// Occurs before an edit operation on the CurrentItem.
        /// </summary>
        public event EventHandler<CancelEventArgs> BeginningEdit
        {
            add { beginningEdit += value; }
            remove { beginningEdit -= value; }
        }

        /// <summary>
        /// Occurs when the <see cref="RadDataForm.CurrentItem"/> changes.
        /// </summary>
        public event EventHandler<EventArgs> CurrentItemChanged
        {
            add { currentItemChanged += value; }
            remove { currentItemChanged -= value; }
        }

        /// <summary>
        /// Occurs before an item is deleted from the <see cref="RadDataForm.ItemsSource"/>.
        /// </summary>
        public event EventHandler<CancelEventArgs> DeletingItem
        {
            add { deletingItem += value; }
            remove { deletingItem -= value; }
        }

        /// <summary>
        /// Occurs after an item has been deleted from the <see cref="RadDataForm.ItemsSource"/>.
        /// </summary>
        public event EventHandler<DataForm.ItemDeletedEventArgs> DeletedItem
        {
            add { deletedItem += value; }
            remove { deletedItem -= value; }
        }

        /// <summary>
        /// Occurs after the EditTransaction has ended for the <see cref="RadDataForm.ItemsSource"/>.
        /// </summary>
        public event EventHandler<DataForm.EditEndedEventArgs> EditEnded
        {
            add { editEnded += value; }
            remove { editEnded -= value; }
        }

        /// <summary>
        /// Occurs when the EditTransaction is ending for the <see cref="RadDataForm.ItemsSource"/>.
        /// </summary>
        public event EventHandler<DataForm.EditEndingEventArgs> EditEnding
        {
            add { editEnding += value; }
            remove { editEnding -= value; }
        }

        /// <summary>
        /// Occurs after the data item has been validated.
        /// </summary>
        public event EventHandler<CancelEventArgs> ValidatingItem
        {
            add { validatingItem += value; }
            remove { validatingItem -= value; }
        }

        /// <summary>
        /// Gets or sets the position of the labels in relation to the value editor built by the <see cref="RadDataForm"/>.
        /// </summary>
        public LabelPosition LabelPosition
        {
            get
            {
                return (LabelPosition)this.GetValue(LabelPositionProperty);
            }
            set
            {
                this.SetValue(LabelPositionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Style"/> object shared by all labels in the <see cref="RadDataForm"/>.
        /// </summary>
        public Style LabelStyle
        {
            get
            {
                return (Style)this.GetValue(LabelStyleProperty);
            }
            set
            {
                this.SetValue(LabelStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the style that is applied to the Commit button.
        /// </summary>
        public Style CommitButtonStyle
        {
            get
            {
                return (Style)this.GetValue(CommitButtonStyleProperty);
            }
            set
            {
                this.SetValue(CommitButtonStyleProperty, value);
            }
        }

        /// <summary>
        /// Both button styles are reapplied whichever one changed. Before the template exists
        /// GetTemplateChild finds nothing, and OnApplyTemplate calls SetButtonsStyle later.
        /// </summary>
        private static void OnButtonStylePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                dataForm.SetButtonsStyle();
            }
        }

        /// <summary>
        /// Gets or sets the style that is applied to the Cancel button.
        /// </summary>
        public Style CancelButtonStyle
        {
            get
            {
                return (Style)this.GetValue(CancelButtonStyleProperty);
            }
            set
            {
                this.SetValue(CancelButtonStyleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the value that indicates whether the <see cref="RadDataForm"/> automatically generates fields for the data object.
        /// </summary>
        public bool AutoGenerateFields
        {
            get
            {
                return (bool)this.GetValue(AutoGenerateFieldsProperty);
            }
            set
            {
                this.SetValue(AutoGenerateFieldsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the index of the current item.
        /// </summary>
        public int CurrentIndex
        {
            get
            {
                return (int)this.GetValue(CurrentIndexProperty);
            }
            set
            {
                this.SetValue(CurrentIndexProperty, value);
            }
        }

        /// <summary>
        /// Accepts indexes from -1 up to Count - 1; -1 is let through by the "&gt; -2" test. With 5
        /// items, 4 moves to the last record, while 5 or -2 is rejected. This path moves the
        /// collection directly and skips the commit-or-cancel step of the public Move* methods.
        /// </summary>
        private static void OnCurrentIndexChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            RadDataForm dataForm = sender as RadDataForm;
            int newIndex = (int)args.NewValue;

            if (newIndex < dataForm.FormViewModel.Items.Count && newIndex > -2)
            {
                dataForm.FormViewModel.Items.MoveCurrentToPosition(newIndex);
                // Remembers the last accepted index so that a rejected value can be rolled back.
                dataForm.oldCurrentIndex = newIndex;
            }
            else
            {
                // Rolling back sets the property again, which re-enters this callback with the old
                // valid index and moves to that same position.
                dataForm.CurrentIndex = dataForm.oldCurrentIndex;
            }
        }

        /// <summary>
        /// Gets or sets the content of the Cancel button.
        /// </summary>
        public object CancelButtonContent
        {
            get
            {
                return this.GetValue(CancelButtonContentProperty);
            }
            set
            {
                this.SetValue(CancelButtonContentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the content of the Commit button.
        /// </summary>
        public object CommitButtonContent
        {
            get
            {
                return this.GetValue(CommitButtonContentProperty);
            }
            set
            {
                this.SetValue(CommitButtonContentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the template selector used for the read-only template.
        /// </summary>
        public DataTemplateSelector ReadOnlyTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)this.GetValue(ReadOnlyTemplateSelectorProperty);
            }
            set
            {
                this.SetValue(ReadOnlyTemplateSelectorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the template selector used for the edit template.
        /// </summary>
        public DataTemplateSelector EditTemplateSelector
        {
            get
            {
                return (DataTemplateSelector)this.GetValue(EditTemplateSelectorProperty);
            }
            set
            {
                this.SetValue(EditTemplateSelectorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets which command buttons are visible.
        /// </summary>
        public DataFormCommandButtonsVisibility? CommandButtonsVisibility
        {
            get
            {
                return (DataFormCommandButtonsVisibility?)this.GetValue(CommandButtonsVisibilityProperty);
            }
            set
            {
                this.SetValue(CommandButtonsVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Button visibility depends on both the requested setting and AutoEdit, so both are passed
        /// whenever either changes.
        /// </summary>
        private static void OnCommandButtonsVisibilityProperrtyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                dataForm.formViewModel.UpdateButtonsVisibility((DataFormCommandButtonsVisibility?)args.NewValue, dataForm.AutoEdit);
            }
        }

        /// <summary>
        /// Shared by EditTemplate, NewItemTemplate and ReadOnlyTemplate. When fields are not
        /// generated, binding errors belong to the controls of the template being replaced, so they
        /// are removed from the summary; item-level errors from ValidateItem stay.
        /// </summary>
        private static void OnDataTemplatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (!dataForm.AutoGenerateFields && dataForm.ValidationSummary != null)
            {
                List<ErrorInfo> propertyLevelErrors = new List<ErrorInfo>(dataForm.validationErrors.Where(ve => !ve.IsItemLevelValidationError));
                dataForm.ValidationSummary.Errors.RemoveItems(propertyLevelErrors);
            }

            // Picks the template again in case the changed template is the one for the current
            // Mode.
            dataForm.UpdateModeDependentUI();
        }

        /// <summary>
        /// Gets or sets the template used in edit mode.
        /// </summary>
        public DataTemplate EditTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(EditTemplateProperty);
            }
            set
            {
                this.SetValue(EditTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the template used when adding a new item.
        /// </summary>
        public DataTemplate NewItemTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(NewItemTemplateProperty);
            }
            set
            {
                this.SetValue(NewItemTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the template used in read-only mode.
        /// </summary>
        public DataTemplate ReadOnlyTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(ReadOnlyTemplateProperty);
            }
            set
            {
                this.SetValue(ReadOnlyTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="RadDataForm"/> has no current item.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return (bool)this.GetValue(IsEmptyProperty);
            }
            private set
            {
                this.SetValue(IsEmptyPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="RadDataForm"/> enters edit mode automatically.
        /// </summary>
        public bool AutoEdit
        {
            get
            {
                return (bool)this.GetValue(AutoEditProperty);
            }
            set
            {
                this.SetValue(AutoEditProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether changes are committed automatically.
        /// </summary>
        public bool AutoCommit
        {
            get
            {
                return (bool)this.GetValue(AutoCommitProperty);
            }
            set
            {
                this.SetValue(AutoCommitProperty, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current item has been changed.
        /// </summary>
        public bool IsItemChanged
        {
            get
            {
                return (bool)this.GetValue(IsItemChangedProperty);
            }
            private set
            {
                this.SetValue(IsItemChangedPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets the current mode of the <see cref="RadDataForm"/>.
        /// </summary>
        public RadDataFormMode Mode
        {
            get
            {
                return (RadDataFormMode)this.GetValue(ModeProperty);
            }
            internal set
            {
                this.SetValue(ModePropertyKey, value);
            }
        }

        private static void OnModePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((RadDataForm)sender).UpdateModeDependentUI();
        }

        /// <summary>
        /// Called when Mode changes, when a template property changes and from OnApplyTemplate. The
        /// view model gets the mode first, even before the template exists; the presenter is then
        /// given the template for the current mode.
        /// </summary>
        private void UpdateModeDependentUI()
        {
            this.FormViewModel.Mode = this.Mode;

            // Before OnApplyTemplate finds the presenter there is nothing to set; OnApplyTemplate
            // calls this method again once it has.
            if (this.fieldsContentPresenter == null)
            {
                return;
            }

            // Each mode uses only its own template: in Edit mode with only ReadOnlyTemplate set,
            // none of the three branches matches and the empty DataTemplate at the end is used.
            if (this.Mode == RadDataFormMode.AddNew && this.NewItemTemplate != null)
            {
                this.ClearOldBinding(this.NewItemTemplate);
                this.fieldsContentPresenter.ContentTemplate = this.NewItemTemplate;
                return;
            }

            if (this.Mode == RadDataFormMode.Edit && this.EditTemplate != null)
            {
                this.ClearOldBinding(this.EditTemplate);
                this.fieldsContentPresenter.ContentTemplate = this.EditTemplate;
                return;
            }

            if (this.Mode == RadDataFormMode.ReadOnly && this.ReadOnlyTemplate != null)
            {
                this.ClearOldBinding(this.ReadOnlyTemplate);
                this.fieldsContentPresenter.ContentTemplate = this.ReadOnlyTemplate;
                return;
            }

            // An empty template makes the presenter show nothing for the item when no custom
            // template fits the mode.
            this.fieldsContentPresenter.ContentTemplate = new DataTemplate();
        }

        /// <summary>
        /// The combo box step runs only when the presenter already had a template and the incoming
        /// one is a different instance, so reapplying the same template keeps the existing
        /// bindings.
        /// </summary>
        private void ClearOldBinding(DataTemplate dataTemplate)
        {
            if (this.fieldsContentPresenter.ContentTemplate != null && !this.fieldsContentPresenter.ContentTemplate.Equals(dataTemplate))
            {
                // Both the control library's RadComboBox and the plain WPF ComboBox are handled,
                // since each exposes SelectedValue through Selector.
                this.UpdateAndClearBinding<RadComboBox>(Selector.SelectedValueProperty);
                this.UpdateAndClearBinding<ComboBox>(Selector.SelectedValueProperty);
            }
        }

        /// <summary>
        /// Searches the form's descendants for elements of type T. ToList takes a snapshot first,
        /// so clearing values while iterating does not disturb the search. Each bound value is
        /// written back to its source before the property is cleared; ClearValue also runs for
        /// elements that have no binding.
        /// </summary>
        private void UpdateAndClearBinding<T>(DependencyProperty dp) where T : FrameworkElement
        {
            this.ChildrenOfType<T>().ToList().ForEach(fe =>
            {
                BindingExpression bindingExpression = BindingOperations.GetBindingExpression(fe, dp);

                if (bindingExpression != null)
                {
                    // UpdateSource pushes the control's current value into the item, so a pending
                    // selection is stored before its binding is removed.
                    bindingExpression.UpdateSource();
                }

                fe.ClearValue(dp);
            });
        }

        /// <summary>
        /// Only turning AutoEdit on has an effect here: the form enters edit mode at once, while
        /// turning it off leaves a current edit running.
        /// </summary>
        private static void OnAutoEditPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if ((bool)args.NewValue)
            {
                (sender as RadDataForm).BeginEdit();
            }
        }

        /// <summary>
        /// Gets or sets the collection of data records displayed by the <see cref="RadDataForm"/>.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get
            {
                return this.GetValue(ItemsSourceProperty) as IEnumerable;
            }
            set
            {
                this.SetValue(ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Attaching a non-null source empties the old one from Items and then loads the new one.
        /// The CurrentChanged handler is attached before SetItemsSource, and CurrentItem is then
        /// copied explicitly, so the form starts on the collection's current record either way. A
        /// null source only clears Items.
        /// </summary>
        private static void OnItemsSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            IEnumerable newItemsSource = args.NewValue as IEnumerable;
            RadDataForm dataForm = sender as RadDataForm;

            if (newItemsSource != null)
            {
                dataForm.formViewModel.Items.ClearItemsSource();
                // OnLoaded detaches and reattaches this same handler, so a form that is loaded
                // again keeps a single subscription from that point on.
                dataForm.FormViewModel.Items.CurrentChanged += new EventHandler(dataForm.OnItemsCurrentChanged);
                dataForm.FormViewModel.Items.SetItemsSource(newItemsSource);
                // Setting CurrentItem runs OnCurrentItemChanged, which resets editing, picks
                // templates and recomputes buttons and Can* flags for the new record.
                dataForm.CurrentItem = dataForm.FormViewModel.Items.CurrentItem;
                dataForm.FormViewModel.Items.CollectionChanged += new NotifyCollectionChangedEventHandler(dataForm.OnItemsCollectionChanged);
            }
            else
            {
                dataForm.FormViewModel.Items.ClearItemsSource();
            }

            // The steps below run for both null and non-null sources, so navigation and button
            // state drop back to their single-item values once the source is removed.
            dataForm.SetIsBoundToCollection();
            dataForm.SetAllCanProperties();
            dataForm.FormViewModel.UpdateButtonsVisibility(dataForm.CommandButtonsVisibility, dataForm.AutoEdit);
        }

        private void SetIsBoundToCollection()
        {
            this.FormViewModel.IsBoundToCollection = this.ItemsSource != null;
        }

        /// <summary>
        /// Counts tracked property names. UpdateEditedProperties fills the list only for
        /// INotifyPropertyChanged items with AutoCommit off, so in every other case this stays
        /// false.
        /// </summary>
        internal bool HasChangesToCommit
        {
            get
            {
                return this.EditedProperties.Count > 0;
            }
        }

        /// <summary>
        /// Errors with IsItemLevelValidationError false come from WPF binding validation through
        /// OnBindingValidationError; those from DataAnnotations are added by
        /// PopulateValidationErrors with the flag set.
        /// </summary>
        internal bool HasPropertyLevelValidationErrors
        {
            get
            {
                return this.validationErrors.Where(ve => !ve.IsItemLevelValidationError).IsNotEmpty();
            }
        }

        /// <summary>
        /// When a change leaves no current record, for example the first item added to an empty
        /// list, the first item becomes current so the form is not left blank while items exist.
        /// </summary>
        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            DataItemCollection items = sender as DataItemCollection;

            if (items.CurrentItem == null)
            {
                items.MoveCurrentToFirst();
            }

            this.SetAllCanProperties();
        }

        /// <summary>
        /// Keeps CurrentItem and CurrentIndex in step with the collection. Setting CurrentIndex
        /// runs OnCurrentIndexChanged, which moves to the position the collection already holds.
        /// </summary>
        private void OnItemsCurrentChanged(object sender, EventArgs e)
        {
            this.CurrentItem = ((DataItemCollection)sender).CurrentItem;
            this.CurrentIndex = this.FormViewModel.Items.CurrentPosition;
            this.SetAllCanProperties();
        }

        /// <summary>
        /// Gets or sets the header of the <see cref="RadDataForm"/>.
        /// </summary>
        public object Header
        {
            get
            {
                return this.GetValue(HeaderProperty);
            }
            set
            {
                this.SetValue(HeaderProperty, value);
            }
        }

        /// <summary>
        /// Gets the scroll viewer that hosts the items.
        /// </summary>
        protected internal virtual ScrollViewer ItemsScrollViewer
        {
            // Looked up by name among the visual descendants on each access, so it returns null
            // before the template is applied or when the template has no part with that name.
            get
            {
                return this.ChildrenOfType<ScrollViewer>().FirstOrDefault(sv => sv.Name == "PART_ItemsScrollViewer");
            }
        }

        /// <summary>
        /// Gets or sets the data record displayed by the <see cref="RadDataForm"/>.
        /// </summary>
        public object CurrentItem
        {
            get
            {
                return this.GetValue(CurrentItemProperty);
            }
            set
            {
                this.SetValue(CurrentItemProperty, value);
            }
        }

        /// <summary>
        /// Runs whenever the displayed record changes, whether the change comes from the
        /// collection, from CurrentIndex or from code. It ends edit mode, forgets the fields
        /// generated for the previous record, optionally starts editing again, picks per-record
        /// templates and rewires change tracking before refreshing the view state.
        /// </summary>
        private static void OnCurrentItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            RadDataForm dataForm = sender as RadDataForm;
            // Setting IsEditing also recomputes Mode and every Can* flag, so the previous item's
            // edit state does not carry over.
            dataForm.IsEditing = false;
            // GeneratedProperties is refilled for the new item; until then CancelEditCore has
            // nothing to restore.
            dataForm.GeneratedProperties.Clear();

            // Before the form is loaded, OnApplyTemplate starts the edit when AutoEdit is set.
            if (dataForm.AutoEdit && dataForm.IsLoaded)
            {
                dataForm.BeginEdit();
            }

            // With AutoEdit the edit template is chosen for the new record; when AutoEdit is off,
            // or no edit selector is set, the read-only selector is used if one exists.
            if (dataForm.AutoEdit && dataForm.EditTemplateSelector != null)
            {
                dataForm.EditTemplate = dataForm.EditTemplateSelector.SelectTemplate(args.NewValue, null);
            }
            else if (dataForm.ReadOnlyTemplateSelector != null)
            {
                dataForm.ReadOnlyTemplate = dataForm.ReadOnlyTemplateSelector.SelectTemplate(args.NewValue, null);
            }

            // With fields not generated, the undo snapshot is taken here by reflection over every
            // public property, because no generated field list exists to drive it.
            if (!dataForm.AutoGenerateFields && args.NewValue is INotifyPropertyChanged)
            {
                dataForm.PopulatePropertiesInitialValues(args.NewValue);
            }

            // Moves the PropertyChanged subscription from the old item to the new one, so edits
            // are tracked only on the record being shown.
            args = dataForm.SubscribeToPropertyChanged(args);

            // Keeps the collection's current item in step when CurrentItem was set directly
            // instead of through navigation.
            if (dataForm.FormViewModel.Items.CurrentItem != args.NewValue)
            {
                dataForm.FormViewModel.Items.MoveCurrentTo(args.NewValue);
            }

            // Without a source, Items holds just this record, or nothing when it is null. With
            // Count 1 and position 0, every navigation flag computes to false.
            if (dataForm.ItemsSource == null)
            {
                dataForm.FormViewModel.Items.Clear();

                if (args.NewValue != null)
                {
                    dataForm.FormViewModel.Items.Add(args.NewValue);
                }
            }

            dataForm.RefreshView();
            dataForm.SetIsBoundToCollection();
            dataForm.FormViewModel.UpdateButtonsVisibility(dataForm.CommandButtonsVisibility, dataForm.AutoEdit);
            dataForm.SetAllCanProperties();
            dataForm.SetIsEmpty();
            // The public event is raised last, after all form state reflects the new record.
            dataForm.OnCurrentItemChanged(new EventArgs());
        }

        /// <summary>
        /// Identifies the <see cref="LabelPosition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelPositionProperty =
            DependencyProperty.Register(
                "LabelPosition",
                typeof(LabelPosition),
                typeof(RadDataForm),
                new PropertyMetadata(LabelPosition.Beside));

        /// <summary>
        /// Identifies the <see cref="LabelStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelStyleProperty =
            DependencyProperty.Register(
                "LabelStyle",
                typeof(Style),
                typeof(RadDataForm),
                new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="CommitButtonStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CommitButtonStyleProperty =
            DependencyProperty.Register(
                "CommitButtonStyle",
                typeof(Style),
                typeof(RadDataForm),
                new PropertyMetadata(OnButtonStylePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="CancelButtonStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CancelButtonStyleProperty =
            DependencyProperty.Register(
                "CancelButtonStyle",
                typeof(Style),
                typeof(RadDataForm),
                new PropertyMetadata(OnButtonStylePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="AutoGenerateFields"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoGenerateFieldsProperty =
            DependencyProperty.Register(
                "AutoGenerateFields",
                typeof(bool),
                typeof(RadDataForm),
                new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="CurrentIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CurrentIndexProperty =
            DependencyProperty.Register(
                "CurrentIndex",
                typeof(int),
                typeof(RadDataForm),
                new PropertyMetadata(-1, OnCurrentIndexChanged));

        /// <summary>
        /// Identifies the <see cref="CancelButtonContent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CancelButtonContentProperty =
            DependencyProperty.Register(
                "CancelButtonContent",
                typeof(object),
                typeof(RadDataForm),
                new PropertyMetadata(LocalizationManager.GetString("Cancel")));

        /// <summary>
        /// Identifies the <see cref="CommitButtonContent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CommitButtonContentProperty =
            DependencyProperty.Register(
                "CommitButtonContent",
                typeof(object),
                typeof(RadDataForm),
                new PropertyMetadata(LocalizationManager.GetString("Confirm")));

        /// <summary>
        /// Identifies the <see cref="ReadOnlyTemplateSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ReadOnlyTemplateSelectorProperty =
            DependencyProperty.Register(
                "ReadOnlyTemplateSelector",
                typeof(DataTemplateSelector),
                typeof(RadDataForm),
                new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="EditTemplateSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EditTemplateSelectorProperty =
            DependencyProperty.Register(
                "EditTemplateSelector",
                typeof(DataTemplateSelector),
                typeof(RadDataForm),
                new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="CommandButtonsVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CommandButtonsVisibilityProperty =
            DependencyProperty.Register(
                "CommandButtonsVisibility",
                typeof(DataFormCommandButtonsVisibility?),
                typeof(RadDataForm),
                new PropertyMetadata(DataFormCommandButtonsVisibility.All, OnCommandButtonsVisibilityProperrtyChanged));

        /// <summary>
        /// Identifies the <see cref="EditTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EditTemplateProperty =
            DependencyProperty.Register(
                "EditTemplate",
                typeof(DataTemplate),
                typeof(RadDataForm),
                new PropertyMetadata(null, OnDataTemplatePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="NewItemTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NewItemTemplateProperty =
            DependencyProperty.Register(
                "NewItemTemplate",
                typeof(DataTemplate),
                typeof(RadDataForm),
                new PropertyMetadata(null, OnDataTemplatePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ReadOnlyTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ReadOnlyTemplateProperty =
            DependencyProperty.Register(
                "ReadOnlyTemplate",
                typeof(DataTemplate),
                typeof(RadDataForm),
                new PropertyMetadata(null, OnDataTemplatePropertyChanged));

        /// <summary>
        /// Starts as true because CurrentItem starts as null; SetIsEmpty updates it on each item
        /// change.
        /// </summary>
        private static readonly DependencyPropertyKey IsEmptyPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
                "IsEmpty",
                typeof(bool),
                typeof(RadDataForm),
                new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="IsEmpty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsEmptyProperty =
            IsEmptyPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="AutoCommit"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoCommitProperty =
            DependencyProperty.Register(
                "AutoCommit",
                typeof(bool),
                typeof(RadDataForm),
                new PropertyMetadata(true));

        /// <summary>
        /// Set to true by OnCurrentItemPropertyChanged; reset to false only when CancelEdit cancels
        /// an IEditableObject item.
        /// </summary>
        private static readonly DependencyPropertyKey IsItemChangedPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
                "IsItemChanged",
                typeof(bool),
                typeof(RadDataForm),
                new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="IsItemChanged"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsItemChangedProperty =
            IsItemChangedPropertyKey.DependencyProperty;

        /// <summary>
        /// Changing Mode runs UpdateModeDependentUI, which switches the displayed template.
        /// </summary>
        private static readonly DependencyPropertyKey ModePropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
                "Mode",
                typeof(RadDataFormMode),
                typeof(RadDataForm),
                new PropertyMetadata(OnModePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="Mode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = ModePropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="AutoEdit"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoEditProperty =
            DependencyProperty.Register(
                "AutoEdit",
                typeof(bool),
                typeof(RadDataForm),
                new PropertyMetadata(OnAutoEditPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="ItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(
                "ItemsSource",
                typeof(IEnumerable),
                typeof(RadDataForm),
                new PropertyMetadata(OnItemsSourcePropertyChanged));

        #region Header

        /// <summary>
        /// Identifies the <see cref="Header"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(
                "Header",
                typeof(object),
                typeof(RadDataForm),
                new PropertyMetadata(null));

        #endregion

        #region CurrentItem

        /// <summary>
        /// Identifies the <see cref="CurrentItem"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CurrentItemProperty =
            DependencyProperty.Register(
                "CurrentItem",
                typeof(object),
                typeof(RadDataForm),
                new PropertyMetadata(OnCurrentItemChanged));

        /// <summary>
        /// Properties for which fields were generated for the current record;
        /// PopulatePropertiesInitialValues snapshots them and CancelEditCore restores them.
        /// </summary>
        List<ItemPropertyInfo> generatedProperties;
        /// <summary>
        /// Filled when the automation peer is created.
        /// </summary>
        string cachedAutomationId;

        /// <summary>
        /// Gets or sets the automation ID of the <see cref="RadDataForm"/>.
        /// </summary>
        internal string CachedAutomationId
        {
            get { return this.cachedAutomationId; }
            set { this.cachedAutomationId = value; }
        }

        /// <summary>
        /// Returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> 
        /// subclass to represent the <see cref="RadDataForm"/>.
        /// </summary>
        /// <returns>
        /// The <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/>
        /// subclass that is associated with the <see cref="RadDataForm"/>.
        /// </returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Reads the automation ID as the peer is built, so the peer has a cached value.
            this.CachedAutomationId = AutomationProperties.GetAutomationId(this);
            return new RadDataFormAutomationPeer(this);
        }

        /// <summary>
        /// Sets the property IsEmpty.
        /// </summary>
        private void SetIsEmpty()
        {
            // Null is the only empty case; a record with no properties still counts as not empty.
            this.IsEmpty = this.CurrentItem == null;
        }

        /// <summary>
        /// Detaches the handler from the outgoing item and attaches it to the incoming one; either
        /// may be null or may not raise PropertyChanged. The args are returned unchanged.
        /// </summary>
        private DependencyPropertyChangedEventArgs SubscribeToPropertyChanged(DependencyPropertyChangedEventArgs args)
        {
            INotifyPropertyChanged oldNotifyPropertyChanged = args.OldValue as INotifyPropertyChanged;

            if (oldNotifyPropertyChanged != null)
            {
                oldNotifyPropertyChanged.PropertyChanged -= this.OnCurrentItemPropertyChanged;
            }

            INotifyPropertyChanged newNotifyPropertyChanged = args.NewValue as INotifyPropertyChanged;

            if (newNotifyPropertyChanged != null)
            {
                newNotifyPropertyChanged.PropertyChanged += this.OnCurrentItemPropertyChanged;
            }

            return args;
        }

        /// <summary>
        /// Any change notification marks the item as changed. The changed value is then read by
        /// reflection and tracked only when the snapshot holds a non-null value for that name. For
        /// example, with a snapshot Name of "Ann", setting "Bob" adds Name to EditedProperties and
        /// setting "Ann" again removes it.
        /// </summary>
        private void OnCurrentItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender != null)
            {
                this.IsItemChanged = true;
            }

            if (e.PropertyName != null && this.CurrentItem != null)
            {
                PropertyInfo validationPropertyInfo = this.CurrentItem.GetType().GetProperty(e.PropertyName);

                if (validationPropertyInfo != null)
                {
                    object currentValue = validationPropertyInfo.GetValue(this.CurrentItem, null);

                    if (this.InitialPropertyValues.ContainsKey(e.PropertyName) && this.InitialPropertyValues[e.PropertyName] != null)
                    {
                        // If current CurrentItem is not INotifyPropertyChanged, execution of this code must be unreachable since INotifyPropertyChanged.PropertyChanged is only one events that could cause this method to be executed.
                        RadDataForm.UpdateEditedProperties(e.PropertyName, this, currentValue);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a property name to EditedProperties when its value differs from the snapshot and
        /// removes it when the value has returned, so the list holds only properties that still
        /// need undoing. Nothing is tracked when AutoCommit is on or the item does not raise
        /// PropertyChanged.
        /// </summary>
        internal static void UpdateEditedProperties(string propertyName, RadDataForm radDataForm, object currentValue)
        {
            // we handle only INotifyPropertyChanged since this method is relevant only to CancelEdit's behavior and IEditableObject items should be handled by item's BeginEdit, CanelEdit and EndEdit methods
            if (!(radDataForm.CurrentItem is INotifyPropertyChanged) || radDataForm.AutoCommit)
            {
                return;
            }

            if (radDataForm.InitialPropertyValues.ContainsKey(propertyName) && ShouldRemoveEditedProperty(radDataForm, propertyName, currentValue))
            {
                // Undoing the changes - removing the PropertyName from EditedProperties resulting to it being ignored in subsequent undo's in CancelEdit (no actions will be UndoChange for it).
                radDataForm.EditedProperties.Remove(propertyName);
            }
            else
            {
                if (!radDataForm.EditedProperties.Contains(propertyName))
                {
                    radDataForm.EditedProperties.Add(propertyName);
                }
            }
        }

        /// <summary>
        /// Treats a value as unchanged in two cases: it equals a non-null initial value, or the
        /// initial value was null and the current value is null or prints as an empty string.
        /// Initial null with current "" counts as unchanged, while "x" does not. Equals on boxed
        /// values also compares types, so a boxed int 5 does not equal a boxed long 5.
        /// </summary>
        internal static bool ShouldRemoveEditedProperty(RadDataForm radDataForm, string propertyName, object currentValue)
        {
            bool isInitialValueNotNullAndCurrentValueEqualInitialValue = radDataForm.InitialPropertyValues[propertyName] != null && radDataForm.InitialPropertyValues[propertyName].Equals(currentValue);
            bool isInitialValueNullAndCurrentValueNullOrEmpty = (radDataForm.InitialPropertyValues[propertyName] == null && (currentValue == null || string.IsNullOrEmpty(currentValue.ToString())));
            return isInitialValueNotNullAndCurrentValueEqualInitialValue || isInitialValueNullAndCurrentValueNullOrEmpty;
        }

        /// <summary>
        /// Raises the <see cref="RadDataForm.CurrentItemChanged" /> event.
        /// </summary>
        /// <param name="args">An <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnCurrentItemChanged(EventArgs args)
        {
            // Raised last from OnCurrentItemChanged, after the form state has been updated.
            if (this.currentItemChanged != null)
            {
                this.currentItemChanged(this, args);
            }
        }

        /// <summary>
        /// Gets/sets whether PropertyChanged should be handled for INotifyPropertyChanged items - is it undo changes if item is Canceled.
        /// </summary>
        /// <remarks>
        /// WARNING! Excessive number of event subscriptions may degrade runtime performance quite noticeably so use this rarely and with caution.
        /// </remarks>
        public bool EnablePropertyChangedBasedCancel
        {
            get { return (bool)this.GetValue(EnablePropertyChangedBasedCancelProperty); }
            set { this.SetValue(EnablePropertyChangedBasedCancelProperty, value); }
        }

        /// <summary>
        /// CanCancelEdit depends on this flag through IsCurrentEditCancelable, so every Can* flag
        /// is recomputed when it changes.
        /// </summary>
        private static void OnEnablePropertyChangedBasedCancel(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            RadDataForm radDataForm = sender as RadDataForm;
            radDataForm.SetAllCanProperties();
        }

        /// <summary>
        /// Identifies the <see cref="RadDataForm.EnablePropertyChangedBasedCancel" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty EnablePropertyChangedBasedCancelProperty =
            DependencyProperty.Register(
                "EnablePropertyChangedBasedCancel",
                typeof(bool),
                typeof(RadDataForm),
                new PropertyMetadata(true, OnEnablePropertyChangedBasedCancel));
        #endregion

        /// <summary>
        /// Names of properties changed since the snapshot, created on first use together with its
        /// change handler.
        /// </summary>
        private ObservableCollection<string> editedProperties;
        /// <summary>
        /// Snapshot of property values by name, used by CancelEditCore to undo edits and by
        /// ShouldRemoveEditedProperty to spot a value that has returned to its start.
        /// </summary>
        private Dictionary<string, object> initialPropertyValues;
        private ObservableCollection<DataFormDataField> autoGeneratedFields;
        private ContentPresenter fieldsContentPresenter;
        private AutoGeneratedFieldsPresenter autoGeneratedFieldsPresenter;
        private RadButton cancelButton;
        private RadButton commitButton;
        /// <summary>
        /// Position before AddNewItem started, restored when the new item is cancelled.
        /// </summary>
        private int lastItemPosition;
        private bool isEditing;
        private bool isAddingNew;
        /// <summary>
        /// Last index accepted by OnCurrentIndexChanged, matching the CurrentIndex default of -1.
        /// </summary>
        private int oldCurrentIndex = -1;
        /// <summary>
        /// Holds binding errors and DataAnnotations errors; PrepareValidationSummary hands it to
        /// the summary as its Errors.
        /// </summary>
        private ObservableCollection<ErrorInfo> validationErrors = new ObservableCollection<ErrorInfo>();
        private FormViewModel formViewModel = new FormViewModel();

        /// <summary>
        /// Initializes a new instance of the <see cref="RadDataForm" /> class.
        /// </summary>
        public RadDataForm()
        {
            // License verification runs first, before any state is set up.
            TelerikLicense.Verify(this);

            // The assignment runs OnCommandProviderPropertyChanged, which attaches the provider to
            // this form and registers its bindings.
            this.CommandProvider = new DataFormCommandProvider(this);

            // Mode is set explicitly, so a new form starts read-only.
            this.Mode = RadDataFormMode.ReadOnly;

            // Called from the constructor, before markup sets any properties, so the culture is
            // fixed here from whatever Language holds at that moment.
            this.InitializeCultureInfo();

            this.Loaded += new RoutedEventHandler(this.OnLoaded);
            this.Unloaded += new RoutedEventHandler(this.OnUnloaded);
        }

        /// <summary>
        /// Called when [loaded].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        public virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Re-attaches the handlers that OnUnloaded removes, so that a form which is unloaded
            // and loaded again, such as one in a tab, keeps following the collection and the item.
            RadDataForm dataForm = sender as RadDataForm;

            // Removing before adding relies on -= doing nothing for a handler that is not
            // attached, so each handler ends up attached once however many Loaded events occur.
            if (dataForm != null && dataForm.ItemsSource != null)
            {
                dataForm.FormViewModel.Items.CurrentChanged -= dataForm.OnItemsCurrentChanged;
                dataForm.FormViewModel.Items.CurrentChanged += new EventHandler(dataForm.OnItemsCurrentChanged);
                dataForm.FormViewModel.Items.CollectionChanged -= dataForm.OnItemsCollectionChanged;
                dataForm.FormViewModel.Items.CollectionChanged += new NotifyCollectionChangedEventHandler(dataForm.OnItemsCollectionChanged);
            }

            if (dataForm != null && dataForm.CurrentItem is INotifyPropertyChanged)
            {
                (dataForm.CurrentItem as INotifyPropertyChanged).PropertyChanged -= dataForm.OnCurrentItemPropertyChanged;
                (dataForm.CurrentItem as INotifyPropertyChanged).PropertyChanged += dataForm.OnCurrentItemPropertyChanged;
            }
        }

        /// <summary>
        /// Called when [unloaded].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        public virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Handlers come off while the form is unloaded, so a record or collection that
            // outlives the form does not call into it; OnLoaded puts them back.
            if (this.CurrentItem is INotifyPropertyChanged)
            {
                (this.CurrentItem as INotifyPropertyChanged).PropertyChanged -= this.OnCurrentItemPropertyChanged;
            }

            this.FormViewModel.Items.CurrentChanged -= this.OnItemsCurrentChanged;
            this.FormViewModel.Items.CollectionChanged -= this.OnItemsCollectionChanged;
        }

        /// <summary>
        /// Handles the <see cref="E:System.ComponentModel.ISupportInitialize.Initialized" /> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.EventArgs" /> object that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Registers the default style key with the theming system so the theme style is
            // applied, and lets ResetTheme restore it later.
            StyleManager.SetDefaultStyleKey(this, typeof(RadDataForm));
        }

        /// <summary>
        /// Clicking anywhere on the form moves focus to its first usable editor, or to the scroll
        /// viewer, before the normal handling runs.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            this.AcquireFocus();

            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// The tab stop is switched on just for the Focus call and then back off, so Tab navigation
        /// does not stop on the viewer afterwards.
        /// </summary>
        internal void TrySetFocusOnScrollViewer()
        {
            if (this.ItemsScrollViewer != null)
            {
                this.ItemsScrollViewer.IsTabStop = true;
                this.ItemsScrollViewer.Focus();
                this.ItemsScrollViewer.IsTabStop = false;
            }
        }

        /// <summary>
        /// Sets the focus on the first control that can receive input in the <see cref="RadDataForm"/>. 
        /// If Mode is ReadOnly and the item is not to be edited, 
        /// the focus is set on the item of the <see cref="RadDataForm"/> - the control that can receive focus is ScrollViewer.
        /// </summary>
        public virtual void AcquireFocus()
        {
            // Outside read-only mode, focus goes to the first data field whose content is a
            // Control that is either a writable TextBox or enabled. Because && binds tighter than
            // ||, an enabled read-only TextBox also qualifies. For example, a disabled ComboBox is
            // skipped, then an enabled read-only TextBox is chosen.
            if (this.Mode != RadDataFormMode.ReadOnly)
            {
                Control firstControl = (from f in this.ChildrenOfType<DataFormDataField>()
                                        select f.Content is Control ? f.Content as Control : null)
                                      .FirstOrDefault((Control c) => c != null && (c is TextBox && !(c as TextBox).IsReadOnly || c.IsEnabled));

                if (firstControl != null)
                {
                    firstControl.Focus();
                }
                else if (this.ItemsScrollViewer != null)
                {
                    this.TrySetFocusOnScrollViewer();
                }
            }
            else if (this.ItemsScrollViewer != null)
            {
                this.TrySetFocusOnScrollViewer();
            }
        }

        /// <summary>
        /// Created on first access with its change handler attached once.
        /// </summary>
        internal ObservableCollection<string> EditedProperties
        {
            get
            {
                if (this.editedProperties == null)
                {
                    this.editedProperties = new ObservableCollection<string>();
                    this.editedProperties.CollectionChanged += this.OnEditedPropertiesCollectionChanged;
                }

                return this.editedProperties;
            }
        }

        /// <summary>
        /// Clear raises a Reset, which is skipped here, so clearing the list leaves the Can* flags
        /// as they were until the next recomputation; adds and removes recompute them at once.
        /// </summary>
        internal void OnEditedPropertiesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Reset)
            {
                this.SetAllCanProperties();
            }
        }

        /// <summary>
        /// Created on first use and filled by PopulatePropertiesInitialValues, keyed by property
        /// name.
        /// </summary>
        internal Dictionary<string, object> InitialPropertyValues
        {
            get
            {
                if (this.initialPropertyValues == null)
                {
                    this.initialPropertyValues = new Dictionary<string, object>();
                }

                return this.initialPropertyValues;
            }
        }

        /// <summary>
        /// Created on first access; holds the data fields generated for the current record.
        /// </summary>
        internal ObservableCollection<DataFormDataField> AutoGeneratedFields
        {
            get
            {
                if (this.autoGeneratedFields == null)
                {
                    this.autoGeneratedFields = new ObservableCollection<DataFormDataField>();
                }

                return this.autoGeneratedFields;
            }
        }

        /// <summary>
        /// Internal so that field generation can let subscribers change or cancel each field as it
        /// is made.
        /// </summary>
        internal void OnAutoGeneratingField(DataForm.AutoGeneratingFieldEventArgs e)
        {
            if (this.autoGeneratingField != null)
            {
                this.autoGeneratingField(this, e);
            }
        }

        /// <summary>
        /// Null when there is no current item, so callers must handle a missing type.
        /// </summary>
        internal Type CurrentItemType
        {
            get
            {
                if (this.CurrentItem == null)
                {
                    return null;
                }

                return this.CurrentItem.GetType();
            }
        }

        internal ContentPresenter FieldsContentPresenter
        {
            get
            {
                return this.fieldsContentPresenter;
            }
        }

        internal AutoGeneratedFieldsPresenter AutoGeneratedFieldsPresenter
        {
            get
            {
                return this.autoGeneratedFieldsPresenter;
            }
        }

        /// <summary>
        /// Created on first access and emptied on each current item change.
        /// </summary>
        internal List<ItemPropertyInfo> GeneratedProperties
        {
            get
            {
                if (this.generatedProperties == null)
                {
                    this.generatedProperties = new List<ItemPropertyInfo>();
                }

                return this.generatedProperties;
            }
        }

        /// <summary>
        /// Replaces the undo snapshot with the item's current values. Since &amp;&amp; binds
        /// tighter than ||, it returns early when the item does not raise PropertyChanged while
        /// AutoCommit is on, or when EnablePropertyChangedBasedCancel is off. A plain object with
        /// AutoCommit off still gets a snapshot.
        /// </summary>
        internal void PopulatePropertiesInitialValues(object currentItem)
        {
            if (!(currentItem is INotifyPropertyChanged) && this.AutoCommit || !this.EnablePropertyChangedBasedCancel)
            {
                return;
            }

            this.InitialPropertyValues.Clear();
            // With generated fields, only properties that have a field are captured; without them,
            // every public property of the runtime type is captured.
            if (this.AutoGenerateFields)
            {
                foreach (ItemPropertyInfo propertyInfo in this.GeneratedProperties)
                {
                    object propertyValue = null;
                    string propertyName = null;

                    try
                    {
                        propertyValue = propertyInfo.GetValue(currentItem);
                        propertyName = propertyInfo.Name;
                        // Any failure, whether a throwing getter or a name already added by a
                        // hiding property, is swallowed, so that property is left out of the
                        // snapshot or keeps its first value.
                        this.InitialPropertyValues.Add(propertyName, propertyValue);
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                // Reflection over the runtime type's public properties, each wrapped in an
                // ItemPropertyInfo so the loop reads values the same way as the generated branch.
                var props = from pi in currentItem.GetType().GetProperties() select new ItemPropertyInfo(pi.Name, pi.PropertyType, pi);
                foreach (var propInfo in props)
                {
                    object propertyValue = null;
                    string propertyName = null;

                    try
                    {
                        propertyValue = propInfo.GetValue(currentItem);
                        propertyName = propInfo.Name;
                        this.InitialPropertyValues.Add(propertyName, propertyValue);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Called when a new template is applied in the <see cref="RadDataForm" />.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Template parts can be found by this point, since WPF calls OnApplyTemplate after
            // building the template.
            this.PrepareValidationSummary();

            base.OnApplyTemplate();

            FrameworkElement rootElement = this.GetTemplateChild("PART_RootElement") as FrameworkElement;

            // Starts editing before the parts are looked up. When the template is applied for the
            // first time the presenter is still null, so the template switch caused by the mode
            // change is done by the UpdateModeDependentUI call further down.
            if (this.AutoEdit)
            {
                this.BeginEdit();
            }

            if (rootElement != null)
            {
                // The template's bindings, including those set in SetElementBindings, resolve
                // against the view model through this inherited DataContext.
                rootElement.DataContext = this.FormViewModel;

                // Validation.ErrorEvent bubbles up from bindings that have NotifyOnValidationError
                // set; catching it here builds the list of binding errors.
                this.AddHandler(Validation.ErrorEvent, new RoutedEventHandler(this.OnBindingValidationError));
            }

            this.autoGeneratedFieldsPresenter = this.GetTemplateChild("PART_AutoGeneratedFieldsPresenter") as AutoGeneratedFieldsPresenter;
            this.fieldsContentPresenter = this.GetTemplateChild("PART_FieldsContentPresenter") as ContentPresenter;
            
            this.commitButton = this.GetTemplateChild("PART_CommitButton") as RadButton;
            this.cancelButton = this.GetTemplateChild("PART_CancelButton") as RadButton;
            // Bindings are set only for parts that exist, so a template can leave any of them out.
            this.SetElementBindings();

            this.SetIsBoundToCollection();
            this.UpdateModeDependentUI();
            this.SetButtonsStyle();
            this.RefreshView();
            // Passing true for handledEventsToo means keys already handled by child editors still
            // reach the provider's keyboard handling.
            this.AddHandler(KeyDownEvent, new KeyEventHandler(this.OnDataFormKeyDown), true);
        }

        /// <summary>
        /// Keyboard handling is left entirely to the provider; a provider of another type means no
        /// shortcuts.
        /// </summary>
        private void OnDataFormKeyDown(object sender, KeyEventArgs e)
        {
            DataFormCommandProvider provider = this.CommandProvider as DataFormCommandProvider;

            if (provider != null)
            {
                provider.HandleKeyDown(e);
            }
        }

        /// <summary>
        /// Sets the element bindings.
        /// </summary>
        private void SetElementBindings()
        {
            // The paths are relative, so they resolve against FormViewModel, the DataContext set
            // on the root element.
            if (this.autoGeneratedFieldsPresenter != null)
            {
                this.autoGeneratedFieldsPresenter.SetBinding(AutoGeneratedFieldsPresenter.CurrentItemProperty, new Binding("CurrentItem"));
            }

            if (this.fieldsContentPresenter != null)
            {
                this.fieldsContentPresenter.SetBinding(ContentPresenter.ContentProperty, new Binding("CurrentItem"));
            }

            if (this.cancelButton != null)
            {
                this.cancelButton.SetBinding(RadButton.VisibilityProperty, new Binding("CancelButtonVisibility"));
            }

            if (this.commitButton != null)
            {
                this.commitButton.SetBinding(RadButton.VisibilityProperty, new Binding("CommitButtonVisibility"));
            }
        }

        /// <summary>
        /// Prepares the validation summary.
        /// </summary>
        private void PrepareValidationSummary()
        {
            // Returns null when the template has not been applied or has no summary part; setting
            // the property runs OnValidationSummaryChanged.
            this.ValidationSummary = this.GetTemplateChild("PART_ValidationSummary") as DataFormValidationSummary;

            if (this.ValidationSummary != null)
            {
                // The style is applied only when one is set, so the template's own style stays in
                // place otherwise.
                if (this.ValidationSummaryStyle != null)
                {
                    this.ValidationSummary.Style = this.ValidationSummaryStyle;
                }

                this.ValidationSummary.Errors = this.validationErrors;                
            }
        }

        /// <summary>
        /// The error is credited to a field name, taken from the enclosing data field's string
        /// Label, or its binding path if there is none, or left empty. An added error is stored; a
        /// removed one deletes the first stored error with the same text and field name, so two
        /// identical errors are removed one at a time.
        /// </summary>
        private void OnBindingValidationError(object sender, RoutedEventArgs e)
        {
            FrameworkElement originalSource = e.OriginalSource as FrameworkElement;

            if (originalSource != null)
            {
                DataFormDataField parentField = originalSource.ParentOfType<DataFormDataField>();
                string sourceFieldDisplayName = string.Empty;

                if (parentField != null)
                {
                    if (parentField.Label is string)
                    {
                        sourceFieldDisplayName = (string)parentField.Label;
                    }
                    else if (parentField != null && parentField.DataMemberBinding != null && parentField.DataMemberBinding.Path != null)
                    {
                        sourceFieldDisplayName = parentField.DataMemberBinding.Path.Path;
                    }
                }

                ValidationErrorEventArgs validationEventArgs = e as ValidationErrorEventArgs;

                // Validation.ErrorEvent carries ValidationErrorEventArgs, whose Action
                // distinguishes errors added from errors cleared.
                if (validationEventArgs.Action == ValidationErrorEventAction.Added)
                {
                    validationErrors.Add(new ErrorInfo() { ErrorContent = validationEventArgs.Error.ErrorContent.ToString(), SourceFieldDisplayName = sourceFieldDisplayName });
                }
                else
                {
                    // When nothing matches, FirstOrDefault yields null and the removal finds
                    // nothing to remove.
                    validationErrors.Remove(validationErrors.FirstOrDefault(ei => ei.ErrorContent == validationEventArgs.Error.ErrorContent.ToString() && ei.SourceFieldDisplayName == sourceFieldDisplayName));                    
                }
            }

            // Property-level errors block committing, so the commit flag is recomputed after each
            // add or removal.
            this.SetCanCommitEdit();
        }

        /// <summary>
        /// Clears both binding errors and item-level errors.
        /// </summary>
        internal void ClearValidationErrors()
        {
            this.validationErrors.Clear();
        }

        /// <summary>
        /// Sets the buttons style.
        /// </summary>
        private void SetButtonsStyle()
        {
            // Each button is looked up again from the template. A null style is skipped, so
            // setting a style property back to null leaves the last style on the button.
            RadButton commitButton = this.GetTemplateChild("PART_CommitButton") as RadButton;
            if (commitButton != null && this.CommitButtonStyle != null)
            {
                commitButton.Style = this.CommitButtonStyle;
            }

            RadButton cancelButton = this.GetTemplateChild("PART_CancelButton") as RadButton;
            if (cancelButton != null && this.CancelButtonStyle != null)
            {
                cancelButton.Style = this.CancelButtonStyle;
            }
        }

        /// <summary>
        /// Rebuilt on access if the field is ever null, so callers get an instance.
        /// </summary>
        internal FormViewModel FormViewModel
        {
            get
            {
                if (this.formViewModel == null)
                {
                    this.formViewModel = new FormViewModel();
                }

                return this.formViewModel;
            }
        }

        /// <summary>
        /// Refreshes the view.
        /// </summary>
        private void RefreshView()
        {
            // Copies the form's item and mode to the view model that the template binds to.
            this.FormViewModel.CurrentItem = this.CurrentItem;
            this.FormViewModel.Mode = this.Mode;
        }

        /// <summary>
        /// The callbacks on these read-only Can* keys ask the CommandManager to query CanExecute
        /// again, so command-bound buttons update when a flag changes.
        /// </summary>
        private static readonly DependencyPropertyKey CanMoveCurrentToFirstPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
                "CanMoveCurrentToFirst",
                typeof(bool),
                typeof(RadDataForm),
                new PropertyMetadata(OnCanMoveChanged));

        /// <summary>
        /// Identifies the <see cref="CanMoveCurrentToFirst"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanMoveCurrentToFirstProperty = CanMoveCurrentToFirstPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey CanMoveCurrentToLastPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
                "CanMoveCurrentToLast",
                typeof(bool),
                typeof(RadDataForm),
                new PropertyMetadata(OnCanMoveChanged));

        /// <summary>
        /// Identifies the <see cref="CanMoveCurrentToLast"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanMoveCurrentToLastProperty = CanMoveCurrentToLastPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey CanMoveCurrentToNextPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
                "CanMoveCurrentToNext",
                typeof(bool),
                typeof(RadDataForm),
                new PropertyMetadata(OnCanMoveChanged));

        /// <summary>
        /// Identifies the <see cref="CanMoveCurrentToNext"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanMoveCurrentToNextProperty = CanMoveCurrentToNextPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey CanMoveCurrentToPositionPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
                "CanMoveCurrentToPosition",
                typeof(bool),
                typeof(RadDataForm),
                new PropertyMetadata(OnCanMoveChanged));

        /// <summary>
        /// Identifies the <see cref="CanMoveCurrentToPosition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanMoveCurrentToPositionProperty = CanMoveCurrentToPositionPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey CanMoveCurrentToPreviousPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
                "CanMoveCurrentToPrevious",
                typeof(bool),
                typeof(RadDataForm),
                new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="CanMoveCurrentToPrevious"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanMoveCurrentToPreviousProperty = CanMoveCurrentToPreviousPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey CanDeleteItemsPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
                "CanDeleteItems",
                typeof(bool),
                typeof(RadDataForm),
                new PropertyMetadata(OnCanDeleteItemsChanged));

        /// <summary>
        /// Identifies the <see cref="CanDeleteItems"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanDeleteItemsProperty = CanDeleteItemsPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey CanAddItemsPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
                "CanAddItems",
                typeof(bool),
                typeof(RadDataForm),
                new PropertyMetadata(OnCanAddItemsPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="CanAddItems"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanAddItemsProperty = CanAddItemsPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey CanBeginEditPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
                "CanBeginEdit",
                typeof(bool),
                typeof(RadDataForm),
                new PropertyMetadata(OnCanBeginEditPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="CanBeginEdit"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanBeginEditProperty = CanBeginEditPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey CanCommitEditPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
                "CanCommitEdit",
                typeof(bool),
                typeof(RadDataForm),
                new PropertyMetadata(OnCanCommitEditPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="CanCommitEdit"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanCommitEditProperty = CanCommitEditPropertyKey.DependencyProperty;

        private static readonly DependencyPropertyKey CanCancelEditPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
                "CanCancelEdit",
                typeof(bool),
                typeof(RadDataForm),
                new PropertyMetadata(OnCanCancelEditPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="CanCancelEdit"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanCancelEditProperty = CanCancelEditPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets a value indicating whether the current position can be moved to the first item in the <see cref="IViewCollection"/>.
        /// This is a dependency property.
        /// </summary>
        public bool CanMoveCurrentToFirst
        {
            get
            {
                return (bool)this.GetValue(CanMoveCurrentToFirstProperty);
            }

            private set
            {
                this.SetValue(CanMoveCurrentToFirstPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current position can be moved to the last item in the <see cref="IViewCollection"/>.
        /// This is a dependency property.
        /// </summary>
        public bool CanMoveCurrentToLast
        {
            get
            {
                return (bool)this.GetValue(CanMoveCurrentToLastProperty);
            }

            private set
            {
                this.SetValue(CanMoveCurrentToLastPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current position can move to the next item in the <see cref="IViewCollection"/>.
        /// This is a dependency property.
        /// </summary>
        public bool CanMoveCurrentToNext
        {
            get
            {
                return (bool)this.GetValue(CanMoveCurrentToNextProperty);
            }

            private set
            {
                this.SetValue(CanMoveCurrentToNextPropertyKey, value);
            }
        }

        /// <summary>
        /// InvalidateRequerySuggested makes WPF raise CanExecuteChanged for routed commands, so the
        /// class command handlers are asked again.
        /// </summary>
        private static void OnCanMoveChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current position can be moved to any valid position in the 
        /// <see cref="IViewCollection"/>. This is a dependency property.
        /// </summary>
        public bool CanMoveCurrentToPosition
        {
            get
            {
                return (bool)this.GetValue(CanMoveCurrentToPositionProperty);
            }

            private set
            {
                this.SetValue(CanMoveCurrentToPositionPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current position can change to the previous item in the <see cref="IViewCollection"/>.
        /// This is a dependency property.
        /// </summary>
        public bool CanMoveCurrentToPrevious
        {
            get
            {
                return (bool)this.GetValue(CanMoveCurrentToPreviousProperty);
            }

            private set
            {
                this.SetValue(CanMoveCurrentToPreviousPropertyKey, value);
            }
        }

        private static void OnCanDeleteItemsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="RadDataForm"/> can delete items.
        /// This is a dependency property.
        /// </summary>
        public bool CanDeleteItems
        {
            get
            {
                return (bool)this.GetValue(CanDeleteItemsProperty);
            }

            private set
            {
                this.SetValue(CanDeleteItemsPropertyKey, value);
            }
        }

        private static void OnCanAddItemsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadDataForm dataForm = sender as RadDataForm;
            if (dataForm != null)
            {
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Gets a value that determines whether new items can be added to the list of data records displayed by this <see cref="RadDataForm" />.
        /// This is a dependency property.
        /// </summary>
        public bool CanAddItems
        {
            get
            {
                return (bool)this.GetValue(CanAddItemsProperty);
            }

            private set
            {
                this.SetValue(CanAddItemsPropertyKey, value);
            }
        }

        /// <summary>
        /// Besides the requery, the mode is recomputed, since the flag changes together with the
        /// editing state.
        /// </summary>
        private static void OnCanBeginEditPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                dataForm.SetMode();

                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Gets a value that determines whether the current item can be put into edit mode.
        /// This is a dependency property.
        /// </summary>
        public bool CanBeginEdit
        {
            get
            {
                return (bool)this.GetValue(CanBeginEditProperty);
            }

            private set
            {
                this.SetValue(CanBeginEditPropertyKey, value);
            }
        }

        private static void OnCanCommitEditPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Gets a value that determines whether pending changes to the current item can be committed.
        /// This is a dependency property.
        /// </summary>
        public bool CanCommitEdit
        {
            get
            {
                return (bool)this.GetValue(CanCommitEditProperty);
            }

            private set
            {
                this.SetValue(CanCommitEditPropertyKey, value);
            }
        }

        private static void OnCanCancelEditPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            RadDataForm dataForm = sender as RadDataForm;

            if (dataForm != null)
            {
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Gets a value that determines if the pending changes can be cancelled.
        /// This is a dependency property.
        /// </summary>
        public bool CanCancelEdit
        {
            get
            {
                return (bool)this.GetValue(CanCancelEditProperty);
            }

            private set
            {
                this.SetValue(CanCancelEditPropertyKey, value);
            }
        }

        /// <summary>
        /// Editing needs a current record and no edit already in progress.
        /// </summary>
        private void SetCanBeginEdit()
        {
            this.CanBeginEdit = !this.IsEditing && this.CurrentItem != null;
        }

        /// <summary>
        /// Adding needs a source collection that allows AddNew, no add already under way and, with
        /// AutoCommit off, no pending tracked changes.
        /// </summary>
        private void SetCanAddItems()
        {
            this.CanAddItems = this.ItemsSource != null && this.FormViewModel.Items.CanAddNew && !this.IsAddingNew && this.ItemsSource != null && this.CanExecuteWhenAutoCommitFalse();
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so while adding, cancel is allowed whatever the item
        /// type; otherwise an edit must be running on a cancelable item.
        /// </summary>
        private void SetCanCancelEdit()
        {
            this.CanCancelEdit = this.IsCurrentEditCancelable() && this.IsEditing || this.IsAddingNew;
        }

        /// <summary>
        /// An edit counts as cancelable when the collection can cancel it, the item handles cancel
        /// itself through IEditableObject, or property snapshots are enabled for an item that
        /// raises PropertyChanged.
        /// </summary>
        private bool IsCurrentEditCancelable()
        {
            return this.FormViewModel.Items.CanCancelEdit || this.CurrentItem is IEditableObject || this.CurrentItem is INotifyPropertyChanged && this.EnablePropertyChangedBasedCancel;
        }

        /// <summary>
        /// Committing needs an edit in progress, something to commit and no binding errors. With
        /// AutoCommit off, an item that raises PropertyChanged and has no tracked changes cannot be
        /// committed until a tracked property changes, unless it is a new item.
        /// </summary>
        private void SetCanCommitEdit()
        {
            this.CanCommitEdit = this.IsEditing && (this.HasRelatedChangesToCommit() || this.IsAddingNew) && !this.HasPropertyLevelValidationErrors;
        }

        /// <summary>
        /// Recomputes every flag except CanMoveCurrentToPosition, which depends on a command
        /// parameter and is set in its CanExecute handler.
        /// </summary>
        internal void SetAllCanProperties()
        {
            SetCanAddItems();
            SetCanBeginEdit();
            SetCanCancelEdit();
            SetCanCommitEdit();
            SetCanDeleteItems();
            SetCanMoveToFirstItem();
            SetCanMoveToLastItem();
            SetCanMoveToNextItem();
            SetCanMoveToPreviousItem();
        }

        /// <summary>
        /// With 3 items at position 1, previous and first are allowed; at position 0 both are
        /// false. An empty list with position -1 also gives false.
        /// </summary>
        private void SetCanMoveToPreviousItem()
        {
            this.CanMoveCurrentToPrevious = this.FormViewModel.Items != null && this.FormViewModel.Items.CurrentPosition > 0 && !this.IsAddingNew && this.CanExecuteWhenAutoCommitFalse();
        }

        /// <summary>
        /// With 3 items, next is allowed at positions 0 and 1 (less than 2) but not at 2; an empty
        /// list gives -1 &lt; -1, which is false.
        /// </summary>
        private void SetCanMoveToNextItem()
        {
            this.CanMoveCurrentToNext = this.FormViewModel.Items.CurrentPosition < this.FormViewModel.Items.Count - 1 && !this.IsAddingNew && this.CanExecuteWhenAutoCommitFalse();
        }

        /// <summary>
        /// Uses the same test as next, so last is allowed exactly when next is.
        /// </summary>
        private void SetCanMoveToLastItem()
        {
            this.CanMoveCurrentToLast = this.FormViewModel.Items.CurrentPosition < this.FormViewModel.Items.Count - 1 && !this.IsAddingNew && this.CanExecuteWhenAutoCommitFalse();
        }

        /// <summary>
        /// Uses the same test as previous, so first is allowed exactly when previous is.
        /// </summary>
        private void SetCanMoveToFirstItem()
        {
            this.CanMoveCurrentToFirst = this.FormViewModel.Items.CurrentPosition > 0 && !this.IsAddingNew && this.CanExecuteWhenAutoCommitFalse();
        }

        /// <summary>
        /// The position must lie from 0 to Count - 1, and no add may be under way. Unlike the other
        /// moves, pending changes with AutoCommit off do not block it.
        /// </summary>
        private void SetCanMoveCurrentToPosition(int parameter)
        {
            this.CanMoveCurrentToPosition = this.FormViewModel.Items != null && this.FormViewModel.Items.Count > parameter && parameter >= 0 && !this.IsAddingNew;
        }

        /// <summary>
        /// Deleting needs a source with at least one item that allows removal, and no add in
        /// progress.
        /// </summary>
        private void SetCanDeleteItems()
        {
            this.CanDeleteItems = this.ItemsSource != null && this.FormViewModel.Items.Count != 0 && this.FormViewModel.Items.CanRemove && !this.IsAddingNew;
        }

        /// <summary>
        /// Indicates whether the item or one of its properties has pending changes to commit.
        /// </summary>
        /// <returns>
        /// Boolean value which indicate whether it has changes to commit.
        /// True if the item or one of its properties has pending changes, otherwise false.
        /// </returns>
        private bool HasRelatedChangesToCommit()
        {
            // Only items that raise PropertyChanged with AutoCommit off need tracked changes; any
            // other item always counts as having something to commit.
            return this.AutoCommit || !(this.CurrentItem is INotifyPropertyChanged) || this.HasChangesToCommit;
        }

        /// <summary>
        /// With AutoCommit off, pending tracked changes block navigation and adding until the user
        /// commits or cancels.
        /// </summary>
        private bool CanExecuteWhenAutoCommitFalse()
        {
            return this.AutoCommit || !this.HasChangesToCommit;
        }

        /// <summary>
        /// Adds a new item to the <see cref="RadDataForm.ItemsSource"/>.
        /// </summary>
        /// <returns>Flag if the item has been added successfully.</returns>
        public bool AddNewItem()
        {
            // Adding runs as: check, commit any current edit, raise AddingNewItem (cancelable),
            // raise InitializingNewItem, create and insert the item, switch to add mode, raise
            // AddedNewItem.
            if (!this.CanAddItems)
            {
                return false;
            }

            // The commit's result is ignored, so a failed commit does not stop the new item from
            // being added.
            this.CommitEdit(true);

            DataForm.AddingNewItemEventArgs args = new DataForm.AddingNewItemEventArgs();
            this.OnAddingNewItem(args);

            if (!args.Cancel && this.FormViewModel.Items != null && this.FormViewModel.Items.CanAddNew)
            {
                // Saved so that cancelling the new item can return to the record the user was on.
                this.lastItemPosition = this.FormViewModel.Items.CurrentPosition;
                object newItem = null;

                DataForm.InitializingNewItemEventArgs initializinNewItemArgs = new DataForm.InitializingNewItemEventArgs();
                this.OnInitializingNewItem(initializinNewItemArgs);

                // A handler that supplies an object has it inserted; otherwise the collection
                // creates one itself. Setting Cancel only chooses the self-created path and does
                // not stop the add.
                if (!initializinNewItemArgs.Cancel && initializinNewItemArgs.DataItem != null)
                {
                    this.FormViewModel.Items.CommitEdit();
                    newItem = this.FormViewModel.Items.AddNew(initializinNewItemArgs.DataItem);

                    // A supplied item that is the only one in the list is made current explicitly.
                    if (this.FormViewModel.Items.Count == 1)
                    {
                        this.FormViewModel.Items.MoveCurrentToPosition(0);
                    }
                }
                else
                {
                    newItem = this.FormViewModel.Items.AddNew();
                    // The item the collection created is shown directly by setting CurrentItem.
                    this.CurrentItem = newItem;
                }

                // Also sets IsEditing, switches Mode to AddNew and recomputes the flags, which
                // disables navigation until the new item is committed or cancelled.
                this.IsAddingNew = true;

                DataForm.AddedNewItemEventArgs addedNewitemArgs = new DataForm.AddedNewItemEventArgs();
                addedNewitemArgs.NewItem = newItem;
                this.OnAddedNewItem(addedNewitemArgs);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Called when [adding new item].
        /// </summary>
        /// <param name="e">The <see cref="DataForm.AddingNewItemEventArgs"/> instance containing the event data.</param>
        protected virtual void OnAddingNewItem(DataForm.AddingNewItemEventArgs e)
        {
            if (this.addingNewItem != null)
            {
                this.addingNewItem(this, e);
            }
        }

        /// <summary>
        /// Called when [initializing new item].
        /// </summary>
        /// <param name="e">The <see cref="DataForm.InitializingNewItemEventArgs"/> instance containing the event data.</param>
        public virtual void OnInitializingNewItem(DataForm.InitializingNewItemEventArgs e)
        {
            if (this.initializingNewItem != null)
            {
                this.initializingNewItem(this, e);
            }
        }

        /// <summary>
        /// Called when [added new item].
        /// </summary>
        /// <param name="args">The <see cref="DataForm.AddedNewItemEventArgs"/> instance containing the event data.</param>
        protected virtual void OnAddedNewItem(DataForm.AddedNewItemEventArgs args)
        {
            if (this.addedNewItem != null)
            {
                this.addedNewItem(this, args);
            }
        }

        /// <summary>
        /// Validates the item.
        /// </summary>
        /// <returns>Returns a boolean value indicating whether the item has been successfully validated.</returns>
        public bool ValidateItem()
        {
            // Old item-level errors are replaced on each run, while binding errors stay until
            // their bindings clear them. DataRowView items are skipped, and an exception from the
            // validator counts as valid. A ValidatingItem handler that sets Cancel makes the
            // result false. The result is true only when no error of either kind remains, so one
            // open binding error fails it even if the annotations pass.
            List<ErrorInfo> domainErrorsCopy = new List<ErrorInfo>(this.validationErrors.Where(ve => ve.IsItemLevelValidationError));
            this.validationErrors.RemoveItems(domainErrorsCopy);

            List<ValidationResult> validationResults = new List<ValidationResult>();

            if (this.CurrentItem != null && !(this.CurrentItem is DataRowView))
            {
                try
                {
                    // The final true argument makes the validator check every property's
                    // attributes, not only Required.
                    Validator.TryValidateObject(this.CurrentItem, new ValidationContext(this.CurrentItem, null, null), validationResults, true);
                }
                catch
                {
                    // validated data object incorrectly used
                    return true;
                }
            }

            CancelEventArgs args = new CancelEventArgs();
            this.OnValidatingItem(args);
            if (args.Cancel)
            {
                return false;
            }

            this.PopulateValidationErrors(validationResults);

            return !validationErrors.IsNotEmpty();
        }

        /// <summary>
        /// Maps a validation member name to the label of the data field bound to that path, so
        /// summary entries read like the form. Without a matching field with a string label, the
        /// name is returned as given, which may be null for object-level results.
        /// </summary>
        internal string UpdateDisplayMemberName(string validationMemberName)
        {
            DataFormDataField dataField = this.ChildrenOfType<DataFormDataField>().Where(df => df.DataMemberBinding != null && df.DataMemberBinding.Path != null && df.DataMemberBinding.Path.Path == validationMemberName).FirstOrDefault();
            if (dataField != null && dataField.Label is string)
            {
                return (string)dataField.Label;
            }

            return validationMemberName;
        }

        /// <summary>
        /// Every result becomes an item-level error credited to the first member it names.
        /// </summary>
        internal void PopulateValidationErrors(List<ValidationResult> validationResults)
        {
            this.validationErrors.AddRange(validationResults.Select(vr => new ErrorInfo()
            {
                ErrorContent = vr.ErrorMessage,
                SourceFieldDisplayName = this.UpdateDisplayMemberName(vr.MemberNames.FirstOrDefault()),
                IsItemLevelValidationError = true
            }));
        }

        /// <summary>
        /// Called when [validating item].
        /// </summary>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        protected virtual void OnValidatingItem(CancelEventArgs e)
        {
            if (this.validatingItem != null)
            {
                this.validatingItem(this, e);
            }
        }

        /// <summary>
        /// Deletes the item from the <see cref="RadDataForm.ItemsSource"/> property.
        /// </summary>
        /// <returns>Flag if the item has been deleted successfully.</returns>
        public bool DeleteItem()
        {
            // Deleting runs as: check, cancel any tracked changes, raise DeletingItem
            // (cancelable), remove, pick the new current record, raise DeletedItem. When the
            // current position is out of range nothing is removed, yet the method still returns
            // true.
            if (!this.CanDeleteItems)
            { 
                return false;
            }

            if (this.HasChangesToCommit)
            {
                this.CancelEdit();
            }

            CancelEventArgs args = new CancelEventArgs();
            this.OnDeletingItem(args);

            if (args.Cancel)
            {
                return false;
            }

            if (this.FormViewModel.Items.CanRemove && this.FormViewModel.Items.CurrentPosition >= 0 && this.FormViewModel.Items.CurrentPosition < this.FormViewModel.Items.ItemCount)
            {
                int currentPosition = this.FormViewModel.Items.CurrentPosition;
                object deletedItem = this.CurrentItem;
                this.FormViewModel.Items.RemoveAt(this.FormViewModel.Items.CurrentPosition);

                // The next record takes the deleted one's place. With 5 items, deleting position 1
                // leaves 4, and 1 < 3 keeps position 1. Deleting position 3 leaves 4, 3 < 3 fails,
                // and MoveCurrentToLast also gives 3.
                if (currentPosition < this.FormViewModel.Items.ItemCount - 1)
                {
                    this.FormViewModel.Items.MoveCurrentToPosition(currentPosition);
                }
                else
                {
                    this.FormViewModel.Items.MoveCurrentToLast();
                }

                this.OnDeletedItem(new DataForm.ItemDeletedEventArgs(deletedItem));
            }

            // Tracked edits belonged to the removed record, so they are discarded.
            this.EditedProperties.Clear();

            return true;
        }

        /// <summary>
        /// Called when [deleting item].
        /// </summary>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        protected virtual void OnDeletingItem(CancelEventArgs e)
        {
            if (this.deletingItem != null)
            {
                this.deletingItem(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="BeginningEdit" /> event.
        /// </summary>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs" /> instance containing the event data.</param>
        protected virtual void OnBeginningEdit(CancelEventArgs e)
        {
            if (this.beginningEdit != null)
            {
                this.beginningEdit(this, e);
            }
        }

        /// <summary>
        /// Each assignment recomputes Mode and every Can* flag, even when the value does not
        /// change.
        /// </summary>
        internal bool IsEditing
        {
            get
            {
                return this.isEditing;
            }

            set
            {
                this.isEditing = value;
                this.SetMode();
                this.SetAllCanProperties();
            }
        }

        /// <summary>
        /// Setting this also sets IsEditing to the same value, so ending an add also ends editing;
        /// both setters recompute mode and flags.
        /// </summary>
        internal bool IsAddingNew
        {
            get
            {
                return this.isAddingNew;
            }

            set
            {
                this.isAddingNew = value;
                this.IsEditing = this.isAddingNew;
                this.SetMode();
                this.SetAllCanProperties();
            }
        }

        /// <summary>
        /// Puts the <see cref="RadDataForm"/> into edit mode.
        /// </summary>
        /// <returns>Flag if the <see cref="RadDataForm"/> is in edit mode.</returns>
        public bool BeginEdit()
        {
            // Starting an edit runs as: check, raise BeginningEdit, pick the edit template, open
            // the edit on the collection, then read the editing state back from it.
            if (!this.CanBeginEdit)
            {
                return false;
            }

            CancelEventArgs args = new CancelEventArgs();
            this.OnBeginningEdit(args);

            if (args.Cancel)
            {
                if (this.AutoEdit)
                {
                    // With AutoEdit the form must always be editable, so a handler that cancels
                    // the start raises this exception.
                    throw new InvalidOperationException("Cannot cancel BeginEdit when AutoEdit is true");
                }
                else
                {
                    this.IsEditing = false;
                    return false;
                }
            }

            if (this.EditTemplateSelector != null)
            {
                this.EditTemplate = this.EditTemplateSelector.SelectTemplate(this.CurrentItem, null);
            }

            // EditItem is skipped when the collection is already editing this item, so it is not
            // called twice on the same record.
            if (!this.FormViewModel.Items.IsEditingItem || this.FormViewModel.Items.CurrentEditItem != this.CurrentItem)
            {
                this.FormViewModel.Items.EditItem(this.CurrentItem);
            }

            // The flag follows the collection: if the collection did not start editing, IsEditing
            // stays false even though true is returned.
            this.IsEditing = this.FormViewModel.Items.IsEditingItem;
            return true;
        }

        /// <summary>
        /// Called when [editing ending].
        /// </summary>
        /// <param name="e">The <see cref="DataForm.EditEndingEventArgs"/> instance containing the event data.</param>
        protected virtual void OnItemEditEnding(DataForm.EditEndingEventArgs e)
        {
            if (this.editEnding != null)
            {
                this.editEnding(this, e);
            }
        }

        /// <summary>
        /// Called when [item edit ended].
        /// </summary>
        /// <param name="e">The <see cref="DataForm.EditEndedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnItemEditEnded(DataForm.EditEndedEventArgs e)
        {
            this.IsEditing = false;

            if (this.editEnded != null)
            {
                this.editEnded(this, e);
            }
        }

        /// <summary>
        /// Called when [deleted item].
        /// </summary>
        /// <param name="e">The <see cref="DataForm.ItemDeletedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnDeletedItem(DataForm.ItemDeletedEventArgs e)
        {
            if (this.deletedItem != null)
            {
                this.deletedItem(this, e);
            }
        }

        /// <summary>
        /// Commits the changes for the current edit item or a new item.
        /// </summary>
        /// <param name="exitEditMode">Flag if the <see cref="RadDataForm"/> should exit the EditMode.</param>
        /// <returns>Flag if the item has been committed successfully.</returns>
        public bool CommitEdit(bool exitEditMode)
        {
            // Committing runs as: check, validate, raise EditEnding (cancelable), commit the new
            // item or the edit, raise EditEnded, then re-enter edit mode or pick the read-only
            // template.
            if (!this.CanCommitEdit)
            {
                return false;
            }

            if (!this.ValidateItem())
            {
                return false;
            }

            DataForm.EditEndingEventArgs args = new DataForm.EditEndingEventArgs(DataForm.EditAction.Commit);
            this.OnItemEditEnding(args);

            if (args.Cancel)
            {
                return false;
            }

            // A new item is finished with CommitNew; an existing item's edit is closed by the
            // collection's CommitEdit.
            if (this.IsAddingNew)
            {
                this.CommitNew();
            }
            else
            {
                this.FormViewModel.Items.CommitEdit();
            }

            DataForm.EditEndedEventArgs editEndedArgs = new DataForm.EditEndedEventArgs(DataForm.EditAction.Commit);
            // OnItemEditEnded sets IsEditing to false before raising the event.
            this.OnItemEditEnded(editEndedArgs);

            if (!exitEditMode)
            {
                // Staying in edit mode starts a new edit on the same record straight away.
                this.BeginEdit();
            }
            else if (this.ReadOnlyTemplateSelector != null)
            {
                this.ReadOnlyTemplate = this.ReadOnlyTemplateSelector.SelectTemplate(this.CurrentItem, null);
            }

            this.SetMode();

            return true;
        }

        /// <summary>
        /// Commits a new unedited data item.
        /// </summary>
        internal void CommitNew()
        {
            // Clearing IsAddingNew first also clears IsEditing and leaves add mode before the
            // collection finishes the new item.
            if (this.FormViewModel.Items != null)
            {
                this.IsAddingNew = false;
                this.FormViewModel.Items.CommitNew();

                this.SetAllCanProperties();

                // With AutoEdit on, the committed item goes straight back into edit mode.
                if (this.AutoEdit)
                {
                    this.BeginEdit();
                }
            }
        }

        /// <summary>
        /// Commits the edit on the current item or the new item.
        /// </summary>
        /// <returns>Flag if the commit operation has succeeded.</returns>
        public bool CommitEdit()
        {
            // Tracked changes are dropped and a fresh snapshot is taken, so the values now on the
            // item become the baseline for later cancels.
            this.EditedProperties.Clear();

            if (this.CurrentItem is INotifyPropertyChanged)
            {
                this.PopulatePropertiesInitialValues(this.CurrentItem);
            }

            // The form exits edit mode only when AutoEdit is off.
            return this.CommitEdit(!this.AutoEdit);
        }

        /// <summary>
        /// Cancels the current edit pending item or the new item.
        /// </summary>
        /// <returns>Flag if the cancel operation has succeeded.</returns>
        public bool CancelEdit()
        {
            // Cancelling runs as: check, raise EditEnding (cancelable), cancel at collection
            // level, undo on the item itself, drop tracked changes, discard a new item, reset the
            // flags, raise EditEnded and refresh the field bindings.
            if (!this.CanCancelEdit)
            {
                return false;
            }

            DataForm.EditEndingEventArgs args = new DataForm.EditEndingEventArgs(DataForm.EditAction.Cancel);
            this.OnItemEditEnding(args);

            if (args.Cancel)
            {
                return false;
            }

            if (this.FormViewModel.Items != null && this.FormViewModel.Items.CanCancelEdit)
            {
                this.FormViewModel.Items.CancelEdit();
            }

            IEditableObject currentEdiatbleObject = this.CurrentItem as IEditableObject;
            INotifyPropertyChanged currentNotifyPropertyChanged = this.CurrentItem as INotifyPropertyChanged;

            // An IEditableObject item undoes its own changes, so the property snapshot is not used
            // for it.
            if (currentEdiatbleObject != null)
            {
                currentEdiatbleObject.CancelEdit();
                this.IsItemChanged = false;
            }
            else if (currentNotifyPropertyChanged != null && this.IsCurrentEditCancelable())
            {
                // Other items that raise PropertyChanged get their snapshot values written back.
                this.CancelEditCore(currentNotifyPropertyChanged);
            }

            this.EditedProperties.Clear();
            
            if (this.IsAddingNew)
            {
                this.FormViewModel.Items.CancelNew();
                // Returns to the record that was current before the add while that index still
                // exists; if the list was empty before, the saved -1 is restored as well.
                if (this.lastItemPosition < this.FormViewModel.Items.Count)
                {
                    this.FormViewModel.Items.MoveCurrentToPosition(this.lastItemPosition);
                }
            }

            // The order matters: IsAddingNew was checked above, and is cleared only now.
            this.IsEditing = false;
            this.IsAddingNew = false;
            this.OnItemEditEnded(new DataForm.EditEndedEventArgs(DataForm.EditAction.Cancel));

            if (this.autoGeneratedFieldsPresenter != null)
            {
                // Re-reads the item's values into the generated editors, so restored values appear
                // in the UI.
                this.autoGeneratedFieldsPresenter.UpdateDataFieldBinding();
            }

            if (this.AutoEdit)
            {
                this.BeginEdit();
            }

            return true;
        }

        /// <summary>
        /// Writes the snapshot back into each generated property that has a public setter. Every
        /// write raises PropertyChanged, which goes through UpdateEditedProperties. A property
        /// missing from the snapshot throws KeyNotFoundException, which is swallowed together with
        /// setter failures, so that property keeps its value.
        /// </summary>
        internal void CancelEditCore(INotifyPropertyChanged currentNotifyPropertyChanged)
        {
            if (!this.EnablePropertyChangedBasedCancel)
            {
                return;
            }

            foreach (PropertyDescriptor pd in this.GeneratedProperties.Select(pi => pi.Descriptor as PropertyDescriptor))
            {
                if (currentNotifyPropertyChanged.GetType().GetProperty(pd.Name) != null && currentNotifyPropertyChanged.GetType().GetProperty(pd.Name).GetSetMethod() != null)
                {
                    try
                    {
                        currentNotifyPropertyChanged.GetType().GetProperty(pd.Name).SetValue(currentNotifyPropertyChanged, this.InitialPropertyValues[pd.Name], null);
                    }
                    catch 
                    { }
                }
            }
        }

        /// <summary>
        /// Adding takes precedence over editing: while a new item is pending the mode is AddNew
        /// even though IsEditing is also true.
        /// </summary>
        private void SetMode()
        {
            if (this.IsAddingNew)
            {
                this.Mode = RadDataFormMode.AddNew;
                return;
            }

            if (this.IsEditing)
            {
                this.Mode = RadDataFormMode.Edit;
                return;
            }

            this.Mode = RadDataFormMode.ReadOnly;
        }

        /// <summary>
        /// ResetTheme method - Clears current theme and fallbacks to application theme
        /// </summary>
        public void ResetTheme()
        {
            // Resets the default style key so the application theme applies again, as in
            // OnInitialized.
            StyleManager.SetDefaultStyleKey(this, typeof(RadDataForm));
        }

        private CultureInfo cultureInfo;

        internal CultureInfo GetCultureInfo()
        {
            return this.cultureInfo;
        }

        /// <summary>
        /// Initializes the culture info.
        /// </summary>
        private void InitializeCultureInfo()
        {
            // A locally set Language gives the culture through its IETF tag. Otherwise the current
            // culture is used, and Language is set to match so that bindings format values in that
            // culture.
            if (this.ReadLocalValue(FrameworkElement.LanguageProperty) != DependencyProperty.UnsetValue)
            {
                this.cultureInfo = new CultureInfo(this.Language.IetfLanguageTag);
            }
            else
            {
                this.cultureInfo = CultureInfo.CurrentCulture;
                this.Language = System.Windows.Markup.XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.Name);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Releases resources used by the data form.
        /// </summary>
        public void Dispose()
        {
            // GC.SuppressFinalize is called here, after the managed cleanup.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases resources used by the data form.
        /// </summary>
        /// <param name="disposing">Determines whether unmanaged resources will be released.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the managed view model is released, when disposing is true.
            if (disposing)
            {
                this.formViewModel.Dispose();
                this.FormViewModel.Dispose();
            }
        }

        #endregion
    }
}
