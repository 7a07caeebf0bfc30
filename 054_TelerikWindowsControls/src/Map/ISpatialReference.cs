namespace Telerik.Windows.Controls.Map
{
    using System.Windows;

    /// <summary>
    /// Turns geographic locations into logical map coordinates (0..1 on both axes) and back.
    /// </summary>
    public interface ISpatialReference
    {
        /// <summary>Gets or sets the smallest latitude the projection shows.</summary>
        double MinLatitude { get; set; }

        /// <summary>Gets or sets the largest latitude the projection shows.</summary>
        double MaxLatitude { get; set; }

        /// <summary>Gets or sets the smallest longitude the projection shows.</summary>
        double MinLongitude { get; set; }

        /// <summary>Gets or sets the largest longitude the projection shows.</summary>
        double MaxLongitude { get; set; }

        /// <summary>Converts a geographic location to a logical point.</summary>
        Point GeographicToLogical(Location geographicPoint);

        /// <summary>Converts a logical point to a geographic location.</summary>
        Location LogicalToGeographic(Point logicalPoint);

        /// <summary>Gets the size in reference units of a rectangle given in kilometres at the base point.</summary>
        Size GetSizeInReferenceUnits(Location basePoint, Size size);

        /// <summary>Gets the size in kilometres of a rectangle given in reference units at the base point.</summary>
        Size GetSizeInKilometers(Location basePoint, Size size);
    }
}
