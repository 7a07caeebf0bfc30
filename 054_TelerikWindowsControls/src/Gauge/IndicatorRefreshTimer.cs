/*
 * Buffers the values an indicator receives between ticks of a DispatcherTimer running at the
 * indicator's RefreshRate. On each tick it writes one value into InternalValue, chosen by
 * RefreshMode, and empties the buffer. IndicatorHelper creates it when RefreshRate becomes
 * positive and feeds it through AddValue from Value coercion; the collection itself is the buffer.
 */
namespace Telerik.Windows.Controls.Gauge
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// Represents a timer object for a <see cref="GraphicIndicator"/> that provides smoothing functionality based on a <see cref="IndicatorRefreshMode"/>. 
    /// This object is internally added to each indicator if the <see cref="GraphicIndicator.RefreshRate"/> is greater than 0.
    /// </summary>
    public class IndicatorRefreshTimer : Collection<double>
    {
        private DispatcherTimer timer;
        private GraphicIndicator indicator;
        private bool locked;
        private Collection<double> pendingValues = new Collection<double>();

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Telerik.Windows.Controls.Gauge.IndicatorRefreshTimer"/> class.
        /// </summary>
        /// <param name="indicator">The indicator.</param>
        public IndicatorRefreshTimer(GraphicIndicator indicator)
        {
            this.indicator = indicator;
            this.timer = new DispatcherTimer();
            timer.Interval = this.indicator.RefreshRate;
            timer.Tick += Timer_Tick;
            // The timer starts at once, and its ticks run on the dispatcher of the thread that
            // created it.
            timer.Start();
        }

        internal void StopTimer()
        {
            this.timer.Stop();
        }

        internal void UpdateInterval()
        {
            this.timer.Interval = this.indicator.RefreshRate;
        }

        internal void AddValue(double value)
        {
            // While a tick is being processed, new values go to pendingValues, so the Clear at the
            // end of the tick cannot erase them.
            if (locked)
            {
                this.pendingValues.Add(value);
            }
            else
            {
                this.Add(value);
            }
        }

        private void Timer_Tick(object sender, System.EventArgs e)
        {
            // An empty buffer leaves InternalValue alone and keeps the timer running; it also
            // keeps Min, Max and Average away from an empty sequence, which would throw.
            if (Count < 1)
            {
                return;
            }

            locked = true;
            // The timer stays stopped while the value is written and restarts at the end, so the
            // next interval counts from the finish of this tick.
            timer.Stop();
            DependencyProperty valueProperty = GraphicIndicator.ValueProperty;
            DependencyProperty property = GraphicIndicator.InternalValueProperty;
            DependencyObject owner = this.indicator;
            switch (this.indicator.RefreshMode)
            {
                // For example, with 10, 20 and 30 buffered, Min writes 10, Max 30 and Average 20,
                // while Last writes the indicator's current Value rather than a buffered element.
                case IndicatorRefreshMode.Last:
                    owner.SetValue(property, owner.GetValue(valueProperty));
                    break;
                case IndicatorRefreshMode.Min:
                    owner.SetValue(property, Enumerable.Min(this));
                    break;
                case IndicatorRefreshMode.Max:
                    owner.SetValue(property, Enumerable.Max(this));
                    break;
                case IndicatorRefreshMode.Average:
                    owner.SetValue(property, Enumerable.Average(this));
                    break;
            }

            // Values that arrived during the tick are moved into the emptied buffer, so they count
            // toward the next tick.
            Clear();
            locked = false;
            if (pendingValues.Count > 0)
            {
                foreach (double value in pendingValues)
                {
                    Add(value);
                }

                pendingValues.Clear();
            }
            timer.Start();
        }
    }
}
