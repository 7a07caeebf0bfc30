namespace Telerik.Windows.Controls.Map
{
	using System;
	using System.Windows;

	/// <summary>
	/// Represents a spatial EPSG900913Projection class.
	/// </summary>
	public class EPSG900913Projection : ProportionalProjection
	{
		/// <summary>
		/// Half the equator length on a sphere of radius 6378137 m, about 20037508.34 m. Logical
		/// coordinates span ±OriginShift.
		/// </summary>
		private const double OriginShift = 2 * Math.PI * 6378137 / 2.0;

		/// <summary>
		/// Initializes a new instance of the <see cref="EPSG900913Projection"/> class.
		/// </summary>
		public EPSG900913Projection()
		{
			this.GeoGcs = "GCS_EPSG_900913";
			this.Datum = "EPSG_900913";
			this.SpheroidRadius = 6378137.0;
			this.SpheroidFlattening = 298.257223563;
			this.Primem = 0;
			this.AngularUnitOfMeasurement = 0.017453292519943295;
			this.FalseEasting = 0;
			this.FalseNorthing = 0;
			this.CentralMeridian = 0;
			this.LatitudeOfOrigin = 0;
			this.UnitAuthority = "Meter";
			// Scale is the full extent, so with offset 0.5, 0 m maps to logical 0.5 and
			// +OriginShift maps to 1.
			this.ScaleX = 2 * OriginShift;
			this.ScaleY = 2 * OriginShift;
			this.OffsetX = 0.5;
			this.OffsetY = 0.5;
			this.MinLatitude = -OriginShift;
			this.MaxLatitude = OriginShift;
			this.MinLongitude = -OriginShift;
			this.MaxLongitude = OriginShift;
		}

		///<summary>
		///Gets the size of a rectangle (width and height in reference units) in which the specified point is located within it using the reference system.
		///</summary>
		///<returns>
		///size of a rectangle in reference units.
		///</returns>
		///<param name="basePoint">The base point.</param>
		///<param name="size">The size.</param>
		public override Size GetSizeInReferenceUnits( Location basePoint, Size size )
		{
			Location degree = ConvertToDegrees( basePoint );

			// Kilometres become degrees using about 110 km per degree of longitude, scaled by the
			// cosine of latitude, and 1.852 km per arc minute of latitude. At latitude 60, 1 km is
			// about 0.018 degrees east.
			Size angularAgents = new Size( size.Width / 110 / Math.Cos( degree.Latitude * Math.PI / 180 ), size.Height / 1.852 / 60 );

			Location newDegreeLocation = new Location( degree.Latitude + angularAgents.Height, degree.Longitude + angularAgents.Width );

			Location newMetersLocation = ConvertToMeters( newDegreeLocation );
			basePoint = ConvertToMeters( degree );

			Size result = new Size( Math.Abs( newMetersLocation.Longitude - basePoint.Longitude ), Math.Abs( newMetersLocation.Latitude - basePoint.Latitude ) );
			return result;
		}

		///<summary>
		///Gets the size of a rectangle (width and height in kilometres) in which the specified point is located within it using the reference system.
		///</summary>
		///<returns>
		///size of a rectangle in kilometres.
		///</returns>
		///<param name="basePoint">The base point.</param>
		///<param name="size">The size.</param>
		public override Size GetSizeInKilometers( Location basePoint, Size size )
		{
			Location l = new Location( basePoint.Latitude + size.Height, basePoint.Longitude + size.Width );
			Location l2 = ConvertToDegrees( l );
			basePoint = ConvertToDegrees( basePoint );
			size = new Size( l2.Longitude - basePoint.Longitude, l2.Latitude - basePoint.Latitude );
			// This uses the same rough constants as GetSizeInReferenceUnits in reverse. It expects
			// input in meters, not degrees.
			Size result = new Size( size.Width * ( 110 * Math.Cos( basePoint.Latitude * Math.PI / 180 ) ), size.Height * 1.852 * 60 );
			return result;
		}

		internal static Location ConvertToDegrees( Location locationInMeters )
		{
			double lon = ( locationInMeters.Longitude / OriginShift ) * 180.0;
			double lat = ( locationInMeters.Latitude / OriginShift ) * 180.0;

			// The inverse Mercator formula turns the linear y back into geodetic latitude.
			lat = 180 / Math.PI * ( 2 * Math.Atan( Math.Exp( lat * Math.PI / 180.0 ) ) - Math.PI / 2.0 );
			return new Location( lat, lon );
		}

		internal static Location ConvertToMeters( Location locationInDegrees )
		{
			double x = locationInDegrees.Longitude * OriginShift / 180.0;
			// Mercator y. It diverges toward infinity as latitude approaches ±90.
			double y = Math.Log( Math.Tan( ( 90 + locationInDegrees.Latitude ) * Math.PI / 360.0 ) ) / Math.PI * OriginShift;
			return new Location( y, x );
		}
	}
}
