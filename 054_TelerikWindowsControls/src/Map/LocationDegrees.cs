/*
 * Holds a geographic location as a pair of degree metrics, one for latitude and one for longitude,
 * built from a Location, and compares and formats that pair. Equality checks both metrics with
 * DegreeMetric's == operator, and the text form adds a localized hemisphere letter picked from the
 * sign of each metric.
 */
namespace Telerik.Windows.Controls.Map
{
	using System;
	using System.Text;
	using System.Globalization;

	/// <summary>
	/// Represents a two-dimensional projection of a geographic area on a plane using degrees.
	/// </summary>
	public struct LocationDegrees
	{
		private DegreeMetric latitude;
		private DegreeMetric longitude;

		/// <summary>
		/// Each coordinate of the location is wrapped in its own DegreeMetric, so latitude and
		/// longitude are converted independently of each other.
		/// </summary>
		public LocationDegrees( Location location )
		{
			this.latitude = new DegreeMetric( location.Latitude );
			this.longitude = new DegreeMetric( location.Longitude );
		}

		/// <summary>
		/// Gets the latitude.
		/// </summary>
		/// <value>The latitude.</value>
		public DegreeMetric Latitude
		{
			get { return this.latitude; }
			set { this.latitude = value; }
		}

		/// <summary>
		/// Gets the longitude.
		/// </summary>
		/// <value>The longitude.</value>
		public DegreeMetric Longitude
		{
			get { return this.longitude; }
			set { this.longitude = value; }
		}

		/// <summary>
		/// Two values are equal only when both the latitude metrics and the longitude metrics
		/// compare equal through DegreeMetric's == operator.
		/// </summary>
		public static bool Equals( LocationDegrees metric1, LocationDegrees metric2 )
		{
			return metric1.Latitude == metric2.Latitude && metric1.Longitude == metric2.Longitude;
		}

		public static bool operator ==( LocationDegrees metric1, LocationDegrees metric2 )
		{
			// Goes through the instance Equals(object) overload, which boxes the argument and then
			// comes back to the static comparison.
			return metric1.Equals( metric2 );
		}

		public static bool operator !=( LocationDegrees metric1, LocationDegrees metric2 )
		{
			return !metric1.Equals( metric2 );
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override bool Equals( object obj )
		{
			// Null and objects of any other type are never equal to a LocationDegrees.
			if( obj == null || !( obj is LocationDegrees ) )
			{
				return false;
			}
			return LocationDegrees.Equals( this, ( LocationDegrees )obj );
		}

		public override string ToString()
		{
			return this.ToString( CultureInfo.CurrentCulture );
		}

		public string ToString( IFormatProvider provider )
		{
			// A sign of zero counts as east here, and as north for latitude below, because both
			// tests use >= 0.
			string longitudeSuffix = this.longitude.Sign >= 0 ? LocalizationManager.GetString( "MapEastChar" ) : LocalizationManager.GetString( "MapWestChar" );
			string latitudeSuffix;

			if( this.Latitude.Sign >= 0 )
			{
				latitudeSuffix = LocalizationManager.GetString( "MapNorthChar" );
			}
			else
			{
				latitudeSuffix = LocalizationManager.GetString( "MapSouthChar" );
			}

			// The result reads latitude, its north or south letter, longitude, then its east or
			// west letter, each part followed by a single space, so the string always ends with a
			// trailing space.
			return this.Latitude.ToString( provider ) + " " + latitudeSuffix + " " +
				   this.Longitude.ToString( provider ) + " " + longitudeSuffix + " ";
		}
	}
}
