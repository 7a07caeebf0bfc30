using System.Windows;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Represents the event data for the <see cref="TimeBarView.DrillChanging"/> event. 
    /// </summary>
    public class DrillEventArgs : RadRoutedEventArgs
    {
        #region Constructors and initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="DrillEventArgs"/> class.
        /// </summary>
        /// <param name="routedEvent">The routed event.</param>
        public DrillEventArgs(RoutedEvent routedEvent)
            :base(routedEvent)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DrillEventArgs"/> class.
        /// </summary>
        /// <param name="routedEvent">The routed event.</param>
        /// <param name="oldInterval">The old interval.</param>
        /// <param name="newInterval">The new interval.</param>
        public DrillEventArgs(RoutedEvent routedEvent, IntervalBase oldInterval, IntervalBase newInterval)
            : base(routedEvent)
        {
            // With the single-argument constructor, both intervals stay null.
            OldInterval = oldInterval;
            NewInterval = newInterval;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the event old interval.
        /// </summary>        
        public IntervalBase OldInterval { get; private set; }

        /// <summary>
        /// Gets the event new interval.
        /// </summary>
        public IntervalBase NewInterval { get; private set; }

        #endregion
    }
}
