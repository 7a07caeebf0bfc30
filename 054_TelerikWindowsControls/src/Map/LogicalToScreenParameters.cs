namespace Telerik.Windows.Controls.Map
{
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Parameters for converting logical pixel info to screen coordinates
    /// </summary>
    public class LogicalToScreenParameters
    {
        /// <summary>
        /// Origin of transformation from linear coordinates to screen coordinates (point that corresponds to 0,0)
        /// </summary>
        public Point LogicalOrigin { get; set; }

        /// <summary>
        /// Value of linear coordinate that corresponds to whole screen width (pixel number) of viewport
        /// </summary>
        public double LogicalWidth { get; set; }

        /// <summary>
        /// Number of device pixels for current screen resolution
        /// </summary>
        public double PixelWidth { get; set; }

        /// <summary>
        /// ZoomLevel of current map viewport
        /// </summary>
        public int ZoomLevel { get; set; }
    }
}
