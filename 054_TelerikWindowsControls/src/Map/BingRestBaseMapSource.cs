using System;
using System.Windows;
using System.Windows.Threading;

namespace Telerik.Windows.Controls.Map
{
    public class BingRestBaseMapSource : TiledMapSource
    {
        /// <summary>
        /// These templates start at "://" with no scheme, so one has to be put in front before the
        /// address is used.
        /// </summary>
        internal const string LoggingServiceUri = "://dev.virtualearth.net/webservices/v1/LoggingService/LoggingService.svc/Log?entry={0}&fmt=1&type=3&group=MapControl&name=WPF&mkt={1}&auth={2}";
        internal const string ImageryMetadataServiceUri = "://dev.virtualearth.net/REST/v1/Imagery/Metadata/{0}?output=json&key={1}&c={2}&dir={3}&uriScheme={4}";
        internal const string BirdseyeMetadataServiceUri = "://dev.virtualearth.net/REST/v1/Imagery/Metadata/{0}/{1},{2}?output=json&key={3}&c={4}&dir={5}&uriScheme={6}";

        private string applicationId;

        /// <summary>
        /// Initializes a new instance of the <see cref="BingRestBaseMapSource"/> class.
        /// </summary>
        protected BingRestBaseMapSource(MapMode mode, bool labelVisible, string applicationId) : base(1, 20, 256, 256)
        {
            this.applicationId = applicationId;
            this.Mode = mode;

            // Road ignores labelVisible, and any mode other than Road, Aerial or Birdseye falls
            // back to Aerial without labels.
            switch (mode)
            {
                case MapMode.Road:
                    this.MapStyle = ImagerySet.Road;
                    break;
                case MapMode.Aerial:
                    this.MapStyle = labelVisible ? ImagerySet.AerialWithLabels : ImagerySet.Aerial;
                    break;
                case MapMode.Birdseye:
                    this.MapStyle = labelVisible ? ImagerySet.BirdseyeWithLabels : ImagerySet.Birdseye;
                    break;
                default:
                    this.MapStyle = ImagerySet.Aerial;
                    break;
            }

            // Every new source starts with no session id and with sessions turned on.
            this.SessionId = null;
            this.UseSession = true;
        }

        /// <summary>
        /// Gets or sets the application id.
        /// </summary>
        /// <value>The application id.</value>
        /// <remarks>In order to use Bing Maps services you need to provide an application id. <para>
        /// Obtain your application id here: <a href="https://www.bingmapsportal.com"/> </para><para>
        /// Check the documentation on how to do this: <a href="http://msdn.microsoft.com/en-us/library/ff428642.aspx"/> </para></remarks>
        public string ApplicationId 
        {
            get
            {
                return this.applicationId;
            }
            set
            {
                this.applicationId = value;
            }
        }

        /// <summary>
        /// Fixed by the constructor's mode and label choice; nothing outside this class can change
        /// it.
        /// </summary>
        internal ImagerySet MapStyle { get; private set; }

        internal bool UseSession { get; set; }

        protected MapMode Mode { get; private set; }        

        protected string SessionId { get; set; }
    }
}
