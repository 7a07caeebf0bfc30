using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Represents the event data for some of the <see cref="TimeBarView"/> events. 
    /// </summary>
    public class HoveredPeriodEventArgs : RadRoutedEventArgs
    {
        #region Constructors & Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="HoveredPeriodEventArgs"/> class.
        /// </summary>
        public HoveredPeriodEventArgs()
            : base()
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HoveredPeriodEventArgs"/> class.
        /// </summary>
        /// <param name="routedEvent">The routed event.</param>
        /// <param name="hoveredPeriodRange">The hovered period range.</param>
        public HoveredPeriodEventArgs(RoutedEvent routedEvent, SelectionRange<DateTime>? hoveredPeriodRange)
            : base()
        {
            // The parameterless base constructor is used, so the routed event is assigned through
            // the property instead.
            this.RoutedEvent = routedEvent;
            // The range is nullable, so handlers must check HasValue before reading it.
            this.HoveredPeriodRange = hoveredPeriodRange;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HoveredPeriodEventArgs"/> class.
        /// </summary>
        /// <param name="routedEvent">The routed event.</param>
        /// <param name="hoveredPeriodRange">The hovered period range.</param>
        /// <param name="originalEventArgs">The original mouse event args.</param>
        public HoveredPeriodEventArgs(RoutedEvent routedEvent, SelectionRange<DateTime>? hoveredPeriodRange, MouseEventArgs originalEventArgs)
            : this(routedEvent, hoveredPeriodRange)
        {
            // This stays null when either of the other constructors is used.
            this.OriginalEventArgs = originalEventArgs;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the hovered period range value.
        /// </summary>
        [Description("Gets the hovered period range value.")]
        public SelectionRange<DateTime>? HoveredPeriodRange
        {
            get;
            // Private setters mean the values are fixed once the instance is constructed.
            private set;
        }

        /// <summary>
        /// Gets the original mouse event arguments.
        /// </summary>        
        [Description("Gets the original mouse event arguments.")]
        public MouseEventArgs OriginalEventArgs
        {
            get;
            private set;
        }

        #endregion
    }
}
