using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.Data;
using Telerik.Windows.Controls.Data.PropertyGrid;
using Telerik.Windows.Controls.Data.PropertyGrid.Selection;
using Telerik.Windows.Input.Touch;
using Telerik.Windows;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a control that displays items organized by category and allows
    /// a user to modify them.
    /// </summary>
    [TelerikToolboxCategory("Data")]
    public class RadPropertyGrid : Control, 
                                   IThemable, 
                                   IWeakEventListener<NotifyCollectionChangedEventArgs>,
                                   IWeakEventListener<ItemChangedEventArgs<PropertyDefinition>>
    {
        #region EditMode Dependency Properties

        /// <summary>
        /// Gets or sets the <see cref="EditMode"/> property. 
        /// This dependency property indicates the value of the EditMode property.
        /// </summary>
        public static readonly DependencyProperty EditModeProperty = DependencyProperty.Register(
            "EditMode",
            typeof(PropertyGridEditMode),
            typeof(RadPropertyGrid),
            new PropertyMetadata(PropertyGridEditMode.Default));

        /// <summary>
        /// Gets or sets the PropertyGridField instance that is currently in edit mode.
        /// </summary>
        internal PropertyGridField FieldInEditMode { get; set; }
        
        #endregion

        /// <summary>
        /// Routed Event for the PreparedEditor.
        /// </summary>
        public static readonly RoutedEvent PreparedEditorEvent =
            EventManager.RegisterRoutedEvent("PreparedEditor", RoutingStrategy.Direct, typeof(RadRoutedEventHandler), typeof(RadPropertyGrid));

        /// <summary>
        /// Routed Event for the BeginningEdit Event.
        /// </summary>
        public static readonly RoutedEvent BeginningEditEvent =
            EventManager.RegisterRoutedEvent("BeginningEdit", RoutingStrategy.Direct, typeof(EventHandler<PropertyGridBeginningEditEventArgs>), typeof(RadPropertyGrid));

        /// <summary>
        /// Routed Event for the EditEnded Event.
        /// </summary>
        public static readonly RoutedEvent EditEndedEvent =
            EventManager.RegisterRoutedEvent("EditEnded", RoutingStrategy.Direct, typeof(EventHandler<PropertyGridEditEndedEventArgs>), typeof(RadPropertyGrid));

        /// <summary>
        /// Routed Event for the Validated Event.
        /// </summary>
        public static readonly RoutedEvent ValidatedEvent =
            EventManager.RegisterRoutedEvent("Validated", RoutingStrategy.Direct, typeof(EventHandler<PropertyGridValidatedEventArgs>), typeof(RadPropertyGrid));

        /// <summary>
        /// Routed Event for the Validating Event.
        /// </summary>
        public static readonly RoutedEvent ValidatingEvent =
            EventManager.RegisterRoutedEvent("Validating", RoutingStrategy.Direct, typeof(EventHandler<PropertyGridValidatingEventArgs>), typeof(RadPropertyGrid));

        /// <summary>
        /// Field whose presenter entered edit through BeginEditSafe in Single mode; it is cleared
        /// only after a commit that passes validation, and CommitEditPropertyDefinition falls back
        /// to it when no panel is available to locate the definition's container.
        /// </summary>
        private PropertyGridField currentEditField;

        /// <summary>
        /// Token for the weak CollectionChanged subscription on SelectedPropertyDefinitions; null
        /// means not subscribed, GenerateSubscriptions creates it once per load and
        /// ClearSubscriptions unsubscribes and nulls it so the next Loaded can subscribe again.
        /// </summary>
        private WeakEvent.WeakEventToken<NotifyCollectionChangedEventArgs> selectedDefinitionsChangedToken;

        /// <summary>
        /// One weak ItemChanged token per watched definition collection, the top-level
        /// PropertyDefinitions and each NestedProperties collection at any depth; the keys let the
        /// subscribe methods skip collections already watched, and the unsubscribe methods find the
        /// token to release.
        /// </summary>
        private Dictionary<ObservableItemCollection<PropertyDefinition>, WeakEvent.WeakEventToken<ItemChangedEventArgs<PropertyDefinition>>> itemChangedSubscriptions;
        
        /// <summary>
        /// Gets the collection of the items changed tokens.
        /// </summary>
        private Dictionary<ObservableItemCollection<PropertyDefinition>, WeakEvent.WeakEventToken<ItemChangedEventArgs<PropertyDefinition>>> ItemChangedSubscriptions
        {
            get
            {
                // Created on first access, so this getter never returns null and callers can index
                // into it directly.
                if (this.itemChangedSubscriptions == null)
                {
                    // The identity comparer makes lookups go by reference, so two distinct
                    // collections that would compare equal still get separate tokens and one
                    // cannot shadow the other.
                    this.itemChangedSubscriptions = new Dictionary<ObservableItemCollection<PropertyDefinition>, WeakEvent.WeakEventToken<ItemChangedEventArgs<PropertyDefinition>>>(new IdentityEqualityComparer<object>());
                }

                return this.itemChangedSubscriptions;
            }
        }

        
        /// <summary>
        /// Same scheme as the ItemChanged map, holding the CollectionChanged tokens for the
        /// top-level and every nested definition collection, keyed by reference.
        /// </summary>
        private Dictionary<ObservableItemCollection<PropertyDefinition>, WeakEvent.WeakEventToken<NotifyCollectionChangedEventArgs>> collectionChangedSubscriptions;
        
        /// <summary>
        /// Gets the collection of the collection changed tokens.
        /// </summary>
        private Dictionary<ObservableItemCollection<PropertyDefinition>, WeakEvent.WeakEventToken<NotifyCollectionChangedEventArgs>> CollectionChangedSubscriptions
        {
            get
            {
                // Lazily created like the ItemChanged map, so callers never see null.
                if (this.collectionChangedSubscriptions == null)
                {
                    this.collectionChangedSubscriptions = new Dictionary<ObservableItemCollection<PropertyDefinition>, WeakEvent.WeakEventToken<NotifyCollectionChangedEventArgs>>(new IdentityEqualityComparer<object>());
                }

                return this.collectionChangedSubscriptions;
            }
        }

        /// <summary>
        /// Binds the command at class level, so the handlers receive the grid instance as sender
        /// for every RadPropertyGrid, without a per-instance CommandBindings entry.
        /// </summary>
        static void RegisterCommand(ICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            CommandManager.RegisterClassCommandBinding(typeof(RadPropertyGrid), new CommandBinding(command, executed, canExecute));
        }

        /// <summary>
        /// Pairs each RadPropertyGridCommands command with its executed and can-execute handler;
        /// each handler below only casts the sender and forwards to the grid's CommandProvider when
        /// that provider is a PropertyGridCommandProvider.
        /// </summary>
        internal static void RegisterCommands()
        {
            RegisterCommand(RadPropertyGridCommands.Group, OnGroup, CanGroupExecute);
            RegisterCommand(RadPropertyGridCommands.MovePageDown, OnMovePageDown, CanMovePageDownExecute);
            RegisterCommand(RadPropertyGridCommands.MovePageUp, OnMovePageUp, CanMovePageUpExecute);
            RegisterCommand(RadPropertyGridCommands.MoveToFirst, OnMoveToFirst, CanMoveToFirstExecute);
            RegisterCommand(RadPropertyGridCommands.MoveToLast, OnMoveToLast, CanMoveToLastExecute);
            RegisterCommand(RadPropertyGridCommands.MoveToNext, OnMoveToNext, CanMoveToNextExecute);
            RegisterCommand(RadPropertyGridCommands.MoveToPrevious, OnMoveToPrevious, CanMoveToPreviousExecute);
            RegisterCommand(RadPropertyGridCommands.Search, OnSearch, CanSearchExecute);
            RegisterCommand(RadPropertyGridCommands.Sort, OnSort, CanSortExecute);
            RegisterCommand(RadPropertyGridCommands.ExpandCurrentField, OnExpandCurrentField, CanExpandCurrentField);
        }

        /// <summary>
        /// Executes grouping through the provider; if CommandProvider has been replaced by another
        /// ICommandProvider type, the command runs without effect.
        /// </summary>
        static void OnGroup(object sender, ExecutedRoutedEventArgs e)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;
            if (pg != null && pg.CommandProvider is PropertyGridCommandProvider)
            {
                (pg.CommandProvider as PropertyGridCommandProvider).Group();
            }
        }

        /// <summary>
        /// When the provider is not a PropertyGridCommandProvider, CanExecute stays at its default
        /// of false, so the command shows as disabled rather than doing nothing silently.
        /// </summary>
        static void CanGroupExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;
            if (pg != null && pg.CommandProvider is PropertyGridCommandProvider)
            {
                e.CanExecute = (pg.CommandProvider as PropertyGridCommandProvider).CanGroup();
            }
        }

        /// <summary>
        /// Forwards page-down movement of the current field to the provider; the provider decides
        /// how far a page is.
        /// </summary>
        static void OnMovePageDown(object sender, ExecutedRoutedEventArgs e)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;
            if (pg != null && pg.CommandProvider is PropertyGridCommandProvider)
            {
                (pg.CommandProvider as PropertyGridCommandProvider).MovePageDown();
            }
        }

        /// <summary>
        /// Enables page-down only as the provider allows; with a foreign provider type the command
        /// stays disabled.
        /// </summary>
        static void CanMovePageDownExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;
            if (pg != null && pg.CommandProvider is PropertyGridCommandProvider)
            {
                e.CanExecute = (pg.CommandProvider as PropertyGridCommandProvider).CanMovePageDown();
            }
        }

        /// <summary>
        /// Forwards page-up movement of the current field to the provider.
        /// </summary>
        static void OnMovePageUp(object sender, ExecutedRoutedEventArgs e)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;
            if (pg != null && pg.CommandProvider is PropertyGridCommandProvider)
            {
                (pg.CommandProvider as PropertyGridCommandProvider).MovePageUp();
            }
        }

        /// <summary>
        /// Enables page-up only as the provider's CanMovePageUp allows.
        /// </summary>
        static void CanMovePageUpExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;
            if (pg != null && pg.CommandProvider is PropertyGridCommandProvider)
            {
                e.CanExecute = (pg.CommandProvider as PropertyGridCommandProvider).CanMovePageUp();
            }
        }

        /// <summary>
        /// Forwards a jump to the first field to the provider.
        /// </summary>
        static void OnMoveToFirst(object sender, ExecutedRoutedEventArgs e)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;
            if (pg != null && pg.CommandProvider is PropertyGridCommandProvider)
            {
                (pg.CommandProvider as PropertyGridCommandProvider).MoveToFirst();
            }
        }

        /// <summary>
        /// Enables the move-to-first command only when the provider reports it can move there.
        /// </summary>
        static void CanMoveToFirstExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;
            if (pg != null && pg.CommandProvider is PropertyGridCommandProvider)
            {
                e.CanExecute = (pg.CommandProvider as PropertyGridCommandProvider).CanMoveToFirst();
            }
        }

        /// <summary>
        /// Forwards a jump to the last field to the provider.
        /// </summary>
        static void OnMoveToLast(object sender, ExecutedRoutedEventArgs e)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;
            if (pg != null && pg.CommandProvider is PropertyGridCommandProvider)
            {
                (pg.CommandProvider as PropertyGridCommandProvider).MoveToLast();
            }
        }

        /// <summary>
        /// Enables the move-to-last command only when the provider reports it can move there.
        /// </summary>
        static void CanMoveToLastExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;
            if (pg != null && pg.CommandProvider is PropertyGridCommandProvider)
            {
                e.CanExecute = (pg.CommandProvider as PropertyGridCommandProvider).CanMoveToLast();
            }
        }

        /// <summary>
        /// Forwards a move to the next field to the provider.
        /// </summary>
        static void OnMoveToNext(object sender, ExecutedRoutedEventArgs e)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;
            if (pg != null && pg.CommandProvider is PropertyGridCommandProvider)
            {
                (pg.CommandProvider as PropertyGridCommandProvider).MoveToNext();
            }
        }

        /// <summary>
        /// Enables move-to-next according to the provider's CanMoveToNext.
        /// </summary>
        static void CanMoveToNextExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;
            if (pg != null && pg.CommandProvider is PropertyGridCommandProvider)
            {
                e.CanExecute = (pg.CommandProvider as PropertyGridCommandProvider).CanMoveToNext();
            }
        }

        /// <summary>
        /// Forwards a move to the previous field to the provider.
        /// </summary>
        static void OnMoveToPrevious(object sender, ExecutedRoutedEventArgs e)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;
            if (pg != null && pg.CommandProvider is PropertyGridCommandProvider)
            {
                (pg.CommandProvider as PropertyGridCommandProvider).MoveToPrevious();
            }
        }

        /// <summary>
        /// Enables move-to-previous according to the provider's CanMoveToPrevious.
        /// </summary>
        static void CanMoveToPreviousExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;
            if (pg != null && pg.CommandProvider is PropertyGridCommandProvider)
            {
                e.CanExecute = (pg.CommandProvider as PropertyGridCommandProvider).CanMoveToPrevious();
            }
        }

        /// <summary>
        /// The command parameter is the search text: null becomes an empty string and any other
        /// object is passed through its ToString, so a non-string parameter searches by its text
        /// form.
        /// </summary>
        static void OnSearch(object sender, ExecutedRoutedEventArgs e)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;
            if (pg != null && pg.CommandProvider is PropertyGridCommandProvider)
            {
                (pg.CommandProvider as PropertyGridCommandProvider).Search(e.Parameter != null ? e.Parameter.ToString() : string.Empty);
            }
        }

        /// <summary>
        /// Enables search according to the provider's CanSearch.
        /// </summary>
        static void CanSearchExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;
            if (pg != null && pg.CommandProvider is PropertyGridCommandProvider)
            {
                e.CanExecute = (pg.CommandProvider as PropertyGridCommandProvider).CanSearch();
            }
        }

        /// <summary>
        /// Forwards the sort command to the provider, which switches the grid out of grouped
        /// display.
        /// </summary>
        static void OnSort(object sender, ExecutedRoutedEventArgs e)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;
            if (pg != null && pg.CommandProvider is PropertyGridCommandProvider)
            {
                (pg.CommandProvider as PropertyGridCommandProvider).Sort();
            }
        }

        /// <summary>
        /// Enables sort according to the provider's CanSort.
        /// </summary>
        static void CanSortExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;
            if (pg != null && pg.CommandProvider is PropertyGridCommandProvider)
            {
                e.CanExecute = (pg.CommandProvider as PropertyGridCommandProvider).CanSort();
            }
        }

        /// <summary>
        /// Forwards expansion of the current field's nested properties to the provider.
        /// </summary>
        static void OnExpandCurrentField(object sender, ExecutedRoutedEventArgs e)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;
            if (pg != null && pg.CommandProvider is PropertyGridCommandProvider)
            {
                (pg.CommandProvider as PropertyGridCommandProvider).ExpandCurrentField();
            }
        }

        /// <summary>
        /// Enables expansion only when the provider reports that the current field can be expanded.
        /// </summary>
        static void CanExpandCurrentField(object sender, CanExecuteRoutedEventArgs e)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;
            if (pg != null && pg.CommandProvider is PropertyGridCommandProvider)
            {
                e.CanExecute = (pg.CommandProvider as PropertyGridCommandProvider).CanExpandCurrentField();
            }
        }

        /// <summary>
        /// Definition held while an invalid value is pending; BeginEdit reads it after its commit
        /// attempt and scrolls it back into view if it lies outside the viewport.
        /// </summary>
        internal PropertyDefinition PendingInvalidPropertyDefinition { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="PropertyGridEditMode"/> property.
        /// Indicates how the PropertyGrid will handle Edit operations.
        /// IMPORTANT: <see cref="PropertyGridEditMode.Single"/> is compatible 
        /// only with <see cref="RenderMode.Flat"/>
        /// </summary>
        public PropertyGridEditMode EditMode
        {
            get { return (PropertyGridEditMode)this.GetValue(EditModeProperty); }
            set { this.SetValue(EditModeProperty, value); }
        }

        /// <summary>
        /// Always throws; the message states the rule the control keeps, that Single edit mode
        /// requires Flat rendering.
        /// </summary>
        internal void SetInvalidEditMode()
        {
            throw new InvalidOperationException("Single EditMode is supported only when RenderMode is set to 'Flat'");
        }
        
        /// <summary>
        /// Locates the realized PropertyGridField for a definition and picks one of three paths: no
        /// panel or generator calls failedCallback at once; a realized field calls finishedCallback
        /// synchronously; otherwise ScrollIntoViewAsync scrolls first and calls finishedCallback
        /// later. That last path throws in Hierarchical render mode and runs no callback if no
        /// container is generated.
        /// </summary>
        private void EnsureFieldForEditOperation(PropertyDefinition propertyDefinition, Action<PropertyGridField> finishedCallback, Action<PropertyDefinition> failedCallback)
        {
            if (this.Panel == null || this.Panel.ItemContainerGenerator == null)
            {
                failedCallback(propertyDefinition);
                return;
            }

            PropertyGridField field = null;
            // GetItemContainerGeneratorForPanel returns the generator that owns this panel's
            // containers; ContainerFromItem gives null when the definition has no realized
            // container, for example when virtualization has not generated it.
            DependencyObject container = this.Panel.ItemContainerGenerator.GetItemContainerGeneratorForPanel(this.Panel).ContainerFromItem(propertyDefinition);
            if (container != null)
            {
                // The container wraps the field, so the first PropertyGridField among its
                // descendants is taken.
                field = container.ChildrenOfType<PropertyGridField>().FirstOrDefault();
            }

            if (field == null)
            {
                this.ScrollIntoViewAsync(propertyDefinition, finishedCallback);
            }
            else
            {
                finishedCallback(field);
            }
        }

        /// <summary>
        /// Begins editing the selected property.
        /// </summary>
        public void BeginEdit()
        {
            // CurrentPropertyDefinition follows SelectedPropertyDefinition; with nothing current,
            // no edit starts.
            if (CurrentPropertyDefinition != null)
            {
                this.BeginEdit(CurrentPropertyDefinition);
            }
        }

        /// <summary>
        /// Begins editing the specified property.
        /// </summary>
        /// <param name="propertyDefinition">The property for which the edit would be started.</param>
        public void BeginEdit(PropertyDefinition propertyDefinition)
        {
            // An edit already open on a different definition must be committed before another one
            // can start.
            if (this.CurrentEditDefinition != null)
            {
                if (this.CurrentEditDefinition == propertyDefinition)
                {
                    // Asking to edit the definition already in edit keeps its editor and typed
                    // value as they are.
                    return;
                }

                // A commit clears CurrentEditDefinition only when validation passes in
                // CommitEditSafe, so a still-set value after this call means the old edit stayed
                // open.
                this.CommitEdit();

                if (PendingInvalidPropertyDefinition != null)
                {
                    // Brings the definition with the pending invalid value back into view so the
                    // user sees why editing cannot move on.
                    this.ScrollIntoViewIfNeed(this.PendingInvalidPropertyDefinition);
                }

                // The previous edit is still open, usually because validation failed, so the new
                // edit is refused.
                if (this.CurrentEditDefinition != null)
                {
                    return;
                }
            }

            // BeginEditSafe runs with the realized field; when no panel exists,
            // BeginEditPropertyDefinition works on the definition alone.
            this.EnsureFieldForEditOperation(propertyDefinition, this.BeginEditSafe, this.BeginEditPropertyDefinition);
        }

        /// <summary>
        /// Definition whose edit is open; the public CommitEdit and CancelEdit overloads act only
        /// while it is set, and cancel or a validated commit reset it to null.
        /// </summary>
        internal PropertyDefinition CurrentEditDefinition { get; set; }

        /// <summary>
        /// Single mode with a content presenter follows this order: CanBeginEdit check, remember
        /// the field, raise BeginningEdit (a handler may cancel), start the presenter's edit, then
        /// raise PreparedEditor. Default mode has no edit state and only moves focus into the
        /// field's content.
        /// </summary>
        private void BeginEditSafe(PropertyGridField field)
        {
            PropertyGridFieldContentPresenter presenter = field.Content as PropertyGridFieldContentPresenter;
            // In Single mode, content other than a PropertyGridFieldContentPresenter leaves
            // nothing to start, so the call ends without effect.
            if (this.EditMode == PropertyGridEditMode.Single && presenter != null)
            {
                if (!presenter.CanBeginEdit())
                {
                    return;
                }

                this.currentEditField = field;
                PropertyGridBeginningEditEventArgs beginningEditArgs = new PropertyGridBeginningEditEventArgs()
                {
                    RoutedEvent = BeginningEditEvent,
                    Field = field,
                };

                this.OnBeginningEdit(beginningEditArgs);

                // A handler set Cancel on the shared args, so the presenter is never put in edit
                // and PreparedEditor is not raised.
                if (beginningEditArgs.Cancel)
                {
                    return;
                }
                
                presenter.BeginEdit();
                
                // Raised after presenter.BeginEdit so handlers can reach the editor that has just
                // been prepared.
                this.OnPreparedEditor();
            }
            else if (this.EditMode == PropertyGridEditMode.Default)
            {
                // Default mode gives the field's content focus so that its own editor takes input
                // directly.
                FrameworkElement container = field.Content as FrameworkElement;
                if (container != null)
                {
                    container.Focus();
                }
            }
        }

        /// <summary>
        /// Fallback used when no panel exists: in Single mode it raises BeginningEdit with no Field
        /// set, so handlers must not rely on Field, then asks the definition itself to begin
        /// editing; in Default mode it does nothing.
        /// </summary>
        private void BeginEditPropertyDefinition(PropertyDefinition proeprtyDefinition)
        {
            if (this.EditMode == PropertyGridEditMode.Single)
            {
                PropertyGridBeginningEditEventArgs beginningEditArgs = new PropertyGridBeginningEditEventArgs()
                {
                    RoutedEvent = BeginningEditEvent,
                };

                this.OnBeginningEdit(beginningEditArgs);

                if (beginningEditArgs.Cancel)
                {
                    return;
                }

                proeprtyDefinition.BeginEdit();
            }
        }
        
        /// <summary>
        /// Cancels currently pending edit operation.
        /// </summary>
        public void CancelEdit()
        {
            // Cancels only while an edit is open; otherwise this is a no-op.
            if (this.CurrentEditDefinition != null)
            {
                this.CancelEdit(CurrentEditDefinition);
            }          
        }

        /// <summary>
        /// Unlike the public CommitEdit overload, it does not check that the definition is the one
        /// currently in edit.
        /// </summary>
        internal void CancelEdit(PropertyDefinition propertyDefinition)
        {
            this.EnsureFieldForEditOperation(propertyDefinition, this.CancelEditSafe, this.CancelEditPropertyDefinition);                       
        }

        /// <summary>
        /// Fallback when no panel exists: it clears the edit state, then in Single mode reverts the
        /// definition and raises EditEnded with OldValue in both value slots, since the value has
        /// been restored; Default mode throws.
        /// </summary>
        private void CancelEditPropertyDefinition(PropertyDefinition propertyDefiniiton)
        {
            this.CurrentEditDefinition = null;

            if (this.EditMode == PropertyGridEditMode.Single)
            {
                propertyDefiniiton.CancelEdit();

                this.OnEditEnded(new PropertyGridEditEndedEventArgs(PropertyGridEditEndedAction.Cancel)
                {
                    RoutedEvent = EditEndedEvent,
                    OldValue = propertyDefiniiton.OldValue,
                    NewValue = propertyDefiniiton.OldValue
                });
            }
            else if (this.EditMode == PropertyGridEditMode.Default)
            {
                throw new ArgumentException("CancelEdit mechanism is designed tow work only in Single EditMode");
            }
        }

        /// <summary>
        /// CurrentEditDefinition is cleared before the mode check, so it is cleared on every path,
        /// including the Default-mode path that throws.
        /// </summary>
        private void CancelEditSafe(PropertyGridField field)
        {
            this.CurrentEditDefinition = null;
            PropertyGridFieldContentPresenter presenter = field.Content as PropertyGridFieldContentPresenter;
            if (this.EditMode == PropertyGridEditMode.Single && presenter != null)
            {
                // The presenter returns the restored value, which is reported as both old and new
                // because nothing was changed.
                object oldValue = presenter.CancelEdit();
                this.OnEditEnded(new PropertyGridEditEndedEventArgs(PropertyGridEditEndedAction.Cancel)
                {
                    RoutedEvent = EditEndedEvent,
                    NewValue = oldValue,
                    OldValue = oldValue
                });
            }
            else if (this.EditMode == PropertyGridEditMode.Default)
            {
                throw new ArgumentException("CancelEdit mechanism is designed tow work only in Single EditMode");
            }
        }

        /// <summary>
        /// Commits current pending edit operation.
        /// </summary>
        public void CommitEdit()
        {
            // Commits only while an edit is open; otherwise this is a no-op.
            if (this.CurrentEditDefinition != null)
            {
                this.CommitEdit(CurrentEditDefinition);
            }
        }

        /// <summary>
        /// Commits the edit operation on the provided <see cref="PropertyDefinition"/>.
        /// </summary>
        /// <param name="propertyDefinition">The property for which the edit would be finished.</param>
        public void CommitEdit(PropertyDefinition propertyDefinition)
        {          
            // Only the definition currently in edit can be committed; null or any other definition
            // is ignored.
            if (propertyDefinition != null && propertyDefinition.Equals(CurrentEditDefinition))
            {
                this.EnsureFieldForEditOperation(propertyDefinition, this.CommitEditSafe, this.CommitEditPropertyDefinition);
            }
        }

        /// <summary>
        /// Fallback when no panel exists: in Single mode the field remembered by BeginEditSafe is
        /// committed instead; in Default mode, or with no remembered field, nothing happens.
        /// </summary>
        private void CommitEditPropertyDefinition(PropertyDefinition propertyDefinition)
        {
            if (this.EditMode == PropertyGridEditMode.Single && this.currentEditField != null)
            {
               this.CommitEditSafe(this.currentEditField);
            }
        }

        /// <summary>
        /// Validating is raised before presenter.Validate so handlers can mark the value invalid,
        /// and Validated carries the presenter's results. The value is committed only when both
        /// gates pass; otherwise the edit stays open with CurrentEditDefinition unchanged, which is
        /// the state BeginEdit and the Tab/Enter handling check for.
        /// </summary>
        private void CommitEditSafe(PropertyGridField field)
        {
            PropertyGridFieldContentPresenter presenter = field.Content as PropertyGridFieldContentPresenter;
            if (this.EditMode == PropertyGridEditMode.Single && presenter != null)
            {
                PropertyGridValidatingEventArgs validatingArgs = new PropertyGridValidatingEventArgs(field)
                {
                    RoutedEvent = ValidatingEvent
                };

                this.OnValidating(validatingArgs);

                IEnumerable<ValidationResult> validationResults = presenter.Validate();

                PropertyGridValidatedEventArgs validatedArgs = new PropertyGridValidatedEventArgs(field, validationResults)
                {
                    RoutedEvent = ValidatedEvent
                };

                this.OnValidated(validatedArgs);

                // Both gates must pass: a handler leaving IsValid false, or even one validation
                // result, keeps the edit open; for example one required-field error means no
                // commit and no EditEnded.
                if (validatingArgs.IsValid && validatedArgs.ValidationResults.Count() == 0)
                {
                    // The edit state is cleared before EditEnded is raised, so handlers already
                    // see no edit in progress and may start a new one.
                    object newValue = presenter.CommitEdit();
                    this.CurrentEditDefinition = null;
                    this.currentEditField = null;
                    this.OnEditEnded(new PropertyGridEditEndedEventArgs(PropertyGridEditEndedAction.Commit)
                    {
                        RoutedEvent = EditEndedEvent,
                        NewValue = newValue,
                        OldValue = presenter.PropertyDefinition.OldValue
                    });
                }
            }
            else if (this.EditMode == PropertyGridEditMode.Default)
            {
                // Commit in Default mode is rejected with an ArgumentException; that mode relies
                // on the editors' own bindings.
                throw new ArgumentException("CommitEdit mechanism is designed tow work only in Single EditMode");
            }
        }

        #region Events

        /// <summary>
        /// Occurs when the property editor has been prepared for editing
        /// </summary>
        public event EventHandler PreparedEditor
        {
            add
            {
                // Stored through the routed-event system under PreparedEditorEvent, so handlers
                // attached in XAML and in code share one list.
                this.AddHandler(PreparedEditorEvent, value);
            }
            remove
            {
                this.RemoveHandler(PreparedEditorEvent, value);
            }
        }

        /// <summary>Raises the <see cref="E:PreparedEditor" /> event.</summary>
        protected virtual void OnPreparedEditor()
        {
            // Uses Direct routing, so only handlers attached to this grid receive it.
            this.RaiseEvent(new RadRoutedEventArgs() { RoutedEvent = PreparedEditorEvent });
        }

        /// <summary>
        /// Occurs when the property has begun it's edit operation
        /// </summary>
        public event EventHandler<PropertyGridBeginningEditEventArgs> BeginningEdit
        {
            add
            {
                this.AddHandler(BeginningEditEvent, value);
            }
            remove
            {
                this.RemoveHandler(BeginningEditEvent, value);
            }
        }

        /// <summary>Raises the <see cref="E:BeginningEdit" /> event.</summary>
        /// <param name="args">The <see cref="T:System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        protected virtual void OnBeginningEdit(PropertyGridBeginningEditEventArgs args)
        {
            // Raised on the caller's own args instance so the caller can read Cancel once the
            // handlers return.
            this.RaiseEvent(args);
        }

        /// <summary>
        /// Occurs when the edit operation has ended.
        /// </summary>
        public event EventHandler<PropertyGridEditEndedEventArgs> EditEnded
        {
            add
            {
                this.AddHandler(EditEndedEvent, value);
            }
            remove
            {
                this.RemoveHandler(EditEndedEvent, value);
            }
        }

        /// <summary>Raises the <see cref="E:EditEnded" /> event.</summary>
        /// <param name="args">The <see cref="T:System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        protected virtual void OnEditEnded(PropertyGridEditEndedEventArgs args)
        {
            // Raised after commit or cancel with the old and new values filled in by the caller.
            this.RaiseEvent(args);
        }

        /// <summary>
        /// Occurs when the end edit operation validation finishes.
        /// </summary>
        public event EventHandler<PropertyGridValidatedEventArgs> Validated
        {
            add
            {
                this.AddHandler(ValidatedEvent, value);
            }
            remove
            {
                this.RemoveHandler(ValidatedEvent, value);
            }
        }

        /// <summary>Raises the <see cref="E:Validated" /> event.</summary>
        /// <param name="args">The <see cref="T:System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        protected virtual void OnValidated(PropertyGridValidatedEventArgs args)
        {            
            // CommitEditSafe reads ValidationResults from these args after this returns, so
            // handlers decide the outcome through them.
            this.RaiseEvent(args);
        }

        /// <summary>
        /// Occurs when the end edit operation validation begins.
        /// </summary>
        public event EventHandler<PropertyGridValidatingEventArgs> Validating
        {
            add
            {
                this.AddHandler(ValidatingEvent, value);
            }
            remove
            {
                this.RemoveHandler(ValidatingEvent, value);
            }
        }

        /// <summary>Raises the <see cref="E:Validating" /> event.</summary>
        /// <param name="args">The <see cref="T:System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        protected virtual void OnValidating(PropertyGridValidatingEventArgs args)
        {           
            // CommitEditSafe reads IsValid from these args after this returns; setting it to false
            // blocks the commit.
            this.RaiseEvent(args);
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="RadPropertyGrid"/> class.
        /// </summary>
        public RadPropertyGrid()
        {
            // Runs the library's license verification for this instance before any other setup.
            TelerikLicense.Verify(this);

            // Assigning the provider fires OnCommandProviderPropertyChanged, which links the
            // provider back to this grid and registers its command bindings.
            this.CommandProvider = new PropertyGridCommandProvider(this);

            // Starts as an empty list so readers of ExpandedFields never meet null before anything
            // has been expanded.
            this.expandedFields = new List<ItemPropertyInfo>();
            // Passing true also delivers key presses already handled by child editors, so Tab,
            // Enter and Escape typed inside an editor still reach HandleNavigation.
            AddHandler(KeyDownEvent, new KeyEventHandler(OnKeyDown), true);
            // Also registered for handled events, so clicks consumed by an editor still update the
            // selection.
            AddHandler(Control.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown), true);           
            // Subscriptions follow the visual-tree lifetime: made on each Loaded and dropped on
            // each Unloaded, so a grid that is unloaded and reloaded is subscribed again.
            this.Loaded += this.OnLoaded;
            this.Unloaded += this.OnUnloaded;
        }
        
        /// <summary>
        /// Rebuilds the weak subscriptions on every load, and registers touch support only if no
        /// touchable element is attached yet, so repeated loads do not register touch twice.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.GenerateSubscriptions();

            if (TouchManager.GetTouchableElement(this) == null)
            {
                PropertyGridTouchableElement.RegisterTouch(this);
            }
        }

        /// <summary>
        /// Subscribes once to SelectedPropertyDefinitions; reading that property for the first time
        /// also seeds it from definitions already flagged IsSelected. It then subscribes the
        /// definition collection and every nested collection.
        /// </summary>
        private void GenerateSubscriptions()
        {
            if (this.selectedDefinitionsChangedToken == null)
            {
                this.selectedDefinitionsChangedToken = WeakEvent.Subscribe<ObservableCollection<PropertyDefinition>, NotifyCollectionChangedEventArgs>(
                    "CollectionChanged", this.SelectedPropertyDefinitions, this);
            }

            if (this.PropertyDefinitions != null)
            {
                this.SubscribeToEvents(this.PropertyDefinitions);
            }
        }

        /// <summary>
        /// The ContainsKey guards make repeated Loaded calls cost nothing extra: each collection
        /// holds at most one ItemChanged and one CollectionChanged token. The loop then walks every
        /// definition so nested collections at any depth are watched too.
        /// </summary>
        private void SubscribeToEvents(PropertyDefinitionCollection propertyDefinitions)
        {
            if (this.ItemChangedSubscriptions != null && !this.ItemChangedSubscriptions.ContainsKey(propertyDefinitions))
            {
                // The token is kept so ClearSubscriptions can end the subscription later; events
                // arrive through ReceiveWeakEvent on this grid.
                WeakEvent.WeakEventToken<ItemChangedEventArgs<PropertyDefinition>> itemChangedSubscription = WeakEvent.Subscribe<ObservableItemCollection<PropertyDefinition>, ItemChangedEventArgs<PropertyDefinition>>(
                    "ItemChanged", propertyDefinitions, this);
                this.ItemChangedSubscriptions.Add(propertyDefinitions, itemChangedSubscription);
            }

            if (this.CollectionChangedSubscriptions != null && !this.CollectionChangedSubscriptions.ContainsKey(propertyDefinitions))
            {
                var collectionChangedSubscriptions = WeakEvent.Subscribe<ObservableCollection<PropertyDefinition>, NotifyCollectionChangedEventArgs>(
                    "CollectionChanged", propertyDefinitions, this);
                this.CollectionChangedSubscriptions.Add(propertyDefinitions, collectionChangedSubscriptions);
            }

            foreach (PropertyDefinition item in propertyDefinitions)
            {
                this.SubscribeToNestedPropertiesItemChangedEvent(item);
                this.SubscribeToNestedPropertiesCollectionChangedEvent(item);
            }
        }

        /// <summary>
        /// Depth-first walk: every definition's NestedProperties collection is subscribed even when
        /// empty, so nested definitions added later are still noticed. For example A holding B
        /// holding C subscribes A's, B's and C's nested collections.
        /// </summary>
        private void SubscribeToNestedPropertiesItemChangedEvent(PropertyDefinition propertyDefinition)
        {
            if (this.ItemChangedSubscriptions != null && !this.ItemChangedSubscriptions.ContainsKey(propertyDefinition.NestedProperties))
            {
                WeakEvent.WeakEventToken<ItemChangedEventArgs<PropertyDefinition>> itemChangedSubscription = WeakEvent.Subscribe<ObservableItemCollection<PropertyDefinition>, ItemChangedEventArgs<PropertyDefinition>>(
                    "ItemChanged", propertyDefinition.NestedProperties, this);
                this.ItemChangedSubscriptions.Add(propertyDefinition.NestedProperties, itemChangedSubscription);
            }

            foreach (PropertyDefinition nestedProperty in propertyDefinition.NestedProperties)
            {
                this.SubscribeToNestedPropertiesItemChangedEvent(nestedProperty);
            }
        }

        /// <summary>
        /// Same depth-first walk as the ItemChanged case, so Add, Remove and Reset at any nesting
        /// level reach OnPropertyDefinitionsCollectionChanged.
        /// </summary>
        private void SubscribeToNestedPropertiesCollectionChangedEvent(PropertyDefinition propertyDefinition)
        {
            if (this.CollectionChangedSubscriptions != null && !this.CollectionChangedSubscriptions.ContainsKey(propertyDefinition.NestedProperties))
            {
                WeakEvent.WeakEventToken<NotifyCollectionChangedEventArgs> collectionChangedSubscriptions = WeakEvent.Subscribe<ObservableItemCollection<PropertyDefinition>, NotifyCollectionChangedEventArgs>(
                    "CollectionChanged", propertyDefinition.NestedProperties, this);
                this.CollectionChangedSubscriptions.Add(propertyDefinition.NestedProperties, collectionChangedSubscriptions);
            }

            foreach (PropertyDefinition nestedProperty in propertyDefinition.NestedProperties)
            {
                this.SubscribeToNestedPropertiesCollectionChangedEvent(nestedProperty);
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Dropping the subscriptions here pairs with GenerateSubscriptions in OnLoaded.
            this.ClearSubscriptions();
        }

        /// <summary>
        /// Ends the selection subscription, then the tokens of the top-level collection, then,
        /// recursively, those of the nested collections reachable from the current definitions.
        /// Each token is removed from its map so the next Loaded subscribes afresh.
        /// </summary>
        private void ClearSubscriptions()
        {
            if (this.selectedDefinitionsChangedToken != null)
            {
                this.selectedDefinitionsChangedToken.Unsubscribe();
                this.selectedDefinitionsChangedToken = null;
            }

            if (this.ItemChangedSubscriptions != null)
            {
                WeakEvent.WeakEventToken<ItemChangedEventArgs<PropertyDefinition>> handler = null;
                // TryGetValue plus a non-null token check means a collection that was never
                // subscribed is skipped without error.
                if (this.ItemChangedSubscriptions.TryGetValue(this.PropertyDefinitions, out handler) && handler != null)
                {
                    handler.Unsubscribe();
                    this.ItemChangedSubscriptions.Remove(this.PropertyDefinitions);
                }
            }

            if (this.CollectionChangedSubscriptions != null)
            {
                WeakEvent.WeakEventToken<NotifyCollectionChangedEventArgs> handler = null;
                if (this.CollectionChangedSubscriptions.TryGetValue(this.PropertyDefinitions, out handler) && handler != null)
                {
                    handler.Unsubscribe();
                    this.CollectionChangedSubscriptions.Remove(this.PropertyDefinitions);
                }
            }

            // Only nested collections reachable from the current definitions are visited; a
            // removed definition is unsubscribed when it is removed, in
            // OnPropertyDefinitionsCollectionChanged.
            foreach (PropertyDefinition item in this.PropertyDefinitions)
            {
                this.UnsubscribeFromNestedPropertiesItemsChanged(item);
                this.UnsubscribeFromNestedPropertiesCollectionChanged(item);
            }
        }

        /// <summary>
        /// Mirror of the subscribe walk: it releases this definition's nested token if one exists
        /// and always recurses into the children, since a child may hold a token even when its
        /// parent level has none.
        /// </summary>
        private void UnsubscribeFromNestedPropertiesItemsChanged(PropertyDefinition propertyDefinition)
        {
            if (this.ItemChangedSubscriptions != null)
            {
                WeakEvent.WeakEventToken<ItemChangedEventArgs<PropertyDefinition>> handler = null;
                if (this.ItemChangedSubscriptions.TryGetValue(propertyDefinition.NestedProperties, out handler) && handler != null)
                {
                    handler.Unsubscribe();
                    this.ItemChangedSubscriptions.Remove(propertyDefinition.NestedProperties);
                }

                foreach (PropertyDefinition nestedProperty in propertyDefinition.NestedProperties)
                {
                    this.UnsubscribeFromNestedPropertiesItemsChanged(nestedProperty);
                }
            }
        }

        /// <summary>
        /// Mirror of SubscribeToNestedPropertiesCollectionChangedEvent, releasing CollectionChanged
        /// tokens depth-first.
        /// </summary>
        private void UnsubscribeFromNestedPropertiesCollectionChanged(PropertyDefinition propertyDefinition)
        {
            if (this.CollectionChangedSubscriptions != null)
            {
                WeakEvent.WeakEventToken<NotifyCollectionChangedEventArgs> handler = null;
                if (this.CollectionChangedSubscriptions.TryGetValue(propertyDefinition.NestedProperties, out handler) && handler != null)
                {
                    handler.Unsubscribe();
                    this.CollectionChangedSubscriptions.Remove(propertyDefinition.NestedProperties);
                }

                foreach (PropertyDefinition nestedProperty in propertyDefinition.NestedProperties)
                {
                    this.UnsubscribeFromNestedPropertiesCollectionChanged(nestedProperty);
                }
            }
        }

        /// <summary>
        /// Receives events from the centralized event manager.
        /// </summary>
        /// <param name="sender">The object that raised the event being delivered.</param>
        /// <param name="e">Event args that were included with the delivered event.</param>
        void IWeakEventListener<NotifyCollectionChangedEventArgs>.ReceiveWeakEvent(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A change in the selection collection is mirrored into the definitions' IsSelected
            // flags; the sender is compared by reference.
            if (sender == this.SelectedPropertyDefinitions)
            {
                this.OnSelectedPropertyDefinitionsCollectionChanged(sender, e);
            }

            // Any PropertyDefinitionCollection sender, top-level or nested, triggers a presenter
            // refresh and updates to subscriptions and selection.
            if (sender is PropertyDefinitionCollection)
            {
                this.OnPropertyDefinitionsCollectionChanged(sender, e);
            }
        }

        void IWeakEventListener<ItemChangedEventArgs<PropertyDefinition>>.ReceiveWeakEvent(object sender, ItemChangedEventArgs<PropertyDefinition> e)
        {
            // ItemChanged from any watched collection, top-level or nested, carries the changed
            // definition and property name.
            this.OnPropertyDefinitionsItemChanged(sender, e);
        }

        /// <summary>
        /// Works only in Flat render mode. A key whose source is the ScrollViewer means no editor
        /// has focus: the provider handles navigation, and any other unhandled key except Tab,
        /// Escape and the bare Shift or Ctrl keys starts editing the current field. A key from
        /// inside an editor ends the edit on Tab, Enter or Escape and hands focus back to the
        /// ScrollViewer.
        /// </summary>
        private void HandleNavigation(KeyEventArgs e)
        {
            if (this.RenderMode != RenderMode.Flat)
            {
                return;
            }

            PropertyGridCommandProvider provider = this.CommandProvider as PropertyGridCommandProvider;
            if (provider != null)
            {
                if (e.OriginalSource is ScrollViewer)
                {
                    // The provider may mark navigation keys such as arrows handled, which keeps
                    // them from starting an edit below.
                    provider.HandleKeyDown(e);

                    bool isValidKey = false;
                    // A bare Shift or Ctrl press is not treated as typing, so pressing a modifier
                    // before a shortcut does not open the editor.
                    isValidKey = e.Key != Key.LeftShift &&
                                 e.Key != Key.RightShift &&
                                 e.Key != Key.RightCtrl &&
                                 e.Key != Key.LeftCtrl;

                    if (!e.Handled && e.Key != Key.Tab && e.Key != Key.Escape)
                    {
                        PropertyGridField field = (this.CommandProvider as PropertyGridCommandProvider).CurrentField;
                        if (field != null)
                        {
                            if (isValidKey)
                            {
                                // BeginEdit acts on CurrentPropertyDefinition; the provider's
                                // CurrentField only has to exist.
                                this.BeginEdit();
                            }
                        }
                    }
                }
                else
                {
                    // Tab from a control inside a field's content is marked handled so the default
                    // tab traversal does not move focus on to the next editor by itself.
                    if (e.OriginalSource is Control && this.IsFieldContent(e.OriginalSource as Control) && e.Key == Key.Tab)
                    {
                        e.Handled = true;

                        ScrollViewer scrollViewer = this.ScrollViewer;
                        if (scrollViewer == null)
                        {
                            return;
                        }

                        // Single mode commits the value explicitly; in Default mode the editor's
                        // own binding has already taken care of the value.
                        if (EditMode == PropertyGridEditMode.Single)
                        {
                            this.CommitEdit();
                        }

                        var field = (this.CommandProvider as PropertyGridCommandProvider).CurrentField;
                        bool shouldRetainFocus = false;
                        if (field != null && field.Content is PropertyGridFieldContentPresenter)
                        {
                            // Errors left on the presenter after the commit, for example from
                            // failed validation, keep focus in the editor so the user can correct
                            // the value.
                            shouldRetainFocus = (field.Content as PropertyGridFieldContentPresenter).Errors.IsNotEmpty();
                        }

                        // Focus is moved on the dispatcher after the current key event finishes;
                        // shouldRetainFocus was captured before, so the decision reflects the
                        // commit result.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (!shouldRetainFocus)
                            {
                                scrollViewer.Focus();
                            }
                        }));
                    }
                    else if (e.Key == Key.Return)
                    {
                        // Enter from any non-ScrollViewer source ends editing the same way as Tab,
                        // but without the field-content check and without marking the key handled.
                        ScrollViewer scrollViewer = this.ScrollViewer;
                        if (scrollViewer == null)
                        {
                            return;
                        }

                        if (EditMode == PropertyGridEditMode.Single)
                        {
                            this.CommitEdit();
                        }

                        var field = (this.CommandProvider as PropertyGridCommandProvider).CurrentField;
                        bool shouldRetainFocus = false;
                        if (field != null && field.Content is PropertyGridFieldContentPresenter)
                        {
                            shouldRetainFocus = (field.Content as PropertyGridFieldContentPresenter).Errors.IsNotEmpty();
                        }

                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (!shouldRetainFocus)
                            {
                                scrollViewer.Focus();
                            }
                        }));
                    }
                    else if (e.Key == Key.Escape)
                    {
                        // Escape cancels in Single mode and always returns focus to the
                        // ScrollViewer, since a cancelled edit leaves no errors to keep focus for.
                        ScrollViewer scrollViewer = this.ScrollViewer;
                        if (scrollViewer == null)
                        {
                            return;
                        }

                        if (EditMode == PropertyGridEditMode.Single)
                        {
                            this.CancelEdit();
                        }

                        this.Dispatcher.BeginInvoke(new Action(() => scrollViewer.Focus()));
                    }
                }
            }
        }

        /// <summary>
        /// In any mode other than Default every control counts as field content. In Default mode
        /// the control must be the field's Content itself or a Control among its descendants; for
        /// example a TextBox inside a Grid set as Content qualifies.
        /// </summary>
        private bool IsFieldContent(Control control)
        {
            PropertyGridField field = control.ParentOfType<PropertyGridField>();

            return EditMode != PropertyGridEditMode.Default ||
                (field != null &&
                    (field.Content.Equals(control) ||
                    (field.Content is Control && ((field.Content as Control).ChildrenOfType<Control>()).Contains(control))));
        }

        /// <summary>
        /// Links the new provider to this grid and registers its command bindings; any value that
        /// is not a PropertyGridCommandProvider is ignored here, and the class command handlers
        /// then stay inactive.
        /// </summary>
        private static void OnCommandProviderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyGridCommandProvider commandProvider = e.NewValue as PropertyGridCommandProvider;
            if (commandProvider != null)
            {
                commandProvider.PropertyGrid = d as RadPropertyGrid;
                commandProvider.RegisterCommandBindings();
            }
        }

        #region IThemable
       
        static RadPropertyGrid()
        {
            // Overrides the default style key so the style defined for this type is picked up for
            // the template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadPropertyGrid), new FrameworkPropertyMetadata(typeof(RadPropertyGrid)));
        }

        /// <summary>
        /// Determines whether the theme is applied during the OnInitialized handler.
        /// This is tweak to work around a difference in the behavior between the initialization of a control placed in XAML versus in code.
        /// In XAML OnApply template is called BEFORE OnLoaded, while if the control is created in code - ApplyTemplate is called AFTER OnLoaded
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Registers this type with the StyleManager as the key for choosing the themed style.
            StyleManager.SetDefaultStyleKey(this, typeof(RadPropertyGrid));
        }

        /// <summary>
        /// Resets the theme.
        /// </summary>
        public void ResetTheme()
        {
            // Repeats the initialization call so the themed style is looked up again.
            StyleManager.SetDefaultStyleKey(this, typeof(RadPropertyGrid));
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a field has been loaded and its template has been applied.
        /// </summary>
        public event EventHandler<FieldEventArgs> FieldLoaded;

        /// <summary>
        /// raises the FieldLoaded event.
        /// </summary>
        /// <param name="field">The loaded field.</param>
        protected internal virtual void OnFieldLoaded(PropertyGridField field)
        {
            // A plain CLR event raised only when a handler is attached; fields call this after
            // they load.
            if (this.FieldLoaded != null)
            {
                
                this.FieldLoaded(this, new FieldEventArgs(field));
            }
        }
        #endregion
        #region DepencyProperties

        #region FieldIndicatorVisibility Dependency Properties

        /// <summary>
        /// Gets or sets the <see cref="FieldIndicatorVisibility"/> property. 
        /// This dependency property indicates the value of the FieldIndicatorVisibility property.
        /// </summary>
        public static readonly DependencyProperty FieldIndicatorVisibilityProperty = DependencyProperty.Register(
            "FieldIndicatorVisibility",
            typeof(Visibility),
            typeof(RadPropertyGrid),
            new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets or sets the <see cref="FieldIndicatorVisibility"/> property. 
        /// This dependency property indicates the value of the FieldIndicatorVisibility property.
        /// </summary>
        public Visibility FieldIndicatorVisibility
        {
            get { return (Visibility)this.GetValue(FieldIndicatorVisibilityProperty); }
            set { this.SetValue(FieldIndicatorVisibilityProperty, value); }
        }

        #endregion

        #region CommandProvider dependency properties

        /// <summary>
        /// Gets or sets the <see cref="CommandProvider"/> property. 
        /// This dependency property indicates the value of the CommandProvider property.
        /// </summary>
        public static readonly DependencyProperty CommandProviderProperty = DependencyProperty.Register(
            "CommandProvider",
            typeof(ICommandProvider),
            typeof(RadPropertyGrid),
            new PropertyMetadata(new PropertyChangedCallback(OnCommandProviderPropertyChanged)));

        /// <summary>
        /// Gets or sets the <see cref="CommandProvider"/> property. 
        /// This dependency property indicates the value of the CommandProvider property.
        /// </summary>
        public ICommandProvider CommandProvider
        {
            get { return (ICommandProvider)this.GetValue(CommandProviderProperty); }
            set { this.SetValue(CommandProviderProperty, value); }
        }

        #endregion

        #region FieldStyle Dependency Properties

        /// <summary>
        /// Gets or sets the <see cref="FieldStyle"/> property. 
        /// This dependency property indicates the value of the FieldStyle property.
        /// </summary>
        public static readonly DependencyProperty FieldStyleProperty =
            DependencyProperty.Register("FieldStyle", typeof(Style), typeof(RadPropertyGrid), new PropertyMetadata());

        /// <summary>
        /// Gets or sets the <see cref="FieldStyle"/> property. 
        /// This dependency property indicates the value of the FieldStyle property.
        /// </summary>
        public Style FieldStyle
        {
            get { return (Style)this.GetValue(FieldStyleProperty); }
            set { this.SetValue(FieldStyleProperty, value); }
        }

        #endregion

        #region ReadOnlyEditorState Dependency Properties

        /// <summary>
        /// Gets or sets the <see cref="ReadOnlyEditorState"/> property. 
        /// This dependency property indicates the value of the ReadOnlyEditorState property.
        /// </summary>
        public static readonly DependencyProperty ReadOnlyEditorStateProperty = DependencyProperty.Register(
            "ReadOnlyEditorState",
            typeof(ReadOnlyEditorStates),
            typeof(RadPropertyGrid),
            new PropertyMetadata(ReadOnlyEditorStates.Default));

        /// <summary>
        /// Gets or sets the <see cref="ReadOnlyEditorState"/> property. 
        /// This dependency property indicates the value of the ReadOnlyEditorState property.
        /// </summary>
        public ReadOnlyEditorStates ReadOnlyEditorState
        {
            get { return (ReadOnlyEditorStates)this.GetValue(ReadOnlyEditorStateProperty); }
            set { this.SetValue(ReadOnlyEditorStateProperty, value); }
        }

        #endregion

        /// <summary>
        /// Occurs when a <see cref="PropertyDefinition"/> has been generated from the <see cref="Item"/> specified.
        /// The user can define his own <see cref="PropertyDefinition"/> to modify or replace the desired one.
        /// </summary>
        public event EventHandler<AutoGeneratingPropertyDefinitionEventArgs> AutoGeneratingPropertyDefinition;

        #region SortedEvent

        /// <summary>
        /// Routed Event for the Sorted Event.
        /// </summary>
        public static readonly RoutedEvent SortedEvent =
            EventManager.RegisterRoutedEvent("Sorted", RoutingStrategy.Bubble, typeof(EventHandler<RadRoutedEventArgs>), typeof(RadPropertyGrid));

        /// <summary>
        /// Occurs when the PropertyGrid fields are being sorted.
        /// </summary>
        public event EventHandler<RadRoutedEventArgs> Sorted
        {
            add
            {
                this.AddHandler(SortedEvent, value);
            }
            remove
            {
                this.RemoveHandler(SortedEvent, value);
            }
        }

        // Raises the Sorted event.
        internal virtual void OnSorted(RadRoutedEventArgs e)
        {
            // Overwrites RoutedEvent on the given args so callers can pass a bare
            // RadRoutedEventArgs; bubble routing lets ancestors of the grid receive it too.
            e.RoutedEvent = SortedEvent;
            this.RaiseEvent(e);
        }

        #endregion

        #region Item

        /// <summary>
        /// Identifies the <see cref="Item"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemProperty = DependencyProperty.Register(
            "Item",
            typeof(object),
            typeof(RadPropertyGrid),
            new PropertyMetadata(new PropertyChangedCallback(OnItemPropertyChanged)));

        /// <summary>
        /// Backing field for CurrentPropertyDefinition; its setter keeps the IsCurrent flags of the
        /// old and new definitions in step.
        /// </summary>
        private PropertyDefinition currentPropertyDefinition;

        /// <summary>
        /// Gets or sets the <see cref="Item"/> property.
        /// The object used for populating the blank and category field sets.
        /// </summary>
        public object Item
        {
            get { return this.GetValue(ItemProperty); }
            set { this.SetValue(ItemProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="CurrentPropertyDefinition"/> property.
        /// Indicates the property that is currently being selected.
        /// This property updates (synchronizes) with the internal Selector behavior state
        /// </summary>
        internal PropertyDefinition CurrentPropertyDefinition
        {
            get 
            { 
                return this.currentPropertyDefinition; 
            }

            set
            {
                // Needed because UpdateCurrency toggles rather than sets: with A current
                // (IsCurrent true), assigning B turns A off and B on, and assigning A again
                // returns here with no flag changes.
                if (this.currentPropertyDefinition == value)
                {
                    return;
                }

                // The outgoing definition is toggled off before the field changes and the incoming
                // one toggled on after, so at most one definition reaches IsCurrent true through
                // this setter.
                this.UpdateCurrency(this.currentPropertyDefinition);
                this.currentPropertyDefinition = value;
                this.UpdateCurrency(this.currentPropertyDefinition);
            }
        }

        private void UpdateCurrency(PropertyDefinition propertyDefinition)
        {
            // A null side is skipped, so moving to or from no current definition touches only the
            // other definition.
            if (propertyDefinition != null)
            {
                propertyDefinition.IsCurrent = !propertyDefinition.IsCurrent;
            }
        }

        #endregion

        #region RenderMode

        /// <summary>
        /// Identifies the <see cref="RenderMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RenderModeProperty = DependencyProperty.Register(
            "RenderMode",
            typeof(RenderMode),
            typeof(RadPropertyGrid),
            new PropertyMetadata(RenderMode.Hierarchical));

        /// <summary>
        /// Gets or sets the <see cref="RenderMode"/> property. 
        /// This dependency property indicates whether the PropertyGrid will render flat or hierarchical.
        /// </summary>
        public RenderMode RenderMode
        {
            get { return (RenderMode)this.GetValue(RenderModeProperty); }
            set { this.SetValue(RenderModeProperty, value); }
        }
        #endregion
        #endregion

        /// <summary>
        /// Handles the mouse left button down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        protected internal void OnMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // With selection allowed, it finds the field under the click, asks the selection
            // handler which definition should be selected given the current selection list, then
            // updates SelectedPropertyDefinition. Only a click landing on the field element itself
            // is marked handled, so clicks inside an editor keep working.
            if (this.CanUserSelect)
            {
                // GetFocusedField yields null for a click on the nested-properties toggle button,
                // so the handler receives no field for such clicks.
                PropertyGridField field = RadPropertyGrid.GetFocusedField(e.OriginalSource as FrameworkElement);

                if (this.SelectionHandler != null)
                {
                    PropertyDefinition selectedPropertyDefinition = this.SelectionHandler.Select(field, this.SelectedPropertyDefinitions);
                    SetSelectedPropertyDefinition(selectedPropertyDefinition);
                }

                if (e.OriginalSource is PropertyGridField)
                {
                    e.Handled = true;
                }
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+A selects all top-level definitions, but only when the active handler derives
            // from BasicMultipleSelectionHandler; other handlers ignore the shortcut.
            if (KeyboardModifiers.IsControlDown && e.Key == Key.A)
            {
                BasicMultipleSelectionHandler basicMultipleSelectionHandler = this.SelectionHandler as BasicMultipleSelectionHandler;
                if (basicMultipleSelectionHandler != null)
                {
                    basicMultipleSelectionHandler.SelectAll(this.PropertyDefinitions);
                }
            }

            // Navigation runs for every key, including after Ctrl+A.
            this.HandleNavigation(e);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template part named PropertyGridPresenter drives all rendering; if the template
            // lacks it, the field stays null and the presenter-dependent calls in this class skip
            // their work.
            this.itemsPresenter = this.GetTemplateChild("PropertyGridPresenter") as PropertyGridPresenter;
            // The layout state needs the presenter, so it is applied right after the presenter is
            // fetched.
            this.UpdateLayoutState();

            RadRadioButton sortButton = this.GetTemplateChild("sortButton") as RadRadioButton;
            if (sortButton != null)
            {
                // The sort button's IsChecked is two-way bound to the inverse of IsGrouped:
                // checking it sets IsGrouped false, which raises Sorted, and grouping by other
                // means unchecks it.
                sortButton.SetBinding(RadRadioButton.IsCheckedProperty,
                                      new Binding("IsGrouped")
                                          {
                                              RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent),
                                              Mode = BindingMode.TwoWay,
                                              Converter = new InvertedBooleanConverter()
                                          });
            }
        }

        internal PropertyGridPresenter ItemsPresenter
        {
            get
            {
                return this.itemsPresenter;
            }

            set 
            { 
                this.itemsPresenter = value; 
            }
        }
        
        /// <summary>
        /// Captured when the automation peer is created, so the peer can use the id read at that
        /// time.
        /// </summary>
        internal string CachedAutomationId { get => this.cachedAutomationId; set => this.cachedAutomationId = value; }

        /// <summary>
        /// Returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> implementations for the Silverlight automation infrastructure.
        /// </summary>
        /// <returns>When implemented in a derived class, returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> subclass to return in the internal Silverlight automation infrastructure.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The automation id is read before the peer is built.
            this.CachedAutomationId = AutomationProperties.GetAutomationId(this);
            return new RadPropertyGridAutomationPeer(this);
        }

        #region SearchBoxVisibility

        /// <summary>
        /// Identifies the <see cref="SearchBoxVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SearchBoxVisibilityProperty = DependencyProperty.Register(
            "SearchBoxVisibility",
            typeof(Visibility),
            typeof(RadPropertyGrid),
            new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets or sets the <see cref="SearchBoxVisibility"/> property.
        /// Controls the visibility of the search box at the PropertyGrid.
        /// </summary>
        public Visibility SearchBoxVisibility
        {
            get { return (Visibility)this.GetValue(SearchBoxVisibilityProperty); }
            set { this.SetValue(SearchBoxVisibilityProperty, value); }
        }

        #endregion

        #region NestedPropertiesVisibility

        /// <summary>
        /// Identifies the <see cref="NestedPropertiesVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NestedPropertiesVisibilityProperty = DependencyProperty.Register(
            "NestedPropertiesVisibility",
            typeof(Visibility),
            typeof(RadPropertyGrid),
            new PropertyMetadata(Visibility.Collapsed, new PropertyChangedCallback(OnNestedPropertiesVisibilityChanged)));

        /// <summary>
        /// Gets or sets the <see cref="NestedPropertiesVisibility"/> property.
        /// Controls the visibility of the nested properties.
        /// </summary>
        public Visibility NestedPropertiesVisibility
        {
            get { return (Visibility)this.GetValue(NestedPropertiesVisibilityProperty); }
            set { this.SetValue(NestedPropertiesVisibilityProperty, value); }
        }

        /// <summary>
        /// Re-renders the presenter fully when nested properties are shown or hidden.
        /// </summary>
        private static void OnNestedPropertiesVisibilityChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;

            if (pg.ItemsPresenter != null)
            {
                pg.ItemsPresenter.UpdateContent(true);
            }
        }

        #endregion

        #region EnableEditorCaching

        /// <summary>
        /// Identifies the <see cref="EnableEditorCaching"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EnableEditorCachingProperty = DependencyProperty.Register(
            "EnableEditorCaching",
            typeof(bool),
            typeof(RadPropertyGrid),
            new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets the <see cref="EnableEditorCaching"/> property.
        /// Indicates wether a cached editor will be reused for containers with the same PropertyDefinition.SourceProperty
        /// </summary>
        public bool EnableEditorCaching
        {
            get { return (bool)this.GetValue(EnableEditorCachingProperty); }
            set { this.SetValue(EnableEditorCachingProperty, value); }
        }

        #endregion

        #region SortAndGroupButtonsVisibility

        /// <summary>
        /// Identifies the <see cref="SortAndGroupButtonsVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SortAndGroupButtonsVisibilityProperty = DependencyProperty.Register(
            "SortAndGroupButtonsVisibility",
            typeof(Visibility),
            typeof(RadPropertyGrid),
            new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets or sets the <see cref="SortAndGroupButtonsVisibility"/> property.
        /// Controls the visibility of the sort and group buttons at the PropertyGrid.
        /// </summary>
        public Visibility SortAndGroupButtonsVisibility
        {
            get { return (Visibility)this.GetValue(SortAndGroupButtonsVisibilityProperty); }
            set { this.SetValue(SortAndGroupButtonsVisibilityProperty, value); }
        }

        #endregion

        #region IsReadOnly

        /// <summary>
        /// Identifies the <see cref="IsReadOnly"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly",
            typeof(bool),
            typeof(RadPropertyGrid),
            new PropertyMetadata(new PropertyChangedCallback(OnIsReadOnlyPropertyChanged)));

        /// <summary>
        /// Gets or sets the <see cref="IsReadOnly"/> property.
        /// Controls the read only state of the PropertyGrid.
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)this.GetValue(IsReadOnlyProperty); }
            set { this.SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// OnIsReadOnlyPropertyChanged notifies the <see cref="PropertyDefinition"/> instances for the property change and 
        /// they update accordingly their <see cref="PropertyDefinition.IsReadOnly"/> property recursively.
        /// </summary>
        /// <param name="sender">Source of the property change.</param>
        /// <param name="args">Property Changed event args.</param>
        protected static void OnIsReadOnlyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // Copies the definitions to a list first, then has each one apply the new read-only
            // value to itself and its nested definitions through DfsSetIsReadOnlyInternal.
            RadPropertyGrid pg = sender as RadPropertyGrid;
            if (pg != null)
            {
                List<PropertyDefinition> items = pg.PropertyDefinitions.ToList();
                items.ForEach(pd => pd.DfsSetIsReadOnlyInternal((bool)args.NewValue));
            }
        }

        #endregion

        #region IsVirtualizing

        /// <summary>
        /// Identifies the <see cref="IsVirtualizing"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsVirtualizingProperty = DependencyProperty.Register(
            "IsVirtualizing",
            typeof(bool),
            typeof(RadPropertyGrid),
            new PropertyMetadata(false, new PropertyChangedCallback(OnIsVirtualizingPropertyChanged)));

        /// <summary>
        /// Gets or sets the <see cref="IsVirtualizing"/> property.
        /// Controls the virutalized state of the PropertyGrid.
        /// </summary>
        public bool IsVirtualizing
        {
            get { return (bool)this.GetValue(IsVirtualizingProperty); }
            set { this.SetValue(IsVirtualizingProperty, value); }
        }

        /// <summary>
        /// OnIsVirtualizingPropertyChanged updates the PropertyGridPresenter visual state.
        /// </summary>
        /// <param name="d">Source of the property change.</param>
        /// <param name="args">Property Changed event args.</param>
        protected static void OnIsVirtualizingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            // Reapplies the layout state so the presenter switches between virtualized and plain
            // flat layout.
            RadPropertyGrid pg = d as RadPropertyGrid;
            if (pg != null)
            {
                pg.UpdateLayoutState();
            }
        }

        /// <summary>
        /// Updates the layout state of the <see cref="PropertyGridPresenter"/>
        /// </summary>
        protected void UpdateLayoutState()
        {
            // Without a presenter, from before the template is applied or with a template lacking
            // that part, there is nothing to update; OnApplyTemplate calls this again later.
            if (this.ItemsPresenter == null)
            {
                return;
            }

            // Priority is Flat rendering, then grouping, then virtualization. For example
            // RenderMode Flat with IsGrouped true gives FlatRendering, while Hierarchical with
            // IsGrouped false and IsVirtualizing true gives FlatVirtualized.
            if (this.RenderMode == RenderMode.Flat)
            {
                this.ItemsPresenter.PropertyGridLayoutState = PropertyGridLayoutStates.FlatRendering;
            }
            else if (this.IsGrouped)
            {
                this.ItemsPresenter.PropertyGridLayoutState = PropertyGridLayoutStates.Grouped;
            }
            else if (this.IsVirtualizing)
            {
                this.ItemsPresenter.PropertyGridLayoutState = PropertyGridLayoutStates.FlatVirtualized;
            }
            else
            {
                this.ItemsPresenter.PropertyGridLayoutState = PropertyGridLayoutStates.Flat;
            }
        }

        #endregion

        #region DescriptionPanelVisibility

        /// <summary>
        /// Identifies the <see cref="DescriptionPanelVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DescriptionPanelVisibilityProperty = DependencyProperty.Register(
            "DescriptionPanelVisibility",
            typeof(Visibility),
            typeof(RadPropertyGrid),
            new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Gets or sets the <see cref="DescriptionPanelVisibility"/> property.
        /// Controls the visibility of the Description Panel of the PropertyGrid.
        /// </summary>
        public Visibility DescriptionPanelVisibility
        {
            get { return (Visibility)this.GetValue(DescriptionPanelVisibilityProperty); }
            set { this.SetValue(DescriptionPanelVisibilityProperty, value); }
        }

        #endregion

        #region LabelColumnWidth

        /// <summary>
        /// Identifies the <see cref="LabelColumnWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelColumnWidthProperty = DependencyProperty.Register(
            "LabelColumnWidth",
            typeof(GridLength),
            typeof(RadPropertyGrid),
            new PropertyMetadata(new GridLength(200d)));

        /// <summary>
        /// Gets or sets the <see cref="LabelColumnWidth"/> property.
        /// Controls the width of the Label column in the PropertyGrid.
        /// </summary>
        public GridLength LabelColumnWidth
        {
            get { return (GridLength)this.GetValue(LabelColumnWidthProperty); }
            set { this.SetValue(LabelColumnWidthProperty, value); }
        }

        #endregion

        #region AutoGenerateBindingPaths

        /// <summary>
        /// Identifies the <see cref="AutoGenerateBindingPaths"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoGenerateBindingPathsProperty = DependencyProperty.Register(
            "AutoGenerateBindingPaths",
            typeof(bool),
            typeof(RadPropertyGrid),
            new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets the <see cref="AutoGenerateBindingPaths"/> property.
        /// Controls whether all PropertyDefinitions should auto generate a BindingPath.
        /// </summary>
        public bool AutoGenerateBindingPaths
        {
            get { return (bool)this.GetValue(AutoGenerateBindingPathsProperty); }
            set { this.SetValue(AutoGenerateBindingPathsProperty, value); }
        }

        #endregion

        #region PropertySetsValidationFunction

        /// <summary>
        /// Identifies the <see cref="PropertySetsValidationFunction"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PropertySetsValidationFunctionProperty = DependencyProperty.Register(
            "PropertySetsValidationFunction",
            typeof(Func<string, object, string>),
            typeof(RadPropertyGrid),
            new PropertyMetadata());

        /// <summary>
        /// Gets or sets the <see cref="PropertySetsValidationFunction"/> property.
        /// Controls the validation function that should be used to validate the property sets.
        /// </summary>
        public Func<string, object, string> PropertySetsValidationFunction
        {
            get { return (Func<string, object, string>)this.GetValue(PropertySetsValidationFunctionProperty); }
            set { this.SetValue(PropertySetsValidationFunctionProperty, value); }
        }

        #endregion

        private static void OnItemPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            RadPropertyGrid propertyGrid = sender as RadPropertyGrid;

            // Skips the rebuild when the new value is the same reference as the old one.
            if (propertyGrid == null || args.NewValue == args.OldValue)
            {
                return;
            }

            // ItemChanged is raised before the definitions are rebuilt, since Refresh runs later
            // on the dispatcher; handlers still see the old item's definitions.
            propertyGrid.OnItemChanged(args.OldValue, args.NewValue);
            
            // When Item is itself a collection, its changes rebuild the definitions through
            // OnItemCollectionChanged; the handler moves from the old collection to the new one
            // here.
            if (args.NewValue is INotifyCollectionChanged)
            {
                (args.NewValue as INotifyCollectionChanged).CollectionChanged += propertyGrid.OnItemCollectionChanged;
            }

            if (args.OldValue is INotifyCollectionChanged)
            {
                (args.OldValue as INotifyCollectionChanged).CollectionChanged -= propertyGrid.OnItemCollectionChanged;
            }

            // Cached editors are dropped so none built for the previous item is reused for the new
            // one.
            if (propertyGrid.EnableEditorCaching && propertyGrid.itemsPresenter != null)
            {
                propertyGrid.itemsPresenter.EditorsCache.Clear();
            }

            // Deferred through the dispatcher so the rebuild runs after the current property
            // change has finished.
            propertyGrid.Dispatcher.BeginInvoke(new Action(() => propertyGrid.Refresh()));
        }

        private void Refresh()
        {
            // Rebuilds the definitions for the new item before the filter and groups are reset.
            RadPropertyGrid.RebindPropertyDefinitions(this);

            if (this.ItemsPresenter != null)
            {
                // Clears the search text so the new item's fields are shown unfiltered.
                this.ItemsPresenter.ClearValue(PropertyGridPresenter.FilterTextProperty);
            }

            if (this.GroupsSourceCollection != null)
            {
                // Drops the old groups so they are built again from the new definitions.
                this.GroupsSourceCollection.Clear();
            }
        }

        /// <summary>
        /// Update the Property Definitions to match the current collection of Item's properties.
        /// </summary>
        public void Rebind()
        {
            // Re-renders the presenter from the current definitions without regenerating them:
            // grouped display updates its grouped content, and other displays run a full content
            // update.
            if (this.ItemsPresenter != null)
            {
                if (this.IsGrouped)
                {
                    this.ItemsPresenter.UpdateGroupedContent();
                }
                else
                {
                    this.ItemsPresenter.UpdateContent(true);
                }
            }
        }
               
        private void OnItemCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A change to an Item collection, such as objects added to an edited set, rebuilds the
            // definitions synchronously.
            RadPropertyGrid.RebindPropertyDefinitions(this);
        }

        private static void RebindPropertyDefinitions(RadPropertyGrid propertyGrid)
        {
            // Note: PropertyDefinitions will get automatically fill up once the AutoGeneratePropertyDefinition method will be called.
            //       If the user has not added any PropertyDefinition any auto generated definitions has been already removed.
            //       If the user has added any PropertyDefinitions - they will be removed once the user has modified the collection 
            //       and the auto generated definition will be generated and added to the collection.
            //       Either way - we should clear the PropertyDefinition collection and generate only these which the user has modified or added.
            propertyGrid.PropertyDefinitions.ResetCollection();
            // Dropping the cached property list makes the next ItemProperties read query the
            // descriptors again.
            propertyGrid.itemProperties = null;

            // IEnumerable<object> matches only collections of reference types, because covariance
            // does not apply to value types; a List<int> Item stays on the single-object path.
            if (propertyGrid.PropertySetMode != PropertySetOperation.None && propertyGrid.Item is IEnumerable<object>)
            {
                // A new view model is built on every rebind; the validation function, when set, is
                // passed along to it.
                if (propertyGrid.PropertySetsValidationFunction != null)
                {
                    propertyGrid.PropertySetViewModel = new PropertySetViewModel(
                        propertyGrid.Item as IEnumerable<object>,
                        propertyGrid.PropertySetMode,
                        propertyGrid.PropertySetsValidationFunction);
                }
                else
                {
                    propertyGrid.PropertySetViewModel = new PropertySetViewModel(
                        propertyGrid.Item as IEnumerable<object>,
                        propertyGrid.PropertySetMode);
                }
            }

            // With auto-generation off, only user-defined definitions remain.
            if (propertyGrid.AutoGeneratePropertyDefinitions)
            {
                propertyGrid.GeneratePropertyDefinitions();
            }
            else
            {
                propertyGrid.ClearAutoGeneratedPropertyDefinitions();
            }

            if (propertyGrid.itemsPresenter != null)
            {
                // The presenter's selection is cleared before it re-renders, and the grid's
                // SelectedPropertyDefinition is cleared last.
                propertyGrid.itemsPresenter.ClearSelectedPropertyDefinition();
                propertyGrid.itemsPresenter.UpdateContent(true);
            }

            propertyGrid.ClearSelectedPropertyDefinition();
        }

        /// <summary>
        /// Backing list for ExpandedFields, created empty in the constructor.
        /// </summary>
        private IList<ItemPropertyInfo> expandedFields;

        internal IList<ItemPropertyInfo> ExpandedFields
        {
            get
            {
                return this.expandedFields;
            }

            set
            {
                this.expandedFields = value;
            }
        }

        /// <summary>
        /// Cached result of ItemProperties; RebindPropertyDefinitions resets it to null to force a
        /// new descriptor query.
        /// </summary>
        private IEnumerable<ItemPropertyInfo> itemProperties;

        internal IEnumerable<ItemPropertyInfo> ItemProperties
        {
            get 
            {
                // A null Item yields a new empty list each time, and nothing is cached.
                if (this.Item == null)
                {
                    return new List<ItemPropertyInfo>();
                }

                // In property-set mode the fields describe the shared PropertySet of the view
                // model, not the collection object, which is why RebindPropertyDefinitions must
                // build the view model first.
                if (this.Item is IEnumerable<object> && this.PropertySetMode != PropertySetOperation.None && this.itemProperties == null)
                {
                    this.itemProperties = RetrieveItemPropertiesFromPropertyDescriptors(this.PropertySetViewModel.CurrentPropertySet, this.PropertySetViewModel);
                }
                else if (this.itemProperties == null)
                {
                    // Otherwise the item's own properties are used; for a collection Item with
                    // PropertySetMode None, these are the collection object's own properties.
                    this.itemProperties = RetrieveItemPropertiesFromPropertyDescriptors(this.Item);
                }

                return this.itemProperties;
            }
        }

        internal void GeneratePropertyDefinitions()
        {
            this.ClearAutoGeneratedPropertyDefinitions();

            // Notifications are suspended so the additions are batched instead of refreshing the
            // presenter once per definition.
            this.PropertyDefinitions.SuspendNotifications();

            foreach (var propertyInfo in this.ItemProperties)
            {
                // Only properties that pass both the browsable check and the generation check get
                // a definition.
                if (PropertyGridField.IsPropertyBrowsable(propertyInfo) && PropertyGridField.ShouldGenerateProperty(propertyInfo))
                {
                    var propertyDefinition = new PropertyDefinition(propertyInfo) { IsAutogenerated = true };

                    // Preserve the information if we will need to extract the nested properties.
                    var sourceProperty = propertyDefinition.SourceProperty;

                    // In property-set mode, the matching set info supplies data attributes and the
                    // read-only flag shared by all items.
                    if (this.PropertySetViewModel != null)
                    {
                        var propertySetPropertyInfo = this.PropertySetViewModel.PropertyInfos.Where(pi => pi.PropertyName == propertyInfo.Name).FirstOrDefault();

                        if (propertySetPropertyInfo != null)
                        {
                            propertyDefinition.SetDataAttributes(propertySetPropertyInfo);
                            propertyDefinition.IsReadOnly = propertySetPropertyInfo.IsReadOnly;
                        }
                    }
                    
                    var args = new AutoGeneratingPropertyDefinitionEventArgs()
                    {
                        PropertyDefinition = propertyDefinition
                    };

                    // A handler may cancel the definition or replace args.PropertyDefinition with
                    // its own.
                    this.OnAutoGeneratingPropertyDefinition(args);
                    if (!args.Cancel)
                    {
                        // The SourceProperty captured before the event is put back on whichever
                        // definition survives, so a replacement still points to the generated
                        // property info.
                        args.PropertyDefinition.SourceProperty = sourceProperty;
                        this.PropertyDefinitions.Add(args.PropertyDefinition);
                    }

                    // Check whether there are nested properties for the property.
                    if (this.NestedPropertiesVisibility == Visibility.Visible &&
                            args.PropertyDefinition.SourceProperty.Type().GetProperties().Count() > 0 &&
                                PropertyDefinition.ShouldExtractNestedProperties(args.PropertyDefinition.SourceProperty))
                    {
                        // The Type returned by SourceProperty.Type() must expose at least one
                        // property via GetProperties; for example a Point-typed property, which
                        // has X and Y, is flagged as expandable when nested properties are visible
                        // and ShouldExtractNestedProperties agrees.
                        args.PropertyDefinition.HasNestedProperties = true;
                    }
                }
            }

            // Resuming ends the batch begun above.
            this.PropertyDefinitions.ResumeNotifications();
        }

        internal void OnAutoGeneratingPropertyDefinition(AutoGeneratingPropertyDefinitionEventArgs e)
        {
            // Raised once for each generated definition, with args a handler can change.
            if (this.AutoGeneratingPropertyDefinition != null)
            {
                this.AutoGeneratingPropertyDefinition(this, e);
            }
        }

        internal void ClearAutoGeneratedPropertyDefinitions()
        {
            // Suspended so the removals are batched, as in GeneratePropertyDefinitions.
            this.PropertyDefinitions.SuspendNotifications();
            // Walking backwards keeps RemoveAt from shifting unvisited indices: [auto, user, auto]
            // removes index 2, keeps 1, removes 0, leaving [user].
            for (int i = this.PropertyDefinitions.Count - 1; i >= 0; i--)
            {
                if (this.PropertyDefinitions[i].IsAutogenerated)
                {
                    this.PropertyDefinitions.RemoveAt(i);
                }
            }

            this.PropertyDefinitions.ResumeNotifications();
        }

        /// <summary>
        /// Created on first access by the public getter, which therefore never returns null.
        /// </summary>
        private PropertyDefinitionCollection propertyDefinitions;

        /// <summary>
        /// Gets the PropertyDefinitions to be used for the PropertyGrid
        /// </summary>
        public PropertyDefinitionCollection PropertyDefinitions
        {
            get
            {
                if (this.propertyDefinitions == null)
                {
                    this.propertyDefinitions = new PropertyDefinitionCollection();
                }

                return this.propertyDefinitions;
            }
        }

        /// <summary>
        /// Occurs when the item changes.
        /// </summary>
        public event EventHandler<PropertyGridItemChangedEventArgs> ItemChanged;

        /// <summary>
        /// Raises the event - if listener is subscribed
        /// </summary>
        /// <param name="oldItem">Old item value</param>
        /// <param name="newItem">New item value</param>
        protected virtual void OnItemChanged(object oldItem, object newItem)
        {
            // Raised only when a handler is attached, with both the old and new item.
            if (this.ItemChanged != null)
            {
                PropertyGridItemChangedEventArgs args = new PropertyGridItemChangedEventArgs(oldItem, newItem);
                this.ItemChanged(this, args);
            }
        }

        /// <summary>
        /// Handles the changes in the PropertyDefinitions collection.
        /// </summary>
        /// <param name="sender">Instance that triggers the event handler</param>
        /// <param name="e">The event data</param>
        protected internal virtual void OnPropertyDefinitionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change from a PropertyDefinitionCollection, top-level or nested, re-renders the
            // presenter. Removed definitions are unsubscribed below their level, deselected and
            // taken out of the selection; added ones are subscribed and their IsSelected
            // reflected. Reset walks the top-level definitions to unsubscribe and then subscribe
            // again.
            PropertyDefinitionCollection propertyDefinitions = sender as PropertyDefinitionCollection;
            if (this.ItemsPresenter != null && propertyDefinitions != null)
            {
                this.ItemsPresenter.UpdateContent(true);
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                e.OldItems.Cast<PropertyDefinition>().ToList().ForEach(
                    pd =>
                    {
                        this.UnsubscribeFromNestedPropertiesItemsChanged(pd);
                        this.UnsubscribeFromNestedPropertiesCollectionChanged(pd);
                        // IsSelected is cleared before UpdateSelectedState so the definition
                        // leaves SelectedPropertyDefinitions and the single selection falls back
                        // to the last remaining selected definition.
                        pd.IsSelected = false;
                        this.UpdateSelectedState(pd);
                    });
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                e.NewItems.Cast<PropertyDefinition>().ToList().ForEach(
                    pd =>
                    {
                        this.SubscribeToNestedPropertiesItemChangedEvent(pd);
                        this.SubscribeToNestedPropertiesCollectionChangedEvent(pd);
                        // A definition added already flagged IsSelected joins the selection here.
                        this.UpdateSelectedState(pd);
                    });
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Reset handling first releases the nested subscriptions of the current top-level
                // definitions and syncs their selection state.
                this.PropertyDefinitions.ToList().ForEach(
                    pd =>
                    {
                        this.UnsubscribeFromNestedPropertiesItemsChanged(pd);
                        this.UnsubscribeFromNestedPropertiesCollectionChanged(pd);
                        this.UpdateSelectedState(pd);
                    });

                // The second pass subscribes the same definitions again, so after a Reset each
                // top-level definition holds fresh nested subscriptions.
                this.PropertyDefinitions.ToList().ForEach(
                    pd =>
                    {
                        this.SubscribeToNestedPropertiesItemChangedEvent(pd);
                        this.SubscribeToNestedPropertiesCollectionChangedEvent(pd);
                        this.UpdateSelectedState(pd);
                    });
            }
        }

        /// <summary>
        /// Handles the PropertyDefinition's property change event
        /// </summary>
        /// <param name="sender">Instance that triggers the event handler</param>
        /// <param name="e">The event data</param>
        internal void OnPropertyDefinitionsItemChanged(object sender, ItemChangedEventArgs<PropertyDefinition> e)
        {
            // Forwards the changed definition and the name of the property that changed.
            this.HandlePropertyChanged(e.Item, e.PropertyName);
        }

        private void HandlePropertyChanged(PropertyDefinition item, string propertyName)
        {
            // Maps property names to refreshes: IsSelected syncs selection, Visibility triggers a
            // full re-render, GroupName and OrderIndex re-render only for visible definitions
            // since a hidden one has no position to move, and IsExpanded calls UpdateContent with
            // false instead of true. Any other name is ignored.
            switch (propertyName)
            {
                case "IsSelected":
                    this.UpdateSelectedState(item);
                    break;
                case "Visibility":
                    if (this.ItemsPresenter != null)
                    {
                        this.itemsPresenter.UpdateContent(true);
                    }
                    break;
                case "GroupName":
                case "OrderIndex":
                    if (item.Visibility == Visibility.Visible && this.ItemsPresenter != null)
                    {
                        this.itemsPresenter.UpdateContent(true);
                    }
                    break;
                case "IsExpanded":
                    if (this.ItemsPresenter != null)
                    {
                        this.itemsPresenter.UpdateContent(false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Order matters: list membership is reconciled first because SetSelectedPropertyDefinition
        /// falls back on the list's last entry. With A and B selected ([A, B]) and B deselected,
        /// the list becomes [A] and SelectedPropertyDefinition becomes A.
        /// </summary>
        private void UpdateSelectedState(PropertyDefinition propertyDefinition)
        {
            this.UpdateSelectedPropertyDefinitions(propertyDefinition);
            this.SetSelectedPropertyDefinition(propertyDefinition);
        }

        #region AutoGeneratePropertyDefinitions

        /// <summary>
        /// Identifies the <see cref="AutoGeneratePropertyDefinitions"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoGeneratePropertyDefinitionsProperty = DependencyProperty.Register(
            "AutoGeneratePropertyDefinitions",
            typeof(bool),
            typeof(RadPropertyGrid),
            new PropertyMetadata(true, new PropertyChangedCallback(OnAutoGeneratePropertyDefinitionsChanged)));

        /// <summary>
        /// Gets or sets the <see cref="AutoGeneratePropertyDefinitions"/> property. 
        /// This dependency property indicates the value of the AutoGeneratePropertyDefinition property.
        /// The user can define his own <see cref="PropertyDefinition"/> to modify or replace the desired one.
        /// </summary>
        public bool AutoGeneratePropertyDefinitions
        {
            get { return (bool)this.GetValue(AutoGeneratePropertyDefinitionsProperty); }
            set { this.SetValue(AutoGeneratePropertyDefinitionsProperty, value); }
        }

        #endregion

        #region SearchInNestedProperties

        /// <summary>
        /// Identifies the <see cref="SearchInNestedProperties"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SearchInNestedPropertiesProperty = DependencyProperty.Register(
            "SearchInNestedProperties",
            typeof(bool),
            typeof(RadPropertyGrid),
            new PropertyMetadata());

        /// <summary>
        /// Gets or sets the <see cref="SearchInNestedProperties"/> property.
        /// If set to true the SearchText will be perfomed on the nested <see cref="PropertyDefinition"/> instances.
        /// </summary>
        public bool SearchInNestedProperties
        {
            get { return (bool)this.GetValue(SearchInNestedPropertiesProperty); }
            set { this.SetValue(SearchInNestedPropertiesProperty, value); }
        }

        #endregion

        #region EditorTemplateSelector

        /// <summary>
        /// Identifies the <see cref="EditorTemplateSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EditorTemplateSelectorProperty = DependencyProperty.Register(
            "EditorTemplateSelector",
            typeof(DataTemplateSelector),
            typeof(RadPropertyGrid),
            new PropertyMetadata());

        /// <summary>
        /// Gets or sets the <see cref="EditorTemplateSelector"/> property.
        /// Allows the selection of a <see cref="DataTemplate"/> for a PropertyGrigField Content. 
        /// </summary>
        public DataTemplateSelector EditorTemplateSelector
        {
            get { return (DataTemplateSelector)this.GetValue(EditorTemplateSelectorProperty); }
            set { this.SetValue(EditorTemplateSelectorProperty, value); }
        }

        #endregion

        #region PropertySetMode

        /// <summary>
        /// Identifies the <see cref="PropertySetMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PropertySetModeProperty = DependencyProperty.Register(
            "PropertySetMode",
            typeof(PropertySetOperation),
            typeof(RadPropertyGrid),
            new PropertyMetadata(PropertySetOperation.None, new PropertyChangedCallback(OnPropertySetModeChanged)));

        /// <summary>
        /// Gets or sets the <see cref="PropertySetMode"/> property. 
        /// This dependency property indicates the operation mode for property sets.
        /// </summary>
        public PropertySetOperation PropertySetMode
        {
            get { return (PropertySetOperation)this.GetValue(PropertySetModeProperty); }
            set { this.SetValue(PropertySetModeProperty, value); }
        }

        /// <summary>
        /// A mode change rebuilds the definitions at once, not deferred, creating a property-set
        /// view model when the new mode is not None and Item is a collection.
        /// </summary>
        private static void OnPropertySetModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;

            if (pg == null)
            {
                return;
            }

            RebindPropertyDefinitions(pg);
        }
        #endregion

        #region PropertySetViewModel 

        /// <summary>
        /// Identifies the PropertySetViewModel dependency property.
        /// </summary>
        public static readonly DependencyProperty PropertySetViewModelProperty = DependencyProperty.Register(
            "PropertySetViewModel",
            typeof(PropertySetViewModel),
            typeof(RadPropertyGrid),
            new PropertyMetadata(new PropertyChangedCallback(OnPropertySetViewModelChanged)));

        /// <summary>
        /// Internal accessor over the public dependency property, so setting it runs
        /// OnPropertySetViewModelChanged.
        /// </summary>
        internal PropertySetViewModel PropertySetViewModel
        {
            get { return (PropertySetViewModel)this.GetValue(PropertySetViewModelProperty); }
            set { this.SetValue(PropertySetViewModelProperty, value); }
        }

        /// <summary>
        /// Listens on the new view model's current PropertySet; when one of its values changes, the
        /// value is written into every object of Item. Objects implementing ICustomTypeDescriptor
        /// are written through the descriptor with the matching name; other objects are written by
        /// reflection when they have a public property with that name.
        /// </summary>
        private static void OnPropertySetViewModelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue != null)
            {
                PropertySet currentSet = (args.NewValue as PropertySetViewModel).CurrentPropertySet;

                currentSet.PropertyChanged += (s, e) =>
                {
                    RadPropertyGrid pg = sender as RadPropertyGrid;
                    // The set's indexer returns the shared value under the changed property's
                    // name.
                    var newValue = pg.PropertySetViewModel.CurrentPropertySet[e.PropertyName];

                    // Item is enumerated as a collection here, since a view model is built only
                    // for a collection Item.
                    foreach (var item in pg.Item as IEnumerable)
                    {
                        var customTypeDescriptor = item as ICustomTypeDescriptor;
                        if (customTypeDescriptor != null)
                        {
                            var descriptors = from PropertyDescriptor descriptor in customTypeDescriptor.GetProperties()
                                              where descriptor.Name == e.PropertyName
                                              select descriptor;

                            var currentPropertyDescriptor = descriptors.FirstOrDefault();
                            if (currentPropertyDescriptor != null)
                            {
                                currentPropertyDescriptor.SetValue(item, newValue);
                            }

                            // Descriptor-based objects never fall through to reflection, even when
                            // no descriptor matched the name.
                            continue;
                        }

                        // The reflection path writes only non-null values whose runtime type
                        // passes IsCompatibleWith against the target property type; other values
                        // are skipped without error.
                        if (newValue != null && item.GetType().GetProperty(e.PropertyName) != null && newValue.GetType().IsCompatibleWith(item.GetType().GetProperty(e.PropertyName).PropertyType))
                        {
                            item.GetType().GetProperty(e.PropertyName).SetValue(item, newValue, null);
                        }
                    }
                };
            }
        }

        #endregion

        /// <summary>
        /// Switching auto-generation on or off rebuilds the definitions at once.
        /// </summary>
        private static void OnAutoGeneratePropertyDefinitionsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;

            if (pg == null)
            {
                return;
            }

            RadPropertyGrid.RebindPropertyDefinitions(pg);
        }
        
        /// <summary>
        /// Registers the command bindings.
        /// Usefull for Infragistics applications, which have the base CommandManager sealed.
        /// </summary>
        public void RegisterCommandBindings()
        {
            // Registers the class-level command bindings, which apply to every RadPropertyGrid
            // instance, not only this one.
            RadPropertyGrid.RegisterCommands();
        }       

        /// <summary>
        /// Returns true when any of three tests holds: the type is not public, its full name
        /// contains AnonymousType, or it has no namespace. A public class nested in another class
        /// has IsPublic false and so also returns true; a top-level public class in a namespace
        /// returns false.
        /// </summary>
        internal static bool IsAnonymousType(Type type)
        {
            bool publicAccesibility = type.IsPublic;
            bool anonimityName = type.FullName.Contains("AnonymousType");
            bool missingRuntimeInfo = type.Namespace == null;

            bool isAnonymous = !publicAccesibility || anonimityName || missingRuntimeInfo;

            return isAnonymous;
        }
        
        /// <summary>
        /// Searches in the PropertyGrid Category and Label names.
        /// It hides those that do not match. 
        /// </summary>
        /// <param name="searchParameter">The text used for the search.</param>
        public void Search(string searchParameter)
        {
            // Sets the presenter's filter text; without a presenter the search is dropped, and a
            // change of Item clears the filter again.
            if (this.ItemsPresenter != null)
            {
                this.ItemsPresenter.FilterText = searchParameter;
            }
        }
        
        /// <summary>
        /// Sorts PropertyGrid items by removing the grouping.
        /// </summary>
        public void Sort()
        {
            // Raises Sorted only if the grid was grouped, because a dependency property callback
            // runs only when the value actually changes.
            this.IsGrouped = false;
        }
            
        #region IsGrouped

        /// <summary>
        /// Identifies the <see cref="IsGrouped"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsGroupedProperty = DependencyProperty.Register(
            "IsGrouped",
            typeof(bool),
            typeof(RadPropertyGrid),
            new PropertyMetadata(false, new PropertyChangedCallback(OnIsGroupedPropertyChanged)));

        /// <summary>
        /// Remembers the user's FieldIndicatorVisibility while grouped, since grouping forces it to
        /// Visible; null until the grid is first grouped.
        /// </summary>
        private Visibility? cachedFieldIndicatorVisibility;

        /// <summary>
        /// Gets or sets the <see cref="IsGrouped"/> property.
        /// This dependency property indicates the whether the PropertyGrid is grouping the fields.
        /// </summary>
        public bool IsGrouped
        {
            get { return (bool)this.GetValue(IsGroupedProperty); }
            set { this.SetValue(IsGroupedProperty, value); }
        }

        private static void OnIsGroupedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Ungrouping raises Sorted, restores the remembered indicator visibility and drops the
            // groups. Grouping raises Grouped, remembers the current visibility and forces it
            // Visible. For example Collapsed becomes Visible when grouped and returns to Collapsed
            // when ungrouped.
            RadPropertyGrid pg = d as RadPropertyGrid;

            if (!(bool)e.NewValue)
            {
                pg.OnSorted(new RadRoutedEventArgs());

                if (pg.cachedFieldIndicatorVisibility.HasValue)
                {
                    pg.FieldIndicatorVisibility = pg.cachedFieldIndicatorVisibility.Value;
                }

                if (pg.GroupsSourceCollection != null)
                {
                    pg.GroupsSourceCollection.Clear();
                }
            }
            else
            {
                pg.OnGrouped(new RadRoutedEventArgs());
                pg.cachedFieldIndicatorVisibility = pg.FieldIndicatorVisibility;
                pg.FieldIndicatorVisibility = Visibility.Visible;
            }

            // The layout state is updated last, once the grouping flags and visibility are
            // settled.
            pg.UpdateLayoutState();
        }

        #endregion

        #region Grouped Event

        /// <summary>
        /// Routed Event for the Grouped Event.
        /// </summary>
        public static readonly RoutedEvent GroupedEvent =
            EventManager.RegisterRoutedEvent("Grouped", RoutingStrategy.Bubble, typeof(EventHandler<RadRoutedEventArgs>), typeof(RadPropertyGrid));

        /// <summary>
        /// Occurs when the PropertyGrid fields are being grouped by Category.
        /// </summary>
        public event EventHandler<RadRoutedEventArgs> Grouped
        {
            add
            {
                this.AddHandler(GroupedEvent, value);
            }
            remove
            {
                this.RemoveHandler(GroupedEvent, value);
            }
        }

        // Raises the Grouped event.
        internal virtual void OnGrouped(RadRoutedEventArgs e)
        {
            // Sets RoutedEvent on the caller's args and bubbles it, matching OnSorted.
            e.RoutedEvent = GroupedEvent;
            this.RaiseEvent(e);
        }

        #endregion

        #region GroupDefinitions

        /// <summary>
        /// Created on first access as a wrapper over GroupsSourceCollection, so both views show the
        /// same groups.
        /// </summary>
        private GroupDefinitionsCollection groupDefinitions;

        /// <summary>
        /// Gets the collection of GroupingProperties used in PropertyGrid's grouping
        /// </summary>
        public GroupDefinitionsCollection GroupDefinitions
        {
            get
            {
                if (this.groupDefinitions == null)
                {
                    this.groupDefinitions = new GroupDefinitionsCollection(this.GroupsSourceCollection);
                }

                return this.groupDefinitions;
            }
        }

        /// <summary>
        /// Created on first access, so the getter never returns null.
        /// </summary>
        internal ObservableItemCollection<GroupDefinition> GroupsSourceCollection
        {
            get
            {
                if (this.groupsSourceCollection == null)
                {
                    this.groupsSourceCollection = new ObservableItemCollection<GroupDefinition>();
                }

                return this.groupsSourceCollection;
            }
        }

        /// <summary>
        /// Optionally clears the collection, then adds each incoming group unless an existing group
        /// has an equal non-null key, the collection already contains it, or an existing group has
        /// the same Elements sequence. For example an incoming key already present is skipped, and
        /// a group with a new key but elements identical to an existing group is skipped too. A
        /// null list adds nothing.
        /// </summary>
        internal void SynchronizeGroupDefinitions(List<GroupDefinition> groupList, bool shouldClearSourceCollection)
        {
            if (groupList != null && this.GroupsSourceCollection != null)
            {
                if (shouldClearSourceCollection)
                {
                    this.GroupsSourceCollection.Clear();
                }

                foreach (GroupDefinition group in groupList)
                {
                    if (!this.GroupsSourceCollection.Any(g => group.Key != null && g.Key != null && g.Key.Equals(group.Key)) || group.Key == null)
                    {
                        // GroupDefinition's key overrides Equals, which compares SortOrder, which is always true for the GroupName Grouping
                        // Hence the extra check for group.Key == null
                        if (!this.GroupsSourceCollection.Contains(group) && !this.GroupsSourceCollection.Any(g => g.Elements != null && g.Elements.SequenceEqual(group.Elements)))
                        {
                            this.GroupsSourceCollection.Add(group);
                        }
                    }
                }
            }
        }
        #endregion

        #region Group and Expand/Collapse methods

        /// <summary>
        /// Groups PropertyGrid items by Category
        /// </summary>
        public void Group()
        {
            // Setting IsGrouped raises Grouped through the property callback, and only when the
            // value changes.
            this.IsGrouped = true;
        }

        /// <summary>
        /// Expands a specific PropertyGrid group identified by its Key.
        /// </summary>
        /// <param name="groupKey">The key of the GroupDefinition.</param>
        public void ExpandGroup(object groupKey)
        {
            // An unknown key is ignored; the state changes only when the grid is grouped and
            // rendered Flat.
            GroupDefinition group = this.FindGroupByKey(groupKey);
            if (group != null)
            {
                this.ToggleGroupExpandState(group, true);
            }
        }

        /// <summary>
        /// Collapses a specific PropertyGrid group identified by its Key.
        /// </summary>
        /// <param name="groupKey">The key of the GroupDefinition.</param>
        public void CollapseGroup(object groupKey)
        {
            GroupDefinition group = this.FindGroupByKey(groupKey);
            if (group != null)
            {
                this.ToggleGroupExpandState(group, false);
            }
        }

        private void ToggleGroupExpandState(GroupDefinition group, bool isExpanded)
        {
            // Outside grouped Flat rendering, groups are not toggled at all.
            if (this.IsGrouped && this.RenderMode == RenderMode.Flat && group!= null)
            {
                group.IsExpanded = isExpanded;
            }
        }

        private GroupDefinition FindGroupByKey(object groupKey)
        {
            // Groups are matched by Equals on non-null keys; a null key finds nothing, so groups
            // without a key cannot be targeted this way.
            if (groupKey != null)
            {
                return this.GroupsSourceCollection.FirstOrDefault(g => g.Key != null && g.Key.Equals(groupKey));
            }

            return null;
        }

        /// <summary>
        /// Expands all PropertyGrid groups.
        /// </summary>
        public void ExpandAllGroups()
        {
            // Expands every group through the same Flat-and-grouped gate as ExpandGroup.
            this.ModifyAllGroupsState(true);
        }

        /// <summary>
        /// Collapses all PropertyGrid groups.
        /// </summary>
        public void CollapseAllGroups()
        {
            // Collapses every group through the same gate.
            this.ModifyAllGroupsState(false);
        }

        // Expands or collapses all groups.
        private void ModifyAllGroupsState(bool shouldExpand)
        {
            // Notifications are suspended while each group is toggled over a list snapshot, then
            // the presenter is asked explicitly to update its grouped content, because it keeps
            // its own group list.
            if (this.GroupsSourceCollection != null && this.GroupsSourceCollection.Count > 0)
            {
                this.GroupsSourceCollection.SuspendNotifications();
                this.GroupsSourceCollection.ToList().ForEach(g => this.ToggleGroupExpandState(g, shouldExpand));
                this.GroupsSourceCollection.ResumeNotifications();

                // update the presenter's grouplist
                if (this.ItemsPresenter != null)
                {
                    this.ItemsPresenter.UpdateGroupedContent();
                }
            }
        }
        #endregion

        #region Content

        private PropertyGridPresenter itemsPresenter;
        private string cachedAutomationId;
        private ObservableItemCollection<GroupDefinition> groupsSourceCollection;

        /// <summary>
        /// Static cache of property lists shared by all grids and keyed by assembly-qualified type
        /// name; nothing in this class removes entries.
        /// </summary>
        private static Dictionary<string, IEnumerable<ItemPropertyInfo>> itemPropertiesCache;

        /// <summary>
        /// Gets the ItemProperties cache.
        /// </summary>
        internal static Dictionary<string, IEnumerable<ItemPropertyInfo>> ItemPropertiesCache
        {
            get
            {
                // Created on first access.
                if (RadPropertyGrid.itemPropertiesCache == null)
                {
                    RadPropertyGrid.itemPropertiesCache = new Dictionary<string, IEnumerable<ItemPropertyInfo>>();
                }

                return RadPropertyGrid.itemPropertiesCache;
            }
        }

        /// <summary>
        /// Returns null for a null item. A cached entry for the type's assembly-qualified name is
        /// returned whichever branch matches; otherwise descriptors are read and converted, and the
        /// result is stored only for cacheable types. The stored result is a lazy sequence, so each
        /// enumeration converts the captured descriptors again.
        /// </summary>
        internal static IEnumerable<ItemPropertyInfo> RetrieveItemPropertiesFromPropertyDescriptors(object item, PropertySetViewModel propertySetViewModel = null)
        {
            if (item != null)
            {
                var itemType = item.GetType();
                var assemblyQualifiedName = itemType.AssemblyQualifiedName;

                if (RadPropertyGrid.ShouldCachePropertyDescriptorsForType(itemType) && RadPropertyGrid.ItemPropertiesCache.ContainsKey(assemblyQualifiedName))
                {
                    return RadPropertyGrid.ItemPropertiesCache[assemblyQualifiedName];
                }
                else if (RadPropertyGrid.ItemPropertiesCache.ContainsKey(assemblyQualifiedName))// ultimately we don't want an exception here
                {
                    return RadPropertyGrid.ItemPropertiesCache[assemblyQualifiedName];
                }
                else
                {
                    var propertyDescriptors = RadPropertyGrid.GetPropertyDescriptors(item, propertySetViewModel);
                    var result = RadPropertyGrid.CreateItemPropertyInfosFromDescriptors(propertyDescriptors);

                    if (ShouldCachePropertyDescriptorsForType(itemType))
                    {
                        RadPropertyGrid.ItemPropertiesCache.Add(assemblyQualifiedName, result);
                    }

                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Types implementing ICustomTypeDescriptor or IDynamicMetaObjectProvider are not cached
        /// because their properties can differ from one instance to another.
        /// </summary>
        private static bool ShouldCachePropertyDescriptorsForType(Type type)
        {
            return !type.IsCompatibleWith(typeof(ICustomTypeDescriptor)) && !type.IsCompatibleWith(typeof(IDynamicMetaObjectProvider));
        }

        /// <summary>
        /// A lazy iterator that converts one descriptor per step; entries that are neither a
        /// PropertyDescriptor nor a PropertyInfo come out as null.
        /// </summary>
        internal static IEnumerable<ItemPropertyInfo> CreateItemPropertyInfosFromDescriptors(PropertyDescriptorCollection propertyDescriptors)
        {
            foreach (object descriptor in propertyDescriptors)
            {
                yield return CreateItemPropertyInfoFromDescriptor(descriptor);
            }
        }

        /// <summary>
        /// Accepts two descriptor shapes: a PropertyDescriptor goes through its ToItemProperty
        /// extension, and a reflection PropertyInfo becomes an ItemPropertyInfo with its name and
        /// type.
        /// </summary>
        internal static ItemPropertyInfo CreateItemPropertyInfoFromDescriptor(object descriptor)
        {
            var propertyDecsriptor = descriptor as PropertyDescriptor;
            if (propertyDecsriptor != null)
            {
                return propertyDecsriptor.ToItemProperty();
            }

            var propertyInfo = descriptor as PropertyInfo;
            if (propertyInfo != null)
            {
                return new ItemPropertyInfo(propertyInfo.Name, propertyInfo.PropertyType, propertyInfo);
            }

            return null;
        }

        /// <summary>
        /// The first matching case wins: DataRow uses its table's descriptors,
        /// ICustomTypeDescriptor its own, XmlNode and string or primitive types dedicated helpers.
        /// Dynamic objects get a descriptor per runtime member, followed by the type-level
        /// descriptors that every remaining item receives from TypeDescriptor.
        /// </summary>
        internal static PropertyDescriptorCollection GetPropertyDescriptors(object item, PropertySetViewModel propertySetViewModel)
        {
            var itemType = item.GetType();
            var propertyDescriptors = new List<PropertyDescriptor>();

            // The primary aim of all checks below is not to call GetProperties. The reason for this is multiple layers of native calls, without the possibility of managed interruption.
            // Avoiding this for common and frequent cases is a huge gain.

            // If the item is a DataRow - obtain its PropertyDescriptorCollection from its Table. The two native calls later on provide inferior results (no modifiability check).
            if (itemType.IsCompatibleWith(typeof(DataRow)))
            {
                var table = (item as DataRow).Table;
                return table.GetPropertyDescriptorCollection();
            }

            if (itemType.IsCompatibleWith(typeof(ICustomTypeDescriptor)))
            {
                return (item as ICustomTypeDescriptor).GetProperties();
            }

            if (itemType.IsCompatibleWith(typeof(XmlNode)))
            {
                return ListBindingHelper.GetXmlNodeProperties(item as XmlNode);
            }

            // String, primitive and nullable items have no useful members of their own, so a
            // helper supplies descriptors for the value itself.
            if (itemType.IsCompatibleWith(typeof(string)) || itemType.IsPrimitive || itemType.IsNullableType())
            {
                return ItemPropertyInfoHelper.GetPropertyDescriptorsForStringOrPrimitiveElementType(itemType);
            }

            if (itemType.IsDynamicMetaObjectProvider())
            {
                if (itemType == typeof(PropertySet))
                {
                    PropertySet dynamicObject = item as PropertySet;
                    // A meta-object built over a constant expression of the object exposes
                    // GetDynamicMemberNames, the names of the members defined at run time.
                    var dynamicMetaObject = dynamicObject.GetMetaObject(System.Linq.Expressions.Expression.Constant(dynamicObject));
                    var memberNames = dynamicMetaObject.GetDynamicMemberNames();

                    // A PropertySet takes member types from the view model's infos, so a view
                    // model must exist whenever a PropertySet item is described.
                    propertyDescriptors.AddRange(RadPropertyGrid.GetPropertySetDescriptors(memberNames, propertySetViewModel.PropertyInfos));
                }
                else
                {
                    var dynamicObject = item as IDynamicMetaObjectProvider;
                    var dynamicMetaObject = dynamicObject.GetMetaObject(System.Linq.Expressions.Expression.Constant(dynamicObject));
                    var memberNames = dynamicMetaObject.GetDynamicMemberNames();

                    // For other dynamic objects, each runtime member name becomes a
                    // DynamicPropertyDescriptor; a dynamic object with members Name and Age yields
                    // two such descriptors ahead of its type-level ones.
                    propertyDescriptors.AddRange(memberNames.Select(n => new DynamicPropertyDescriptor(n, itemType)).ToArray());
                }
            }

            // Type-level descriptors are appended for every item that reaches this point,
            // including dynamic objects.
            propertyDescriptors.AddRange(TypeDescriptor.GetProperties(itemType).OfType<PropertyDescriptor>());

            return new PropertyDescriptorCollection(propertyDescriptors.ToArray());
        }

        /// <summary>
        /// Lazily pairs each member name with the info of the same PropertyName, compared with
        /// Equals, and builds a descriptor whose component type is PropertySet. Each name needs a
        /// matching info, because a null from FirstOrDefault makes the PropertyType access throw.
        /// </summary>
        internal static IEnumerable<PropertySetPropertyDescriptor> GetPropertySetDescriptors(IEnumerable<string> memberNames, IEnumerable<PropertySetPropertyInfo> propertyInfos)
        {
            foreach (string name in memberNames)
            {
                PropertySetPropertyInfo propertyInfo = propertyInfos.FirstOrDefault(pi => pi.PropertyName.Equals(name));
                yield return new PropertySetPropertyDescriptor(name, typeof(PropertySet), propertyInfo.PropertyType);
            }
        }

        /// <summary>
        /// Cached first VirtualizingStackPanel found in the visual tree; InvalidatePanel resets it
        /// so the next access searches again.
        /// </summary>
        private VirtualizingStackPanel panel;
        /// <summary>
        /// Snapshot of the presenter's content as a list; positions in it serve as vertical scroll
        /// offsets, and it is rebuilt only after being reset to null.
        /// </summary>
        private List<object> contentIndexedList;

        internal VirtualizingStackPanel Panel
        {
            get
            {
                if (this.panel == null)
                {
                    // Only a found panel is cached; a null result, for example before the template
                    // is applied, is searched for again on the next access.
                    this.panel = this.ChildrenOfType<VirtualizingStackPanel>().FirstOrDefault();
                }

                return this.panel;
            }
        }

        internal void InvalidatePanel()
        {
            // Forces the next Panel access to search the visual tree again.
            this.panel = null;
        }

        internal ScrollViewer ScrollViewer
        {
            get
            {
                if (this.Panel != null)
                {
                    // The panel's ScrollOwner is the ScrollViewer that hosts it; with no panel
                    // there is none.
                    return this.Panel.ScrollOwner;
                }

                return null;
            }
        }

        /// <summary>
        /// Offsets and viewport height are treated as item counts. With offset 10 and viewport 8,
        /// index 5 or 20 triggers a scroll and index 12 does not; a definition absent from the list
        /// gives -1 and also scrolls. The list is rebuilt first, and the editor Control in the
        /// field's content is focused once the field is realized.
        /// </summary>
        internal void ScrollIntoViewIfNeed(PropertyDefinition propertyDefinition)
        {
            int index = this.ContentIndexedList.IndexOf(propertyDefinition);

            if (index < this.ScrollViewer.VerticalOffset || index > this.ScrollViewer.VerticalOffset + this.ScrollViewer.ViewportHeight)
            {
                this.InvalidateContentIdexedList();
                this.ScrollIntoViewAsync(propertyDefinition, (f) => ((f.Content as PropertyGridFieldContentPresenter).Content as Control).Focus());
            }
        }

        private void EnsureIndexedList()
        {
            // Requires a presenter; content that is not an enumerable of objects gives an empty
            // list, so lookups return -1.
            var indexedContent = this.ItemsPresenter.Content as IEnumerable<object>;

            if (indexedContent == null)
            {
                this.contentIndexedList = new List<object>();
            }
            else
            {
                this.contentIndexedList = indexedContent.ToList();
            }
        }

        internal List<object> ContentIndexedList
        {
            get
            {
                // Built on first use after each reset, so it stays a stale snapshot until
                // InvalidateContentIdexedList or another reset to null.
                if (this.contentIndexedList == null)
                {
                    this.EnsureIndexedList();
                }

                return this.contentIndexedList;
            }
        }

        internal void InvalidateContentIdexedList()
        {
            // The next ContentIndexedList read rebuilds the snapshot from the presenter's current
            // content.
            this.contentIndexedList = null;
        }
        
        /// <summary>
        /// Scrolls to a <see cref="PropertyDefinition"/> and executes a callback when the item has been generated.
        /// </summary>
        /// <param name="propertyDefinition">Property which the callback specifies the PropertyGridField of.</param>
        /// <param name="finishedCallback">The callback executed after the item has been generated.</param>
        public void ScrollIntoViewAsync(PropertyDefinition propertyDefinition, Action<PropertyGridField> finishedCallback)
        {
            // A null definition is ignored; Hierarchical rendering is rejected with
            // InvalidOperationException, and the search starts with the target and the original
            // definition being the same.
            if (propertyDefinition == null)
            {
                return;
            }

            if (this.RenderMode == RenderMode.Hierarchical)
            {
                throw new InvalidOperationException("ScrollIntoViewAsync is supported only when RenderMode is set to 'Flat'");
            }
            
            this.ScrollViewer.InvalidateScrollInfo();
            this.ScrollIntoViewAsync(propertyDefinition, propertyDefinition, finishedCallback);
        }

        private void ScrollIntoViewAsync(PropertyDefinition targetPropertyDefinition, PropertyDefinition originalPropertyDefinition, Action<PropertyGridField> finishedCallback)
        {
            // Scroll info is refreshed and the definition's position is looked up in the cached
            // snapshot.
            this.ScrollViewer.InvalidateScrollInfo();
            int targetIndex = this.ContentIndexedList.IndexOf(targetPropertyDefinition);

            // A definition absent from the list but with a parent sits inside a collapsed field.
            // For example B nested in collapsed A: A is scrolled to and its field expanded, then
            // the search resumes with A as target and B still the definition to reach.
            if (targetIndex == -1 && targetPropertyDefinition.ParentProperty != null)
            {
                // The field is inside an expandable field so ToggleButton must be clicked
                PropertyDefinition parent = targetPropertyDefinition.ParentProperty;

                this.ScrollIntoViewAsync(parent, (f) =>
                {
                    f.IsExpanded = true;
                    PropertyDefinition originalParent = targetPropertyDefinition.ParentProperty;
                    this.ScrollIntoViewAsync(originalParent, originalPropertyDefinition, finishedCallback);
                });

                return;
            }

            int index = this.ContentIndexedList.IndexOf(originalPropertyDefinition);
            // Found in the list, so it is scrolled to directly and the callback runs once its
            // container exists.
            if (index != -1)
            {
                this.ScrollIntoViewByOffset(index, finishedCallback);
            }
            else if (originalPropertyDefinition.GroupName != null)
            {
                // Otherwise the definition may sit in a collapsed group of the presenter's group
                // list; with no matching group nothing happens and the callback never runs.
                GroupDefinition groupDefinition = this.ItemsPresenter.GroupList.FirstOrDefault(g => g.Key != null && g.Key.Equals(originalPropertyDefinition.GroupName));

                if (groupDefinition != null)
                {
                    if (groupDefinition.IsExpanded)
                    {
                        //This is a safety check - it probably shouldn't be possible to get PropertyDefinition which is not rendered at all
                        return;
                    }

                    //The field has been found in a collapsed group so just reexpand it's group and call ScrollIntoViewAsync again
                    groupDefinition.IsExpanded = true;
                    // The group is expanded, the snapshot is dropped, and the search retries on
                    // the dispatcher after the presenter has re-rendered with the group open.
                    this.contentIndexedList = null;
                    this.Dispatcher.BeginInvoke(new Action(() => this.ScrollIntoViewAsync(originalPropertyDefinition, finishedCallback)));
                }
            }
        }

        private void ScrollIntoViewByOffset(int index, Action<PropertyGridField> successCallback)
        {
            // Scrolls so the item at the given index is at the top, using the index as the offset.
            this.Panel.ScrollOwner.ScrollToVerticalOffset(index);
            // Render priority lets layout generate the containers before the lookup; if the item
            // still has no container, the callback is not run, and a container without a
            // PropertyGridField passes null to it.
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    ItemContainerGenerator generator = this.Panel.ItemContainerGenerator.GetItemContainerGeneratorForPanel(this.Panel);
                    DependencyObject field = generator.ContainerFromItem(this.ContentIndexedList[index]);
                    if (field != null)
                    {
                        PropertyGridField propertyGridField = field.ChildrenOfType<PropertyGridField>().FirstOrDefault();
                        successCallback(propertyGridField);
                    }
                }),
                DispatcherPriority.Render);
        }

        #endregion
        #region SelectedField
        #region Properties

        /// <summary>
        /// Identifies the read-only SelectedField dependency property key.
        /// </summary>
        [Obsolete("This property is obsolete and it will be removed from the API. Please, use SelectedPropertyDefinition property instead.")]
        public static readonly DependencyPropertyKey SelectedFieldPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "SelectedField",
            typeof(PropertyGridField),
            typeof(RadPropertyGrid),
            new PropertyMetadata(new PropertyChangedCallback(OnSelectedFieldChanged)));

        /// <summary>
        /// Identifies the <see cref="SelectedField"/> dependency property.
        /// </summary>
        [Obsolete("This property is obsolete and it will be removed from the API. Please, use SelectedPropertyDefinition property instead.")]
        public static readonly DependencyProperty SelectedFieldProperty = SelectedFieldPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets or sets the <see cref="SelectedField"/> property.
        /// This dependency property indicates the value of the SelectedField property.
        /// </summary>
        [Obsolete("This property is obsolete and it will be removed from the API. Please, use SelectedPropertyDefinition property instead.")]
        public PropertyGridField SelectedField
        {
            get { return (PropertyGridField)this.GetValue(RadPropertyGrid.SelectedFieldProperty); }
            internal set { this.SetValue(RadPropertyGrid.SelectedFieldPropertyKey, value); }
        }

        private static void OnSelectedFieldChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // Forwards the old and new fields to the instance method when the sender is a grid.
            RadPropertyGrid pg = sender as RadPropertyGrid;

            PropertyGridField oldValue = args.OldValue as PropertyGridField;
            PropertyGridField newValue = args.NewValue as PropertyGridField;

            if (pg != null)
            {
                pg.OnSelectedFieldChanged(oldValue, newValue);
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Routed Event for the SelectedFieldChanged Event.
        /// </summary>
        public static readonly RoutedEvent SelectedFieldChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedFieldChanged", RoutingStrategy.Bubble, typeof(EventHandler<PropertyGridFieldEventArgs>), typeof(PropertyGridField));

        /// <summary>
        /// Occurs when the SelectedField property changes.
        /// </summary>
        [Obsolete("This event is obsolete and it will be removed from the API. Please, use SelectionChanged event instead.")]
        public event EventHandler<PropertyGridFieldEventArgs> SelectedFieldChanged
        {
            add { this.AddHandler(SelectedFieldChangedEvent, value); }
            remove { this.RemoveHandler(SelectedFieldChangedEvent, value); }
        }

#endregion

        /// <summary>
        /// Raises the SelectedFieldChanged event.
        /// </summary>
        /// <param name="oldField">The old field.</param>
        /// <param name="newField">The new field</param>
        protected virtual void OnSelectedFieldChanged(PropertyGridField oldField, PropertyGridField newField)
        {
            // Zero- or one-element arrays describe the change, and PropertyDefinition is taken
            // from the new field's DataContext.
            PropertyGridField[] oldItems = (oldField == null) ? new PropertyGridField[] { } : new PropertyGridField[] { oldField };
            PropertyGridField[] newItems = (newField == null) ? new PropertyGridField[] { } : new PropertyGridField[] { newField };

            this.RaiseEvent(new PropertyGridFieldEventArgs(newItems, oldItems)
            {
                RoutedEvent = SelectedFieldChangedEvent,
                Source = this,
                Field = newField,
                PropertyDefinition = newField != null ? newField.DataContext as PropertyDefinition : null
            });
        }

        #endregion

        #region SelectionModee

        /// <summary>
        /// Identifies the <see cref="SelectionMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register(
            "SelectionMode",
            typeof(SelectionMode),
            typeof(RadPropertyGrid),
            new PropertyMetadata(SelectionMode.Single, new PropertyChangedCallback(OnSelectionModeChanged)));

        /// <summary>
        /// Gets or sets the <see cref="SelectionMode"/> property.
        /// This dependency property indicates the SelectionMode value.
        /// </summary>
        public SelectionMode SelectionMode
        {
            get { return (SelectionMode)this.GetValue(SelectionModeProperty); }
            set { this.SetValue(SelectionModeProperty, value); }
        }

        private static void OnSelectionModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Forwards the new mode when the sender is a grid.
            RadPropertyGrid pg = d as RadPropertyGrid;

            if (pg != null)
            {
                pg.OnSelectionModeChanged((SelectionMode)e.NewValue);
            }
        }

        private void OnSelectionModeChanged(SelectionMode currentSelectionMode)
        {
            // Swaps the selection handler; definitions already selected are not changed here.
            this.SetCurrentSelectionHandler(currentSelectionMode);
        }

        #endregion

        #region CanUserSelect

        /// <summary>
        /// Identifies the <see cref="CanUserSelect"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanUserSelectProperty = DependencyProperty.Register(
            "CanUserSelect",
            typeof(bool),
            typeof(RadPropertyGrid),
            new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets the <see cref="CanUserSelect"/> property. 
        /// This dependency property indicates whether the user can select property definitions.
        /// </summary>
        public bool CanUserSelect
        {
            get { return (bool)this.GetValue(CanUserSelectProperty); }
            set { this.SetValue(CanUserSelectProperty, value); }
        }

        #endregion

        /// <summary>
        /// Routed Event for the SelectionChanged Event.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(EventHandler<SelectionChangeEventArgs>), typeof(RadPropertyGrid));

        /// <summary>
        /// Occurs when the SelectedItem property changes.
        /// </summary>
        public event EventHandler<SelectionChangeEventArgs> SelectionChanged
        {
            add { this.AddHandler(SelectionChangedEvent, value); }
            remove { this.RemoveHandler(SelectionChangedEvent, value); }
        }

        #region SelectedPropertyDefinition

        /// <summary>
        /// Identifies the <see cref="SelectedPropertyDefinition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedPropertyDefinitionProperty = DependencyProperty.Register(
            "SelectedPropertyDefinition",
            typeof(PropertyDefinition),
            typeof(RadPropertyGrid),
            new PropertyMetadata(new PropertyChangedCallback(OnSelectedPropertyDefinitionChanged)));

        /// <summary>
        /// Gets or sets the SelectedPropertyDefinition property.
        /// This dependency property indicates the SelectedPropertyDefinition value.
        /// </summary>
        public PropertyDefinition SelectedPropertyDefinition
        {
            get { return (PropertyDefinition)this.GetValue(SelectedPropertyDefinitionProperty); }
            set { this.SetValue(SelectedPropertyDefinitionProperty, value); }
        }

        private static void OnSelectedPropertyDefinitionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            RadPropertyGrid pg = sender as RadPropertyGrid;
            PropertyDefinition newValue = args.NewValue as PropertyDefinition;
            PropertyDefinition oldValue = args.OldValue as PropertyDefinition;

            // Order matters: the selection handler reacts first, then the presenter and
            // SelectionChanged are updated, and finally CurrentPropertyDefinition follows, which
            // toggles the IsCurrent flags.
            if (pg != null)
            {
                pg.SelectionHandler.HandleSelectedPropertyDefinitionChange(oldValue, newValue);
                pg.OnSelectedPropertyDefinitionChanged(oldValue, newValue);
                pg.SynchronizeWithSelectedPropertyDefinition(newValue);
            }
        }

        private void SynchronizeWithSelectedPropertyDefinition(PropertyDefinition newPropertyDefinition)
        {
            // Assigns only on a real change, matching the setter's own guard.
            if (newPropertyDefinition != this.CurrentPropertyDefinition)
            {
                this.CurrentPropertyDefinition = newPropertyDefinition;
            }
        }

        private void OnSelectedPropertyDefinitionChanged(PropertyDefinition oldPropertyDefinition, PropertyDefinition newPropertyDefinition)
        {
            // Pushes the new selection to the presenter when one exists, then reports it as zero-
            // or one-item added and removed lists.
            if (this.ItemsPresenter != null)
            {
                this.ItemsPresenter.SelectedPropertyDefinition = newPropertyDefinition;
            }

            PropertyDefinition[] removedItems = (oldPropertyDefinition == null) ? new PropertyDefinition[] { } : new PropertyDefinition[] { oldPropertyDefinition };
            PropertyDefinition[] addedItems = (newPropertyDefinition == null) ? new PropertyDefinition[] { } : new PropertyDefinition[] { newPropertyDefinition };

            this.RaiseSelectionChangedEvent(addedItems, removedItems);
        }
        #endregion

        #region SelectedPropertyDefinitions
        /// <summary>
        /// Gets a <see cref="PropertyDefinition"/> collection containing all selected property definitions.
        /// </summary>
        public ObservableCollection<PropertyDefinition> SelectedPropertyDefinitions
        {
            // Created on first read, usually from GenerateSubscriptions on Loaded, seeded from
            // definitions already flagged IsSelected.
            get
            {
                if (this.selectedPropertyDefinitions == null)
                {
                    this.selectedPropertyDefinitions = this.InitializeSelectedPropertyDefinitions();
                }

                return this.selectedPropertyDefinitions;
            }
        }

        private ObservableCollection<PropertyDefinition> selectedPropertyDefinitions;

        private ObservableCollection<PropertyDefinition> InitializeSelectedPropertyDefinitions()
        {
            // Top-level definitions [A(selected), B, C(selected)] with B's nested B1 selected give
            // the list [A, C, B1] and SelectedPropertyDefinition A; nested definitions are never
            // chosen as the single selection here.
            PropertyDefinition initiallySelected = this.PropertyDefinitions.Where(p => p.IsSelected).FirstOrDefault();
            List<PropertyDefinition> allInitiallySelected = this.PropertyDefinitions.Where(p => p.IsSelected).ToList();
            this.InitializeSelectedNestedPropertyDefinitions(allInitiallySelected);
            this.SelectedPropertyDefinition = initiallySelected;

            return new ObservableCollection<PropertyDefinition>(allInitiallySelected);
        }

        /// <summary>
        /// Scans only one nesting level below the top-level definitions, appending selected nested
        /// definitions after the top-level ones.
        /// </summary>
        private void InitializeSelectedNestedPropertyDefinitions(List<PropertyDefinition> initiallySelectedPropertyDefinitions)
        {
            foreach (PropertyDefinition item in this.PropertyDefinitions)
            {
                PropertyDefinitionCollection nestedDefinitions = item.NestedProperties;
                if (nestedDefinitions.Count > 0)
                {
                    foreach (var nestedDefinition in nestedDefinitions)
                    {
                        if (nestedDefinition.IsSelected)
                        {
                            initiallySelectedPropertyDefinitions.Add(nestedDefinition);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors edits of the selection collection into IsSelected flags: Add selects, Remove
        /// deselects, and Reset, as raised by Clear, deselects top-level and first-level nested
        /// definitions. The flag changes come back through ItemChanged, where Contains checks stop
        /// the round trip; Replace and Move are ignored.
        /// </summary>
        private void OnSelectedPropertyDefinitionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                SelectPropertyDefinitions(e.NewItems);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                UnselectPropertyDefinitions(e.OldItems);
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                this.ClearSelectedPropertyDefinitions();
            }
        }

        private void SetSelectedPropertyDefinition(PropertyDefinition propertyDefinition)
        {
            // A selected definition wins; otherwise the last entry of the selection list is used,
            // and an empty list clears the selection. For example deselecting C from [A, C] leaves
            // A selected.
            if (propertyDefinition != null && propertyDefinition.IsSelected)
            {
                this.SelectedPropertyDefinition = propertyDefinition;
            }
            else if (this.SelectedPropertyDefinitions.Count > 0)
            {
                this.SelectedPropertyDefinition = this.SelectedPropertyDefinitions.LastOrDefault();
            }
            else
            {
                this.SelectedPropertyDefinition = null;
            }
        }

        private void UpdateSelectedPropertyDefinitions(PropertyDefinition propertyDefinition)
        {
            // The Contains checks keep each definition in the list at most once and avoid repeated
            // notifications when the flag is reported again.
            if (propertyDefinition != null)
            {
                if (propertyDefinition.IsSelected && !this.SelectedPropertyDefinitions.Contains(propertyDefinition))
                {
                    this.SelectedPropertyDefinitions.Add(propertyDefinition);
                }
                else if (!propertyDefinition.IsSelected && this.SelectedPropertyDefinitions.Contains(propertyDefinition))
                {
                    this.SelectedPropertyDefinitions.Remove(propertyDefinition);
                }
            }
        }

        private static void SelectPropertyDefinitions(IList list)
        {
            if (list != null)
            {
                // The list is copied before filtering, and only definitions not yet selected are
                // flagged, so no redundant change notifications are raised.
                IEnumerable<PropertyDefinition> unSelectedItems = list.OfType<PropertyDefinition>().ToList().Where(p => p.IsSelected == false);
                foreach (PropertyDefinition itemToSelect in unSelectedItems)
                {
                    itemToSelect.IsSelected = true;
                }
            }
        }

        private static void UnselectPropertyDefinitions(IList list)
        {
            if (list != null)
            {
                // Same approach as SelectPropertyDefinitions: copy first, then clear only the
                // flags that are set.
                List<PropertyDefinition> allUnselectedItems = list.OfType<PropertyDefinition>().ToList();
                IEnumerable<PropertyDefinition> selectedItems = allUnselectedItems.Where(p => p.IsSelected == true);
                foreach (PropertyDefinition itemToUnselect in selectedItems)
                {
                    itemToUnselect.IsSelected = false;
                }
            }
        }

        private void ClearSelectedPropertyDefinitions()
        {
            // Clears flags on top-level definitions and on one level of nested definitions, the
            // same depth the initial seeding scans.
            foreach (PropertyDefinition definition in this.PropertyDefinitions)
            {
                definition.IsSelected = false;

                var nestedDefinitions = definition.NestedProperties.Where(p => p.IsSelected == true);
                foreach (var item in nestedDefinitions)
                {
                    item.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Raises the SelectionChanged event.
        /// </summary>
        /// <param name="addedItems">The added items.</param>
        /// <param name="removedItems">The removed items.</param>
        internal void RaiseSelectionChangedEvent(IList<object> addedItems, IList<object> removedItems)
        {
            // Bubbles SelectionChanged with the given added and removed items.
            SelectionChangeEventArgs e = new SelectionChangeEventArgs(addedItems, removedItems);
            e.RoutedEvent = SelectionChangedEvent;
            
            this.RaiseEvent(e);
        }

        /// <summary>
        /// Clears the currently selected property definition.
        /// </summary>
        internal void ClearSelectedPropertyDefinition()
        {
            // Clearing returns the property to its default of null and runs the change callback if
            // a definition was selected.
            this.ClearValue(SelectedPropertyDefinitionProperty);
        }
        #endregion

        #region private

        /// <summary>
        /// Returns the element itself when it is a field; returns null when ShouldGetFocusedField
        /// claims it, such as the nested-properties toggle button; otherwise returns the nearest
        /// ancestor field, or null when there is none.
        /// </summary>
        internal static PropertyGridField GetFocusedField(FrameworkElement focusedElement)
        {
            PropertyGridField field = focusedElement as PropertyGridField;
            if (field != null)
            {
                return field;
            }

            PropertyGridField parent;
            if (RadPropertyGrid.ShouldGetFocusedField(focusedElement, out parent))
            {
                return parent;
            }

            return focusedElement.ParentOfType<PropertyGridField>();
        }

        private static bool ShouldGetFocusedField(FrameworkElement focusedElement, out PropertyGridField parentField)
        {
            parentField = null;

            // A click on the expander button named PART_NestedPropertiesButton yields no field, so
            // expanding nested properties does not change the selection.
            RadToggleButton toggleButton = focusedElement.ParentOfType<RadToggleButton>();
            if (toggleButton != null && toggleButton.Name == "PART_NestedPropertiesButton")
            {
                parentField = null;
                return true;
            }

            Popup popup = focusedElement.ParentOfType<Popup>();
            if (popup != null && popup.ChildrenOfType<RadPropertyGrid>() == null)
            {
                parentField = null;
                return true;
            }

            return false;
        }


        internal void SetCurrentSelectionHandler(SelectionMode selectionMode)
        {
            // Multiple and Extended allow several selected definitions; Single and any other value
            // fall back to single selection, with CanSelectMultiple kept in step.
            switch (selectionMode)
            {
                case SelectionMode.Multiple:

                    this.SelectionHandler = new MultipleSelectionHandler();
                    this.CanSelectMultiple = true;
                    break;
                case SelectionMode.Extended:
                    this.SelectionHandler = new ExtendedSelectionHandler();
                    this.CanSelectMultiple = true;
                    break;
                case SelectionMode.Single:
                default:
                    this.SelectionHandler = new SingleSelectionHandler();
                    this.CanSelectMultiple = false;
                    break;
            }
        }

        /// <summary>
        /// Created on first access as a single-selection handler, so the getter never returns null;
        /// the setter ignores reassigning the same instance.
        /// </summary>
        private ISelectionHandler selectionHandler;

        internal ISelectionHandler SelectionHandler
        {
            get
            {
                if (this.selectionHandler == null)
                {
                    this.selectionHandler = new SingleSelectionHandler();
                }

                return this.selectionHandler;
            }

            set
            {
                if (this.selectionHandler == value)
                {
                    return;
                }

                this.selectionHandler = value;
            }
        }

        /// <summary>
        /// Set by SetCurrentSelectionHandler; the default false matches the default Single
        /// selection mode.
        /// </summary>
        private bool canSelectedMultiple;

        internal bool CanSelectMultiple
        {
            get 
            { 
                return this.canSelectedMultiple; 
            }

            set 
            { 
                this.canSelectedMultiple = value; 
            }
        }

        internal PropertyGridField PreviousTappedField { get; set; }

        #endregion
        #region touch
       
        /// <summary>
        /// Touch counterpart of OnMouseLeftButtonDown: the same selection logic runs when selection
        /// is allowed. The tapped field's content is focused and the tap is forwarded to the field
        /// even when selection is off.
        /// </summary>
        internal virtual void OnTapDown(FrameworkElement originalSource)
        {
            if (this.CanUserSelect)
            {
                PropertyGridField field = RadPropertyGrid.GetFocusedField(originalSource);

                if (this.SelectionHandler != null)
                {
                    PropertyDefinition selectedPropertyDefinition = this.SelectionHandler.Select(field, this.SelectedPropertyDefinitions);
                    SetSelectedPropertyDefinition(selectedPropertyDefinition);
                }
            }

            // Uses the element itself when it is a field, otherwise its nearest ancestor field; a
            // tap outside any field does nothing further.
            PropertyGridField pgField = (originalSource as PropertyGridField) ?? originalSource.ParentOfType<PropertyGridField>();
            if (pgField != null)
            {
                (pgField.Content as Control).Focus();
                pgField.OnTapDown();
            }
        }

#endregion
    }
}
