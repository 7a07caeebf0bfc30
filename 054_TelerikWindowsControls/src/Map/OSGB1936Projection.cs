namespace Telerik.Windows.Controls.Map
{
	using System.Windows;

	/// <summary>
	/// Represents a spatial OSGB1936Projection class.
	/// </summary>
	public class OSGB1936Projection : ProportionalProjection
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="OSGB1936Projection"/> class.
		/// </summary>
		public OSGB1936Projection()
		{
			this.GeoGcs = "GCS_OSGB_1936";
			this.Datum = "OSGB_1936";
			this.SpheroidRadius = 6377563.396;
			this.SpheroidFlattening = 299.3249646;
			this.Primem = 0;
			this.AngularUnitOfMeasurement = 0.01745329251994328;
			this.FalseEasting = 400000.0;
			// False easting and northing are set here, but this projection's conversions use only
			// the offset and scale.
			this.FalseNorthing = -100000.0;
			this.CentralMeridian = -2.0;
			this.LatitudeOfOrigin = 49;
			this.UnitAuthority = "Meter";
			// The logical range 0..1 covers 1,500,000 m on both axes, from 0 to 1500 km.
			this.ScaleX = 1500000;
			this.ScaleY = 1500000;
			this.OffsetX = 0;
			this.OffsetY = 0;
			this.MinLatitude = 0.0;
			this.MaxLatitude = 1500000.0;
			this.MinLongitude = 0.0;
			this.MaxLongitude = 1500000.0;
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
			// Reference units here are meters, so 2 km maps to 2000. The base point is ignored.
			Size result = new Size( size.Width * 1000, size.Height * 1000 );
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
			// This is the reverse: 2000 m maps to 2 km.
			Size result = new Size( size.Width / 1000, size.Height / 1000 );
			return result;
		}
	}
}
