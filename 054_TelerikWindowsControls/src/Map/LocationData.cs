using System.Collections.ObjectModel;
using Telerik.Windows.Controls.Map.WPFBingSearchService;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Defines location information.
    /// </summary>
    public class LocationData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LocationData"/> class.
        /// </summary>
        public LocationData()
        {
            // Both collections exist from construction and cannot be replaced. The
            // BingCommonHelper converters add to them directly, and empty service results leave
            // them empty rather than null.
            Locations = new LocationCollection();
            MatchCodes = new ObservableCollection<string>();
        }

        /// <summary>
        /// Gets or sets the confidence.
        /// </summary>
        /// <value>The confidence.</value>
        public Confidence Confidence { get; set; }

        /// <summary>
        /// Gets the locations.
        /// </summary>
        /// <value>The locations.</value>
        public LocationCollection Locations { get; private set; }

        /// <summary>
        /// Gets the match codes.
        /// </summary>
        /// <value>The match codes.</value>
        public ObservableCollection<string> MatchCodes { get; private set; }
    }
}
