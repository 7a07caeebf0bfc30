/*
 * Holds one scale value with an optional format string and exposes the formatted label as Text.
 * Text is computed on each read, so a change to either Value or FormatString raises a change
 * notification for Text to refresh bindings.
 */
using System.Windows;

namespace Telerik.Windows.Controls.BulletGraph
{
    public class ScaleMeasure : MeasureBase
    {
        public static readonly DependencyProperty FormatStringProperty =
            DependencyProperty.Register(
            "FormatString",
            typeof(string),
            typeof(ScaleMeasure),
            new PropertyMetadata(new PropertyChangedCallback(FormatStringPropertyChanged)));
        internal const string TextPropertyName = "Text";

        /// <summary>
        /// Gets or sets the FormatString
        /// </summary>
        public string FormatString
        {
            get
            {
                return (string)this.GetValue(FormatStringProperty);
            }
            set
            {
                this.SetValue(FormatStringProperty, value);
            }
        }

        public string Text
        {
            get
            {
                // Without a format string the value's own ToString is used. Otherwise FormatString
                // is a composite format with the value as argument 0, so "{0}%" with a value of 20
                // gives "20%".
                if (string.IsNullOrEmpty(this.FormatString))
                {
                    return this.Value.ToString();
                }
                return string.Format(this.FormatString, this.Value);
            }
        }

        /// <summary>
        /// This method is called when the Value dependency property has changed.
        /// </summary>
        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            // Text has no stored value of its own, so it must be announced here whenever Value
            // changes.
            this.OnPropertyChanged(ScaleMeasure.TextPropertyName);
        }

        private static void FormatStringPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var measure = sender as ScaleMeasure;
            measure.OnPropertyChanged(ScaleMeasure.TextPropertyName);
        }
    }
}
