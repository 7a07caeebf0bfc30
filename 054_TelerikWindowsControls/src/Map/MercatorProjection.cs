/*
 * Configures a Mercator SpatialReference on the WGS 1984 datum with a zero origin.
 * AngularUnitOfMeasurement is π/180, one degree in radians.
 */
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    public class MercatorProjection : SpatialReference
    {
        public MercatorProjection()
        {
            this.GeoGcs = "GCS_WGS_1984";
            this.Datum = "WGS_1984";
            this.SpheroidRadius = 6378137.0;
            this.SpheroidFlattening = 298.257223563;

            this.Primem = 0;
            this.AngularUnitOfMeasurement = 0.017453292519943295;
            this.FalseEasting = 0;
            this.FalseNorthing = 0;
            this.CentralMeridian = 0;
            this.LatitudeOfOrigin = 0;
            this.UnitAuthority = "Meter";

            // ScaleX of 1/360 maps −180..180 onto a span of 1. ScaleY is −1/(2π), and at the
            // latitude limits Mercator y equals ±π, which gives the same span.
            this.ScaleX = 1.0 / 360.0;
            this.ScaleY = -0.159154943091895;
            this.OffsetX = 0.5;
            this.OffsetY = 0.5;

            this.MinLatitude = -85.05112878;
            this.MaxLatitude = 85.05112878;
            this.MinLongitude = -180.0;
            this.MaxLongitude = 180.0;
        }
    }
}
