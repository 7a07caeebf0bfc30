/*
 * Supplies the shared state and command logic for a control that steps through a data source one
 * item at a time. Setting Source discards the cached CollectionNavigatorViewModel, and the
 * NavigatorViewModel getter lazily builds a new one from Source on its next read. The static
 * command handlers move, add, delete or edit through the view model's collection view and then
 * call UpdateReadOnlyProperties. That method copies the view model's flags, position and count
 * into read-only dependency properties and asks the command manager to re-query CanExecute.
 * Writing CurrentIndex or CurrentItem works the other way: it moves the view's current position
 * first, then runs the same refresh.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Provides a common base class for both <see cref="RadCollectionNavigator"/> and <see cref="CollectionNavigator"/>.
    /// </summary>
    public abstract class CollectionNavigatorBase : Control, IDisposable
    {
        /// <summary>
        /// Cached view model built from Source. Read it through NavigatorViewModel so it is created
        /// on demand; OnSourceChanged clears it so a view over an old source is not kept.
        /// </summary>
        CollectionNavigatorViewModel navigatorViewModel;

        #region Commands

        /// <summary>
        /// CanExecute handler for delete. If the sender is not a navigator or has no Source,
        /// CanExecute keeps its default of false. The event is marked handled in every case, so the
        /// query does not route further up the element tree.
        /// </summary>
        internal static void CanDeleteExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CollectionNavigatorBase control = sender as CollectionNavigatorBase;
            if (control != null && control.NavigatorViewModel != null)
            {
                e.CanExecute = control.NavigatorViewModel.CanDeleteItem;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Follows the same pattern as CanDeleteExecute, reporting the view model's CanAddNew; the
        /// command stays disabled while no Source is set.
        /// </summary>
        internal static void CanAddNewExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CollectionNavigatorBase control = sender as CollectionNavigatorBase;
            if (control != null && control.NavigatorViewModel != null)
            {
                e.CanExecute = control.NavigatorViewModel.CanAddNew;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Adds through the source itself when it implements IEditableCollectionView; otherwise it
        /// adds through the internal view if that view is editable. If neither is editable, nothing
        /// is added. The refresh afterwards runs either way, so the flags, count and current item
        /// track the view's state.
        /// </summary>
        internal static void OnAddNew(object sender, ExecutedRoutedEventArgs e)
        {
            CollectionNavigatorBase control = sender as CollectionNavigatorBase;
            if (control != null && control.NavigatorViewModel != null)
            {
                if (control.NavigatorViewModel.EditablelCollectionViewSource != null)
                {
                    control.NavigatorViewModel.EditablelCollectionViewSource.AddNew();
                }
                else
                {
                    IEditableCollectionView editableColletionViewSource = control.NavigatorViewModel.InternalCollectionViewSource as IEditableCollectionView;
                    if (editableColletionViewSource != null)
                    {
                        editableColletionViewSource.AddNew();
                    }
                }

                control.UpdateReadOnlyProperties();
            }
        }

        /// <summary>
        /// Removes the view's current item, using the same preference for the source's own
        /// IEditableCollectionView over the internal view as OnAddNew.
        /// </summary>
        internal static void OnDelete(object sender, ExecutedRoutedEventArgs e)
        {
            CollectionNavigatorBase control = sender as CollectionNavigatorBase;
            if (control != null && control.NavigatorViewModel != null)
            {
                // The item is taken from the internal view before the editable target is chosen,
                // so the item removed is the one the view reports as current, even when removal
                // goes through the source object.
                object currentItem = control.NavigatorViewModel.InternalCollectionViewSource.CurrentItem;
                if (control.NavigatorViewModel.EditablelCollectionViewSource != null)
                {
                    control.NavigatorViewModel.EditablelCollectionViewSource.Remove(currentItem);
                }
                else
                {
                    IEditableCollectionView editableColletionViewSource = control.NavigatorViewModel.InternalCollectionViewSource as IEditableCollectionView;
                    if (editableColletionViewSource != null)
                    {
                        editableColletionViewSource.Remove(currentItem);
                    }
                }

                // Refreshes so CurrentIndex, CurrentItem and ItemCount reflect the view after the
                // removal, and so the delete and move commands are re-queried against the smaller
                // count.
                control.UpdateReadOnlyProperties();
            }
        }

        /// <summary>
        /// Moves the view to its first item, then refreshes so CurrentIndex and CurrentItem follow
        /// the new position; the last, next and previous handlers below take the same two steps.
        /// </summary>
        internal static void OnMoveCurrentToFirst(object sender, ExecutedRoutedEventArgs e)
        {
            CollectionNavigatorBase control = sender as CollectionNavigatorBase;
            if (control != null && control.NavigatorViewModel != null)
            {
                control.NavigatorViewModel.InternalCollectionViewSource.MoveCurrentToFirst();
                control.UpdateReadOnlyProperties();
            }
        }

        /// <summary>
        /// Enabled only when the view is past position 0, because the view model's
        /// CanMoveToFirstItem reuses its previous-item test.
        /// </summary>
        internal static void CanMoveCurrentToFirstExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CollectionNavigatorBase control = sender as CollectionNavigatorBase;
            if (control != null && control.NavigatorViewModel != null)
            {
                e.CanExecute = control.NavigatorViewModel.CanMoveToFirstItem;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Moves to the last item; the refresh afterwards disables the next and last commands
        /// because no later position remains.
        /// </summary>
        internal static void OnMoveCurrentToLast(object sender, ExecutedRoutedEventArgs e)
        {
            CollectionNavigatorBase control = sender as CollectionNavigatorBase;
            if (control != null && control.NavigatorViewModel != null)
            {
                control.NavigatorViewModel.InternalCollectionViewSource.MoveCurrentToLast();
                control.UpdateReadOnlyProperties();
            }
        }

        /// <summary>
        /// Enabled while a later item exists, so the command turns off once the view is on the last
        /// item.
        /// </summary>
        internal static void CanMoveCurrentToLastExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CollectionNavigatorBase control = sender as CollectionNavigatorBase;
            if (control != null && control.NavigatorViewModel != null)
            {
                e.CanExecute = control.NavigatorViewModel.CanMoveToLastItem;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Advances by one and refreshes; CanMoveCurrentToNextExecute keeps this from running at
        /// the last position.
        /// </summary>
        internal static void OnMoveCurrentToNext(object sender, ExecutedRoutedEventArgs e)
        {
            CollectionNavigatorBase control = sender as CollectionNavigatorBase;
            if (control != null && control.NavigatorViewModel != null)
            {
                control.NavigatorViewModel.InternalCollectionViewSource.MoveCurrentToNext();
                control.UpdateReadOnlyProperties();
            }
        }

        /// <summary>
        /// For a view of 5 items, the view model enables this at positions 0 to 3 and disables it
        /// at position 4.
        /// </summary>
        internal static void CanMoveCurrentToNextExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CollectionNavigatorBase control = sender as CollectionNavigatorBase;
            if (control != null && control.NavigatorViewModel != null)
            {
                e.CanExecute = control.NavigatorViewModel.CanMoveToNextItem;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Steps back by one and refreshes; CanMoveCurrentToPreviousExecute keeps this from running
        /// at position 0.
        /// </summary>
        internal static void OnMoveCurrentToPrevious(object sender, ExecutedRoutedEventArgs e)
        {
            CollectionNavigatorBase control = sender as CollectionNavigatorBase;
            if (control != null && control.NavigatorViewModel != null)
            {
                control.NavigatorViewModel.InternalCollectionViewSource.MoveCurrentToPrevious();
                control.UpdateReadOnlyProperties();
            }
        }

        /// <summary>
        /// Disabled at position 0 and at -1, the position before the first item.
        /// </summary>
        internal static void CanMoveCurrentToPreviousExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CollectionNavigatorBase control = sender as CollectionNavigatorBase;
            if (control != null && control.NavigatorViewModel != null)
            {
                e.CanExecute = control.NavigatorViewModel.CanMoveToPreviousItem;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Starts an edit on the current item, preferring the source's own IEditableCollectionView
        /// over the internal view, as OnAddNew and OnDelete do; if neither is editable, the command
        /// does nothing.
        /// </summary>
        internal static void OnBeginEdit(object sender, ExecutedRoutedEventArgs e)
        {
            CollectionNavigatorBase control = sender as CollectionNavigatorBase;
            if (control != null && control.NavigatorViewModel != null)
            {
                object currentItem = control.NavigatorViewModel.InternalCollectionViewSource.CurrentItem;
                if (control.NavigatorViewModel.EditablelCollectionViewSource != null)
                {
                    control.NavigatorViewModel.EditablelCollectionViewSource.EditItem(currentItem);
                }
                else
                {
                    IEditableCollectionView editableCollectionViewSource = control.NavigatorViewModel.InternalCollectionViewSource as IEditableCollectionView;
                    if (editableCollectionViewSource != null)
                    {
                        editableCollectionViewSource.EditItem(currentItem);
                    }
                }
            }
        }

        /// <summary>
        /// The view model's CanBeginEdit requires the internal view to be editable and to hold at
        /// least one item.
        /// </summary>
        internal static void CanBeginEditExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CollectionNavigatorBase control = sender as CollectionNavigatorBase;
            if (control != null && control.NavigatorViewModel != null)
            {
                e.CanExecute = control.NavigatorViewModel.CanBeginEdit;
            }
            e.Handled = true;
        }

        #endregion

        /// <summary>
        /// Identifies da Source dependency property.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source",
            typeof(IEnumerable),
            typeof(CollectionNavigatorBase),
            new PropertyMetadata(OnSourceChanged));

        /// <summary>
        /// Identifies the CurrentIndex dependency property.
        /// </summary>
        public static readonly DependencyProperty CurrentIndexProperty = DependencyProperty.Register(
            "CurrentIndex",
            typeof(int),
            typeof(CollectionNavigatorBase),
            new PropertyMetadata(-1, OnCurrentIndexChanged));

        /// <summary>
        /// Identifies the CurrentItem dependency property.
        /// </summary>
        public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register(
            "CurrentItem",
            typeof(object),
            typeof(CollectionNavigatorBase),
            new PropertyMetadata(OnCurrentItemChanged));

        /// <summary>
        /// Identifies the CanMoveToFirstItemPropertyKey dependency property.
        /// </summary>
        public static readonly DependencyPropertyKey CanMoveToFirstItemPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "CanMoveToFirstItem",
            typeof(bool),
            typeof(CollectionNavigatorBase),
            new PropertyMetadata());

        /// <summary>
        /// Identifies the CanMoveToFirstItem dependency property.
        /// </summary>
        public static readonly DependencyProperty CanMoveToFirstItemProperty = CanMoveToFirstItemPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the CanMoveToPreviousItemPropertyKey dependency property.
        /// </summary>
        public static readonly DependencyPropertyKey CanMoveToPreviousItemPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "CanMoveToPreviousItem",
            typeof(bool),
            typeof(CollectionNavigatorBase),
            new PropertyMetadata());

        /// <summary>
        /// Identifies the CanMoveToPreviousItem dependency property.
        /// </summary>
        public static readonly DependencyProperty CanMoveToPreviousItemProperty = CanMoveToPreviousItemPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the CanMoveToLastItemPropertyKey dependency property.
        /// </summary>
        public static readonly DependencyPropertyKey CanMoveToLastItemPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "CanMoveToLastItem",
            typeof(bool),
            typeof(CollectionNavigatorBase),
            new PropertyMetadata());

        /// <summary>
        /// Identifies the CanMoveToLastItem dependency property.
        /// </summary>
        public static readonly DependencyProperty CanMoveToLastItemProperty = CanMoveToLastItemPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the CanMoveToNextItemPropertyKey dependency property.
        /// </summary>
        public static readonly DependencyPropertyKey CanMoveToNextItemPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "CanMoveToNextItem",
            typeof(bool),
            typeof(CollectionNavigatorBase),
            new PropertyMetadata());

        /// <summary>
        /// Identifies the CanMoveToNextItem dependency property.
        /// </summary>
        public static readonly DependencyProperty CanMoveToNextItemProperty = CanMoveToNextItemPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the ItemCountPropertyKey dependency property.
        /// </summary>
        public static readonly DependencyPropertyKey ItemCountPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "ItemCount",
            typeof(int),
            typeof(CollectionNavigatorBase),
            new PropertyMetadata());

        /// <summary>
        /// Identifies the ItemCount dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemCountProperty = ItemCountPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the CollectionViewPropertyKey dependency property.
        /// </summary>
        public static readonly DependencyPropertyKey CollectionViewPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "CollectionView",
            typeof(ICollectionView),
            typeof(CollectionNavigatorBase),
            new PropertyMetadata());

        /// <summary>
        /// Identifies the CollectionView dependency property.
        /// </summary>
        public static readonly DependencyProperty CollectionViewProperty = CollectionViewPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the CanDeletePropertyKey dependency property.
        /// </summary>
        public static readonly DependencyPropertyKey CanDeletePropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "CanDelete",
            typeof(bool),
            typeof(CollectionNavigatorBase),
            new PropertyMetadata());

        /// <summary>
        /// Identifies the CanDelete dependency property.
        /// </summary>
        public static readonly DependencyProperty CanDeleteProperty = CanDeletePropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the CanEditPropertyKey dependency property.
        /// </summary>
        public static readonly DependencyPropertyKey CanEditPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "CanEdit",
            typeof(bool),
            typeof(CollectionNavigatorBase),
            new PropertyMetadata());

        /// <summary>
        /// Identifies the CanEdit dependency property.
        /// </summary>
        public static readonly DependencyProperty CanEditProperty = CanEditPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the CanAddNewPropertyKey dependency property.
        /// </summary>
        public static readonly DependencyPropertyKey CanAddNewPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "CanAddNew",
            typeof(bool),
            typeof(CollectionNavigatorBase),
            new PropertyMetadata());

        /// <summary>
        /// Identifies the CanAddNew dependency property.
        /// </summary>
        public static readonly DependencyProperty CanAddNewProperty = CanAddNewPropertyKey.DependencyProperty;

        #region Properties

        /// <summary>
        /// The getter lazily creates the view model the first time it is read while Source is
        /// non-null. While Source is null it stays null, and every command handler and
        /// UpdateReadOnlyProperties skip their work. The setter lets OnSourceChanged clear the
        /// cache.
        /// </summary>
        internal CollectionNavigatorViewModel NavigatorViewModel
        {
            get
            {
                if (this.navigatorViewModel == null && this.Source != null)
                {
                    this.navigatorViewModel = new CollectionNavigatorViewModel(this.Source);
                }

                return this.navigatorViewModel;
            }
            set
            {
                this.navigatorViewModel = value;
            }
        }

        /// <summary>
        /// Gets or sets the data source. Setting this property will 
        /// automatically create a <see cref="QueryableCollectionView"/> that wraps the underlying data.
        /// </summary>
        public IEnumerable Source
        {
            get
            {
                return (IEnumerable)this.GetValue(CollectionNavigatorBase.SourceProperty);
            }
            set
            {
                this.SetValue(CollectionNavigatorBase.SourceProperty, value);
            }
        }
        
        /// <summary>
        /// The view model is dropped before the refresh, so UpdateReadOnlyProperties reads through
        /// the getter, which wraps the new Source in a fresh view model and view. Refreshing first
        /// would publish values taken from the old source.
        /// </summary>
        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CollectionNavigatorBase navigator = d as CollectionNavigatorBase;
            if (navigator != null)
            {
                navigator.NavigatorViewModel = null;
                navigator.UpdateReadOnlyProperties();
            }
        }

        /// <summary>
        /// Gets or sets the CurrentIndex property. Default value is -1.
        /// </summary>
        public int CurrentIndex
        {
            get
            {
                return (int)this.GetValue(CollectionNavigatorBase.CurrentIndexProperty);
            }
            set
            {
                this.SetValue(CollectionNavigatorBase.CurrentIndexProperty, value);
            }
        }

        /// <summary>
        /// Moves the view to the new index and refreshes. The refresh writes CurrentIndex back from
        /// the view's CurrentPosition; because a dependency property raises this callback only when
        /// its value changes, the write-back ends once the index matches the view. If CurrentIndex
        /// is set while Source is null, only the property value changes and no view is moved.
        /// </summary>
        private static void OnCurrentIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CollectionNavigatorBase control = d as CollectionNavigatorBase;
            if (control != null && control.NavigatorViewModel != null)
            {
                control.NavigatorViewModel.InternalCollectionViewSource.MoveCurrentToPosition((int)e.NewValue);
                control.UpdateReadOnlyProperties();
            }
        }

        /// <summary>
        /// Gets or sets the CurrentItem property.
        /// </summary>
        public object CurrentItem
        {
            get
            {
                return this.GetValue(CollectionNavigatorBase.CurrentItemProperty);
            }
            set
            {
                this.SetValue(CollectionNavigatorBase.CurrentItemProperty, value);
            }
        }

        /// <summary>
        /// Moves the view to the given object and refreshes. As in OnCurrentIndexChanged, both
        /// CurrentItem and CurrentIndex are then reset from the view, so the two stay in step
        /// whichever one the caller set.
        /// </summary>
        private static void OnCurrentItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CollectionNavigatorBase control = d as CollectionNavigatorBase;
            if (control != null && control.NavigatorViewModel != null)
            {
                control.NavigatorViewModel.InternalCollectionViewSource.MoveCurrentTo(e.NewValue);
                control.UpdateReadOnlyProperties();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the data source contains items to move to.
        /// </summary>
        public bool CanMoveToFirstItem
        {
            get
            {
                return (bool)GetValue(CanMoveToFirstItemProperty);
            }
            // The private setter writes through the property key, because only the
            // DependencyPropertyKey can set a read-only dependency property;
            // UpdateReadOnlyProperties is the writer in the code shown.
            private set
            {
                SetValue(CanMoveToFirstItemPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the data source contains items to move to.
        /// </summary>
        public bool CanMoveToPreviousItem
        {
            get
            {
                return (bool)GetValue(CanMoveToPreviousItemProperty);
            }
            private set
            {
                SetValue(CanMoveToPreviousItemPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the data source contains items to move to.
        /// </summary>
        public bool CanMoveToLastItem
        {
            get
            {
                return (bool)GetValue(CanMoveToLastItemProperty);
            }
            private set
            {
                SetValue(CanMoveToLastItemPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the data source contains items to move to.
        /// </summary>
        public bool CanMoveToNextItem
        {
            get
            {
                return (bool)GetValue(CanMoveToNextItemProperty);
            }
            private set
            {
                SetValue(CanMoveToNextItemPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets the value of the ItemCount property.
        /// </summary>
        public int ItemCount
        {
            get
            {
                return (int)GetValue(ItemCountProperty);
            }
            // Holds the view model's ItemCount, which is -1 when the view model has no internal
            // view.
            private set
            {
                SetValue(ItemCountPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets the view that wraps the data source. Use this property instead of the Source property if you need to
        /// access the CurrentItem or CurrentPosition properties.
        /// </summary>
        public ICollectionView CollectionView
        {
            get
            {
                return (ICollectionView)GetValue(CollectionViewProperty);
            }
            // Set by UpdateReadOnlyProperties to the view model's internal view, so after a Source
            // change it refers to the new wrapper rather than the old one.
            private set
            {
                SetValue(CollectionViewPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the current item can be deleted. Note that this property is read-only.
        /// </summary>
        public bool CanDelete
        {
            get
            {
                return (bool)GetValue(CanDeleteProperty);
            }
            // Writes through CanDeletePropertyKey, since a read-only dependency property accepts
            // values only through its key; the same holds for CanEdit and CanAddNew below.
            set
            {
                SetValue(CanDeletePropertyKey, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the current item can be edited. Note that this property is read-only.
        /// </summary>
        public bool CanEdit
        {
            get
            {
                return (bool)GetValue(CanEditProperty);
            }
            set
            {
                SetValue(CanEditPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether an item can be added. Note that this property is read-only.
        /// </summary>
        public bool CanAddNew
        {
            get
            {
                return (bool)GetValue(CanAddNewProperty);
            }
            set
            {
                SetValue(CanAddNewPropertyKey, value);
            }
        }

        #endregion

        /// <summary>
        /// Copies the view model's state into the read-only dependency properties, so bindings and
        /// the automation peer's item status read current values. Writing CurrentIndex and
        /// CurrentItem here re-enters their change callbacks, which move the view to where it
        /// already is and call this method again. The nested calls find those values already equal
        /// and raise no further callbacks, so the recursion stops.
        /// </summary>
        internal virtual void UpdateReadOnlyProperties()
        {
            if (this.NavigatorViewModel != null)
            {
                this.CanAddNew = this.NavigatorViewModel.CanAddNew;
                this.CanDelete = this.NavigatorViewModel.CanDeleteItem;
                this.CanEdit = this.NavigatorViewModel.CanBeginEdit;
                this.CurrentIndex = this.NavigatorViewModel.InternalCollectionViewSource.CurrentPosition;
                this.CurrentItem = this.NavigatorViewModel.InternalCollectionViewSource.CurrentItem;
                this.CanMoveToFirstItem = this.NavigatorViewModel.CanMoveToFirstItem;
                this.CanMoveToLastItem = this.NavigatorViewModel.CanMoveToLastItem;
                this.CanMoveToNextItem = this.NavigatorViewModel.CanMoveToNextItem;
                this.CanMoveToPreviousItem = this.NavigatorViewModel.CanMoveToPreviousItem;
                this.ItemCount = this.NavigatorViewModel.ItemCount;
                this.CollectionView = this.NavigatorViewModel.InternalCollectionViewSource;

                // Routed commands do not re-evaluate CanExecute by themselves. This asks WPF to
                // raise RequerySuggested, so the navigator's buttons re-run the CanExecute
                // handlers above against the new state.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Called when the control is disposed.
        /// </summary>
        /// <param name="disposing">
        /// Flag indicating if the object is currently disposing (Dispose method is called).
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Cleanup happens only on the explicit Dispose path. The field is tested rather than
            // the property, so disposal never creates a view model from Source just to dispose it.
            if (disposing && this.navigatorViewModel != null)
            {
                this.navigatorViewModel.Dispose();
                this.NavigatorViewModel.Dispose();
            }
        }

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) followed by SuppressFinalize is the usual dispose pattern; with no
            // finalizer declared here, the suppress matters only for a derived class that adds
            // one.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
