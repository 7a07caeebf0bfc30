using System.Windows;
using System.Windows.Threading;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents tiled map source from 'World_Imagery' map service.
    /// </summary>
    public class ArcGisWorldImagerySource : ArcGisWorldMapSourceBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ArcGisWorldImagerySource"/> class.
        /// </summary>
        public ArcGisWorldImagerySource() : base("World_Imagery") { }
    }

    /// <summary>
    /// Represents tiled map source from 'World_Physical_Map' map service.
    /// </summary>
    public class ArcGisWorldPhysicalMapSource : ArcGisWorldMapSourceBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ArcGisWorldPhysicalMapSource"/> class.
        /// </summary>
        public ArcGisWorldPhysicalMapSource() : base("World_Physical_Map") { }
    }

    /// <summary>
    /// Represents tiled map source from 'World_Shaded_Relief' map service.
    /// </summary>
    public class ArcGisWorldShadedReliefMapSource : ArcGisWorldMapSourceBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ArcGisWorldShadedReliefMapSource"/> class.
        /// </summary>
        public ArcGisWorldShadedReliefMapSource() : base("World_Shaded_Relief") { }
    }

    /// <summary>
    /// Represents tiled map source from 'World_Street_Map' map service.
    /// </summary>
    public class ArcGisWorldStreetMapSource : ArcGisWorldMapSourceBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ArcGisWorldStreetMapSource"/> class.
        /// </summary>
        public ArcGisWorldStreetMapSource() : base("World_Street_Map") { }
    }

    /// <summary>
    /// Represents tiled map source from 'World_Terrain_Base' map service.
    /// </summary>
    public class ArcGisWorldTerrainBaseMapSource : ArcGisWorldMapSourceBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ArcGisWorldTerrainBaseMapSource"/> class.
        /// </summary>
        public ArcGisWorldTerrainBaseMapSource() : base("World_Terrain_Base") { }
    }

    /// <summary>
    /// Represents tiled map source from 'World_Topo_Map' map service.
    /// </summary>
    public class ArcGisWorldTopoMapSource : ArcGisWorldMapSourceBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ArcGisWorldTopoMapSource"/> class.
        /// </summary>
        public ArcGisWorldTopoMapSource() : base("World_Topo_Map") { }
    }
}
