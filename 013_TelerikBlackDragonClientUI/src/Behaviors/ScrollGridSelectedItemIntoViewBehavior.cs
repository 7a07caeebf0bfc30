/*
 * Scrolls a RadGridView to each newly selected row by passing the first added item to
 * ScrollIntoViewAsync.
 */
using System.Linq;
using System.Windows.Interactivity;
using Telerik.Windows.Controls;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    public class ScrollGridSelectedItemIntoViewBehavior : Behavior<RadGridView>
    {
        #region Protected methods

        protected override void OnAttached()
        {
            this.AssociatedObject.SelectionChanged += OnSelectionChanged;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.SelectionChanged -= OnSelectionChanged;
        }

        #endregion Protected methods

        #region Private methods

        private void OnSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            var radGridView = sender as RadGridView;
            if (radGridView != null)
            {
                var selectedObject = e.AddedItems.FirstOrDefault();
                // A change that only removes selections has no added items and scrolls nothing;
                // when several rows are added at once, only the first is brought into view.
                if (selectedObject != null)
                {
                    radGridView.ScrollIntoViewAsync(selectedObject, null);
                }
            }
        }

        #endregion Private methods
    }
}
