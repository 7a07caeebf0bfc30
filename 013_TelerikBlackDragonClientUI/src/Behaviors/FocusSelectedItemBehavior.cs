/*
 * Moves keyboard focus onto the container of the selected item in a Selector. The base class
 * focuses the control on load. After that succeeds, and again on every selection change and every
 * change to the items, this behavior tries to focus the container of SelectedItem. Nothing happens
 * while a text box holds keyboard focus, so typing is not interrupted.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    public class FocusSelectedItemBehavior : FocusOnLoadBehavior<Selector>
    {

        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.SelectionChanged += OnAssociatedObjectSelectionChanged;
            ((INotifyCollectionChanged)this.AssociatedObject.Items).CollectionChanged += OnItemsCollectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            this.AssociatedObject.SelectionChanged -= OnAssociatedObjectSelectionChanged;
            ((INotifyCollectionChanged)this.AssociatedObject.Items).CollectionChanged -= OnItemsCollectionChanged;
        }

        protected override void OnElementFocused()
        {
            FocusSelectedElement();
        }

        private void OnAssociatedObjectSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FocusSelectedElement();
        }

        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            FocusSelectedElement();
        }

        private void FocusSelectedElement()
        {
            if (this.AssociatedObject.SelectedItem != null)
            {
                if (!(Keyboard.FocusedElement is TextBoxBase))
                {
                    // Dispatch the Focus call to let WPF update its UI
                    this.Dispatcher.Invoke(() =>
                    {
                        // ContainerFromItem gives null when no container exists yet, for example
                        // for a virtualized item that has not been realized; focus is then left
                        // where it is.
                        var selectedElement = this.AssociatedObject.ItemContainerGenerator.ContainerFromItem(this.AssociatedObject.SelectedItem) as IInputElement;
                        // The IsKeyboardFocused check skips a Focus call when the container
                        // already has focus.
                        if (selectedElement != null && !selectedElement.IsKeyboardFocused)
                        {
                            selectedElement.Focus();
                        }
                    }, System.Windows.Threading.DispatcherPriority.Render);
                }
            }
        }
    }
}
