/*
 * Bridges the RadTreeView LoadOnDemand event to an ICommand. The command is stored in the attached
 * Command property on the elements that raise the event, such as tree items, not on the behavior.
 * When the event fires, the command is read from the event's original source and executed with
 * that element as its parameter, provided CanExecute allows it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    /// <summary>
    /// Polyfills the missing <see cref="RadTreeViewItemBase.LoadOnDemandCommand"/> in WPF RadControls and exposes the old method of <see cref="RadTreeView.LoadOnDemand"/>.
    /// </summary>
    public class RadTreeViewLoadOnDemandBehavior : Behavior<RadTreeView>
    {
        /// <summary>
        /// Attached, so any element in the tree, for example through an item style, can carry its
        /// own command.
        /// </summary>
        public static DependencyProperty CommandProperty;

        static RadTreeViewLoadOnDemandBehavior()
        {
            CommandProperty = DependencyProperty.RegisterAttached(
                "Command",
                typeof(ICommand),
                typeof(RadTreeViewLoadOnDemandBehavior));
        }

        public static ICommand GetCommand(DependencyObject target)
        {
            return (ICommand)target.GetValue(CommandProperty);
        }

        public static void SetCommand(DependencyObject target, ICommand command)
        {
            target.SetValue(CommandProperty, command);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.LoadOnDemand += this.OnLoadOnDemand;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.LoadOnDemand -= this.OnLoadOnDemand;
        }

        private void OnLoadOnDemand(object sender, RadRoutedEventArgs eventArgs)
        {
            // The original source is the element that raised the load request; if it is not a
            // DependencyObject, nothing runs.
            var source = eventArgs.OriginalSource as DependencyObject;
            if (source != null)
            {
                var command = GetCommand(source);
                if (command != null && command.CanExecute(source))
                {
                    command.Execute(source);
                }
            }
        }
    }
}
