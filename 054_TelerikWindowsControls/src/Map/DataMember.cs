using System.ComponentModel;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// This enumeration represents the options to map to in the context of a mapping value when binding fields from a datasource.
    /// </summary>
    [Description("This enumeration represents the options to map to in the context of a mapping value when binding fields from a datasource.")]
    public enum DataMember
    {
        /// <summary>
        /// Field from the datasource will be interpreted as hotspot.
        /// </summary>
        [Description("Field from the datasource will be interpreted as hotspot")]
        Hotspot,
        /// <summary>
        /// Field from the datasource will be interpreted as hotspot's element name.
        /// </summary>
        [Description("Field from the datasource will be interpreted as hotspot's element name.")]
        HotspotElementName,
        /// <summary>
        /// Field from the datasource will be interpreted as hotspot's X value.
        /// </summary>
        [Description("Field from the datasource will be interpreted as hotspot's X value.")]
        HotspotX,
        /// <summary>
        /// Field from the datasource will be interpreted as hotspot's X unit.
        /// </summary>
        [Description("Field from the datasource will be interpreted as hotspot's X unit.")]
        HotspotXUnit,
        /// <summary>
        /// Field from the datasource will be interpreted as hotspot's Y value.
        /// </summary>
        [Description("Field from the datasource will be interpreted as hotspot's Y value.")]
        HotspotY,
        /// <summary>
        /// Field from the datasource will be interpreted as hotspot's Y unit.
        /// </summary>
        [Description("Field from the datasource will be interpreted as hotspot's Y unit.")]
        HotspotYUnit,
        /// <summary>
        /// Field from the datasource will be interpreted as geographic location.
        /// </summary>
        [Description("Field from the datasource will be interpreted as geographic location")]
        Location,
        /// <summary>
        /// Field from the datasource will be interpreted as locations's latitude.
        /// </summary>
        [Description("Field from the datasource will be interpreted as locations's latitude.")]
        Latitude,
        /// <summary>
        /// Field from the datasource will be interpreted as locations's longitude.
        /// </summary>
        [Description("Field from the datasource will be interpreted as locations's longitude.")]
        Longitude,
        /// <summary>
        /// Field from the datasource will be interpreted as maximal scale.
        /// </summary>
        [Description("Field from the datasource will be interpreted as maximal scale")]
        MaxScale,
        /// <summary>
        /// Field from the datasource will be interpreted as minimal scale.
        /// </summary>
        [Description("Field from the datasource will be interpreted as minimal scale")]
        MinScale,
        /// <summary>
        /// Field from the datasource will be interpreted as base zoom level (<see cref="VisualizationLayer.BaseZoomLevel"/>).
        /// </summary>
        [Description("Field from the datasource will be interpreted as base zoom level (MapLayer.BaseZoomLevel).")]
        ZoomLevel,
        /// <summary>
        /// Field from the datasource will be interpreted as zoom range.
        /// </summary>
        [Description("Field from the datasource will be interpreted as zoom range.")]
        ZoomRange,
        /// <summary>
        /// Field from the datasource will be interpreted as zoom range start value.
        /// </summary>
        [Description("Field from the datasource will be interpreted as zoom range start value.")]
        ZoomRangeMin,
        /// <summary>
        /// Field from the datasource will be interpreted as zoom range end value.
        /// </summary>
        [Description("Field from the datasource will be interpreted as zoom range end value.")]
        ZoomRangeMax,
        /// <summary>
        /// The field is not interpreted as any map member.
        /// </summary>
        [Description("The field is not interpreted as any map member.")]
        Unknown
    }
}
