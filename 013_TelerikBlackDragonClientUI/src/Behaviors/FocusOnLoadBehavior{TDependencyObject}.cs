using System.Windows;
using System.Windows.Interactivity;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    /// <summary>
    /// This behavior represents a generic behavior for setting the keyboard focus to a control when the control initially loads.
    /// </summary>
    public class FocusOnLoadBehavior<TDependencyObject> : Behavior<TDependencyObject>
        where TDependencyObject : FrameworkElement
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.Loaded += OnControlLoaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.Loaded -= OnControlLoaded;
        }

        /// <summary>
        /// Hook for subclasses; called only when Focus succeeds.
        /// </summary>
        protected virtual void OnElementFocused()
        {
        }

        private void OnControlLoaded(object sender, RoutedEventArgs e)
        {
            var focusableElement = this.AssociatedObject;
            // Focus returns false for elements that are not focusable or not visible, and then no
            // follow-up runs.
            if (focusableElement.Focus())
            {
                this.OnElementFocused();
            }
        }
    }
}
