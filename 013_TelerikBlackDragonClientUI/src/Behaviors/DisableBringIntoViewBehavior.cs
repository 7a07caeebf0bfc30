using System.Windows;
using System.Windows.Interactivity;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    /// <summary>
    /// Represents a behavior which prevents a FrameworkElement or its children from getting focus and being forced in the view area when explicitly requested.
    /// </summary>
    public class DisableBringIntoViewBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.RequestBringIntoView += RequestBringIntoView;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.RequestBringIntoView -= RequestBringIntoView;
        }

        /// <summary>
        /// Marking the request handled stops ancestor scroll viewers from scrolling to this element
        /// or its children.
        /// </summary>
        private void RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }
    }
}
