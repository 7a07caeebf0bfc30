namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Defines response summary.
    /// </summary>
    public class ResponseSummary
    {
        /// <summary>
        /// Gets or sets the copyright.
        /// </summary>
        /// <value>The copyright.</value>
        public string Copyright { get; set; }

        /// <summary>
        /// Gets or sets the fault reason.
        /// </summary>
        /// <value>The fault reason.</value>
        public string FaultReason { get; set; }

        /// <summary>
        /// Gets or sets the status code.
        /// </summary>
        /// <value>The status code.</value>
        public ResponseStatusCode StatusCode { get; set; }
    }
}
