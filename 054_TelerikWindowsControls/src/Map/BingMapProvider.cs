namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// The provider of the Bing imagery-service sources: road, aerial and bird's eye, with or without labels. The mode
    /// and label flag given pick the source shown; bird's eye uses the projection of its loaded scene.
    /// </summary>
    public class BingMapProvider : TiledProvider
    {
        private readonly MercatorProjection projection = new MercatorProjection();

        /// <summary>
        /// Initializes a new instance of the <see cref="BingMapProvider"/> class.
        /// </summary>
        /// <param name="mode">The map mode.</param>
        /// <param name="labelVisible">if set to <c>true</c> the labels are shown.</param>
        /// <param name="applicationId">The application id.</param>
        public BingMapProvider(MapMode mode, bool labelVisible, string applicationId)
        {
            var road = new RoadSource(applicationId);
            var aerial = new BingMapAerialSource(applicationId);
            var aerialLabel = new BingMapAerialLabelSource(applicationId);
            var birdsEye = new BingMapBirdsEyeSource(applicationId) { Provider = this };
            var birdsEyeLabel = new BingMapBirdsEyeLabelSource(applicationId) { Provider = this };
            foreach (TiledMapSource source in new TiledMapSource[] { road, aerial, aerialLabel, birdsEye, birdsEyeLabel })
            {
                source.InitializationFaulted += this.SourceInitializationFaulted;
                this.MapSources.Add(source.UniqueId, source);
            }

            IMapSource shown = mode == MapMode.Birdseye ? (labelVisible ? birdsEyeLabel : birdsEye)
                : mode == MapMode.Road ? road
                : labelVisible ? aerialLabel : aerial;
            this.SetMapSource(shown.UniqueId);
        }

        /// <summary>
        /// Gets the projection of the shown source: the scene's once a bird's-eye scene has loaded, else Mercator.
        /// </summary>
        public override ISpatialReference SpatialReference
        {
            get
            {
                BingMapBirdsEyeSource birdsEye = this.CurrentSource as BingMapBirdsEyeSource;
                if (birdsEye != null && birdsEye.BingBirdsEyeProjection != null)
                {
                    return birdsEye.BingBirdsEyeProjection;
                }

                return this.projection;
            }
        }

        protected override bool OnPreviewSourceChange(IMapSource source)
        {
            BingMapBirdsEyeSource birdsEye = this.CurrentSource as BingMapBirdsEyeSource;
            if (birdsEye != null)
            {
                this.TilePresenter.MapControl.CenterChanged -= birdsEye.MapControl_CenterChanged;
            }

            return base.OnPreviewSourceChange(source);
        }

        protected override void OnPreviewSourceChanged(IMapSource source)
        {
            BingMapBirdsEyeSource birdsEye = source as BingMapBirdsEyeSource;
            if (birdsEye != null)
            {
                // The bird's-eye source loads the scene around the map center, so it follows the center.
                this.TilePresenter.MapControl.CenterChanged += birdsEye.MapControl_CenterChanged;
            }

            this.RaiseSpatialReferenceChanged();
        }

        /// <summary>The road imagery of the imagery service.</summary>
        private class RoadSource : BingTileMapSource
        {
            public RoadSource(string applicationId)
                : base(MapMode.Road, false, applicationId)
            {
            }
        }
    }
}
