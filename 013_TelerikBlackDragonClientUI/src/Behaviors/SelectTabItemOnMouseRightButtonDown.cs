/*
 * Makes a right mouse button press anywhere inside a RadTabControl select the tab item under the
 * pointer, so that tab is already selected when a context menu opens. One static handler is shared
 * by every instance. It is added when the behavior attaches and removed when it detaches.
 */
namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using Telerik.Windows.Controls;

    /// <summary>
    /// A behavior that triggers the tab selection on a right click (useful for context menu).
    /// </summary>
    public class SelectTabItemOnMouseRightButtonDown : Behavior<RadTabControl>
    {
        private static readonly MouseButtonEventHandler mouseRightButtonDownHandler = MouseRightButtonDown;

        protected override void OnAttached()
        {
            // handledEventsToo lets the handler still run when an element inside the tab has
            // already marked the press as handled.
            this.AssociatedObject.AddHandler(UIElement.MouseRightButtonDownEvent, mouseRightButtonDownHandler, handledEventsToo: true);
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.RemoveHandler(UIElement.MouseRightButtonDownEvent, mouseRightButtonDownHandler);
        }

        private static void MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Searches upward from the element actually clicked. A source that is not a UIElement,
            // or a click outside any RadTabItem, changes nothing.
            var uiElement = e.OriginalSource as UIElement;
            if (uiElement != null)
            {
                var tabItem = uiElement.ParentOfType<RadTabItem>();
                if (tabItem != null)
                {
                    tabItem.IsSelected = true;
                }
            }
        }
    }
}
