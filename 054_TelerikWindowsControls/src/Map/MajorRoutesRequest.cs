using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a class that prepare route request option.
    /// </summary>
    public class MajorRoutesRequest : RequestBase
    {
        /// <summary>
        /// Initializes a new instance of the MajorRoutesRequest class.
        /// </summary>
        public MajorRoutesRequest()
        {           
            // Options starts non-null but can be replaced; a null value makes the request fail
            // when sent.
            this.Options = new MajorRoutesOptions();
        }

        /// <summary>
        /// Gets or sets the destination.
        /// </summary>
        public Location Destination
        {
            // Required: it is converted to a waypoint without a null check when the request is
            // sent.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the route options.
        /// </summary>
        public MajorRoutesOptions Options
        {
            get;
            set;
        }
    }
}
