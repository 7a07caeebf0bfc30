/*
 * Base for map shapes: it keeps a geographic Location and GeoSize, three fills for the regular,
 * highlighted and selected states, and an optional RenderTransform expressed in degrees. It
 * produces one frozen WPF Geometry per zoom level in two stages. CalculateScreenGeometry, guarded
 * by syncRoot and the screen-parameters lock, asks the subclass's GetScreenGeometry for a path
 * string and stores it. The Geometry getter then removes that string, converts it, freezes the
 * result and caches it. Changes to the shape go through UpdateShape, which refreshes bounds and
 * logical coordinates and clears every cache through UpdateGeometry(true); BeginInit and EndInit
 * hold that back while several properties are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Contains information about the geometry of a shape.
    /// Those are all shapes that inherit from <see cref="T:System.Windows.Media.Geometry"/>.
    /// </summary>
    public abstract class MapShapeData : ExtendedDataProvider, IGeoSizeProvider, IColorable
    {
        /// <summary>
        /// Guards screenGeometryOrdered and stringGeometryCache between CalculateScreenGeometry and
        /// the Geometry getter. Deactivate and UpdateGeometry also take it while clearing caches.
        /// </summary>
        private readonly object syncRoot = new object();
        /// <summary>
        /// Taken only around removing the order flag in CalculateScreenGeometry, which already
        /// holds syncRoot at that point.
        /// </summary>
        private readonly object geometryOrderedSync = new object();

        /// <summary>
        /// Exposed as ToScreenParametersSynchronizer and held while ToScreenParameters.LogicalWidth
        /// is set and used, so a geometry or transform computation sees a consistent width for its
        /// zoom level.
        /// </summary>
        private readonly object screenParametersSynchronizer = new object();

        /// <summary>
        /// Created signaled. Lock resets it and Unlock sets it again; CalculateScreenGeometry
        /// blocks on it between those calls.
        /// </summary>
        private ManualResetEvent geometryLock = new ManualResetEvent(true);

        private StringToPathGeometryConverter geometryConverter = new StringToPathGeometryConverter();

        /// <summary>
        /// Converted, frozen geometries keyed by zoom level; the Geometry getter reads from here
        /// first.
        /// </summary>
        private Dictionary<int, Geometry> geometryCache = new Dictionary<int, Geometry>();
        /// <summary>
        /// Path strings waiting for conversion, keyed by zoom level. The Geometry getter removes
        /// each one as it takes it, so each string is converted at most once.
        /// </summary>
        private Dictionary<int, string> stringGeometryCache = new Dictionary<int, string>();
        /// <summary>
        /// Frozen screen transforms keyed by zoom level, filled by the Transform getter.
        /// </summary>
        private Dictionary<int, Transform> transformCache = new Dictionary<int, Transform>();

        /// <summary>
        /// Zoom levels flagged while CalculateScreenGeometry computes a string for them; the flag
        /// is set and removed inside one syncRoot section.
        /// </summary>
        private Dictionary<int, bool> screenGeometryOrdered = new Dictionary<int, bool>();

        private MapShapeFill activeShapeFill;
        private ISpatialReference spatialReference;

        /// <summary>
        /// The geometry the Geometry getter last returned. RaiseGeometryChanged compares the cached
        /// geometry with it to skip redundant notifications.
        /// </summary>
        private Geometry lastGeometry;
        private Transform renderTransform;
        /// <summary>
        /// The transform the Transform getter last returned; ResetLastTransform replaces it with a
        /// frozen identity.
        /// </summary>
        private Transform lastTransform;

        private Point renderTransformOrigin = new Point(0, 0);

        private MapShapeFill highlightFill;
        private MapShapeFill shapeFill;
        private MapShapeFill selectedFill;

        private Size geoSize = new Size();

        /// <summary>
        /// Zoom level recorded by RaiseTransformChanged, and the Transform getter only builds a new
        /// transform for this level. The starting value of -1 means no transform is built before
        /// the first change notification.
        /// </summary>
        private int lastZoom = -1;

        /// <summary>
        /// Set by Activate and cleared by Deactivate. While false, Geometry returns null, Transform
        /// returns identity and no screen geometry is computed.
        /// </summary>
        private bool isActive = true;

        /// <summary>
        /// Gets or sets the <see cref="T:Telerik.Windows.Controls.Map.MapShapeFill"/> that is currently active.
        /// Initially, it contains the same content as the <see cref="P:Telerik.Windows.Controls.Map.MapShapeData.ShapeFill"/> property.
        /// </summary>
        /// <value>The active shape fill.</value>
        public MapShapeFill ActiveShapeFill
        {
            get
            {
                return this.activeShapeFill;
            }

            set
            {
                // No check for an unchanged value: every assignment raises the notification.
                this.activeShapeFill = value;
                this.OnPropertyChanged("ActiveShapeFill");
            }
        }

        /// <summary>
        /// Gets a <see cref="T:Telerik.Windows.Controls.Map.LocationRect"/> that bounds the current shape.
        /// </summary>
        public LocationRect GeoBounds
        {
            get
            {
                LocationRect result;
                // Location is treated as the northwest corner. For example, Location (50, 10) with
                // GeoSize 4 x 2 gives southeast (48, 14); an empty GeoSize collapses the rect to
                // that single point.
                Location locationNorthwest = this.Location;

                if (!locationNorthwest.IsEmpty)
                {
                    Location locationSoutheast = this.GeoSize.IsEmpty ? locationNorthwest :
                        new Location(locationNorthwest.Latitude - this.GeoSize.Height, locationNorthwest.Longitude + this.GeoSize.Width);

                    result = new LocationRect(locationNorthwest, locationSoutheast);

                    // A render transform can move or enlarge the shape, so the bounds are
                    // recomputed through TransformBounds. This needs a non-empty size and a
                    // spatial reference to convert between degrees and logical units.
                    if (this.RenderTransform != null)
                    {
                        if (!this.GeoSize.IsEmpty && this.SpatialReference != null)
                        {
                            result = this.TransformBounds(result);
                        }
                    }
                }
                else
                {
                    // An empty Location yields a rect whose corners are both that empty location.
                    result = new LocationRect(locationNorthwest, locationNorthwest);
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the <see cref="P:Telerik.Windows.Controls.Map.MapShapeData.Geometry"/> of the shape.
        /// As this property depends on the zoom level, the result can be different with each zoom operation.
        /// </summary>
        /// <value>The geometry.</value>
        public Geometry Geometry
        {
            get
            {
                // A detached or deactivated shape has no geometry, and null is returned.
                if (this.isActive && this.ParentCell != null)
                {
                    // During a zoom animation the previous zoom level is used, so the geometry
                    // matches what is already on screen.
                    var zoomLevel = this.Layer.IsZoomingActive ? this.Layer.PreviousZoomLevel : this.Layer.MapControl.ZoomLevel;

                    Geometry geometry = null;

                    if (!this.geometryCache.TryGetValue(zoomLevel, out geometry))
                    {
                        string stringGeometry = null;

                        bool hasScreenGeometryOrder = false;

                        bool isLockTaken = false;

                        try
                        {
                            Monitor.Enter(this.syncRoot, ref isLockTaken);

                            this.screenGeometryOrdered.TryGetValue(zoomLevel, out hasScreenGeometryOrder);

                            // When the zoom level is flagged as being computed, only a string that
                            // is already stored is taken; no computation starts from here.
                            if (hasScreenGeometryOrder)
                            {
                                if (this.stringGeometryCache.TryGetValue(zoomLevel, out stringGeometry))
                                {
                                    this.stringGeometryCache.Remove(zoomLevel);
                                }
                            }
                            else
                            {
                                // Nothing stored yet, so the string is computed synchronously on
                                // this thread without change notifications and then taken. If the
                                // shared screen parameters are at another zoom level,
                                // CalculateScreenGeometry only queues work, nothing is stored, and
                                // the previous lastGeometry is returned.
                                if (!this.stringGeometryCache.TryGetValue(zoomLevel, out stringGeometry))
                                {
                                    this.CalculateScreenGeometry(zoomLevel, false);
                                    if (this.stringGeometryCache.TryGetValue(zoomLevel, out stringGeometry))
                                    {
                                        this.stringGeometryCache.Remove(zoomLevel);
                                    }
                                }
                                else
                                {
                                    // A string that is already waiting is taken and removed, so
                                    // the next read for this zoom level hits geometryCache
                                    // instead.
                                    this.stringGeometryCache.Remove(zoomLevel);
                                }
                            }
                        }
                        finally
                        {
                            if (isLockTaken)
                            {
                                Monitor.Exit(this.syncRoot);
                            }
                        }

                        // A null or empty string is not converted, which leaves lastGeometry
                        // unchanged.
                        if (!string.IsNullOrEmpty(stringGeometry))
                        {
                            this.lastGeometry = this.geometryConverter.Convert(stringGeometry);
                            // Freezing makes the geometry immutable, so it can be cached and
                            // shared across threads and zoom reads.
                            this.lastGeometry.Freeze();
                            this.geometryCache.Add(zoomLevel, this.lastGeometry);                            
                        }
                    }
                    else
                    {
                        // A cached geometry that differs from the last one means the effective
                        // zoom level changed. The parent cell resets its scale transform on this
                        // shape before the switch.
                        if (geometry != this.lastGeometry)
                        {
                            if (this.ParentCell != null)
                            {
                                this.ParentCell.ResetScaleTransformOnShape(this);
                            }

                            this.lastGeometry = geometry;
                        }
                    }

                    return this.lastGeometry;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the size of the <see cref="P:Telerik.Windows.Controls.Map.MapShapeData.Geometry"/> of the shape.
        /// As this property depends on the zoom level, the result can change regarding to the active zoom level.
        /// </summary>
        public Size GeoSize
        {
            get
            {
                return this.geoSize;
            }
            internal set
            {
                // Set by subclasses through UpdateGeoBounds and read by GeoBounds.
                this.geoSize = value;
                this.OnPropertyChanged("GeoSize");
            }
        }

        /// <summary>
        /// Gets or sets <see cref="T:Telerik.Windows.Controls.Map.MapShapeFill"/> used to apply highlight. 
        /// If the property is <c>null</c>, the <see cref="P:Telerik.Windows.Controls.Map.MapShapeData.ActiveShapeFill"/> won't be changed after 
        /// the method <see cref="M:Telerik.Windows.Controls.Map.MapShapeData.UseHighlightFill"/> has been called.
        /// </summary>
        public MapShapeFill HighlightFill
        {
            get
            {
                // A fill is built from the serialized form on first read and then kept; the same
                // pattern applies to ShapeFill and SelectedFill.
                if (this.highlightFill == null)
                {
                    if (this.SerializedHighlightFill != null)
                    {
                        this.highlightFill = this.SerializedHighlightFill.GetMapShapeFill();
                    }
                }

                return this.highlightFill;
            }
            set
            {
                // Clearing the serialized form stops the lazy getter from replacing an explicitly
                // assigned fill, including an explicit null.
                this.SerializedHighlightFill = null;
                this.highlightFill = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current shape is highlighted. 
        /// The value of the property is changed using the <see cref="M:Telerik.Windows.Controls.Map.MapShapeData.UseHighlightFill"/> and the 
        /// <see cref="M:Telerik.Windows.Controls.Map.MapShapeData.UseRegularFill"/> methods.
        /// </summary>
        public bool IsHighlighted { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the current shape is selected. 
        /// The value of the property is changed using the 
        /// <see cref="M:Telerik.Windows.Controls.Map.MapShapeData.UseSelectedFill"/> method.
        /// </summary>
        public bool IsSelected { get; private set; }

        /// <summary>
        /// Gets or sets the <see cref="P:Telerik.Windows.Controls.Map.MapShapeData.RenderTransform"/> of the shape.
        /// </summary>
        /// <value>The render transform.</value>
        public Transform RenderTransform
        {
            get
            {
                return this.renderTransform;
            }
            set
            {
                this.renderTransform = value;
                // UpdateShape clears the transform and geometry caches, so both Transform and
                // GeoBounds reflect the new transform.
                this.UpdateShape();
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="P:Telerik.Windows.Controls.Map.MapShapeData.RenderTransformOrigin"/> of the shape.
        /// </summary>
        public Point RenderTransformOrigin
        {
            get
            {
                return this.renderTransformOrigin;
            }
            set
            {
                this.renderTransformOrigin = value;
                this.UpdateShape();
            }
        }

        /// <summary>
        /// Gets or sets <see cref="T:Telerik.Windows.Controls.Map.MapShapeFill"/> used to apply selection.
        /// If the property is <c>null</c>, the <see cref="P:Telerik.Windows.Controls.Map.MapShapeData.ActiveShapeFill"/> won't be changed after 
        /// the method <see cref="M:Telerik.Windows.Controls.Map.MapShapeData.UseSelectedFill"/> is called.
        /// </summary>
        public MapShapeFill SelectedFill
        {
            get
            {
                if (this.selectedFill == null)
                {
                    if (this.SerializedSelectedFill != null)
                    {
                        this.selectedFill = this.SerializedSelectedFill.GetMapShapeFill();
                    }
                }

                return this.selectedFill;
            }
            set
            {
                // Setting any fill does not touch ActiveShapeFill; the change only shows after
                // UseSelectedFill, UseHighlightFill or UseRegularFill runs again.
                this.SerializedSelectedFill = null;
                this.selectedFill = value;
            }
        }

        public MapShapeDataFill SerializedHighlightFill { get; set; }

        public MapShapeDataFill SerializedShapeFill { get; set; }

        public MapShapeDataFill SerializedSelectedFill { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="T:Telerik.Windows.Controls.Map.MapShapeFill"/> used to paint the current shape.
        /// It is assigned to the <see cref="P:Telerik.Windows.Controls.Map.MapShapeData.ActiveShapeFill"/> property when the current shape needs to be painted.
        /// </summary>
        /// <value>The shape fill.</value>
        public MapShapeFill ShapeFill
        {
            get
            {
                if (this.shapeFill == null)
                {
                    if (this.SerializedShapeFill != null)
                    {
                        this.shapeFill = this.SerializedShapeFill.GetMapShapeFill();
                    }
                }

                return this.shapeFill;
            }
            set
            {
                this.SerializedShapeFill = null;
                this.shapeFill = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="T:Telerik.Windows.Controls.Map.ISpatialReference"/> of the data.
        /// </summary>
        /// <value>The spatial reference.</value>
        public ISpatialReference SpatialReference
        {
            get
            {
                return this.spatialReference;
            }
            set
            {
                ISpatialReference oldSpatialReference = this.spatialReference;

                this.spatialReference = value;

                // Logical coordinates are recomputed only when a different, non-null reference is
                // assigned. Assigning null keeps the old logical points, and reassigning the same
                // reference does nothing.
                if (this.spatialReference != null && oldSpatialReference != this.spatialReference)
                {
                    this.CalculateLogicalCoordinates();
                }
            }
        }

        /// <summary>
        /// Shared logical-to-pixel parameters whose LogicalWidth is rewritten per zoom level; read
        /// and write it only under ToScreenParametersSynchronizer.
        /// </summary>
        public LogicalToScreenParameters ToScreenParameters
        {
            get;
            set;
        }

        /// <summary>
        /// The transformation in screen space of the shape. 
        /// </summary>
        public Transform Transform
        {
            get
            {
                if (this.isActive)
                {
                    // The zoom level is chosen the same way as in the Geometry getter, so the
                    // transform and the geometry stay on the same level during zoom animations.
                    var zoomLevel = this.Layer.IsZoomingActive ? this.Layer.PreviousZoomLevel : this.Layer.MapControl.ZoomLevel;
                    
                    if (this.RenderTransform != null)
                    {
                        // TryGetValue writes straight into lastTransform. On a hit the cached
                        // transform becomes current, and on a miss it becomes null and is rebuilt.
                        // For any zoom level other than lastZoom, the previous lastTransform is
                        // returned unchanged.
                        if (zoomLevel == this.lastZoom && !this.transformCache.TryGetValue(zoomLevel, out this.lastTransform))
                        {
                            bool isLockTaken = false;

                            try
                            {
                                Monitor.Enter(this.ToScreenParametersSynchronizer, ref isLockTaken);

                                // LogicalWidth must match this zoom level before degree offsets
                                // are converted to screen units, and the lock keeps a parallel
                                // geometry computation from changing it meanwhile.
                                this.SetLogicalWidth(zoomLevel);

                                // Size.Empty makes GetSizeFromDegrees scale results to pixels, and
                                // it makes PreprocessCenter ignore RenderTransformOrigin.
                                this.lastTransform = this.PreprocessTransform(this.RenderTransform, Size.Empty);
                            }
                            finally
                            {
                                if (isLockTaken)
                                {
                                    Monitor.Exit(this.ToScreenParametersSynchronizer);
                                }
                            }

                            this.lastTransform.Freeze();
                            this.transformCache.Add(zoomLevel, this.lastTransform);
                        }
                    }
                    else
                    {
                        // With no render transform, the shape is drawn with an identity transform.
                        this.ResetLastTransform();
                    }
                }
                else
                {
                    this.ResetLastTransform();
                }

                return this.lastTransform;
            }
        }

        public MapShapeBindableWrapper Wrapper
        {
            get;
            internal set;
        }

        internal Point BaseLogicalPoint
        {
            get;
            private set;
        }

        internal MapLayerCell ParentCell
        {
            get;
            set;
        }

        /// <summary>
        /// Lets other code coordinate with the internal lock that protects ToScreenParameters.
        /// </summary>
        internal object ToScreenParametersSynchronizer
        {
            get
            {
                return this.screenParametersSynchronizer;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapShapeData" /> class.
        /// </summary>
        protected MapShapeData()
        {
        }

        /// <summary>
        /// While true, UpdateShape does nothing, so setting several properties between BeginInit
        /// and EndInit does not recompute the shape each time.
        /// </summary>
        protected bool InitStarted
        {
            get;
            private set;
        }

        /// <summary>
        /// Begins the update on the <see cref="T:Telerik.Windows.Controls.Map.MapShapeData"/>
        /// </summary>
        public void BeginInit()
        {
            this.InitStarted = true;
        }

        /// <summary>
        /// Finishes the update on the <see cref="T:Telerik.Windows.Controls.Map.MapShapeData"/>
        /// </summary>
        public void EndInit()
        {
            this.EndInit(false);
        }

        public void EndInit(bool updateShape)
        {
            // InitStarted is cleared first, because UpdateShape is a no-op while it is set. This
            // path also recomputes logical coordinates and clears caches.
            if (updateShape)
            {
                this.InitStarted = false;
                this.UpdateShape();
            }
            else
            {
                // This path only refreshes GeoSize through UpdateGeoBounds; logical coordinates
                // and caches are left as they are.
                this.UpdateGeoBounds();
                this.InitStarted = false;
            }
        }

        /// <summary>
        /// Assigns the <see cref="P:Telerik.Windows.Controls.Map.MapShapeData.ActiveShapeFill"/> to the value of the <see cref="P:Telerik.Windows.Controls.Map.MapShapeData.HighlightFill"/> property and sets the <c>IsHighlighted</c> propert to <c>true</c>.
        /// </summary>
        public void UseHighlightFill()
        {
            // A null highlight fill leaves ActiveShapeFill and IsHighlighted unchanged. IsSelected
            // is not touched, so a shape can be both highlighted and selected.
            if (this.HighlightFill != null)
            {
                this.IsHighlighted = true;

                this.ActiveShapeFill = this.HighlightFill;
            }
        }

        /// <summary>
        /// Assigns the <see cref="P:Telerik.Windows.Controls.Map.MapShapeData.ActiveShapeFill"/> to the value of the <see cref="P:Telerik.Windows.Controls.Map.MapShapeData.ShapeFill"/> property and sets the <c>IsHighlighted</c> and <c>IsSelected</c> properties to <c>false</c>.
        /// </summary>
        public void UseRegularFill()
        {
            // This is the only method that clears IsHighlighted and IsSelected, and it does so
            // only when a regular fill exists.
            if (this.ShapeFill != null)
            {
                this.IsHighlighted = false;
                this.IsSelected = false;

                this.ActiveShapeFill = this.ShapeFill;
            }
        }
        
        /// <summary>
        /// Assigns the <see cref="P:Telerik.Windows.Controls.Map.MapShapeData.ActiveShapeFill"/> to the value of the <see cref="P:Telerik.Windows.Controls.Map.MapShapeData.SelectedFill"/> property and sets the <c>IsSelected</c> propert to <c>true</c>.
        /// </summary>
        public void UseSelectedFill()
        {
            if (this.SelectedFill != null)
            {
                this.IsSelected = true;

                this.ActiveShapeFill = this.SelectedFill;
            }
        }

        internal void Activate()
        {
            this.isActive = true;
        }

        /// <summary>
        /// Backup, restore and set of stroke thickness are applied to each of the three fills that
        /// is not null.
        /// </summary>
        internal void BackupStrokeThickness()
        {
            if (this.ShapeFill != null)
            {
                this.ShapeFill.BackupStrokeThickness();
            }

            if (this.HighlightFill != null)
            {
                this.HighlightFill.BackupStrokeThickness();
            }

            if (this.SelectedFill != null)
            {
                this.SelectedFill.BackupStrokeThickness();
            }
        }

        internal void CalculateScreenGeometry(int zoomLevel, bool raisePropertyChanged = true)
        {
            // Nothing happens for a deactivated or detached shape.
            if (this.isActive && this.ParentCell != null)
            {
                // Blocks the calling thread between Lock and Unlock.
                this.geometryLock.WaitOne();

                // A string is produced only when the shared screen parameters are already at the
                // requested zoom level. Otherwise the branch at the end of this method takes over.
                if (this.ToScreenParameters.ZoomLevel == zoomLevel)
                {
                    string screenGeometry;

                    bool isLockTaken = false;

                    try
                    {
                        Monitor.Enter(this.syncRoot, ref isLockTaken);

                        // The flag tells the Geometry getter that a string for this zoom level is
                        // being produced.
                        this.screenGeometryOrdered[zoomLevel] = true;

                        var isScreenParametersLockTaken = false;

                        try
                        {
                            Monitor.Enter(this.ToScreenParametersSynchronizer, ref isScreenParametersLockTaken);

                            this.SetLogicalWidth(zoomLevel);

                            screenGeometry = this.GetScreenGeometry(zoomLevel);
                        }
                        finally
                        {
                            if (isScreenParametersLockTaken)
                            {
                                Monitor.Exit(this.ToScreenParametersSynchronizer);
                            }
                        }

                        // Overwrites any earlier string for this zoom level; the Geometry getter
                        // converts it on its next read.
                        this.stringGeometryCache[zoomLevel] = screenGeometry;

                        var isGeometryOrderedLockTaken = false;

                        try
                        {
                            Monitor.Enter(this.geometryOrderedSync, ref isGeometryOrderedLockTaken);
                        
                            this.screenGeometryOrdered.Remove(zoomLevel);
                        }
                        finally
                        {
                            if (isGeometryOrderedLockTaken)
                            {
                                Monitor.Exit(this.geometryOrderedSync);
                            }
                        }
                    }
                    finally
                    {
                        if (isLockTaken)
                        {
                            Monitor.Exit(this.syncRoot);
                        }
                    }

                    // Notifications are posted to the cell's dispatcher, so they run later on its
                    // thread. The Geometry getter passes false because it takes the string itself.
                    if (raisePropertyChanged && this.isActive)
                    {
                        this.ParentCell.Dispatcher.BeginInvoke(
                            new Action(() =>
                                {
                                    this.OnPropertyChanged("Geometry");
                                    this.RaiseTransformChanged(zoomLevel);
                                }));
                    }
                }
                else
                {
                    // The screen parameters are at another zoom level. If the cell still shows the
                    // requested one, the shape is queued with ShapeCoordinatesProcessor to be
                    // computed later; otherwise the request is dropped.
                    if (this.ParentCell != null && this.ParentCell.ZoomLevel == zoomLevel)
                    {
                        ShapeCoordinatesProcessor.EnqueueProcess(this, zoomLevel);
                    }
                }
            }
        }

        internal void Deactivate()
        {
            // The flag is cleared before the lock is taken, so Geometry, Transform and
            // CalculateScreenGeometry see an inactive shape while the caches are cleared. Pending
            // strings and order flags are kept.
            this.isActive = false;

            bool isLockTaken = false;

            try
            {
                System.Threading.Monitor.Enter(this.syncRoot, ref isLockTaken);

                this.lastGeometry = null;
                this.geometryCache.Clear();
                this.transformCache.Clear();
            }
            finally
            {
                if (isLockTaken)
                {
                    System.Threading.Monitor.Exit(this.syncRoot);
                }
            }
        }

        internal bool IsStringGeometryReady(int zoomLevel)
        {
            // True when either a converted geometry or a string waiting for conversion exists for
            // the zoom level.
            var isReady = this.geometryCache.ContainsKey(zoomLevel) || this.stringGeometryCache.ContainsKey(zoomLevel);
            return isReady;
        }

        /// <summary>
        /// Pair with Unlock; until then, every CalculateScreenGeometry call on this shape waits.
        /// </summary>
        internal void Lock()
        {
            this.geometryLock.Reset();
        }

        internal void RestoreStrokeThickness()
        {
            if (this.ShapeFill != null)
            {
                this.ShapeFill.RestoreStrokeThickness();
            }

            if (this.HighlightFill != null)
            {
                this.HighlightFill.RestoreStrokeThickness();
            }

            if (this.SelectedFill != null)
            {
                this.SelectedFill.RestoreStrokeThickness();
            }
        }

        internal void SetStrokeThickness(ScaleTransform scaleTransform)
        {
            if (this.ShapeFill != null)
            {
                this.ShapeFill.SetStrokeThickness(scaleTransform);
            }

            if (this.HighlightFill != null)
            {
                this.HighlightFill.SetStrokeThickness(scaleTransform);
            }

            if (this.SelectedFill != null)
            {
                this.SelectedFill.SetStrokeThickness(scaleTransform);
            }
        }

        internal void Unlock()
        {
            this.geometryLock.Set();
        }

        internal void UpdateGeometry(bool force)
        {
            // Forcing clears all four caches, so the next Geometry and Transform reads rebuild
            // from scratch.
            if (force)
            {
                bool isLockTaken = false;

                try
                {
                    Monitor.Enter(this.syncRoot, ref isLockTaken);

                    this.screenGeometryOrdered.Clear();
                
                    this.stringGeometryCache.Clear();
                
                    this.geometryCache.Clear();
                
                    this.transformCache.Clear();
                }
                finally
                {
                    if (isLockTaken)
                    {
                        Monitor.Exit(this.syncRoot);
                    }
                }
            }

            // The change notification is posted only when the shape is active, its cell is visible
            // and the layer is attached to a map control.
            if (this.isActive && this.ParentCell != null && this.ParentCell.Visibility == Visibility.Visible && this.Layer != null && this.Layer.MapControl != null)
            {
                this.ParentCell.Dispatcher.BeginInvoke(new Action(this.RaiseGeometryChanged));
            }
        }

        protected override void Arrange()
        {
            if (this.Layer != null && this.Layer.MapControl != null)
            {
                this.Layer.ArrangeItem(this);
            }
        }

        protected virtual void CalculateLogicalCoordinates()
        {
            // Converts the top-left Location into logical space; subclasses extend this with
            // further points.
            this.BaseLogicalPoint = this.SpatialReference.GeographicToLogical(this.Location);
        }

        /// <summary>
        /// Calculates the geometry in string format.
        /// </summary>
        protected abstract string GetScreenGeometry(int zoomLevel);

        protected void SetLogicalWidth(int zoomLevel)
        {
            // SurfaceTotalSize is indexed at zoomLevel - 1, so zoom level 1 reads the first entry.
            // If that entry is 1024 wide, LogicalWidth becomes 256 / 1024 = 0.25.
            this.ToScreenParameters.LogicalWidth = 256d / this.Layer.MapControl.SurfaceTotalSize[zoomLevel - 1].Width;
        }

        protected void UpdateShape()
        {
            // Bounds are refreshed whenever initialization is not in progress. Logical coordinates
            // need a spatial reference, and region updates and cache clearing need a parent cell.
            if (!this.InitStarted)
            {
                this.UpdateGeoBounds();
                
                if (this.SpatialReference != null)
                {
                    this.CalculateLogicalCoordinates();

                    if (this.ParentCell != null)
                    {
                        this.ParentCell.UpdateExtendedRegion(this);

                        this.UpdateGeometry(true);
                    }
                }
            }
        }

        protected abstract void UpdateGeoBounds();

        private void RaiseGeometryChanged()
        {
            if (this.isActive && this.ParentCell != null)
            {
                // The cell's scale transform on this shape is cleared before the notification, so
                // the new geometry is not drawn with a stale scale.
                this.ParentCell.ClearScaleTransformOnShape(this);

                bool isChanged = true;

                Geometry geometry;

                int geometryZoom = this.Layer.IsZoomingActive ? this.Layer.PreviousZoomLevel : this.Layer.MapControl.ZoomLevel;

                // With nothing cached, isChanged stays true and listeners re-read Geometry, which
                // computes it. A cached geometry equal to lastGeometry raises nothing.
                if (this.geometryCache.TryGetValue(geometryZoom, out geometry))
                {
                    isChanged = geometry != this.lastGeometry;
                }

                if (isChanged)
                {
                    this.OnPropertyChanged("Geometry");

                    this.RaiseTransformChanged(geometryZoom);
                }
            }
        }

        private void RaiseTransformChanged(int geometryZoom)
        {
            if (this.RenderTransform != null && this.isActive)
            {
                // Recording the zoom level lets the Transform getter build a transform for it on
                // the next read.
                this.lastZoom = geometryZoom;
                this.OnPropertyChanged("Transform");
            }
        }

        private void ResetLastTransform()
        {
            var matrixTransform = this.lastTransform as MatrixTransform;

            // The transform is replaced only when the last one is not already an identity
            // MatrixTransform, and the transform cache is cleared with it.
            if (matrixTransform == null || !matrixTransform.Matrix.IsIdentity)
            {
                this.transformCache.Clear();

                this.lastTransform = new MatrixTransform { Matrix = Matrix.Identity };

                this.lastTransform.Freeze();
            }
        }

        private LocationRect TransformBounds(LocationRect rect)
        {
            var transform = this.RenderTransform as MatrixTransform;
            // An identity MatrixTransform leaves the rect as it is; every other transform is
            // applied in logical space.
            if (transform == null || !transform.Matrix.IsIdentity)
            {
                var northwestPoint = this.SpatialReference.GeographicToLogical(rect.Northwest);
                var southeastPoint = this.SpatialReference.GeographicToLogical(rect.Southeast);
                // If either corner cannot be projected to a number, the untransformed rect is
                // returned.
                if (!double.IsNaN(northwestPoint.X) && !double.IsNaN(northwestPoint.Y) && !double.IsNaN(southeastPoint.X) && !double.IsNaN(southeastPoint.Y))
                {
                    var deltaX = southeastPoint.X - northwestPoint.X;
                    var deltaY = southeastPoint.Y - northwestPoint.Y;
                    var size = new Size(Math.Abs(deltaX), Math.Abs(deltaY));
                    if (!double.IsNaN(size.Width) && !double.IsNaN(size.Height))
                    {
                        // The signs keep the corner order of the projection. A zero delta counts
                        // as positive, so a flat rect still extends from northwest.
                        var signX = Math.Sign(deltaX);
                        signX = signX == 0 ? 1 : signX;
                        var signY = Math.Sign(deltaY);
                        signY = signY == 0 ? 1 : signY;
                        // The real logical size is passed, so centers include
                        // RenderTransformOrigin scaled by that size, and offsets stay in logical
                        // units instead of pixels.
                        var preprocessedTransform = this.PreprocessTransform(this.RenderTransform, size);
                        var bounds = preprocessedTransform.TransformBounds(new Rect(new Point(0.0, 0.0), size));
                        northwestPoint.X += bounds.X;
                        northwestPoint.Y += bounds.Y;
                        // Example: with logical corners (0.5, 0.3) and (0.6, 0.4), a 2x
                        // ScaleTransform centered at 0 with origin (0, 0) gives bounds (0, 0, 0.2,
                        // 0.2), so the southeast corner moves to (0.7, 0.5).
                        southeastPoint = new Point(northwestPoint.X + (bounds.Width * signX), northwestPoint.Y + (bounds.Height * signY));
                        var northwestLocation = this.SpatialReference.LogicalToGeographic(northwestPoint);
                        var southeastLocation = this.SpatialReference.LogicalToGeographic(southeastPoint);
                        rect = new LocationRect(northwestLocation, southeastLocation);
                    }
                }
            }

            return rect;
        }

        private Transform PreprocessTransform(Transform transform, Size size)
        {
            Transform result = null;

            var matrixTransform = transform as MatrixTransform;

            if (matrixTransform != null)
            {
                // An identity matrix is returned as a new identity without any conversion.
                if (matrixTransform.Matrix.IsIdentity)
                {
                    result = new MatrixTransform { Matrix = Matrix.Identity };
                    return result;
                }
            }

            if (matrixTransform != null)
            {
                result = this.PreprocessMatrixTransform(matrixTransform, size.IsEmpty);
                return result;
            }

            var rotateTransform = transform as RotateTransform;

            if (rotateTransform != null)
            {
                result = this.PreprocessRotateTransform(rotateTransform, size);
                return result;
            }

            var scaleTransform = transform as ScaleTransform;

            if (scaleTransform != null)
            {
                result = this.PreprocessScaleTransform(scaleTransform, size);
                return result;
            }

            var skewTransform = transform as SkewTransform;

            if (skewTransform != null)
            {
                result = this.PreprocessSkewTransform(skewTransform, size);
                return result;
            }

            var transformGroup = transform as TransformGroup;

            if (transformGroup != null)
            {
                result = this.PreprocessTransformGroup(transformGroup, size);
                return result;
            }

            var translateTransform = transform as TranslateTransform;

            if (translateTransform != null)
            {
                result = this.PreprocessTranslateTransform(translateTransform, size.IsEmpty);
                return result;
            }

            // Any other transform type gives null; PreprocessTransformGroup skips such children.
            return result;
        }

        /// <summary>
        /// The Y value comes first in the parameter list, and each caller passes CenterY before
        /// CenterX. The magnitudes are treated as degree offsets from Location, and their signs are
        /// reapplied afterwards.
        /// </summary>
        private Point PreprocessCenter(double centerY, double centerX, Size size)
        {
            Point result = new Point();

            int sign = Math.Sign(centerX);
            sign = sign == 0 ? 1 : sign;

            var signY = Math.Sign(centerY);
            signY = signY == 0 ? 1 : signY;

            // Example: CenterX 2 and CenterY -1 convert the offsets (2, 1), then apply signs +1
            // and -1, so the resulting Y is negative.
            var sizeFromDegrees = this.GetSizeFromDegrees(Math.Abs(centerX), Math.Abs(centerY), size.IsEmpty);
            
            var renderTransformOrigin = new Point(0, 0);

            // RenderTransformOrigin is a fraction of the shape's size, so it is applied only when
            // a real size is given; screen-space calls pass Size.Empty.
            if (!size.IsEmpty)
            {
                var origin = this.RenderTransformOrigin;
                renderTransformOrigin.X = origin.X * size.Width;
                renderTransformOrigin.Y = this.RenderTransformOrigin.Y * size.Height;
            }

            result.X = sign * (sizeFromDegrees.Width + renderTransformOrigin.X);
            result.Y = signY * (sizeFromDegrees.Height + renderTransformOrigin.Y);

            return result;
        }
        
        private Size GetSizeFromDegrees(double centerX, double centerY, bool screenSize)
        {
            Location location = this.Location;

            // Latitude is subtracted and longitude added, the same direction used for a shape's
            // extent from its top-left Location.
            Location endPoint = new Location(location.Latitude - centerY, location.Longitude + centerX);

            Point firstPoint = this.SpatialReference.GeographicToLogical(location);

            Point secondPoint = this.SpatialReference.GeographicToLogical(endPoint);

            Size size = new Size(secondPoint.X - firstPoint.X, secondPoint.Y - firstPoint.Y);

            if (screenSize)
            {
                // Both axes use the same factor PixelWidth / LogicalWidth. For example, 0.001
                // logical units with PixelWidth 256 and LogicalWidth 0.25 become 1.024.
                size = new Size(size.Width * this.ToScreenParameters.PixelWidth / this.ToScreenParameters.LogicalWidth,
                                size.Height * this.ToScreenParameters.PixelWidth / this.ToScreenParameters.LogicalWidth);
            }

            return size;
        }

        private Transform PreprocessMatrixTransform(MatrixTransform matrixTransform, bool screenSize)
        {
            var signX = Math.Sign(matrixTransform.Matrix.OffsetX);
            var signY = Math.Sign(matrixTransform.Matrix.OffsetY);

            // Only the offsets are converted from degrees; M11, M12, M21 and M22 are copied
            // unchanged.
            var sizeFromDegrees = this.GetSizeFromDegrees(Math.Abs(matrixTransform.Matrix.OffsetX), Math.Abs(matrixTransform.Matrix.OffsetY), screenSize);

            MatrixTransform matrixTransformResult = new MatrixTransform
                {
                    Matrix = new Matrix(
                        matrixTransform.Matrix.M11,
                        matrixTransform.Matrix.M12,
                        matrixTransform.Matrix.M21,
                        matrixTransform.Matrix.M22,
                        sizeFromDegrees.Width * signX,
                        -sizeFromDegrees.Height * signY)
                };

            return matrixTransformResult;
        }

        private Transform PreprocessRotateTransform(RotateTransform rotateTransform, Size size)
        {
            // Only the center is converted; the angle carries over unchanged. The scale and skew
            // helpers below follow the same rule for their factors and angles.
            Point point = this.PreprocessCenter(rotateTransform.CenterY, rotateTransform.CenterX, size);

            RotateTransform result = new RotateTransform
            {
                CenterX = point.X,
                CenterY = point.Y,
                Angle = rotateTransform.Angle
            };

            return result;
        }

        private Transform PreprocessScaleTransform(ScaleTransform scaleTransform, Size size)
        {
            Point point = this.PreprocessCenter(scaleTransform.CenterY, scaleTransform.CenterX, size);

            ScaleTransform result = new ScaleTransform
            {
                CenterX = point.X,
                CenterY = point.Y,
                ScaleX = scaleTransform.ScaleX,
                ScaleY = scaleTransform.ScaleY
            };

            return result;
        }

        private Transform PreprocessSkewTransform(SkewTransform skewTransform, Size size)
        {
            Point point = this.PreprocessCenter(skewTransform.CenterY, skewTransform.CenterX, size);

            SkewTransform result = new SkewTransform
            {
                CenterX = point.X,
                CenterY = point.Y,
                AngleX = skewTransform.AngleX,
                AngleY = skewTransform.AngleY
            };

            return result;
        }

        private Transform PreprocessTransformGroup(TransformGroup transformGroup, Size size)
        {
            TransformGroup result = new TransformGroup { };

            // Children are converted recursively in their original order, so the composition order
            // is preserved. Unsupported children convert to null and are dropped.
            foreach (var item in transformGroup.Children)
            {
                var child = this.PreprocessTransform(item, size);
                if (child != null)
                {
                    result.Children.Add(child);
                }
            }

            return result;
        }

        private Transform PreprocessTranslateTransform(TranslateTransform translateTransform, bool screenSize)
        {
            var signX = Math.Sign(translateTransform.X);
            var signY = Math.Sign(translateTransform.Y);

            // A zero X or Y has sign 0, so that axis moves by nothing whatever its converted size.
            var sizeFromDegrees = this.GetSizeFromDegrees(Math.Abs(translateTransform.X), Math.Abs(translateTransform.Y), screenSize);

            TranslateTransform result = new TranslateTransform
            {
                X = sizeFromDegrees.Width * signX,
                Y = -sizeFromDegrees.Height * signY
            };

            return result;
        }
    }
}
