using System;
using Telerik.Windows.Controls.Map.WPFBingRouteService;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Base class for responses.
    /// </summary>
    public abstract class ResponseBase
    {
        /// <summary>
        /// BrandLogoUri and ResponseSummary are filled by BingCommonHelper.ProcessResponseBase.
        /// Both stay null when the service reply is not of a recognised proxy type.
        /// </summary>
        protected ResponseBase()
        {
        }

        /// <summary>
        /// Gets or sets the brand logo URI.
        /// </summary>
        /// <value>The brand logo URI.</value>
        public Uri BrandLogoUri { get; set; }

        /// <summary>
        /// Gets or sets the user data which was passed within the request to the geocode provider.
        /// </summary>
        /// <value>The user data.</value>
        public object RequestUserData { get; set; }

        /// <summary>
        /// Gets or sets the response summary.
        /// </summary>
        /// <value>The response summary.</value>
        public ResponseSummary ResponseSummary { get; set; }

        /// <summary>
        /// Gets or sets the exception which was thrown during the geocoding process.
        /// </summary>
        /// <value>The exception.</value>
        public Exception Error { get; set; }
    }
}
