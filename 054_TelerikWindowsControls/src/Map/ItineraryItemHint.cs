namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents navigation description including additional traffic, irregular driving hint.
    /// </summary>
    public class ItineraryItemHint
    {
        /// <summary>
        /// Gets or sets the type of the hint.
        /// </summary>
        public ItineraryItemHintType HintType
        {
            // The hint type comes from the service value through ConvertTo.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the description of hint.
        /// </summary>
        public string Text
        {
            get;
            set;
        }
    }
}
