namespace Telerik.BlackDragon.Client.UI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using Common;
    using ViewModels;

    /// <summary>
    /// Representation of an item in a hierarchical tree.
    /// </summary>
    /// <typeparam name="T">The implementing type of the class.</typeparam>
    public abstract class TreeItem<T> : ViewModelBase, IComparable<TreeItem<T>>, IComparable
        where T : TreeItem<T>
    {
        /// <summary>
        /// Created once in the constructor with this item as owner; subclasses may override
        /// Children but this field stays the source of ChildrenChanged.
        /// </summary>
        private readonly TreeItemCollection<T> children;
        private T parent;
        private bool isExpanded;
        private bool isSelected;

        /// <summary>
        /// Occurs when the <see cref="Children" /> collection changes.
        /// </summary>
        public event EventHandler<NotifyCollectionChangedEventArgs> ChildrenChanged;

        /// <summary>
        /// Occurs when the <see cref="IsSelected" /> property changes.
        /// </summary>
        public event EventHandler<EventArgs> IsSelectedChanged;

        /// <summary>
        /// Gets the external displayable value of the item.
        /// </summary>
        public abstract string DisplayName { get; }

        /// <summary>
        /// Gets the parent item.
        /// </summary>
        public T Parent
        {
            get
            {
                return this.parent;
            }

            private set
            {
                this.parent = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the item is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }

            set
            {
                if (this.isExpanded != value)
                {
                    this.isExpanded = value;
                    this.OnIsExpandedChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the item is selected.
        /// </summary>
        public virtual bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    // Notification and event go out before ancestors expand, so handlers see the
                    // new selection while the ancestors may still be collapsed.
                    this.RaisePropertyChanged("IsSelected");
                    this.OnIsSelectedChanged();

                    if (this.isSelected)
                    {
                        // Selecting a node expands every ancestor up to the root so the node
                        // becomes visible; deselecting collapses nothing.
                        this.ExpandParentHierarchy();
                    }
                }
            }
        }

        /// <summary>
        /// Gets a collection of child items.
        /// </summary>
        public virtual TreeItemCollection<T> Children
        {
            get
            {
                return this.children;
            }
        }

        /// <summary>
        /// Gets the tool tip of the interactable.
        /// </summary>
        public virtual string ToolTip
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the resource URI of the image that is to be displayed in the tab.
        /// </summary>
        public virtual string ImageUri
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeItem{T}" /> class.
        /// </summary>
        public TreeItem()
        {
            this.parent = null;
            // The cast assumes T is the runtime type of this instance, as the type constraint
            // intends; any other subclass throws here.
            this.children = new TreeItemCollection<T>((T)this);
            this.children.CollectionChanged += this.OnChildrenChanged;
        }

        private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.ChildrenChanged != null)
            {
                this.ChildrenChanged(this, e);
            }
        }

        /// <summary>
        /// Adds a child item.
        /// </summary>
        /// <param name="child">Child item to add.</param>
        public void AddChild(T child)
        {
            // Parent is set before insertion so sorting or collection-changed handlers already see
            // it; the child is not taken from any earlier parent.
            child.Parent = (T)this;
            this.children.Add(child);
        }

        /// <summary>
        /// Removes a child item.
        /// </summary>
        /// <param name="child">Child item to remove.</param>
        public void RemoveChild(T child)
        {
            this.children.Remove(child);
            // Parent is cleared even when the child was not in this collection.
            child.parent = null;
        }

        /// <summary>
        /// Gets the first parent of a specified type.
        /// </summary>
        /// <typeparam name="TParent">Type of item.</typeparam>
        /// <returns> The fist parent of the specified type or null if not found. </returns>
        public TParent GetParentOfType<TParent>()
        {
            return this.GetParents().OfType<TParent>().FirstOrDefault();
        }

        /// <summary>
        /// Gets all parents of the node.
        /// </summary>
        /// <returns>Parents of the node.</returns>
        public IEnumerable<TreeItem<T>> GetParents()
        {
            // Starts at this item but yields only ancestors, nearest first; a root yields nothing.
            var parent = this;

            while (true)
            {
                parent = parent.Parent;

                if (parent == null)
                {
                    break;
                }

                yield return parent;
            }
        }

        /// <summary>
        /// Called when the <see cref="IsExpanded" /> property changes.
        /// </summary>
        protected virtual void OnIsExpandedChanged()
        {
            this.RaisePropertyChanged(() => this.IsExpanded);
        }

        /// <summary>
        /// Raises the <see cref="IsSelectedChanged" /> event.
        /// </summary>
        protected virtual void OnIsSelectedChanged()
        {
            if (this.IsSelectedChanged != null)
            {
                // Raised with null arguments, not EventArgs.Empty, so handlers must not
                // dereference them.
                this.IsSelectedChanged(this, null);
            }
        }

        private void ExpandParentHierarchy()
        {
            for (var parent = this.Parent; parent != null; parent = parent.Parent)
            {
                parent.IsExpanded = true;
            }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return this.DisplayName;
        }

        /// <summary>
        /// Compares the tree item based on its <see cref="DisplayName" />.
        /// </summary>
        /// <returns>
        /// A signed number indicating the relative values of this instance and the <paramref name="other" />
        /// parameter:
        /// Less than zero - This instance is less than the <paramref name="other" />.
        /// Zero - this instance is equal to the <paramref name="other" /> parameter.
        /// Greater than zero - This instance is greater than <paramref name="other" />.
        /// </returns>
        /// <param name="other">An object to compare with this instance.</param>
        public virtual int CompareTo(TreeItem<T> other)
        {
            if (other != null)
            {
                // Culture-sensitive comparison of display names; throws if this item's DisplayName
                // is null.
                return this.DisplayName.CompareTo(other.DisplayName);
            }

            // Any item sorts after null.
            return 1;
        }

        int IComparable.CompareTo(object obj)
        {
            var other = obj as TreeItem<T>;
            // Objects of another type become null here and so compare as greater.
            return this.CompareTo(other);
        }

        /// <summary>
        /// Gets whether the item can be dragged to a new location in a <see cref="DragDropTreeView{T}" />.
        /// </summary>
        public virtual bool CanDrag
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether an item can be dropped to a <see cref="DragDropTreeView{T}" />.
        /// </summary>
        /// <param name="target">Target item.</param>
        public virtual bool CanDrop(T target)
        {
            return false;
        }

        /// <summary>
        /// Determines wheter a collection of items can be dropped to the current target.
        /// </summary>
        /// <param name="items">Items to drop to the target.</param>
        /// <returns>True if the target can accept the items.</returns>
        public virtual bool CanAcceptDrop(IEnumerable<T> items)
        {
            return false;
        }

        /// <summary>
        /// Drops an item to a new location in a <see cref="DragDropTreeView{T}" />.
        /// </summary>
        /// <param name="target">Target new parent.</param>
        public virtual void Drop(T target)
        {
        }
    }
}
