/*
 * Keeps the visual element for the map source currently shown: one MultiScaleImage per tiled
 * source, cached by UniqueId, and one shared Image for all image sources. SetMapSource creates and
 * initializes an element the first time a source id is seen; the source's InitializeCompleted
 * handler then wires the element and assigns CurrentSource. A source whose id is already cached
 * becomes current at once. Assigning CurrentSource syncs the element's opacity and raises
 * MapSourceChanged with the old and new elements. Image-open success from tiled elements is
 * relayed through ImageOpenSucceeded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Map
{
    class TilePresenter
    {
        /// <summary>
        /// Keyed by source UniqueId. Image sources are stored with a null value, which only marks
        /// them as already initialized, since their element is mapImage.
        /// </summary>
        Dictionary<string, MultiScaleImage> imageList = new Dictionary<string, MultiScaleImage>();
        IMapSource currentMapSource;
        /// <summary>
        /// Weak references let the presenter hold the provider and the map without keeping them
        /// alive. The getters return null once they have been collected.
        /// </summary>
        WeakReference mapProvider;
        WeakReference mapControl;
        Image mapImage;
        EventHandler imageOpenSucceeded;
        EventHandler<SourceChangedEventArgs> mapSourceChanged;

        internal event EventHandler ImageOpenSucceeded
        {
            add { imageOpenSucceeded += value; }
            remove { imageOpenSucceeded -= value; }
        }

        internal event EventHandler<SourceChangedEventArgs> MapSourceChanged
        {
            add { mapSourceChanged += value; }
            remove { mapSourceChanged -= value; }
        }

        internal IMapSource CurrentSource
        {
            get
            {
                return this.currentMapSource;
            }
            // Stores the new source before touching UIElement, because UIElement resolves from
            // CurrentSource; the opacity is therefore copied to the new source's element. For a
            // tiled source, its MultiScaleImage must already be in imageList.
            set
            {
                IMapSource oldSource = this.currentMapSource;
                this.currentMapSource = value;
                if (this.UIElement.Opacity != this.currentMapSource.Opacity)
                {
                    this.UIElement.Opacity = this.currentMapSource.Opacity;
                }
                this.RaiseMapSourceChanged(oldSource, this.currentMapSource);
            }
        }

        internal RadMap MapControl
        {
            get
            {
                if (this.mapControl != null && mapControl.IsAlive)
                {
                    return this.mapControl.Target as RadMap;
                }
                return null;
            }
            set
            {
                this.mapControl = value != null ? new WeakReference(value) : null;
            }
        }

        internal MapProviderBase Provider
        {
            get
            {
                if (this.mapProvider != null && this.mapProvider.IsAlive)
                {
                    return this.mapProvider.Target as MapProviderBase;
                }
                return null;
            }
            set
            {
                this.mapProvider = value != null ? new WeakReference(value) : null;
            }
        }

        internal UIElement UIElement
        {
            get
            {
                return this.GetUIElement(this.CurrentSource);
            }
        }
        internal Image MapImage
        {
            get
            {
                return mapImage;
            }
        }

        /// <summary>
        /// Applies the map's language as the source's culture, then dispatches by source type. A
        /// source that is neither a TiledMapSource nor an ImageMapSource only receives the culture.
        /// </summary>
        internal void SetMapSource(IMapSource mapSource)
        {
            // Set the culture for the new source since we do not want labels and other stuff in different languages.
            if (MapControl != null)
            {
                var culture = new System.Globalization.CultureInfo(MapControl.Language.IetfLanguageTag);
                if (mapSource.Culture != culture)
                {
                    mapSource.Culture = culture;
                }
            }

            TiledMapSource tiles = mapSource as TiledMapSource;
            if (tiles != null)
            {
                this.SetTiledMapSource(tiles);
                return;
            }

            var image = mapSource as ImageMapSource;
            if (image != null)
            {
                this.SetImageMapSource(image);
                return;
            }
        }

        /// <summary>
        /// Returns the cached MultiScaleImage for a tiled source and the shared Image for an image
        /// source. It returns null for null or any other source, so the first source change reports
        /// a null old element.
        /// </summary>
        private UIElement GetUIElement(IMapSource source)
        {
            UIElement result = null;
            TiledMapSource tiles = source as TiledMapSource;
            if (tiles != null)
            {
                MultiScaleImage msi;
                if (this.imageList.TryGetValue(source.UniqueId, out msi))
                {
                    result = msi;
                }
            }
            else
            {
                var image = source as ImageMapSource;
                if (image != null)
                {
                    result = this.mapImage;
                }
            }
            return result;
        }

        /// <summary>
        /// Relays the event to subscribers, with the presenter as sender.
        /// </summary>
        void MSImage_ImageOpenSucceeded(object sender, RoutedEventArgs e)
        {
            if (this.imageOpenSucceeded != null)
            {
                this.imageOpenSucceeded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs once a newly added source finishes initializing, after SetTiledMapSource or
        /// SetImageMapSource has created its element.
        /// </summary>
        private void MapSourceInitializeCompleted(object sender, EventArgs e)
        {
            TiledMapSource tiles = sender as TiledMapSource;
            if (tiles != null)
            {
                MultiScaleImage multiScaleImage;
                if (this.imageList.TryGetValue(tiles.UniqueId, out multiScaleImage))
                {
                    // SetTiledMapSource turns springs off when a map is attached. This handler
                    // then applies the map's UseSpringAnimations and binds the spring mode to the
                    // map's SpringAnimationsMode property.
                    if (!multiScaleImage.UseSprings)
                    {
                        multiScaleImage.UseSprings = this.MapControl.UseSpringAnimations;
                        Binding binding = new Binding()
                        {
                            Source = this.MapControl,
                            Path = new PropertyPath(RadMap.SpringAnimationsModeProperty)
                        };
                        multiScaleImage.SetBinding(MultiScaleImage.SpringAnimationsModeProperty, binding);
                    }
                    // Source is assigned before CurrentSource, so the element already holds the
                    // tiles when MapSourceChanged is raised.
                    multiScaleImage.Source = tiles;
                    this.CurrentSource = tiles;
                    return;
                }
            }
            else
            {
                var image = sender as ImageMapSource;
                if (image != null)
                {
                    // The image is requested for the map's current zoom level.
                    this.mapImage.Source = image.GetImageSource(this.MapControl.ZoomLevel);
                    this.CurrentSource = image;
                }
            }
        }

        private void RaiseMapSourceChanged(IMapSource oldSource, IMapSource newSource)
        {
            if (this.mapSourceChanged != null)
            {
                // Both elements are looked up at this point. When switching between two image
                // sources, the old and new element are the same shared Image.
                var args = new SourceChangedEventArgs(oldSource, GetUIElement(oldSource), newSource, GetUIElement(newSource));
                this.mapSourceChanged(this, args);
            }
        }

        private void SetTiledMapSource(TiledMapSource source)
        {
            // The element is registered before Initialize is called, so the completion handler
            // finds it even if the event fires during Initialize.
            if (!this.imageList.ContainsKey(source.UniqueId))
            {
                MultiScaleImage multiScaleImage = new MultiScaleImage();
                multiScaleImage.ImageOpenSucceeded += this.MSImage_ImageOpenSucceeded;
                // Copies the provider's zoom range onto the element only when one is set.
                ZoomRange zoomRange = MapLayer.GetZoomRange(Provider);
                if (!zoomRange.IsEmpty)
                {
                    MapLayer.SetZoomRange(multiScaleImage, zoomRange);
                }

                if (this.MapControl != null)
                {
                    multiScaleImage.UseSprings = false;
                }

                source.InitializeCompleted += this.MapSourceInitializeCompleted;
                this.imageList[source.UniqueId] = multiScaleImage;
                source.Initialize();
            }
            else
            {
                CurrentSource = source;
            }
        }

        private void SetImageMapSource(ImageMapSource source)
        {
            // The shared Image and its handlers are created once and then used by all image
            // sources.
            if (this.mapImage == null)
            {
                this.mapImage = new Image();
                this.mapImage.SizeChanged += this.MapImage_SizeChanged;
                this.mapImage.ImageFailed += this.MapImage_ImageFailed;
                ZoomRange zoomRange = MapLayer.GetZoomRange(Provider);
                if (!zoomRange.IsEmpty)
                {
                    MapLayer.SetZoomRange(this.mapImage, zoomRange);
                }
            }
            if (!this.imageList.ContainsKey(source.UniqueId))
            {
                source.InitializeCompleted += this.MapSourceInitializeCompleted;
                source.ImageSourceChanged += ImageMapSource_ImageSourceChanged;
                // A null value marks the id as seen, so a later call only switches CurrentSource.
                this.imageList[source.UniqueId] = null;
                source.Initialize();
            }
            else
            {
                CurrentSource = source;
            }
        }

        /// <summary>
        /// Reloads from the current source, whichever subscribed source raised the event.
        /// </summary>
        void ImageMapSource_ImageSourceChanged(object sender, EventArgs e)
        {
            var source = this.CurrentSource as ImageMapSource;

            if (source != null)
            {
                this.mapImage.Source = source.GetImageSource(this.MapControl.ZoomLevel);
            }
        }

        /// <summary>
        /// Replaces a failed image with the current source's empty image, sized to the Image's
        /// Width and Height.
        /// </summary>
        private void MapImage_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            var imageSource = this.CurrentSource as ImageMapSource;

            if (imageSource != null)
            {
                this.mapImage.Source = imageSource.GetEmptyImage(this.UIElement, new Size(this.mapImage.Width, this.mapImage.Height));
            }
        }

        /// <summary>
        /// A size change requests the image again at the current zoom level.
        /// </summary>
        private void MapImage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var source = this.CurrentSource as ImageMapSource;

            if (source != null)
            {
                this.mapImage.Source = source.GetImageSource(this.MapControl.ZoomLevel);
            }
        }
    }
}
