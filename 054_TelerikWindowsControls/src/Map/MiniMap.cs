/*
 * Keeps a small RadMap in step with another RadMap assigned as MapControl, and draws that map's
 * visible area as a rectangle on an information layer. Changes flow both ways: the main map's
 * center, viewport and provider are copied in, while panning or zooming the minimap pushes center
 * and zoom back out. The field zoomFromMapControl is the shared reference that tells the two zoom
 * handlers whether a zoom change came from the main map or from the user. Hooking up waits for the
 * main map's MasterImage to exist, retrying on its Loaded event, and provider copying waits until
 * this control has a non-zero size.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Telerik.Windows.Input;
namespace Telerik.Windows.Controls.Map
{
    using System.Windows.Controls;

    /// <summary>
    /// MiniMap control is a special Map representation that allows controlling a MapControl. It shows a viewport area, which can be zoomed, 
    /// to show actual MapControl portion.
    /// </summary>
    public class MiniMap : RadMap
    {
        #region Dependency properties

        /// <summary>
        /// Identified the IsViewportAreaVisible dependency property.
        /// </summary>
        public static readonly DependencyProperty IsViewportAreaVisibleProperty =
            DependencyProperty.Register("IsViewportAreaVisible", typeof(bool), typeof(MiniMap), new PropertyMetadata(true, ViewportAreaPropertyChanged));

        /// <summary>
        /// Identifies the MapControl dependency property.
        /// </summary>
        public static readonly DependencyProperty MapControlProperty =
            DependencyProperty.Register("MapControl", typeof(RadMap), typeof(MiniMap), new PropertyMetadata(MapControlChanged));

        /// <summary>
        /// Identifies the UseParentGeoBounds dependency property.
        /// </summary>
        public static readonly DependencyProperty UseParentGeoBoundsProperty =
            DependencyProperty.Register("UseParentGeoBounds", typeof(bool), typeof(MiniMap), new PropertyMetadata(false, UseParentGeoBoundsPropertyChanged));

        /// <summary>
        /// Identifies the UseParentMapProvider dependency property.
        /// </summary>
        public static readonly DependencyProperty UseParentMapProviderProperty =
            DependencyProperty.Register("UseParentMapProvider", typeof(bool), typeof(MiniMap), new PropertyMetadata(true, UseParentMapProviderPropertyChanged));

        /// <summary>
        /// Identifies the ViewportAreaFill dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewportAreaFillProperty =
            DependencyProperty.Register("ViewportAreaFill", typeof(Brush), typeof(MiniMap), new PropertyMetadata(new SolidColorBrush(Color.FromArgb(95, 63, 95, 127)), null));

        /// <summary>
        /// Identifies the ViewportAreaStroke dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewportAreaStrokeProperty =
            DependencyProperty.Register("ViewportAreaStroke", typeof(Brush), typeof(MiniMap), new PropertyMetadata(new SolidColorBrush(Colors.Black), null));

        /// <summary>
        /// Identifies the ViewportAreaStrokeThickness dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewportAreaStrokeThicknessProperty =
            DependencyProperty.Register("ViewportAreaStrokeThickness", typeof(double), typeof(MiniMap), new PropertyMetadata(1.0, null));

        /// <summary>
        /// Identifies the ViewportAreaZoomReduction dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewportAreaZoomReductionProperty =
            DependencyProperty.Register("ViewportAreaZoomReduction", typeof(int), typeof(MiniMap), new PropertyMetadata(1, ViewportAreaPropertyChanged));

        #endregion

        #region Fields

        /// <summary>
        /// Rectangle on the layer that mirrors the main map's current geographic viewport; its
        /// fill, stroke and thickness are bound to this control's ViewportArea properties.
        /// </summary>
        private MapRectangle region;
        /// <summary>
        /// Layer holding only the region rectangle; it is inserted first in Items and also computes
        /// the best view from which the minimap's zoom is derived.
        /// </summary>
        private InformationLayer layer;
        /// <summary>
        /// Zoom level this control last set for itself from the main map's viewport. The zoom
        /// handlers subtract it from the current ZoomLevel: zero means the change came from the
        /// main map, anything else is a user zoom to pass on.
        /// </summary>
        private int zoomFromMapControl;
        /// <summary>
        /// The main map's own provider instance whose clone is shown here; compared by reference
        /// when a tile source changes, so only changes from that provider are copied.
        /// </summary>
        private MapProviderBase currentProvider;
        /// <summary>
        /// Tile presenter of currentProvider that this control has subscribed to, kept so the
        /// handler can be removed before another provider is tracked.
        /// </summary>
        private TilePresenter currentTilePresenter;

        #endregion
        
        #region Initialization

        /// <summary>
        /// Static class initializer.
        /// </summary>
        [Description("Static class initializer.")]
        static MiniMap()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MiniMap), new FrameworkPropertyMetadata(typeof(MiniMap)));
        }

        /// <summary>
        /// Default parameterless constructor.
        /// </summary>
        public MiniMap()
        {
            this.UseDefaultLayout = false;
            this.UseSpringAnimations = false;

            // Own center and zoom changes are forwarded to the main map; size changes refresh the
            // viewport rectangle and, when growing from zero size, redo the provider copy.
            this.CenterChanged += MiniMapCenterChanged;
            this.ZoomChanging += MiniMap_ZoomChanging;
            this.ZoomChanged += MiniMapZoomChanged;
            this.SizeChanged += MiniMapSizeChanged;
            // The viewport layer is built during construction, so region and layer are already set
            // whenever the handlers run.
            this.AddViewportLayer();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a boolean value indicating whether Viewport Area rectangle is visible or not.
        /// </summary>
        public bool IsViewportAreaVisible
        {
            get
            {
                return (bool)this.GetValue(IsViewportAreaVisibleProperty);
            }
            set
            {
                this.SetValue(IsViewportAreaVisibleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a reference to the MapControl that MiniMap controls.
        /// </summary>
        /// <value>The reference to the MapControl.</value>
        public RadMap MapControl
        {
            get
            {
                return (RadMap)this.GetValue(MapControlProperty);
            }

            set
            {
                this.SetValue(MapControlProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a boolean value indicating whether MiniMap should use MapControl's geobounds.
        /// </summary>
        /// <value>
        ///     <c>true</c> if [use parent geo bounds]; otherwise, <c>false</c>.
        /// </value>
        public bool UseParentGeoBounds
        {
            get
            {
                return (bool)this.GetValue(UseParentGeoBoundsProperty);
            }

            set
            {
                this.SetValue(UseParentGeoBoundsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a boolean value indicating whether MiniMap should use MapControl's MapProvider or not.
        /// </summary>
        /// <value><c>true</c> if [use parent map provider]; otherwise, <c>false</c>.</value>
        public bool UseParentMapProvider
        {
            get
            {
                return (bool)this.GetValue(UseParentMapProviderProperty);
            }

            set
            {
                this.SetValue(UseParentMapProviderProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the viewport area fill.
        /// </summary>
        /// <value>The viewport area fill.</value>
        public Brush ViewportAreaFill
        {
            get
            {
                return (Brush)this.GetValue(ViewportAreaFillProperty);
            }

            set
            {
                this.SetValue(ViewportAreaFillProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the viewport area stroke thickness.
        /// </summary>
        /// <value>The viewport area stroke thickness.</value>
        public double ViewportAreaStrokeThickness
        {
            get
            {
                return (double)this.GetValue(ViewportAreaStrokeThicknessProperty);
            }

            set
            {
                this.SetValue(ViewportAreaStrokeThicknessProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the viewport area stroke.
        /// </summary>
        /// <value>The viewport area stroke.</value>
        public Brush ViewportAreaStroke
        {
            get
            {
                return (Brush)this.GetValue(ViewportAreaStrokeProperty);
            }

            set
            {
                this.SetValue(ViewportAreaStrokeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets zoom level reduction of the viewport area. If it is 0, then the
        /// viewport area will display the same information as the MapControl. If it is -1,
        /// the viewport area wont be shown. In general, any negative value will disable the viewport area.
        /// </summary>
        /// <value>The viewport area zoom reduction.</value>
        public int ViewportAreaZoomReduction
        {
            get
            {
                return (int)this.GetValue(ViewportAreaZoomReductionProperty);
            }

            set
            {
                this.SetValue(ViewportAreaZoomReductionProperty, value);
            }
        }

        /// <summary>
        /// Handlers act only when a main map and a provider are present and this control has a
        /// non-zero size; otherwise the zoom and viewport calculations are skipped.
        /// </summary>
        private bool IsValid
        {
            get { return this.MapControl != null && this.Provider != null && this.ActualWidth > 0 && this.ActualHeight > 0; }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// <p>Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to <c>true</c> internally.</p>
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        [Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            StyleManager.SetDefaultStyleKey(this, typeof(MiniMap));
        }

        /// <summary>
        /// Moves subscriptions from the old main map to the new one; either value may be null,
        /// which DetachEvents and AttachEvents ignore.
        /// </summary>
        private static void MapControlChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MiniMap miniMap = source as MiniMap;
            if (miniMap != null)
            {
                miniMap.DetachEvents(eventArgs.OldValue as RadMap);
                miniMap.AttachEvents(eventArgs.NewValue as RadMap);
            }
        }

        /// <summary>
        /// Shared by IsViewportAreaVisible and ViewportAreaZoomReduction and also called directly
        /// on resize; recomputes zoom and rectangle visibility from the main map's current
        /// viewport.
        /// </summary>
        private static void ViewportAreaPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MiniMap control = source as MiniMap;
            if (control != null)
            {
                control.MapMasterImageViewportChanged(null, null);
            }
        }

        /// <summary>
        /// Re-runs the provider copy for the current main map. Turning the property off detaches
        /// from the tile presenter but leaves the previously cloned Provider in place.
        /// </summary>
        private static void UseParentMapProviderPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MiniMap miniMap = source as MiniMap;

            if (miniMap != null && miniMap.MapControl != null)
            {
                miniMap.MapControlProviderChanged(miniMap.MapControl, null);
            }
        }

        /// <summary>
        /// Applies the new setting at once when a main map is attached; otherwise AttachEvents
        /// applies it when one is set.
        /// </summary>
        private static void UseParentGeoBoundsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MiniMap miniMap = source as MiniMap;

            if (miniMap != null && miniMap.MapControl != null)
            {
                miniMap.SetParentGeoBounds(miniMap.MapControl);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// True binds GeoBounds to the main map's GeoBounds so the minimap follows its limits;
        /// false clears the local value, which also removes that binding.
        /// </summary>
        private void SetParentGeoBounds(RadMap radMap)
        {
            if (this.UseParentGeoBounds)
            {
                Binding geoBoundBinding = new Binding("GeoBounds");
                geoBoundBinding.Source = radMap;
                this.SetBinding(RadMap.GeoBoundsProperty, geoBoundBinding);
            }
            else
            {
                this.ClearValue(RadMap.GeoBoundsProperty);
            }
        }

        /// <summary>
        /// Subscribes only once the main map's MasterImage exists, because the viewport events are
        /// raised by it; until then it waits for Loaded, and MapControlLoaded calls this method
        /// again.
        /// </summary>
        private void AttachEvents(RadMap radMap)
        {
            if (radMap != null)
            {
                if (radMap.MasterImage != null)
                {
                    this.MouseWheelSensitivity = radMap.MouseWheelSensitivity;
                    
                    this.SetParentGeoBounds(radMap);

                    // Each piece of state is copied right after subscribing, so the minimap
                    // matches the main map now instead of at its next change.
                    this.MapControlProviderChanged(radMap, null);
                    radMap.MapProviderChanged += this.MapControlProviderChanged;
                    radMap.CenterChanged += this.MapControlCenterChanged;
                    radMap.MasterImage.ViewportChanged += this.MapMasterImageViewportChanged;
                    radMap.MasterImage.MotionFinished += this.MapMasterImageViewportChanged;

                    this.MapControlCenterChanged(radMap, null);
                    this.MapMasterImageViewportChanged(null, null);
                }
                else
                {
                    radMap.Loaded += this.MapControlLoaded;
                }
            }
        }

        /// <summary>
        /// Undoes AttachEvents: drops the GeoBounds binding, removes the handlers and forgets the
        /// tracked provider and tile presenter.
        /// </summary>
        private void DetachEvents(RadMap radMap)
        {
            if (radMap != null)
            {
                this.ClearValue(RadMap.GeoBoundsProperty);

                radMap.MapProviderChanged -= this.MapControlProviderChanged;
                radMap.CenterChanged -= this.MapControlCenterChanged;
                if (radMap.MasterImage != null)
                {
                    radMap.MasterImage.ViewportChanged -= this.MapMasterImageViewportChanged;
                    radMap.MasterImage.MotionFinished -= this.MapMasterImageViewportChanged;
                }

                this.DetachMapSourceChangedEvent();
            }
        }

        /// <summary>
        /// Called at the start of every provider copy, so at most one tile presenter subscription
        /// exists at a time.
        /// </summary>
        private void DetachMapSourceChangedEvent()
        {
            TilePresenter tilePresenter = this.currentTilePresenter;
            if (tilePresenter != null)
            {
                tilePresenter.MapSourceChanged -= this.MapTilePresenterMapSourceChanged;
            }

            this.currentTilePresenter = null;
            this.currentProvider = null;
        }

        /// <summary>
        /// The copy is skipped while this control has no size; MiniMapSizeChanged runs it again
        /// once the control grows from zero. Only a provider implementing ICloneable is used.
        /// </summary>
        private void MapControlProviderChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.DetachMapSourceChangedEvent();
            
            RadMap radMap = sender as RadMap;
            if (radMap != null && this.UseParentMapProvider && this.ActualWidth > 0 && this.ActualHeight > 0)
            {
                var clonableProvider = radMap.Provider as ICloneable;
                if (clonableProvider != null)
                {
                    var mapProvider = clonableProvider as MapProviderBase;

                    TilePresenter tilePresenter = mapProvider.TilePresenter;
                    if (tilePresenter != null)
                    {
                        tilePresenter.MapSourceChanged += this.MapTilePresenterMapSourceChanged;
                        this.currentTilePresenter = tilePresenter;
                    }

                    this.currentProvider = mapProvider;
                    // The minimap gets a clone rather than sharing the main map's provider
                    // instance; the original and its tile presenter are remembered above for
                    // source-change tracking.
                    this.Provider = (MapProviderBase)clonableProvider.Clone();
                }
            }
        }

        /// <summary>
        /// When the main map's tile presenter switches to a new source, the same source, identified
        /// by its UniqueId, is selected on the minimap's clone through the original provider. The
        /// reference check limits this to the provider that was actually cloned.
        /// </summary>
        private void MapTilePresenterMapSourceChanged(object sender, SourceChangedEventArgs e)
        {
            var newSource = e.NewSource;
            var tilePresenter = sender as TilePresenter;

            var initialProvider = this.currentProvider;
            var provider = this.Provider;

            if (newSource != null && tilePresenter != null && tilePresenter.MapControl != null && provider != null)
            {
                var tilePresenterProvider = tilePresenter.MapControl.Provider as ICloneable;
                if (tilePresenterProvider != null && tilePresenterProvider == initialProvider)
                {
                    initialProvider.SetMapSourceToClone(provider, newSource.UniqueId);
                }
            }
        }

        /// <summary>
        /// Unsubscribes itself first so the deferred attach runs once per wait, then retries
        /// AttachEvents for the map that raised Loaded.
        /// </summary>
        private void MapControlLoaded(object sender, RoutedEventArgs e)
        {
            RadMap miniMap = sender as RadMap;
            if (miniMap != null)
            {
                miniMap.Loaded -= this.MapControlLoaded;
                this.AttachEvents(miniMap);
            }
        }

        /// <summary>
        /// Ignores both arguments, so it is also called with nulls as a general refresh. The main
        /// map's geographic viewport is copied into the region rectangle, the layer's best view of
        /// that rectangle yields a zoom level for the minimap, and the rectangle's visibility is
        /// then updated.
        /// </summary>
        private void MapMasterImageViewportChanged(object sender, RoutedEventArgs e)
        {
            if (this.IsValid)
            {
                LocationRect masterViewport = this.MapControl.LocationRect;
                masterViewport.MapControl = this.MapControl;

                if (masterViewport.Width > 0 && masterViewport.Height > 0)
                {
                    this.region.Location = masterViewport.Northwest;
                    this.region.Width = masterViewport.Width;
                    this.region.Height = masterViewport.Height;

                    if ((this.region.Width > 0) && (this.region.Height > 0))
                    {
                        LocationRect regionBestView = this.layer.GetBestView(new System.Collections.ObjectModel.Collection<object> { this.region });

                        if (!regionBestView.IsEmpty)
                        {
                            regionBestView.MapControl = this;
                            this.SetZoomLevelFromMapControl(regionBestView.ZoomLevel);
                        }
                    }
                    this.SetRegionVisibility();
                }
            }
        }

        /// <summary>
        /// Example: a best-view zoom of 12 with a reduction of 1 gives 11; with the main map
        /// limited to 1–20, a best view of 20 and a reduction of -2 would give 22 and be clamped to
        /// 20.
        /// </summary>
        private void SetZoomLevelFromMapControl(int bestViewZoomLevel)
        {
            int newZoomLevel = bestViewZoomLevel - this.ViewportAreaZoomReduction;

            if (newZoomLevel > this.MapControl.MaxZoomLevel)
            {
                newZoomLevel = this.MapControl.MaxZoomLevel;
            }
            else if (newZoomLevel < this.MapControl.MinZoomLevel)
            {
                newZoomLevel = this.MapControl.MinZoomLevel;
            }

            // Recorded before ZoomLevel is assigned so that when the zoom handlers compare
            // ZoomLevel with this field, a change made here shows zero difference and is not
            // pushed back to the main map.
            this.zoomFromMapControl = newZoomLevel;

            if (this.ZoomLevel != newZoomLevel)
            {
                this.ZoomLevel = newZoomLevel;
            }
        }

        /// <summary>
        /// The rectangle is shown only when IsViewportAreaVisible is true, the reduction is 0 or
        /// more, and the rectangle measured in this control's pixels is smaller than the control in
        /// both directions. Example: on a 200 by 150 minimap an 80 by 60 rectangle is shown, while
        /// a 250 by 60 one is collapsed.
        /// </summary>
        private void SetRegionVisibility()
        {
            Visibility setRegionVisibility = Visibility.Collapsed;

            if (this.IsViewportAreaVisible)
            {
                LocationRect locationRectangle = this.region.GeographicalBounds;
                Point topLeft;
                Point bottomRight;
                Size size;

                topLeft = locationRectangle.Northwest.GetPoint(this);
                bottomRight = locationRectangle.Southeast.GetPoint(this);
                size = new Size(bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y);

                if (this.ViewportAreaZoomReduction > -1 && size.Width < this.ActualWidth && size.Height < this.ActualHeight)
                {
                    setRegionVisibility = Visibility.Visible;
                }
            }

            // Visibility is written only when it differs, so repeated viewport events do not set
            // the same value again.
            if (this.region.Visibility != setRegionVisibility)
            {
                this.region.Visibility = setRegionVisibility;
            }
        }

        /// <summary>
        /// Copies the main map's center; MiniMapCenterChanged then finds equal centers and does not
        /// write back.
        /// </summary>
        private void MapControlCenterChanged(object sender, EventArgs e)
        {
            RadMap radMap = sender as RadMap;

            if (radMap != null)
            {
                this.Center = radMap.Center;
            }
        }

        /// <summary>
        /// Restores the old zoom when applying the change to the main map would take it outside its
        /// limits. Example: recorded level 9, main map at 19 with maximum 20; zooming the minimap
        /// to 11 gives a difference of 2, the main map would reach 21, so ZoomLevel is set back.
        /// </summary>
        private void MiniMap_ZoomChanging(object sender, PropertyChangingEventArgs e)
        {
            int newZoom = (int)e.NewValue;
            int diff = newZoom - this.zoomFromMapControl;

            if (diff != 0 && this.IsValid)
            {
                int mainMapZoom = this.MapControl.ZoomLevel + diff;

                if (this.MapControl.MaxZoomLevel < mainMapZoom || this.MapControl.MinZoomLevel > mainMapZoom )
                {
                    this.ZoomLevel = (int)e.OldValue;
                }
            }
        }

        /// <summary>
        /// A non-zero difference from zoomFromMapControl means the user zoomed the minimap, and the
        /// main map moves by the same number of levels, e.g. minimap 9 to 10 with recorded 9 takes
        /// the main map from 12 to 13. The refresh afterwards recomputes the rectangle and zoom
        /// from the main map's viewport.
        /// </summary>
        private void MiniMapZoomChanged(object sender, EventArgs e)
        {
            if (this.IsValid)
            {
                // Check if the zooming is not from the mapcontrol, and if not do it then
                int diff = this.ZoomLevel - this.zoomFromMapControl;
                if (diff != 0 && this.MapControl != null)
                {
                    this.MapControl.ZoomLevel += diff;
                }

                this.MapMasterImageViewportChanged(null, null);
            }
        }

        /// <summary>
        /// Writes only when the centers differ, which stops the two center handlers from passing
        /// the same value back and forth.
        /// </summary>
        private void MiniMapCenterChanged(object sender, EventArgs e)
        {
            if (this.IsValid && this.MapControl.Center != this.Center)
            {
                this.MapControl.Center = this.Center;
            }
        }

        /// <summary>
        /// A previous size of zero in both directions means the control has just gained a size, so
        /// the provider copy skipped while it was zero is run now. The viewport rectangle is
        /// refreshed on every resize because its pixel size relative to the control changes.
        /// </summary>
        private void MiniMapSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.PreviousSize.Width == 0)
            {
                if (e.PreviousSize.Height == 0)
                {
                    MiniMap.UseParentMapProviderPropertyChanged(this, new DependencyPropertyChangedEventArgs());
                }
            }

            MiniMap.ViewportAreaPropertyChanged(this, new DependencyPropertyChangedEventArgs());
        }

        /// <summary>
        /// Builds the viewport layer once, from the constructor. The rectangle's brushes and
        /// thickness are bound to this control, so setting ViewportAreaFill, ViewportAreaStroke or
        /// ViewportAreaStrokeThickness restyles it with no further code.
        /// </summary>
        private void AddViewportLayer()
        {
            this.layer = new InformationLayer();
            this.region = new MapRectangle();
            
            var binding = new Binding("ViewportAreaFill");
            binding.Source = this;
            this.region.SetBinding(MapShape.FillProperty, binding);

            binding = new Binding("ViewportAreaStroke");
            binding.Source = this;
            this.region.SetBinding(MapShape.StrokeProperty, binding);

            binding = new Binding("ViewportAreaStrokeThickness");
            binding.Source = this;
            this.region.SetBinding(MapShape.StrokeThicknessProperty, binding);

            this.layer.Items.Add(this.region);
            // Inserted at index 0 so the layer comes ahead of items added later.
            this.Items.Insert(0, this.layer);
        }
        #endregion
    }
}
