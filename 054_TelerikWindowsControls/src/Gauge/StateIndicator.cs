/*
 * Defines an indicator whose value changes are handed to the owning scale through ScaleObject,
 * followed by the routed ValueChanged event with the old and new values. Radial scales rotate it
 * automatically, and its stroke thickness defaults to 1.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Gauge
{
    public class StateIndicator : GraphicIndicator
    {
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(StateIndicator), new PropertyMetadata((double)1));

        static StateIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StateIndicator), new FrameworkPropertyMetadata(typeof(StateIndicator)));
        }

        public StateIndicator()
        {
            RadialScale.SetRotationMode(this, RotationMode.Automatic);
        }

        public double StrokeThickness
        {
            get { return (double)this.GetValue(StrokeThicknessProperty); }
            set { this.SetValue(StrokeThicknessProperty, value); }
        }

        /// <exclude />
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);

            // The scale reacts to the new value before the event is raised, so handlers see the
            // updated state.
            ScaleObject.OnValueChanged(this);

            var arg = new RoutedPropertyChangedEventArgs<double>(oldValue, newValue, ValueChangedEvent);
            this.RaiseEvent(arg);
        }
    }
}
