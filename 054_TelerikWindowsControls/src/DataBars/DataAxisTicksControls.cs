using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Telerik.Windows.Controls.Sparklines;

namespace Telerik.Windows.Controls.DataBars
{
    /// <summary>
    /// This class defines all common members of the data axis ticks.
    /// </summary>
    public abstract class DataAxisTicksControlBase<TAxisTick, TPanel> : FastItemsControl<TAxisTick, TPanel>
        where TAxisTick : DataAxisTickBase, new()
        where TPanel : Panel, new()
    {
        /// <summary>
        /// These names are binding paths on this control and must match the registered property
        /// names.
        /// </summary>
        internal const string TickLengthPropertyName = "TickLength";
        internal const string StrokePropertyName = "Stroke";

        internal DataAxisTicksControlBase()
        {
        }

        /// <summary>
        /// Indentifies the <see cref="TickLength"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TickLengthProperty =
            DependencyProperty.Register(TickLengthPropertyName, typeof(double), typeof(DataAxisTicksControlBase<TAxisTick, TPanel>), new PropertyMetadata());

        /// <summary>
        /// Indentifies the <see cref="Stroke"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register(StrokePropertyName, typeof(Brush), typeof(DataAxisTicksControlBase<TAxisTick, TPanel>), new PropertyMetadata());

        /// <summary>
        /// Gets or sets the length of the ticks.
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
        /// Gets or sets a brush for the tick stroke.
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
        /// Called when the items have changed.
        /// </summary>
        protected override void OnItemsChanged()
        {
            base.OnItemsChanged();
            for (int i = 0; i < this.Children.Count; i++)
            {
                // The as-cast with the null check skips children that are not ticks.
                var tick = this.Children[i] as DataAxisTickBase;
                if (tick != null)
                {
                    ((IDataAxisItem)tick).Offset = (double)tick.DataContext;
                    // The bindings pass this control's length and stroke to every tick, so later
                    // changes reach existing ticks.
                    tick.SetBinding(DataAxisTickBase.TickLengthProperty, new Binding(TickLengthPropertyName) { Source = this });
                    tick.SetBinding(DataAxisTickBase.StrokeProperty, new Binding(StrokePropertyName) { Source = this });
                }
            }
        }
    }

    /// <summary>
    /// Represents the ticks of the <see cref="HorizontalDataAxis"/> control.
    /// </summary>
    public sealed class HorizontalDataAxisTicksControl : DataAxisTicksControlBase<HorizontalDataAxisTick, HorizontalDataAxisTicksPanel>
    {
        /// <summary>
        /// Called when the items have changed.
        /// </summary>
        protected override void OnItemsChanged()
        {
            base.OnItemsChanged();
            // With no ticks, clearing the height lets the empty panel shrink to nothing.
            if (this.Children.Count == 0)
            {
                this.HostPanel.ClearValue(HeightProperty);
                return;
            }

            // Otherwise the panel height follows TickLength, so it is as tall as a tick.
            this.HostPanel.SetBinding(HeightProperty, new Binding(TickLengthPropertyName) { Source = this });
        }
    }
}
