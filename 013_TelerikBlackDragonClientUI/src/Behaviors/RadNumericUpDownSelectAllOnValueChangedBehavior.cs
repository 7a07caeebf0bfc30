/*
 * Listens for ValueChanged on a RadNumericUpDown and uses reflection to call the control's
 * non-public FocusTextBox method.
 */
using System.Reflection;
using System.Windows.Interactivity;
using Telerik.Windows.Controls;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    /// <summary>
    /// Selects all of the text in a <see cref="RadNumericUpDown"/> when <see cref="RadNumericUpDown.ValueChanged"/> occurs.
    /// </summary>
    public class RadNumericUpDownSelectAllOnValueChangedBehavior : Behavior<RadNumericUpDown>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.ValueChanged += this.OnRadNumericUpDownValueChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.ValueChanged -= this.OnRadNumericUpDownValueChanged;
        }

        /// <summary>
        /// The private textBox field is looked up on every change. Until that field holds a value
        /// (the control's template has produced its text box), the handler does nothing and stays
        /// subscribed.
        /// </summary>
        private void OnRadNumericUpDownValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
        {
            var textBoxField = typeof(RadNumericUpDown).GetField("textBox", BindingFlags.NonPublic | BindingFlags.Instance);
            if (textBoxField != null)
            {
                object textBoxValue = textBoxField.GetValue(AssociatedObject);
                if (textBoxValue != null)
                {
                    // The handler unsubscribes itself before invoking the method, so FocusTextBox
                    // runs at most once for each time the behavior is attached.
                    this.AssociatedObject.ValueChanged -= this.OnRadNumericUpDownValueChanged;
                    var focusTextBoxMethod = typeof(RadNumericUpDown).GetMethod("FocusTextBox", BindingFlags.NonPublic | BindingFlags.Instance);
                    if (focusTextBoxMethod != null)
                    {
                        focusTextBoxMethod.Invoke(AssociatedObject, null);
                    }
                }
            }
        }
    }
}
