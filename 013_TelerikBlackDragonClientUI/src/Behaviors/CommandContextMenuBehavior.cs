/*
 * Shows a command context menu when the user releases the right mouse button over the element.
 * ComposableBehavior's EndInit fills ContextMenuService through MEF. OnImportsSatisfied then
 * registers a menu under an identifier that OnAttached builds from the element's type and hash
 * code. Each right-click asks the service to show that menu with CommandsSource and
 * CommandsParameter.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.UI.Services;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    public class CommandContextMenuBehavior : ComposableBehavior<FrameworkElement>, IPartImportsSatisfiedNotification
    {
        public static readonly DependencyProperty CommandsSourceProperty =
          DependencyProperty.Register("CommandsSource", typeof(IEnumerable<IInteractionItem>), typeof(CommandContextMenuBehavior), new PropertyMetadata());

        public static readonly DependencyProperty CommandsParameterProperty =
            DependencyProperty.Register("CommandsParameter", typeof(object), typeof(CommandContextMenuBehavior), new PropertyMetadata());

        public IEnumerable<IInteractionItem> CommandsSource
        {
            get { return (IEnumerable<IInteractionItem>)this.GetValue(CommandsSourceProperty); }
            set { this.SetValue(CommandsSourceProperty, value); }
        }

        public object CommandsParameter
        {
            get { return this.GetValue(CommandsParameterProperty); }
            set { this.SetValue(CommandsParameterProperty, value); }
        }

        [Import]
        internal IContextMenuService ContextMenuService { get; set; }

        private string menuIdentifier;

        /// <summary>
        /// Passes the current menuIdentifier, which is assigned only in OnAttached, so registration
        /// relies on attachment happening before the imports are satisfied.
        /// </summary>
        void IPartImportsSatisfiedNotification.OnImportsSatisfied()
        {
            ContextMenuService.RegisterContextMenu(menuIdentifier);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Type name plus hash code: a Grid with hash 42 gives
            // "System.Windows.Controls.Grid42", which ties the menu to this element instance.
            this.menuIdentifier = this.AssociatedObject.GetType().ToString() + this.AssociatedObject.GetHashCode();
            this.AssociatedObject.MouseRightButtonUp += OnAssociatedObjectMouseRightButtonUp;
        }

        private void OnAssociatedObjectMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The click point is measured relative to the element, not to the screen or window.
            var clickPoint = e.GetPosition(this.AssociatedObject);
            ContextMenuService.ShowContextMenuAsync(this.menuIdentifier, clickPoint, this.AssociatedObject, Rect.Empty, this.CommandsSource, this.CommandsParameter);
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.MouseRightButtonUp -= OnAssociatedObjectMouseRightButtonUp;
            base.OnDetaching();
        }
    }
}
