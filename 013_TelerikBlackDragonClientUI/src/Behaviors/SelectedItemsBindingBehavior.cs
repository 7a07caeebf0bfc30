/*
 * Keeps a bindable IList and the selection of a ListBox, RadTreeView or RadGridView in two-way
 * sync. The behavior creates a controller when the control loads or when SelectedItems gets a
 * non-null value. It disposes that controller on unload or when the list is replaced or cleared.
 * Each controller pairs a CollectionBindingContainer that wraps the bound list with a
 * control-specific container that wraps the control's own SelectedItems. A change on either side
 * is copied to the other. During each copy the receiving side's notifications are suspended, so
 * the copy is not echoed back.
 */
namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interactivity;
    using Telerik.BlackDragon.Client.Collections;
    using Telerik.Windows.Controls;

    /// <summary>
    /// A behavior that binds items in a provided control to a provided list of items.
    /// </summary>
    /// <remarks>
    /// Currently supported controls are:
    /// <see cref="ListBox"/>, <see cref="RadGridView"/>, <see cref="RadTreeView"/>
    /// </remarks>
    public class SelectedItemsBindingBehavior : Behavior<Control>
    {
        /// <summary>
        /// A change of this value drives the controller's lifetime through
        /// OnSelectedItemsPropertyChanged, not only the value stored.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(
            "SelectedItems",
            typeof(System.Collections.IList),
            typeof(SelectedItemsBindingBehavior),
            new PropertyMetadata(OnSelectedItemsPropertyChanged));

        /// <summary>
        /// Null while nothing is synced. AttachBindingController only creates one when this is
        /// null, so at most one controller exists at a time.
        /// </summary>
        private SelectionBindingController bindingController;

        public System.Collections.IList SelectedItems
        {
            get
            {
                return (System.Collections.IList)GetValue(SelectedItemsProperty);
            }

            set
            {
                SetValue(SelectedItemsProperty, value);
            }
        }

        /// <summary>
        /// Replacing one list with another disposes the controller for the old list and builds one
        /// for the new list. Setting null only detaches. Setting a list before the behavior is
        /// attached creates nothing, because AttachBindingController needs AssociatedObject; the
        /// Loaded handler creates the controller later.
        /// </summary>
        private static void OnSelectedItemsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            var behavior = (SelectedItemsBindingBehavior)sender;

            if (eventArgs.OldValue != null)
            {
                behavior.DetachBindingController();
            }

            if (eventArgs.NewValue != null)
            {
                behavior.AttachBindingController();
            }
        }

        protected override void OnAttached()
        {
            // Syncing follows Loaded and Unloaded. A control taken out of the visual tree stops
            // syncing, and when it loads again it is reseeded from the list.
            this.AssociatedObject.Loaded += OnAssociatedObjectLoaded;
            this.AssociatedObject.Unloaded += OnAssociatedObjectUnloaded;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
            this.AssociatedObject.Unloaded -= OnAssociatedObjectUnloaded;
        }

        private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs eventArgs)
        {
            AttachBindingController();
        }

        private void OnAssociatedObjectUnloaded(object sender, RoutedEventArgs eventArgs)
        {
            DetachBindingController();
        }

        private void AttachBindingController()
        {
            // The null check on bindingController keeps a second Loaded, or a property change
            // after load, from building a duplicate controller that would copy every change twice.
            if (this.bindingController == null && this.AssociatedObject != null && this.SelectedItems != null)
            {
                this.bindingController = CreateBindingController(this.AssociatedObject, this.SelectedItems);
            }
        }

        private void DetachBindingController()
        {
            if (this.bindingController != null)
            {
                // Disposing unsubscribes from both the list and the control. Clearing the field
                // lets a later attach build a fresh controller.
                this.bindingController.Dispose();
                this.bindingController = null;
            }
        }

        /// <summary>
        /// Checks types in this order: ListBox, then RadTreeView, then RadGridView, and the first
        /// match wins. Any other control throws NotSupportedException carrying the type name,
        /// either when it loads or when SelectedItems is set.
        /// </summary>
        private static SelectionBindingController CreateBindingController(Control associatedObject, System.Collections.IList selectedItems)
        {
            var listBox = associatedObject as ListBox;
            if (listBox != null)
            {
                return new ListBoxSelectionController(listBox, selectedItems);
            }

            var treeView = associatedObject as RadTreeView;
            if (treeView != null)
            {
                return new TreeViewSelectionController(treeView, selectedItems);
            }

            var gridView = associatedObject as RadGridView;
            if (gridView != null)
            {
                return new GridViewSelectionController(gridView, selectedItems);
            }

            // throw not supported exception if no match has been found
            throw new NotSupportedException(associatedObject.GetType().Name);
        }

        /// <summary>
        /// Wraps an IList. It forwards the list's change notifications when the list implements
        /// INotifyCollectionChanged, offers add, remove and clear helpers, and enumerates the
        /// list's items. The selection containers derive from it, wrapping a control's
        /// SelectedItems in place of the bound list.
        /// </summary>
        private class CollectionBindingContainer : System.Collections.Specialized.INotifyCollectionChanged, ISuspendNotifications, System.Collections.IEnumerable, IDisposable
        {
            private readonly System.Collections.IList itemsCollection;

            /// <summary>
            /// While true, RaiseCollectionChanged, and RaiseSelectionChanged in subclasses, drop
            /// events instead of raising them.
            /// </summary>
            private bool notificationsSuspended;

            public bool NotificationsSuspended
            {
                get
                {
                    return this.notificationsSuspended;
                }
            }

            public event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;

            public CollectionBindingContainer(System.Collections.IList itemsCollection)
            {
                this.itemsCollection = itemsCollection;

                var incc = this.itemsCollection as System.Collections.Specialized.INotifyCollectionChanged;
                if (incc != null)
                {
                    // A list without change notifications can still be written to by the
                    // controller. Changes made to such a list elsewhere only reach the control
                    // through the Reset raised when a controller is created.
                    incc.CollectionChanged += OnCollectionChanged;
                }
            }

            public void Dispose()
            {
                this.Dispose(disposing: true);
                GC.SuppressFinalize(this);
            }

            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    var incc = this.itemsCollection as System.Collections.Specialized.INotifyCollectionChanged;
                    if (incc != null)
                    {
                        incc.CollectionChanged -= OnCollectionChanged;
                    }
                }
            }

            /// <summary>
            /// Passes source changes through RaiseCollectionChanged so that the suspension flag
            /// applies to them.
            /// </summary>
            private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs eventArgs)
            {
                RaiseCollectionChanged(eventArgs);
            }

            protected void RaiseCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedAction changeAction)
            {
                var eventArgs = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(changeAction);
                RaiseCollectionChanged(eventArgs);
            }

            protected void RaiseCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs eventArgs)
            {
                if (!this.notificationsSuspended)
                {
                    OnCollectionChanged(eventArgs);
                }
            }

            protected virtual void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs eventArgs)
            {
                var collectionChanged = this.CollectionChanged;
                if (collectionChanged != null)
                {
                    collectionChanged(this, eventArgs);
                }
            }

            /// <summary>
            /// Also suspends the wrapped collection if it supports ISuspendNotifications. The state
            /// is a single flag, not a count, so one ResumeNotifications ends any number of earlier
            /// suspends.
            /// </summary>
            public void SuspendNotifications()
            {
                var sgo = this.itemsCollection as ISuspendNotifications;
                if (sgo != null)
                {
                    sgo.SuspendNotifications();
                }

                this.notificationsSuspended = true;
            }

            public void ResumeNotifications()
            {
                var sgo = this.itemsCollection as ISuspendNotifications;
                if (sgo != null)
                {
                    sgo.ResumeNotifications();
                }

                this.notificationsSuspended = false;
            }

            /// <summary>
            /// Skips items already in the list. For example, adding A and B to a list holding B
            /// adds only A, and an item repeated in the input is added once.
            /// </summary>
            public void AddItems(System.Collections.IEnumerable collectionItems)
            {
                foreach (var item in collectionItems)
                {
                    if (!this.itemsCollection.Contains(item))
                    {
                        this.itemsCollection.Add(item);
                    }
                }
            }

            /// <summary>
            /// Removes each given item one at a time, with no check that it is present.
            /// </summary>
            public void RemoveItems(System.Collections.IEnumerable collectionItems)
            {
                foreach (var item in collectionItems)
                {
                    this.itemsCollection.Remove(item);
                }
            }

            public void ClearItems()
            {
                this.itemsCollection.Clear();
            }

            /// <summary>
            /// Raises Reset without touching the list. The controller's constructor uses this to
            /// push the whole list into the control.
            /// </summary>
            public void ResetItems()
            {
                RaiseCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedAction.Reset);
            }

            public System.Collections.IEnumerator GetEnumerator()
            {
                return this.itemsCollection.GetEnumerator();
            }
        }

        /// <summary>
        /// Adds a selection event that obeys the same suspension flag as the collection event.
        /// </summary>
        private abstract class SelectionBindingContainer : CollectionBindingContainer
        {
            public event SelectionChangedEventHandler SelectionChanged;

            protected SelectionBindingContainer(System.Collections.IList itemsCollection)
                : base(itemsCollection)
            {
            }

            protected void RaiseSelectionChanged(RoutedEvent routedEvent, System.Collections.IList removedItems, System.Collections.IList addedItems)
            {
                var eventArgs = new SelectionChangedEventArgs(routedEvent, removedItems, addedItems);
                RaiseSelectionChanged(eventArgs);
            }

            protected void RaiseSelectionChanged(SelectionChangedEventArgs eventArgs)
            {
                if (!NotificationsSuspended)
                {
                    OnSelectionChanged(eventArgs);
                }
            }

            protected virtual void OnSelectionChanged(SelectionChangedEventArgs eventArgs)
            {
                var selectionChanged = this.SelectionChanged;
                if (selectionChanged != null)
                {
                    selectionChanged(this, eventArgs);
                }
            }
        }

        /// <summary>
        /// ListBox already reports SelectionChangedEventArgs, so its event is passed on unchanged.
        /// </summary>
        private class ListBoxSelectionContainer : SelectionBindingContainer
        {
            private readonly ListBox listBox;

            public ListBoxSelectionContainer(ListBox listBox)
                : base(listBox.SelectedItems)
            {
                this.listBox = listBox;
                // The subscription lives until Dispose. The controller disposes this container
                // together with its own subscriptions.
                this.listBox.SelectionChanged += OnSelectionChanged;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    this.listBox.SelectionChanged -= OnSelectionChanged;
                }

                base.Dispose(disposing);
            }

            private void OnSelectionChanged(object sender, SelectionChangedEventArgs eventArgs)
            {
                RaiseSelectionChanged(eventArgs);
            }
        }

        private class TreeViewSelectionContainer : SelectionBindingContainer
        {
            private readonly RadTreeView treeView;

            public TreeViewSelectionContainer(RadTreeView treeView)
                : base(treeView.SelectedItems)
            {
                this.treeView = treeView;
                // Same wiring as the ListBox container, here for the RadTreeView's
                // SelectionChanged.
                this.treeView.SelectionChanged += OnSelectionChanged;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    this.treeView.SelectionChanged -= OnSelectionChanged;
                }

                base.Dispose(disposing);
            }

            private void OnSelectionChanged(object sender, SelectionChangedEventArgs eventArgs)
            {
                RaiseSelectionChanged(eventArgs);
            }
        }

        private class GridViewSelectionContainer : SelectionBindingContainer
        {
            private readonly RadGridView gridView;

            public GridViewSelectionContainer(RadGridView gridView)
                : base(gridView.SelectedItems)
            {
                this.gridView = gridView;
                this.gridView.SelectionChanged += OnSelectionChanged;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    this.gridView.SelectionChanged -= OnSelectionChanged;
                }

                base.Dispose(disposing);
            }

            /// <summary>
            /// RadGridView reports SelectionChangeEventArgs. Its added and removed items are cast
            /// to IList and rebuilt as SelectionChangedEventArgs, so the controller handles all
            /// three controls the same way.
            /// </summary>
            private void OnSelectionChanged(object sender, SelectionChangeEventArgs eventArgs)
            {
                RaiseSelectionChanged(eventArgs.RoutedEvent, (System.Collections.IList)eventArgs.RemovedItems, (System.Collections.IList)eventArgs.AddedItems);
            }
        }

        /// <summary>
        /// Owns one list container and one selection container and copies changes between them in
        /// both directions. Disposing it disposes both containers.
        /// </summary>
        private abstract class SelectionBindingController : IDisposable
        {
            private readonly CollectionBindingContainer collectionContainer;
            private readonly SelectionBindingContainer selectionContainer;

            protected SelectionBindingController(CollectionBindingContainer collectionContainer, SelectionBindingContainer selectionContainer)
            {
                this.collectionContainer = collectionContainer;
                this.selectionContainer = selectionContainer;

                // The handlers are subscribed before ResetItems so that the Reset raised there
                // reaches OnCollectionChanged and seeds the control's selection from the list.
                this.collectionContainer.CollectionChanged += OnCollectionChanged;
                this.selectionContainer.SelectionChanged += OnSelectionChanged;

                this.collectionContainer.ResetItems();
            }

            public void Dispose()
            {
                this.Dispose(disposing: true);
                GC.SuppressFinalize(this);
            }

            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Unsubscribes first, so that nothing raised while the containers are disposed
                    // reaches this controller.
                    this.collectionContainer.CollectionChanged -= OnCollectionChanged;
                    this.selectionContainer.SelectionChanged -= OnSelectionChanged;

                    this.collectionContainer.Dispose();
                    this.selectionContainer.Dispose();
                }
            }

            private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs eventArgs)
            {
                // Suspending the selection side makes any SelectionChanged the control raises
                // while its SelectedItems is edited be dropped in RaiseSelectionChanged, instead
                // of being written back into the list.
                this.selectionContainer.SuspendNotifications();

                switch (eventArgs.Action)
                {
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                        this.selectionContainer.AddItems(eventArgs.NewItems);
                        break;

                    case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                        this.selectionContainer.RemoveItems(eventArgs.OldItems);
                        break;

                    // Reset clears the control's selection and refills it from the list. For
                    // example, list [A, B] with selection [C] ends with selection [A, B]. Move and
                    // Replace match no case and change nothing.
                    case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                        this.selectionContainer.ClearItems();
                        this.selectionContainer.AddItems(this.collectionContainer);
                        break;
                }

                this.selectionContainer.ResumeNotifications();
            }

            /// <summary>
            /// Copies a selection change into the list while the list side is suspended, so the
            /// list's own CollectionChanged does not come back here. For example, moving the
            /// selection from A to B removes A and then adds B if it is not already there.
            /// </summary>
            private void OnSelectionChanged(object sender, SelectionChangedEventArgs eventArgs)
            {
                this.collectionContainer.SuspendNotifications();

                this.collectionContainer.RemoveItems(eventArgs.RemovedItems);
                this.collectionContainer.AddItems(eventArgs.AddedItems);

                this.collectionContainer.ResumeNotifications();
            }
        }

        private class ListBoxSelectionController : SelectionBindingController
        {
            public ListBoxSelectionController(ListBox listBox, System.Collections.IList itemsCollection)
                : base(new CollectionBindingContainer(itemsCollection), new ListBoxSelectionContainer(listBox))
            {
            }
        }

        private class TreeViewSelectionController : SelectionBindingController
        {
            public TreeViewSelectionController(RadTreeView treeView, System.Collections.IList itemsCollection)
                : base(new CollectionBindingContainer(itemsCollection), new TreeViewSelectionContainer(treeView))
            {
            }
        }

        private class GridViewSelectionController : SelectionBindingController
        {
            public GridViewSelectionController(RadGridView gridView, System.Collections.IList itemsCollection)
                : base(new CollectionBindingContainer(itemsCollection), new GridViewSelectionContainer(gridView))
            {
            }
        }
    }
}
