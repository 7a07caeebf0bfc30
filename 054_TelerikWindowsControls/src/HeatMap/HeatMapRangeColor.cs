/*
 * Pairs a From–To range of values with a color for the range-based heat map colorizer. Each of the
 * three dependency properties has a change callback that raises PropertyChanged with the matching
 * property name. When the object sits in a DependencyObjectItemCollection, that collection
 * forwards the event as ItemChanged, so the colorizer can redraw. With the defaults, From and To
 * are both 0 and the color is Transparent.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// Represents a range and a color paired together. To be used with <see cref="HeatMapRangeColorizer"/>.
    /// </summary>
    public sealed class HeatMapRangeColor : InheritanceContextPropagator, INotifyPropertyChanged
    {
        /// <summary>
        /// These names are passed in PropertyChanged and match the names the dependency properties
        /// are registered under.
        /// </summary>
        private const string FromPropertyName = "From";

        private const string ToPropertyName = "To";

        private const string ColorPropertyName = "Color";

        /// <summary>
        /// Identifies the <see cref="From"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From", typeof(double), typeof(HeatMapRangeColor), new PropertyMetadata(0.0, FromPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="To"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(double), typeof(HeatMapRangeColor), new PropertyMetadata(0.0, ToPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="Color"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(HeatMapRangeColor), new PropertyMetadata(Colors.Transparent, ColorPropertyChanged));

        /// <summary>
        /// Backing delegate for the custom event accessors below; RaisePropertyChanged invokes it
        /// directly.
        /// </summary>
        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // This is a lock-free add. It combines the new handler with the current delegate and
            // publishes the result only if the field still holds that delegate. If another thread
            // changed the field in between, CompareExchange returns the newer value and the loop
            // combines again, so neither subscription is lost.
            add
            {
                var handler = this.propertyChanged;
                PropertyChangedEventHandler prev;
                do
                {
                    prev = handler;
                    var next = (PropertyChangedEventHandler)Delegate.Combine(prev, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, next, prev);
                }
                while (handler != prev);
            }
            // This mirrors add. If the handler is not subscribed, Delegate.Remove returns the list
            // unchanged, and the loop stores that same list again.
            remove
            {
                var handler = this.propertyChanged;
                PropertyChangedEventHandler prev;
                do
                {
                    prev = handler;
                    var next = (PropertyChangedEventHandler)Delegate.Remove(prev, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.propertyChanged, next, prev);
                }
                while (handler != prev);
            }
        }

        /// <summary>
        /// Gets or sets the lower boundary value.
        /// </summary>
        [Description("Gets or sets the lower boundary value.")]
        public double From
        {
            get
            {
                return (double)this.GetValue(FromProperty);
            }
            set
            {
                this.SetValue(FromProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the upper boundary value.
        /// </summary>
        [Description("Gets or sets the upper boundary value.")]
        public double To
        {
            get
            {
                return (double)this.GetValue(ToProperty);
            }
            set
            {
                this.SetValue(ToProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        [Description("Gets or sets the color.")]
        public Color Color
        {
            get
            {
                return (Color)this.GetValue(ColorProperty);
            }
            set
            {
                this.SetValue(ColorProperty, value);
            }
        }

        /// <summary>
        /// The dependency property system calls these callbacks only when the effective value
        /// changes, so setting the same value raises nothing.
        /// </summary>
        private static void FromPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var info = (HeatMapRangeColor)sender;
            info.RaisePropertyChanged(FromPropertyName);
        }

        private static void ToPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var info = (HeatMapRangeColor)sender;
            info.RaisePropertyChanged(ToPropertyName);
        }

        private static void ColorPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var info = (HeatMapRangeColor)sender;
            info.RaisePropertyChanged(ColorPropertyName);
        }

        /// <summary>
        /// The sender is this range object, and the event names only the property that changed.
        /// </summary>
        private void RaisePropertyChanged(string propertyName)
        {
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
