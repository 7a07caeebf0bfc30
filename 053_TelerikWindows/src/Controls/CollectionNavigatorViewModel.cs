/*
 * Wraps a data source for the navigator. When the source already is an ICollectionView it is used
 * as is; otherwise it is wrapped in a QueryableCollectionView. The move, add, delete and edit
 * flags are all derived from that view. The view is built on first use and then cached, so every
 * flag and every move made by CollectionNavigatorBase acts on the same object. It also holds the
 * button visibility settings and raises a property change each time one is set.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.Data.CollectionNavigator;

namespace Telerik.Windows.Controls
{
    class CollectionNavigatorViewModel : ViewModelBase
    {
        /// <summary>
        /// The source as given. It is readonly because CollectionNavigatorBase builds a new view
        /// model whenever its Source changes.
        /// </summary>
        readonly IEnumerable internalSource;
        ICollectionView internalCollectionViewSource;
        IEditableCollectionView editablelCollectionViewSource;

        public CollectionNavigatorViewModel()
        {
        }

        /// <summary>
        /// Rejects a null source with ArgumentException; CollectionNavigatorBase calls this
        /// constructor only when its Source is non-null.
        /// </summary>
        public CollectionNavigatorViewModel(IEnumerable source)
        {
            if (source == null)
            {
                throw new ArgumentException("Source cannot be null");
            }

            this.internalSource = source;
        }

        #region Properties

        public ICollectionView InternalCollectionViewSource
        {
            get
            {
                if (this.internalCollectionViewSource == null)
                {
                    // An ICollectionView source is used directly, so moves act on that object's
                    // own current position; any other enumerable gets a QueryableCollectionView
                    // owned by this view model.
                    this.internalCollectionViewSource = this.internalSource as ICollectionView ?? new QueryableCollectionView(this.internalSource);
                }   

                return this.internalCollectionViewSource;
            }
        }

        /// <summary>
        /// Gets the editable collection view.
        /// </summary>
        internal IEditableCollectionView EditablelCollectionViewSource
        {
            get
            {
                if (this.editablelCollectionViewSource == null)
                {
                    // Stays null when the source is not editable and is then recomputed on each
                    // read; callers fall back to the internal view in that case.
                    this.editablelCollectionViewSource = this.internalSource as IEditableCollectionView;
                }

                return this.editablelCollectionViewSource;
            }
        }

        public int ItemCount
        {
            get
            {
                if (this.InternalCollectionViewSource == null)
                {
                    // -1 marks the absence of a view, as distinct from 0 for an empty one.
                    return -1;
                }
                return this.InternalCollectionViewSource.Count();
            }
        }

        public bool CanDeleteItem
        {
            get
            {
                if (this.EditablelCollectionViewSource != null)
                {
                    // Removal needs a target that allows removal and at least one item, so an
                    // empty collection never enables delete.
                    return this.EditablelCollectionViewSource.CanRemove && this.InternalCollectionViewSource.Count() > 0;
                }
                return this.InternalCollectionViewSource is IEditableCollectionView && (this.InternalCollectionViewSource as IEditableCollectionView).CanRemove && this.InternalCollectionViewSource.Count() > 0;
            }
        }

        public bool CanAddNew
        {
            get
            {
                if (this.EditablelCollectionViewSource != null)
                {
                    return this.EditablelCollectionViewSource.CanAddNew;
                }
                // A source that is not itself editable can still allow adding if its wrapping view
                // implements IEditableCollectionView.
                return this.InternalCollectionViewSource is IEditableCollectionView && (this.InternalCollectionViewSource as IEditableCollectionView).CanAddNew;
            }
        }

        public bool CanMoveToNextItem
        {
            get
            {
                if (this.InternalCollectionViewSource is QueryableCollectionView)
                {
                    // True while a later position exists. With 5 items, positions 0 to 3 give true
                    // and 4 gives false. An empty view has position -1 against a limit of -1, so
                    // it gives false. A QueryableCollectionView is counted through its own Count
                    // property; other views use the Count() extension.
                    return this.InternalCollectionViewSource.CurrentPosition < (this.InternalCollectionViewSource as QueryableCollectionView).Count - 1;
                }
                return this.InternalCollectionViewSource != null && this.InternalCollectionViewSource.CurrentPosition < this.InternalCollectionViewSource.Count() - 1;
            }
        }

        public bool CanMoveToPreviousItem
        {
            get
            {
                // Position 0 and the before-first position -1 both give false.
                return this.InternalCollectionViewSource != null && this.InternalCollectionViewSource.CurrentPosition > 0;
            }
        }

        public bool CanMoveToLastItem
        {
            get
            {
                // The last-item and first-item flags reuse the next and previous tests, so each is
                // false when the view is already at that end.
                return this.InternalCollectionViewSource != null && this.CanMoveToNextItem;
            }
        }

        public bool CanMoveToFirstItem
        {
            get
            {
                return this.InternalCollectionViewSource != null && this.CanMoveToPreviousItem;
            }
        }
        
        public bool CanBeginEdit
        {
            get
            {
                // Checks only the internal view, which for an editable ICollectionView source is
                // that same source.
                return this.InternalCollectionViewSource is IEditableCollectionView && this.InternalCollectionViewSource.IsNotEmpty();
            }
        }

        CommandButtonsVisibility commandButtonsVisibility;
        public CommandButtonsVisibility CommandButtonsVisibility
        {
            get
            {
                return this.commandButtonsVisibility;
            }
            set
            {
                // This setter and the visibility setters below raise the change notification on
                // every set, even when the new value equals the old one.
                this.commandButtonsVisibility = value;
                this.OnPropertyChanged("CommandButtonsVisibility");
            }
        }

        Visibility navigationButtonsVisibility;
        /// <summary>
        /// Gets or sets the NavigationButtonsVisibility property.
        /// </summary>
        public Visibility NavigationButtonsVisibility
        {
            get
            {
                return this.navigationButtonsVisibility;
            }
            set
            {
                this.navigationButtonsVisibility = value;
                this.OnPropertyChanged("NavigationButtonsVisibility");
            }
        }

        Visibility addNewButtonVisibility;
        /// <summary>
        /// Gets or sets the AddNewButtonVisibility property.
        /// </summary>
        public Visibility AddNewButtonVisibility
        {
            get
            {
                return this.addNewButtonVisibility;
            }
            set
            {
                this.addNewButtonVisibility = value;
                this.OnPropertyChanged("AddNewButtonVisibility");
            }
        }

        Visibility deleteButtonVisibility;
        /// <summary>
        /// Gets or sets the DeleteButtonVisibility property.
        /// </summary>
        public Visibility DeleteButtonVisibility
        {
            get
            {
                return this.deleteButtonVisibility;
            }
            set
            {
                this.deleteButtonVisibility = value;
                this.OnPropertyChanged("DeleteButtonVisibility");
            }
        }

        Visibility editButtonVisibility;
        /// <summary>
        /// Gets or sets the EditButtonVisibility property.
        /// </summary>
        public Visibility EditButtonVisibility
        {
            get
            {
                return this.editButtonVisibility;
            }
            set
            {
                this.editButtonVisibility = value;
                this.OnPropertyChanged("EditButtonVisibility");
            }
        }
        
        #endregion
    }
}
