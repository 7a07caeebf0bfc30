namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Definition of an object which holds the arguments which are needed for geocoding or reverse geocoding a request.
    /// </summary>
    public abstract class RequestBase
    {
        /// <summary>
        /// Culture is taken from the constructing thread, not from the thread that later sends the
        /// request.
        /// </summary>
        protected RequestBase()
        {
            // default values
            Culture = System.Globalization.CultureInfo.CurrentCulture;
            // (0,0) is a valid coordinate, not a "no location" marker. An unset CurrentLocation
            // cannot be told apart from one deliberately set to that point.
            CurrentLocation = new Location(0, 0);
            this.DistanceUnit = DistanceUnit.Kilometer;
        }

        /// <summary>
        /// Gets or sets the culture.
        /// </summary>
        /// <value>The culture.</value>
        public System.Globalization.CultureInfo Culture
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the user location.
        /// </summary>
        /// <value>
        /// The user location.
        /// </value>
        public Location CurrentLocation
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the user data.
        /// </summary>
        /// <value>The user data.</value>
        public object UserData
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the distance unit.
        /// </summary>
        /// <value>The distance unit.</value>
        public DistanceUnit DistanceUnit
        {
            get;
            set;
        }
    }
}
