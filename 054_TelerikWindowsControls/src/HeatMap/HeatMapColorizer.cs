using System;
using System.ComponentModel;
using System.Windows;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// Base class for the objects that select the color of a heat map cell from its value.
    /// </summary>
    public abstract class HeatMapColorizer : InheritanceContextPropagator
    {
        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.HeatMap.HeatMapColorizer.IsAbsolute" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsAbsoluteProperty = DependencyProperty.Register(
            "IsAbsolute",
            typeof(bool),
            typeof(HeatMapColorizer),
            new PropertyMetadata(false, IsAbsolutePropertyChanged));

        /// <summary>
        /// Initializes a new instance of the HeatMapColorizer class.
        /// </summary>
        protected HeatMapColorizer()
        {
        }

        /// <summary>
        /// Raised when a setting that affects the chosen colors changes, so dependent cells can be
        /// recolored.
        /// </summary>
        internal event EventHandler ColorizerChanged;

        /// <summary>
        /// Gets or sets a value indicating whether the colors are selected by absolute values or by relative values from 0 to 1.
        /// </summary>
        [Description("Gets or sets the IsAbsolute. When set to true, the colors will be selected in an absolute regime, otherwise in a relative regime (from 0 to 1).")]
        public bool IsAbsolute
        {
            get { return (bool)this.GetValue(IsAbsoluteProperty); }
            set { this.SetValue(IsAbsoluteProperty, value); }
        }

        /// <summary>
        /// Maps a raw cell value to a color, returned as an int.
        /// </summary>
        internal abstract int GetColorInAbsoluteValues(double value);

        /// <summary>
        /// Maps a value to a color by its place between minimum and maximum.
        /// </summary>
        internal abstract int GetColorInRelativeValues(double value, double minimum, double maximum);

        /// <summary>
        /// Raises the event that notifies that the colorizer has changed.
        /// </summary>
        protected void RaiseChanged()
        {
            // Checks for subscribers first, so it does nothing when none are attached.
            if (this.ColorizerChanged != null)
            {
                this.ColorizerChanged(this, EventArgs.Empty);
            }
        }

        private static void IsAbsolutePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            HeatMapColorizer colorizer = (HeatMapColorizer)sender;
            // A change of IsAbsolute switches between the two color mappings, so listeners are
            // told to recolor.
            colorizer.RaiseChanged();
        }
    }
}
