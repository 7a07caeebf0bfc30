/*
 * Holds a property grid's definitions in an observable collection and passes one search string to
 * every definition it holds. Setting SearchString stores the value, then copies it onto each
 * current member. ResetCollection lets internal callers raise a Reset notification, so bound views
 * re-read the whole list.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// A collection of PropertyDefinitions. Extends the ObservableCollection so the collection has native INotifyCollectionChanged and INotifyPropertyChanged implementations.
    /// </summary>
    public class PropertyDefinitionCollection : ObservableItemCollection<PropertyDefinition>
    {
        private string searchString;
        
        internal PropertyDefinition PropertyDefinitionOwner { get; set; }

        internal void ResetCollection()
        {
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        internal string SearchString
        {
            get
            {
                return this.searchString;
            }

            set
            {
                // The field must be assigned before the update, because UpdateMembersSearchString
                // reads the new value back through the getter.
                this.searchString = value;
                this.UpdateMembersSearchString();
            }
        }

        internal void UpdateMembersSearchString()
        {
            // ToList iterates a snapshot of the current items, so definitions added later get the
            // string only on the next set or call.
            this.ToList().ForEach((pd) => pd.SearchString = this.SearchString);
        }
    }
}
