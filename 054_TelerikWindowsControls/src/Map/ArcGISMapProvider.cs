/*
 * Builds a map provider over six ArcGIS tile sources and lets the Mode property pick which one is
 * shown. The constructor adds each source to MapSources under its UniqueId and records that id
 * against its mode in mapModeSource. It then registers one set-source command per source type.
 * Changing Mode runs the static property callback, which looks up the new mode's id and passes it
 * to SetMapSource. The spatial reference is a Mercator projection, created the first time it is
 * read.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls.Map;
using Telerik.Windows.Controls.DataVisualization.Common;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a map provider that uses ArcGIS Software tiled services.
    /// </summary>
    public class ArcGisMapProvider : TiledProvider, ICloneable
    {
        /// <summary>
        /// Identifies the <see cref="Mode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(ArcGisMapMode), typeof(ArcGisMapProvider), new PropertyMetadata(ModeChanged));

        /// <summary>
        /// Stays null until SpatialReference is first read; after that the same instance is
        /// returned.
        /// </summary>
        private ISpatialReference projection;
        /// <summary>
        /// Filled only by the constructor and read by OnMapModeChanged. A mode with no entry here
        /// would make the indexer throw KeyNotFoundException when Mode is set to it.
        /// </summary>
        private System.Collections.Generic.Dictionary<ArcGisMapMode, string> mapModeSource = new System.Collections.Generic.Dictionary<ArcGisMapMode, string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ArcGisMapProvider"/> class.
        /// </summary>
        public ArcGisMapProvider()
        {
            // Each source is added to MapSources and its mode is mapped under the same UniqueId,
            // so the id that OnMapModeChanged looks up always names a registered source.
            TiledMapSource source = new ArcGisWorldImagerySource();
            this.MapSources.Add(source.UniqueId, source);
            this.mapModeSource[ArcGisMapMode.Aerial] = source.UniqueId;

            source = new ArcGisWorldPhysicalMapSource();
            this.MapSources.Add(source.UniqueId, source);
            this.mapModeSource[ArcGisMapMode.Physical] = source.UniqueId;

            source = new ArcGisWorldShadedReliefMapSource();
            this.MapSources.Add(source.UniqueId, source);
            this.mapModeSource[ArcGisMapMode.ShadedRelief] = source.UniqueId;

            source = new ArcGisWorldStreetMapSource();
            this.MapSources.Add(source.UniqueId, source);
            this.mapModeSource[ArcGisMapMode.Street] = source.UniqueId;

            source = new ArcGisWorldTerrainBaseMapSource();
            this.MapSources.Add(source.UniqueId, source);
            this.mapModeSource[ArcGisMapMode.Terrain] = source.UniqueId;

            source = new ArcGisWorldTopoMapSource();
            this.MapSources.Add(source.UniqueId, source);
            this.mapModeSource[ArcGisMapMode.Topographic] = source.UniqueId;

            // This runs after every source is registered, so each command refers to a source type
            // that MapSources already holds.
            this.SetupCommands();
        }

        /// <summary>
        /// Gets or sets the map mode.
        /// </summary>
        /// <value>The map mode.</value>
        public ArcGisMapMode Mode
        {
            get { return (ArcGisMapMode)this.GetValue(ModeProperty); }
            set { this.SetValue(ModeProperty, value); }
        }

        /// <summary>
        /// Gets the spatial reference.
        /// </summary>
        public override ISpatialReference SpatialReference
        {
            get
            {
                if (this.projection == null)
                {
                    // The projection is created once, on the first read, and reused for every
                    // later read.
                    this.projection = new MercatorProjection();
                }

                return this.projection;
            }
        }

        /// <summary>
        /// Clone current instance
        /// </summary>
        /// <returns>A cloned instance of this map provider.</returns>
        public object Clone()
        {
            // The new instance's constructor registers the same six sources and commands. The two
            // calls that follow then pass this instance's current source and parameters to it.
            ArcGisMapProvider instance = new ArcGisMapProvider();
            this.InheritCurrentSource(instance);
            this.InheritParameters(instance);
            return instance;
        }

        /// <summary>
        /// The Mode property metadata calls this static method on each change. The type check
        /// ignores any owner that is not an ArcGisMapProvider.
        /// </summary>
        private static void ModeChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            ArcGisMapProvider mapProvider = source as ArcGisMapProvider;
            if (mapProvider != null)
            {
                mapProvider.OnMapModeChanged((ArcGisMapMode)eventArgs.OldValue, (ArcGisMapMode)eventArgs.NewValue);
            }
        }

        /// <summary>
        /// Only newMode is used. For example, setting Mode to Street looks up the id of the
        /// ArcGisWorldStreetMapSource and makes that source active.
        /// </summary>
        private void OnMapModeChanged(ArcGisMapMode oldMode, ArcGisMapMode newMode)
        {
            this.SetMapSource(this.mapModeSource[newMode]);
        }

        private void SetupCommands()
        {
            // Clearing first means each call leaves only the six bindings below.
            this.CommandBindingCollection.Clear();
            string assemblyName = AssemblyHelper.SimpleName;

            // Each icon path is a relative component URI inside this assembly's themes folder. The
            // street and topographic commands use road.png; the other four use aerial.png.
            this.RegisterSetSourceCommand(typeof(ArcGisWorldImagerySource), LocalizationManager.GetString("MapAerialCommand"), null, new Uri("/" + assemblyName + ";component/themes/aerial.png", UriKind.Relative), null, null);
            this.RegisterSetSourceCommand(typeof(ArcGisWorldPhysicalMapSource), LocalizationManager.GetString("MapPhysicalCommand"), null, new Uri("/" + assemblyName + ";component/themes/aerial.png", UriKind.Relative), null, null);
            this.RegisterSetSourceCommand(typeof(ArcGisWorldShadedReliefMapSource), LocalizationManager.GetString("MapShadedReliefCommand"), null, new Uri("/" + assemblyName + ";component/themes/aerial.png", UriKind.Relative), null, null);
            this.RegisterSetSourceCommand(typeof(ArcGisWorldStreetMapSource), LocalizationManager.GetString("MapRoadCommand"), null, new Uri("/" + assemblyName + ";component/themes/road.png", UriKind.Relative), null, null);
            this.RegisterSetSourceCommand(typeof(ArcGisWorldTerrainBaseMapSource), LocalizationManager.GetString("MapTerrainBaseCommand"), null, new Uri("/" + assemblyName + ";component/themes/aerial.png", UriKind.Relative), null, null);
            this.RegisterSetSourceCommand(typeof(ArcGisWorldTopoMapSource), LocalizationManager.GetString("MapTopographicCommand"), null, new Uri("/" + assemblyName + ";component/themes/road.png", UriKind.Relative), null, null);
        }
    }
}
