namespace Telerik.Windows.Controls.Map
{
	using System.Linq;
	using System.Windows;

	/// <summary>
	/// Represents a spatial ProportionalProjection class.
	/// </summary>
	public abstract class ProportionalProjection : SpatialReference
	{
		///<summary>
		///Converts locations from geographic to logical coordinates.
		///</summary>
		///<returns>
		///Returns a logical point corresponding to geographic location.
		///</returns>
		///<param name="geographicPoint">The geographic point to convert.</param>
		public override Point GeographicToLogical( Location geographicPoint )
		{
			// Y is flipped, so larger latitudes give smaller logical Y, with the top at 0.
			Point logicalPoint = new Point( geographicPoint.Longitude / this.ScaleX + this.OffsetX, 1 - ( geographicPoint.Latitude / this.ScaleY + this.OffsetY ) );
			return logicalPoint;
		}

		///<summary>
		///Converts locations from logical to geographic coordinates.
		///</summary>
		///<returns>
		///Returns a geographic location corresponding to logical point.
		///</returns>
		///<param name="logicalPoint">The logical point to convert.</param>
		public override Location LogicalToGeographic( Point logicalPoint )
		{
			// This is the exact inverse of GeographicToLogical, with the Y flip undone first.
			return new Location( ( 1 - logicalPoint.Y - this.OffsetY ) * this.ScaleY, ( logicalPoint.X - this.OffsetX ) * this.ScaleX );
		}
	}
}
