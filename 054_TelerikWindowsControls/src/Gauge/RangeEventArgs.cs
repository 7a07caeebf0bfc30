using System;
using System.Windows;
using System.Windows.Controls;
namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Arguments for RadialGauge and LinearGauge events.
    /// </summary>
    public class RangeEventArgs : EventArgs
    {
        /// <summary>
        /// Holds whatever value the raiser passed; no type is enforced, so consumers must cast it
        /// themselves.
        /// </summary>
        private object element;
        private GaugeRange range;

        /// <summary>
        /// Creates new instance with specified parameters.
        /// </summary>
        /// <param name="eventRange">Instance of GaugeRange for these arguments.</param>
        /// <param name="eventValue">The changed value.</param>
        public RangeEventArgs(GaugeRange eventRange, object eventValue)
        {
            // Both fields are set once here and never change, so one instance describes a single
            // change.
            this.range = eventRange;
            this.element = eventValue;
        }

        /// <summary>
        /// Gets value of changed element. 
        /// </summary>
        public object Element
        {
            get
            {
                return this.element;
            }
        }

        /// <summary>
        /// Gets range where change occurred.
        /// </summary>
        public GaugeRange Range
        {
            get
            {
                return this.range;
            }
        }
    }
}
