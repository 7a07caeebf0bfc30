using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents various routes options.
    /// </summary>
    public class MajorRoutesOptions : RouteOptions
    {
        /// <summary>
        /// Initializes a new instance of the MajorRoutesOptions class.
        /// </summary>
        public MajorRoutesOptions()
        {
            // False by default, so the response can hold only starting points and no routes unless
            // asked.
            this.ReturnRoutes = false;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the response should include 
        /// references to the routes computed.
        /// </summary>
        public bool ReturnRoutes
        {
            get;
            set;
        }
    }
}
