using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    /// <summary>
    /// This behavior reacts to the selection change event of a ListBox and scrolls the current selection item into view.
    /// </summary>
    public class ListBoxSelectionScrollBehavior : Behavior<ListBox>
    {
        protected override void OnAttached()
        {
            this.AssociatedObject.SelectionChanged += OnSelectionChanged;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.SelectionChanged -= OnSelectionChanged;
        }

        /// <summary>
        /// SelectedItem is null when selection is cleared, and ScrollIntoView is then skipped.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs eventArgs)
        {
            var selectedItem = this.AssociatedObject.SelectedItem;
            if (selectedItem != null)
            {
                this.AssociatedObject.ScrollIntoView(selectedItem);
            }
        }
    }
}
