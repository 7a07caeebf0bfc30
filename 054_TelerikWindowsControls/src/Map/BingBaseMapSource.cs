namespace Telerik.Windows.Controls.Map
{
	using System;
	using Telerik.Windows.Controls.Map.VEWPFImageryService;

	/// <summary>
	/// Represents the base of the various source objects for interacting with Virtual Earth.
	/// </summary>
	public class BingBaseMapSource : TiledMapSource
	{
		/// <summary>
		/// The scheme prefix is left off, so callers choose http or https. The placeholders hold
		/// the entry, market and auth values.
		/// </summary>
		internal const string LoggingServiceUri = "://dev.virtualearth.net/webservices/v1/LoggingService/LoggingService.svc/Log?entry={0}&fmt=1&type=3&group=MapControl&name=WPF&mkt={1}&auth={2}";
		internal const string ProductionImageryServiceUri = "://dev.virtualearth.net/webservices/v1/imageryservice/imageryservice.svc";
		private string applicationId;

		/// <summary>
		/// The deepest zoom level of the Bing imagery.
		/// </summary>
		internal new const int MaxZoomLevel = 20;

		/// <summary>
		/// Initializes a new instance of the <see cref="BingBaseMapSource"/> class.
		/// </summary>
		/// <param name="mode">The mode.</param>
		/// <param name="labelVisible">if set to <c>true</c> [label visible].</param>
		/// <param name="applicationId">The application id.</param>
		protected BingBaseMapSource( MapMode mode, bool labelVisible, string applicationId )
			: base( 1, MaxZoomLevel, 256, 256 )
		{
			this.applicationId = applicationId;
			this.Mode = mode;
			switch( mode )
			{
				case MapMode.Road:
					this.MapStyle = MapStyle.Road_v1;
					break;

				case MapMode.Aerial:
					this.MapStyle = labelVisible ? MapStyle.AerialWithLabels_v1 : MapStyle.Aerial;
					break;

				case MapMode.Birdseye:
					this.MapStyle = labelVisible ? MapStyle.BirdseyeWithLabels_v1 : MapStyle.Birdseye;
					break;

				// Any mode without its own case falls back to aerial imagery without labels.
				default:
					this.MapStyle = MapStyle.Aerial;
					break;
			}
			// A session starts empty but enabled, so one is expected to be obtained before tiles
			// are requested.
			this.SessionId = null;
			this.UseSession = true;
		}

		/// <summary>
		/// Gets or sets the application id.
		/// </summary>
		/// <value>The application id.</value>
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
		/// Gets or sets the map style.
		/// </summary>
		/// <value>The map style.</value>
		internal MapStyle MapStyle
		{
			get;
			private set;
		}

		internal bool UseSession
		{
			get;
			set;
		}

		protected MapMode Mode
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the session id. Used by the service to correlate subsequent map requests so that Bing Maps requests can be tracked.
		/// </summary>
		protected string SessionId
		{
			get;
			set;
		}
	}
}
