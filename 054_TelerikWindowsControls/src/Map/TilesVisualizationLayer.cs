/*
 * Shows the tile imagery of several map providers, keeping each provider's TilePresenter in
 * presenterIndex together with its stacking order. Presenters whose provider has empty GeoBounds
 * put their element into the template's content grid, and their MultiScaleImage follows the master
 * viewport passed to MasterViewportChanged. Presenters with bounds become layer items placed at
 * the bounds' northwest corner and sized in pixels, and they are resized whenever the map moves.
 * AddPresenter and RemovePresenter keep the orders contiguous and recompute Region as the union of
 * all provider bounds. Presenters added before the template exists wait in notInitialized until
 * OnApplyTemplate chooses their map source.
 */
namespace Telerik.Windows.Controls.Map
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;

	/// <summary>
	/// Represents the information layer responsible for displaying tile maps.
	/// </summary>
	[ TemplatePart( Name = ContentGridPartName, Type = typeof( Grid ) )]
	[TemplatePart( Name = ItemsPresenterPartName, Type = typeof( ItemsPresenter ) )]
	public class TilesVisualizationLayer : InformationLayer
	{
		private const string ContentGridPartName = "PART_ContentGrid";
		private const string ItemsPresenterPartName = "PART_ItemsPresenter";

        
        [System.ComponentModel.Description("Static class initializer.")]
		static TilesVisualizationLayer()
		{
			// Makes the default template be looked up by this type instead of by the
			// InformationLayer base type.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( TilesVisualizationLayer ), new FrameworkPropertyMetadata( typeof( TilesVisualizationLayer ) ) );
		}
        
        /// <summary>
		/// Initializes a new instance of the <see cref="TilesVisualizationLayer"/> class.
		/// </summary>
		public TilesVisualizationLayer()
		{
			// Region is assigned directly by CalculateRegion from the providers' bounds.
			this.RegionMode = RegionSizeMode.Static;
			this.VerticalContentAlignment = VerticalAlignment.Top;
			this.HorizontalContentAlignment = HorizontalAlignment.Left;
			this.UseLayoutRounding = false;
		}

		internal Grid ContentGrid
		{
			get
			{
				// Looked up from the template on every read, so this is null until the template is
				// applied; AddPresenter relies on that to decide whether to choose a source now or
				// defer it.
				return this.GetTemplateChild( ContentGridPartName ) as Grid;
			}
		}

        /// <summary>
        /// The message handler that is dispatched when the MultiscaleImage.MotionFinished event is fired.
        /// </summary>
        /// <param name="sender">Sender of event. This is the MultiscaleImage that has its motion finished.</param>
        /// <param name="e">Event arguments</param>
        public override void MultiscaleImage_MotionFinished( object sender, RoutedEventArgs e )
		{
			base.MultiscaleImage_MotionFinished( sender, e );

			// Viewports are set up first so that bounded images have an origin and a width before
			// their elements are sized.
			this.CalculateViewports();
            // Only presenters with a provider and non-empty bounds are sized as items; unbounded
            // presenters follow the master viewport instead.
            foreach( TilePresenter presenter in this.presenterIndex.Keys )
            {
                if( presenter.Provider != null && !presenter.Provider.GeoBounds.IsEmpty )
                {
                    this.SetElementSize( presenter );
                }
            }
		}

        /// <summary>
        /// Invoked when the underlying <see cref="T:System.Windows.Controls.MultiScaleImage"/> has changed its view.
        /// </summary>
        /// <param name="sender">Sender of event. This is the MultiscaleImage that has preformed the action.</param>
        /// <param name="e">Event arguments</param>
        public override void MultiscaleImage_ViewportChanged( object sender, RoutedEventArgs e )
		{
            // Bounded elements are resized to the new view before the base handler runs.
            foreach( TilePresenter presenter in this.presenterIndex.Keys )
            {
                if( presenter.Provider != null && !presenter.Provider.GeoBounds.IsEmpty )
                {
                    this.SetElementSize( presenter );
                }
            }

			base.MultiscaleImage_ViewportChanged( sender, e );
		}

		///<summary>
		///When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		///</summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			foreach( TilePresenter presenter in this.notInitialized )
			{
				MapProviderBase provider = presenter.Provider;
				// Providers with no supported sources are skipped. A provider that already has a
				// source gets that same source applied again; otherwise the preset or first
				// supported source is chosen.
				if( provider != null && provider.SupportedSources.Length > 0 )
				{
					if( provider.CurrentSource == null )
					{
						string desiredSourceId = TilesVisualizationLayer.GetDesiredSourceId( provider );
						if( !string.IsNullOrEmpty( desiredSourceId ) )
						{
							provider.SetMapSource( desiredSourceId );
						}
					}
					else
					{
						provider.SetMapSource( provider.CurrentSource.UniqueId );
					}
				}
			}

			// Cleared so each deferred presenter is initialized only once.
			this.notInitialized.Clear();
		}

		internal void AddPresenter( MapProviderBase provider, int order )
		{
			// With no map control nothing is created or registered, and the provider keeps its
			// previous presenter.
			if( this.MapControl != null )
			{
				TilePresenter presenter = new TilePresenter
				{
					Provider = provider,
					MapControl = this.MapControl
				};

				provider.TilePresenter = presenter;
				// The subscription lets the layer insert the new element wherever the presenter's
				// source produces one.
				presenter.MapSourceChanged += this.PresenterMapSourceChanged;

				// The keys are copied first because the dictionary is written inside the loop.
				// Orders at or after the insertion point move up by one: with orders 0, 1, 2 and
				// order 1 inserted, the others become 0, 2, 3.
				TilePresenter[] presentersToUpdate = this.presenterIndex.Keys.ToArray();
				foreach( TilePresenter item in presentersToUpdate )
				{
					int itemOrder = this.presenterIndex[ item ];
					if( itemOrder >= order )
					{
						this.presenterIndex[ item ] = itemOrder + 1;
					}
				}

				this.presenterIndex[ presenter ] = order;

				// Once the template is applied, the source is set right away; before that, the
				// presenter waits for OnApplyTemplate.
				if( this.ContentGrid != null )
				{
					string sourceId = TilesVisualizationLayer.GetDesiredSourceId( provider );
					if( !string.IsNullOrEmpty( sourceId ) )
					{
						provider.SetMapSource( sourceId );
					}
				}
				else
				{
					this.notInitialized.Add( presenter );
				}

				// Drops any presenter whose provider has been cleared, then rebuilds the region
				// from the remaining bounds.
				this.CompressPresenters();
				this.CalculateRegion();
			}
		}

		internal void CalculateRegion()
		{
			if( this.LayerCanvas != null && this.LayerCanvas.Layer != null && this.MapControl != null && this.MapControl.Provider != null )
			{
				LocationRect rectangle = new LocationRect();
				Location northEast = Location.Empty;
				Location southWest = Location.Empty;
				int visibleProvidersCount = 0;
				// Builds the union of all non-empty provider bounds by taking the largest latitude
				// and longitude for the northeast corner and the smallest for the southwest. For
				// example, northeast corners (10, 20) and (15, 5) give (15, 20).
				foreach( TilePresenter presenter in this.presenterIndex.Keys )
				{
					if( !presenter.Provider.GeoBounds.IsEmpty )
					{
						LocationRect temp = presenter.Provider.GeoBounds;
						temp.MapControl = this.MapControl;

						Location temporaryPoint = temp.Northeast;
						if( northEast.IsEmpty )
						{
							northEast = temporaryPoint;
						}
						else if( !temporaryPoint.IsEmpty )
						{
							northEast.Latitude = Math.Max( northEast.Latitude, temporaryPoint.Latitude );
							northEast.Longitude = Math.Max( northEast.Longitude, temporaryPoint.Longitude );
						}

						temporaryPoint = temp.Southwest;
						if( southWest.IsEmpty )
						{
							southWest = temporaryPoint;
						}
						else if( !temporaryPoint.IsEmpty )
						{
							southWest.Latitude = Math.Min( southWest.Latitude, temporaryPoint.Latitude );
							southWest.Longitude = Math.Min( southWest.Longitude, temporaryPoint.Longitude );
						}

						visibleProvidersCount++;
					}
				}

				if( !northEast.IsEmpty && !southWest.IsEmpty )
				{
					rectangle = new LocationRect( northEast, southWest );
				}

				if( visibleProvidersCount > 0 )
				{
					// The union is widened so the region never has zero size. An empty result
					// becomes a 0.0001-degree square from its northwest corner, and a rectangle
					// with zero width or zero height is stretched by 0.0001 degrees along that
					// side.
					if( rectangle.IsEmpty )
					{
						// line geo bounds
						rectangle = new LocationRect( rectangle.Northwest, new Location( rectangle.Northwest.Latitude - 0.0001, rectangle.Northwest.Longitude + 0.0001 ) );
					}
					else
					{
						if( rectangle.GeoSize.Width == 0d )
						{
							// For example, northwest (10, 5) and southeast (8, 5) have zero width,
							// so the southeast longitude becomes 5.0001.
							rectangle = new LocationRect( rectangle.Northwest, new Location( rectangle.Southeast.Latitude, rectangle.Southeast.Longitude + 0.0001 ) );
						}
						else if( rectangle.GeoSize.Height == 0d )
						{
							rectangle = new LocationRect( rectangle.Northwest, new Location( rectangle.Southeast.Latitude - 0.0001, rectangle.Southeast.Longitude ) );
						}
					}
				}
				else
				{
					// With no bounded providers the region is empty.
					rectangle = new LocationRect();
				}

				this.Region = rectangle;
			}
		}

		internal void RemovePresenter( MapProviderBase provider )
		{
			TilePresenter presenter = provider.TilePresenter;
			if( presenter != null )
			{
				presenter.MapSourceChanged -= this.PresenterMapSourceChanged;

				int order;
				if( this.presenterIndex.TryGetValue( presenter, out order ) )
				{
					// The element is taken from the content grid or from the items, matching where
					// PresenterMapSourceChanged placed it for unbounded or bounded providers.
					if( presenter.Provider.GeoBounds.IsEmpty )
					{
						if( presenter.UIElement != null )
						{
							this.ContentGrid.Children.Remove( presenter.UIElement );
						}
					}
					else
					{
						this.Items.Remove( presenter.UIElement );
					}                    

					this.presenterIndex.Remove( presenter );

					// Orders after the removed one move down to close the gap: orders 0, 1, 2, 3
					// with 1 removed become 0, 1, 2.
					TilePresenter[] presentersToUpdate = this.presenterIndex.Keys.ToArray();
					foreach( TilePresenter item in presentersToUpdate )
					{
						int itemOrder = this.presenterIndex[ item ];
						if( itemOrder > order )
						{
							this.presenterIndex[ item ] = itemOrder - 1;
						}
					}
				}

				// Both links between the presenter and its provider are broken. CompressPresenters
				// then also drops any other registered presenter whose provider is already null.
				presenter.Provider = null;
				provider.TilePresenter = null;

				this.CompressPresenters();
				this.CalculateRegion();
			}
		}

		internal void MasterViewportChanged( double? viewportWidth, Point? viewportOrigin )
		{
			// A null argument keeps the previously stored value, so width and origin can be
			// updated separately. The stored values are then pushed to every presenter.
			if( viewportOrigin.HasValue )
			{
				this.masterViewportOrigin = viewportOrigin.Value;
			}

			if( viewportWidth.HasValue )
			{
				this.masterViewportWidth = viewportWidth.Value;
			}

			foreach( TilePresenter presenter in this.presenterIndex.Keys )
			{
				this.SetupMultiscaleImage( presenter );
			}
		}

		///<summary>
		///Raises the <see cref="E:System.Windows.FrameworkElement.Initialized" /> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized" /> is set to true internally.
		///</summary>
		///
		///<param name="e">The <see cref="T:System.Windows.RoutedEventArgs" /> that contains the event data.</param>
		[System.ComponentModel.Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
		protected override void OnInitialized( EventArgs e )
		{
			base.OnInitialized( e );

			// Registers the default style key with StyleManager so that theming resolves styles by
			// this type.
			StyleManager.SetDefaultStyleKey( this, typeof( TilesVisualizationLayer ) );
		}

		protected override void OnMapChanged( RadMap oldMap, RadMap newMap )
		{
			base.OnMapChanged( oldMap, newMap );

			if( newMap != null )
			{
				// Presenters created before a map was assigned receive it here; presenters that
				// already have a map keep it.
				foreach( TilePresenter presenter in this.presenterIndex.Keys )
				{
					if( presenter.MapControl == null )
					{
						presenter.MapControl = this.MapControl;
					}
				}
			}

			this.CalculateRegion();
		}

		private static string GetDesiredSourceId( MapProviderBase provider )
		{
			// A preset source id wins; otherwise the first supported source is used, and null is
			// returned when the provider supports none.
			if( !string.IsNullOrEmpty( provider.PresetSourceId ) )
			{
				return provider.PresetSourceId;
			}

			return provider.SupportedSources.Length > 0 ? provider.SupportedSources[ 0 ] : null;
		}

		private void CalculateViewports()
		{
			foreach( TilePresenter presenter in this.presenterIndex.Keys )
			{
				if( !presenter.Provider.GeoBounds.IsEmpty )
				{
					MultiScaleImage image = presenter.UIElement as MultiScaleImage;
					if( image != null )
					{
						// Only images whose viewport width is still unset (zero, infinite or NaN)
						// are initialized. The origin is the logical position of the bounds'
						// northwest corner, and the width is the pixel width divided by the tile
						// width and by 2^zoom: 512 px with 256-px tiles at zoom 1 gives 512 / 256
						// / 2 = 1.
						if( image.ViewportWidth == 0d || double.IsInfinity( image.ViewportWidth ) || double.IsNaN( image.ViewportWidth ) )
						{
							LocationRect currentBounds = presenter.Provider.GeoBounds;
							currentBounds.MapControl = this.MapControl;

							Point viewportOrigin = presenter.Provider.SpatialReference.GeographicToLogical( currentBounds.Northwest );
							image.ViewportOrigin = viewportOrigin;

							Size pixelSize = this.GetPixelSize( currentBounds );
							double viewportWidth = pixelSize.Width / presenter.Provider.TileSize.Width / Math.Pow( 2, this.MapControl.ZoomLevel );
							image.ViewportWidth = viewportWidth;
						}
					}
				}
			}
		}

		/// <summary>
		/// Removes presenters whose provider is null and lowers the order of every later presenter
		/// by one for each removal, so orders stay contiguous.
		/// </summary>
		private void CompressPresenters()
		{
			TilePresenter[] presentersToCheck = this.presenterIndex.Keys.ToArray();
			foreach( TilePresenter item in presentersToCheck )
			{
				if( item.Provider == null )
				{
					int order;
					if( this.presenterIndex.TryGetValue( item, out order ) )
					{
						this.presenterIndex.Remove( item );

						foreach( TilePresenter itemToModify in presentersToCheck )
						{
							if( item != itemToModify && this.presenterIndex.ContainsKey( itemToModify ) )
							{
								int itemOrder = this.presenterIndex[ itemToModify ];
								if( itemOrder > order )
								{
									this.presenterIndex[ itemToModify ] = itemOrder - 1;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The pixel size is the distance between the screen points of the northwest and southeast
		/// corners on the layer canvas. It is 0 x 0 when the map, the canvas or the map's provider
		/// is missing.
		/// </summary>
		private Size GetPixelSize( LocationRect rect )
		{
			if( this.MapControl != null && this.LayerCanvas != null )
			{
				rect.MapControl = this.MapControl;

				MapProviderBase provider = this.MapControl.Provider;
				if( provider != null )
				{
					Point northwestInPixels = this.LayerCanvas.GetPoint( rect.Northwest );
					Point southeastInPixels = this.LayerCanvas.GetPoint( rect.Southeast );
					Size sizeInPixels = new Size( Math.Abs( southeastInPixels.X - northwestInPixels.X ), Math.Abs( southeastInPixels.Y - northwestInPixels.Y ) );
					return sizeInPixels;
				}
			}

			return new Size();
		}

		private void PresenterMapSourceChanged( object sender, SourceChangedEventArgs e )
		{
			TilePresenter presenter = sender as TilePresenter;
			if( presenter != null && presenter.Provider != null )
			{
				int elementOrder;

				LocationRect rect = presenter.Provider.GeoBounds;

				// Unbounded providers use the content grid. An existing entry with an old element
				// is replaced, and a new entry starts at the grid's last index, or at 0 when the
				// grid is empty.
				if( rect.IsEmpty )
				{
					if( this.presenterIndex.TryGetValue( presenter, out elementOrder ) )
					{
						// re-assign
						if( e.OldElement != null && this.ContentGrid != null )
						{
							this.ContentGrid.Children.Remove( e.OldElement );
							this.presenterIndex.Remove( presenter );
						}
					}
					else
					{
						elementOrder = this.ContentGrid.Children.Count > 0 ? this.ContentGrid.Children.Count - 1 : 0;
						this.presenterIndex[ presenter ] = elementOrder;
					}

					if( e.NewElement != null && this.ContentGrid != null )
					{
						// The order is clamped to the child count because Insert accepts indexes
						// only up to Count.
						if( elementOrder > this.ContentGrid.Children.Count )
						{
							elementOrder = this.ContentGrid.Children.Count;
						}

						this.ContentGrid.Children.Insert( elementOrder, e.NewElement );
						this.presenterIndex[ presenter ] = elementOrder;
					}

					this.SetupMultiscaleImage( presenter );
				}
				else
				{
					// Bounded providers use the layer items. The new element is sized, located at
					// the bounds' northwest corner, and inserted at its order, or appended when
					// the order is past the end.
					if( this.presenterIndex.TryGetValue( presenter, out elementOrder ) )
					{
						// re-assign
						if( e.OldElement != null )
						{
							this.Items.Remove( e.OldElement );
							this.presenterIndex.Remove( presenter );
						}
					}
					else
					{
						elementOrder = this.Items.Count > 0 ? this.Items.Count - 1 : 0;
						this.presenterIndex[ presenter ] = elementOrder;
					}

					if( e.NewElement != null )
					{
						this.SetElementSize( presenter );
						MapLayer.SetLocation( e.NewElement, presenter.Provider.GeoBounds.Northwest );

						if( elementOrder < this.Items.Count )
						{
							this.Items.Insert( elementOrder, e.NewElement );
						}
						else
						{
							this.Items.Add( e.NewElement );
						}
					}
				}
			}
		}

		/// <summary>
		/// Width and height come from the current pixel extent of the provider bounds, so they
		/// change with zoom and are recomputed on every viewport change.
		/// </summary>
		private void SetElementSize( TilePresenter presenter )
		{
			FrameworkElement element = presenter.UIElement as FrameworkElement;
			if( element != null )
			{
				LocationRect rect = presenter.Provider.GeoBounds;
				rect.MapControl = this.MapControl;

                Size pixelSize = this.GetPixelSize( rect );
				element.Width = pixelSize.Width;
				element.Height = pixelSize.Height;
			}
		}

		private void SetupMultiscaleImage( TilePresenter presenter )
		{
			MultiScaleImage image = presenter.UIElement as MultiScaleImage;
			if( image != null )
			{
				// Only images of unbounded providers follow the master viewport and the map's
				// spring-animation setting; bounded images keep their own viewport from
				// CalculateViewports.
				if( presenter.Provider.GeoBounds.IsEmpty )
				{
					image.UseSprings = this.MapControl.UseSpringAnimations;

					if( this.masterViewportOrigin.HasValue )
					{
						image.ViewportOrigin = this.masterViewportOrigin.Value;
					}

					if( this.masterViewportWidth.HasValue )
					{
						image.ViewportWidth = this.masterViewportWidth.Value;
					}
				}
			}
		}

		/// <summary>
		/// Maps each presenter to its stacking order, which is used as the index into the content
		/// grid or the items.
		/// </summary>
		private Dictionary<TilePresenter, int> presenterIndex = new Dictionary<TilePresenter, int>();
		/// <summary>
		/// Presenters added before the template was applied, waiting for OnApplyTemplate to choose
		/// their source.
		/// </summary>
		private List<TilePresenter> notInitialized = new List<TilePresenter>();

		/// <summary>
		/// The last master viewport values; they stay null until MasterViewportChanged supplies
		/// them, and while null they are not applied.
		/// </summary>
		private double? masterViewportWidth = null;
		private Point? masterViewportOrigin = null;
	}
}
