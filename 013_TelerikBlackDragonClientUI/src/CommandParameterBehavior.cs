using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using Telerik.BlackDragon.Client.UI.Commands;

namespace Telerik.BlackDragon.Client.UI
{
    /// <summary>
    /// Defines a Behavior for refreshing the CanExecute state of a command 
    /// when the CommandParameter is set in XAML.
    /// </summary>
    /// <remarks>
    /// The issue is filed in the VS connect here:
    /// <a href="https://connect.microsoft.com/VisualStudio/feedback/details/677346/commandparameterbehavior-cannot-refresh-command-predicate-evaluated"/>
    /// </remarks>
    public class CommandParameterBehavior : Behavior<ButtonBase>
    {
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(CommandParameterBehavior),
            new PropertyMetadata(OnCommandParameterChanged));

        public object CommandParameter
        {
            get { return this.GetValue(CommandParameterProperty); }
            set { this.SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Raising CanExecuteChanged makes the button re-query CanExecute with the new parameter,
        /// which it otherwise evaluates too early.
        /// </summary>
        private static void OnCommandParameterChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            var behavior = dependencyObject as CommandParameterBehavior;
            if (behavior != null && behavior.AssociatedObject != null)
            {
                // Does nothing until the behavior is attached; once attached, the button must
                // have a Command set.
                if (behavior.AssociatedObject.Command == null)
                {
                    throw new System.ArgumentNullException("The associated object's command must be set!");
                }

                // Only DelegateCommandBase exposes RaiseCanExecuteChanged, so other command types
                // are rejected.
                var command = behavior.AssociatedObject.Command as DelegateCommandBase;

                if (command == null)
                {
                    throw new System.ArgumentException("The associated object's command must derive from DelegateCommandBase!");
                }

                command.RaiseCanExecuteChanged();
            }
        }
    }
}
