using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Shapes;
namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a geographical Shape in the shape of a polygon.
    /// </summary>
    public class MapPolygon : MapPolyline
    {
        /// <summary>
        /// MapPolygon reuses all of MapPolyline's point handling; only the WPF shape and the style
        /// key differ.
        /// </summary>
        static MapPolygon()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MapPolygon), new FrameworkPropertyMetadata(typeof(MapPolygon)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapPolygon"/> class.
        /// </summary>
        public MapPolygon()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void CreateShape()
        {
            // The FillRule and Points handlers in MapPolyline already accept a Polygon, so no
            // further overrides are needed.
            this.Shape = new Polygon();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(MapPolygon));
        }
    }
}
