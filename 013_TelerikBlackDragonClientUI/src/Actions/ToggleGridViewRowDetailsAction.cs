/*
 * When triggered, shows or hides the details section of the nearest enclosing RadGridView row, and
 * does nothing if the element is not inside a row.
 */
using System.Windows;
using System.Windows.Interactivity;
using Telerik.Windows.Controls;

namespace Telerik.BlackDragon.Client.UI.Actions
{
    /// <summary>
    /// The action toggles the visibility of the details of the owning GridViewRow control
    /// </summary>
    public class ToggleGridViewRowDetailsAction : TriggerAction<UIElement>
    {
        protected override void Invoke(object parameter)
        {
            var owningRow = this.AssociatedObject.ParentOfType<Telerik.Windows.Controls.GridView.GridViewRow>();
            if (owningRow != null)
            {
                // Any state other than Visible, Hidden included, counts as closed and opens the
                // details; Visible collapses them.
                if (owningRow.DetailsVisibility != Visibility.Visible)
                {
                    owningRow.DetailsVisibility = Visibility.Visible;
                }
                else
                {
                    owningRow.DetailsVisibility = Visibility.Collapsed;
                }
            }
        }
    }
}
