/*
 * Holds a grid control's columns as an observable list and also presents the same items as a list
 * of IFieldDescriptor, so code that works with field descriptors reads and edits this one
 * collection. Each IFieldDescriptor member forwards to the matching GridViewColumn member and
 * casts incoming descriptors to GridViewColumn. An optional owner control supplies the background
 * that SetColumnAppearanceProperties copies onto a column. Columns can also be looked up by unique
 * name.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Telerik.Windows.Controls
{
    using Telerik.Windows.Controls.GridView;
    using Telerik.Windows.Data;

    public class GridViewColumnCollection : ObservableCollection<GridViewColumn>, IList<IFieldDescriptor>
    {
        /// <summary>
        /// Null when the parameterless constructor is used, and appearance copying then does
        /// nothing.
        /// </summary>
        readonly GridViewDataControl owner; 

        public GridViewColumnCollection()
        {
        }

        public GridViewColumnCollection(GridViewDataControl owner) : this()
        {
            this.owner = owner;
        }

        /// <summary>
        /// Setting a descriptor that is not a GridViewColumn throws InvalidCastException at the
        /// cast.
        /// </summary>
        IFieldDescriptor IList<IFieldDescriptor>.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = (GridViewColumn)value;
            }
        }

        /// <summary>
        /// Scans in order and returns the first column whose UniqueName equals the given name,
        /// skipping null entries, so with duplicate names the earliest column wins; returns null
        /// when nothing matches.
        /// </summary>
        public GridViewColumn this[string columnUniqueName]
        {
            get
            {
                foreach (var item in this)
                {
                    if (item != null && item.UniqueName == columnUniqueName)
                    {
                        return item;
                    }
                }

                return null;
            }
        }

        internal void SetColumnAppearanceProperties(DependencyObject column)
        {
            this.SetColumnAppearanceProperty(column, GridViewColumn.BackgroundProperty, GridViewDataControl.ColumnBackgroundProperty);
        }

        /// <summary>
        /// Copies the owner's value only when it is non-null, so a column keeps its own Background
        /// unless the owner has ColumnBackground set.
        /// </summary>
        private void SetColumnAppearanceProperty(DependencyObject dataColumn, DependencyProperty property, DependencyProperty sourceProperty)
        {
            if (this.owner != null && this.owner.GetValue(sourceProperty) != null)
            {
                dataColumn.SetValue(property, this.owner.GetValue(sourceProperty));
            }
        }

        public void AddRange(IEnumerable<GridViewColumn> items)
        {
            CollectionExtensions.AddRange<GridViewColumn>(this, items);
        }

        public void RemoveItems(IEnumerable<GridViewColumn> items)
        {
            CollectionExtensions.RemoveItems<GridViewColumn>(this, items);
        }

        /// <summary>
        /// A descriptor that is not a GridViewColumn throws at the cast instead of giving -1;
        /// Insert, Add, Contains and Remove behave the same way.
        /// </summary>
        int IList<IFieldDescriptor>.IndexOf(IFieldDescriptor item)
        {
            return this.IndexOf((GridViewColumn)item);
        }

        void IList<IFieldDescriptor>.Insert(int index, IFieldDescriptor item)
        {
            this.Insert(index, (GridViewColumn)item);
        }

        void IList<IFieldDescriptor>.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        void ICollection<IFieldDescriptor>.Add(IFieldDescriptor item)
        {
            this.Add((GridViewColumn)item);
        }

        void ICollection<IFieldDescriptor>.Clear()
        {
            this.Clear();
        }

        bool ICollection<IFieldDescriptor>.Contains(IFieldDescriptor item)
        {
            return this.Contains((GridViewColumn)item);
        }

        void ICollection<IFieldDescriptor>.CopyTo(IFieldDescriptor[] array, int arrayIndex)
        {
            // Items are first copied into a List, so its CopyTo checks that array has room from
            // arrayIndex and throws if it does not.
            List<IFieldDescriptor> list = new List<IFieldDescriptor>();
            foreach (var item in this)
            {
                list.Add(item);
            }
            list.CopyTo(array, arrayIndex);
        }

        int ICollection<IFieldDescriptor>.Count
        {
            get { return this.Count; }
        }

        bool ICollection<IFieldDescriptor>.IsReadOnly
        {
            // Always writable, matching the underlying ObservableCollection.
            get { return false; }
        }

        bool ICollection<IFieldDescriptor>.Remove(IFieldDescriptor item)
        {
            return this.Remove((GridViewColumn)item);
        }

        IEnumerator<IFieldDescriptor> IEnumerable<IFieldDescriptor>.GetEnumerator()
        {
            foreach (var item in this)
            {
                yield return item;
            }
        }

        /// <summary>
        /// Calls the base collection's public generic enumerator, which yields GridViewColumn
        /// items.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
