/*
 * Keeps a rotation angle as a dependency property and copies it into a RotateTransform taken from
 * the label's template. Both the property-changed callback and OnApplyTemplate go through
 * UpdateRotationAngle, so the angle takes effect whether it is set before or after the template is
 * applied. Until a template with that part exists, the value just waits on the property.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// Represents a single column header control.
    /// </summary>
    public sealed class HeatMapColumnLabel : HeatMapLabel
    {
        /// <summary>
        /// Provides access to the <see cref="LabelRotationAngle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelRotationAngleProperty =
            DependencyProperty.Register("LabelRotationAngle", typeof(double), typeof(HeatMapColumnLabel), new PropertyMetadata((double)0, RotationAnglePropertyChanged));

        private const string LayoutTransformControlPartName = "PART_LayoutTransformControl";
        /// <summary>
        /// The template must hold a RotateTransform under this name; otherwise the rotation is
        /// never applied.
        /// </summary>
        private const string RotateTransformPartName = "PART_RotateTransform";

        static HeatMapColumnLabel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HeatMapColumnLabel), new FrameworkPropertyMetadata(typeof(HeatMapColumnLabel)));
        }

        /// <summary>
        /// Gets or sets the label rotation angle.
        /// </summary>
        /// <value>The label rotation angle.</value>
        public double LabelRotationAngle
        {
            get
            {
                return (double)this.GetValue(HeatMapColumnLabel.LabelRotationAngleProperty);
            }
            set
            {
                this.SetValue(HeatMapColumnLabel.LabelRotationAngleProperty, value);
            }
        }

        private RotateTransform LabelTransform
        {
            // The lookup runs on each access, so it returns null before the template is applied or
            // when the named part is missing or is not a RotateTransform.
            get { return this.GetTemplateChild(RotateTransformPartName) as RotateTransform; }
        }

        /// <summary>
        /// Called after the <see cref="M:System.Windows.FrameworkElement.OnApplyTemplate"/> method is called.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Reapplies the angle, since any change made before the template existed was skipped
            // by UpdateRotationAngle.
            this.UpdateRotationAngle();
        }

        /// <summary>
        /// Initializes the <see cref="HeatMapColumnLabel"/>.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(HeatMapColumnLabel));
        }

        private static void RotationAnglePropertyChanged(object target, DependencyPropertyChangedEventArgs eventArgs)
        {
            (target as HeatMapColumnLabel).UpdateRotationAngle();
        }

        private void UpdateRotationAngle()
        {
            // With no transform part there is nothing to update; OnApplyTemplate applies the
            // stored angle later.
            if (this.LabelTransform != null)
            {
                this.LabelTransform.Angle = this.LabelRotationAngle;
            }
        }
    }
}
