using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Controls.Sparklines;

namespace Telerik.Windows.Controls.DataBars
{
    /// <summary>
    /// This class defines all common members of the data axis ticks.
    /// </summary>
    public abstract class DataAxisTickBase : Control, IDataAxisItem
    {
        /// <summary>
        /// The internal constructor keeps derived types inside this assembly.
        /// </summary>
        internal DataAxisTickBase()
        {
        }

        /// <summary>
        /// Identifies the <see cref="TickLength"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TickLengthProperty =
            DependencyProperty.Register("TickLength", typeof(double), typeof(DataAxisTickBase), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="Stroke"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(DataAxisTickBase), new PropertyMetadata());

        /// <summary>
        /// Gets or sets the tick length.
        /// </summary>
        public double TickLength
        {
            get
            {
                return (double)this.GetValue(TickLengthProperty);
            }

            set
            {
                this.SetValue(TickLengthProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the stroke.
        /// </summary>
        public Brush Stroke
        {
            get
            {
                return (Brush)this.GetValue(StrokeProperty);
            }

            set
            {
                this.SetValue(StrokeProperty, value);
            }
        }

        /// <summary>
        /// Fraction of the axis width set by the ticks control and read by the ticks panel; it is
        /// stored here and not a dependency property.
        /// </summary>
        double IDataAxisItem.Offset
        {
            get;
            set;
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // FindChildByType is an extension not shown; when no Rectangle is found, nothing
            // changes.
            var rectangle = this.FindChildByType<Rectangle>();
            if (rectangle != null)
            {
                // Pixel snapping keeps a thin tick line sharp instead of blurred across two device
                // pixels.
                rectangle.SnapsToDevicePixels = true;
            }
        }
    }

    /// <summary>
    /// Represents the <see cref="DataAxisTickBase"/> for a <see cref="HorizontalDataAxis"/>.
    /// </summary>
    public sealed class HorizontalDataAxisTick : DataAxisTickBase
    {
        static HorizontalDataAxisTick()
        {
            // Makes the theme style keyed to this exact type apply to it.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HorizontalDataAxisTick), new FrameworkPropertyMetadata(typeof(HorizontalDataAxisTick)));
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
        /// </summary>
        /// <param name="e">The RoutedEventArgs that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Keys the theme lookup to this type rather than the base tick type.
            StyleManager.SetDefaultStyleKey(this, typeof(HorizontalDataAxisTick));
        }
    }
}
