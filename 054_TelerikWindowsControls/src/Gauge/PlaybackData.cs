using System;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Represents data that contains information about the way the value must change.
    /// </summary>
    public class PlaybackData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PlaybackData"/> class.
        /// </summary>
        public PlaybackData()
        {
            // One second by default, so an entry left with its default Duration still holds its
            // value for that long.
            this.Duration = TimeSpan.FromSeconds(1);
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public double Value { get; set; }
        
        /// <summary>
        /// Gets or sets the duration of the value change.
        /// </summary>
        /// <value>The duration.</value>
        public TimeSpan Duration { get; set; }
    }
}
