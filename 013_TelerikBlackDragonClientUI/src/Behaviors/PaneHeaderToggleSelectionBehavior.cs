/*
 * Lets a user deselect a ListBoxItem by clicking it again. The preview left-button handler clears
 * IsSelected only on an item that is already selected, and marks the event handled so the ListBox
 * does not reselect it. Clicks on unselected items pass through to normal selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    public class PaneHeaderToggleSelectionBehavior : Behavior<ListBoxItem>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.PreviewMouseLeftButtonDown += this.OnListBoxItemPreviewMouseLeftButtonDown;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.PreviewMouseLeftButtonDown -= this.OnListBoxItemPreviewMouseLeftButtonDown;
            base.OnDetaching();
        }

        private void OnListBoxItemPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var listItem = (ListBoxItem)sender;
            if (listItem.IsSelected)
            {
                listItem.IsSelected = false;
                e.Handled = true;
            }
        }
    }
}
