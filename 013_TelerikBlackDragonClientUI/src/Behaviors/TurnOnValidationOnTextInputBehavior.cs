/*
 * Delays validation on target updates until the user first edits the text. The first TextChanged
 * unsubscribes itself and then sets ValidatesOnTargetUpdated on every rule of the Text binding.
 */
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    /// <summary>
    /// A behavior that helps fixing the issue with triggering text box validation too early.
    /// </summary>
    public class TurnOnValidationOnTextInputBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.TextChanged += OnTextChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.TextChanged -= OnTextChanged;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Removing the handler first makes this a one-time switch per attachment, so later
            // edits cost nothing.
            this.AssociatedObject.TextChanged -= OnTextChanged;
            TurnOnValidatesOnTargetUpdated();
        }

        private void TurnOnValidatesOnTargetUpdated()
        {
            var binding = BindingOperations.GetBinding(this.AssociatedObject, TextBox.TextProperty);
            // A TextBox with no Binding on Text, such as one whose text is set directly, has no
            // rules to change.
            if (binding != null)
            {
                foreach (var validationRule in binding.ValidationRules)
                {
                    validationRule.ValidatesOnTargetUpdated = true;
                }
            }
        }
    }
}
