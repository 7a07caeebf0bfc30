namespace Telerik.Windows.Controls.DataBars
{
    /// <summary>
    /// Represents an instance of a <see cref="RadHorizontalDataAxis"/> or <see cref="RadVerticalDataAxis"/> labels.
    /// Allows users to construct a custom labels collection for the <see cref="RadHorizontalDataAxis"/> or <see cref="RadVerticalDataAxis"/> so 
    /// they can have not only ticks but also arbitrary labels.
    /// </summary>
    public sealed class DataAxisLabelInfo
    {
        /// <summary>
        /// Gets or sets the label's text.
        /// </summary>
        public string LabelText
        {
            // The label text is a plain property and raises no change notification, so edits after
            // the labels are built are not picked up by bindings.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the offset this instance takes from the axis origin.
        /// </summary>
        /// <remarks>
        /// Internal for SPI reasons.
        /// </remarks>
        internal double Offset
        {
            // The offset is settable only inside the assembly, so callers supply text while the
            // axis layout fills in the position.
            get;
            set;
        }
    }
}
