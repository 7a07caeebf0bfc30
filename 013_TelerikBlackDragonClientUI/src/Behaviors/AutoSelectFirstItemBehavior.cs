using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    /// <summary>
    /// This behavior automatically selects the first item in the list box if the user has not made a selection.
    /// </summary>
    /// <remarks>
    /// WPF doesn't automatically show any selection state in the List box, if the user hasn't made a change.
    /// This means that the user doesn't know there are existing items, unless they've been set up to do so.
    /// </remarks>
    public class AutoSelectFirstItemBehavior : Behavior<ListBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            ((INotifyCollectionChanged)this.AssociatedObject.Items).CollectionChanged += OnCollectionChanged;
        }

        protected override void OnDetaching()
        {
            ((INotifyCollectionChanged)this.AssociatedObject.Items).CollectionChanged -= OnCollectionChanged;
        }

        /// <summary>
        /// Only fills an empty selection; an existing user choice is never overwritten.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.AssociatedObject.SelectedIndex == -1)
            {
                // Removals and replacements are skipped so that deleting the selected item leaves
                // nothing selected instead of jumping to the first one.
                if (e.OldItems == null || e.OldItems.Count == 0)
                {
                    // Index 0 on a still-empty list yields no selection, and the next addition
                    // retries.
                    this.AssociatedObject.SelectedIndex = 0;
                }
            }
        }
    }
}
