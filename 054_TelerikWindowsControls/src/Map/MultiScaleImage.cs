namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Shows the tiles of a <see cref="TiledMapSource"/> for a viewport given in logical
    /// coordinates: <see cref="ViewportOrigin"/> is the top left, <see cref="ViewportWidth"/> the
    /// width of the view (1 is the whole world). The zoom level whose tiles come closest to
    /// their natural size is shown. Viewport changes take effect at once.
    /// </summary>
    public class MultiScaleImage : Canvas
    {
        public static readonly DependencyProperty SpringAnimationsModeProperty = DependencyProperty.Register(
            "SpringAnimationsMode", typeof(SpringAnimationsMode), typeof(MultiScaleImage), new PropertyMetadata(SpringAnimationsMode.All));

        private readonly Dictionary<Tuple<int, int, int>, Image> tiles = new Dictionary<Tuple<int, int, int>, Image>();
        private TiledMapSource source;
        private Point viewportOrigin;
        private double viewportWidth = 1;

        public MultiScaleImage()
        {
            this.ClipToBounds = true;
            this.SizeChanged += (sender, e) => this.UpdateTiles();
        }

        /// <summary>Raised when a source was set and its tiles are shown.</summary>
        public event RoutedEventHandler ImageOpenSucceeded;

        /// <summary>Raised when the viewport changed.</summary>
        public event RoutedEventHandler ViewportChanged;

        /// <summary>Raised when the viewport reached its new place.</summary>
        public event RoutedEventHandler MotionFinished;

        public SpringAnimationsMode SpringAnimationsMode
        {
            get { return (SpringAnimationsMode)this.GetValue(SpringAnimationsModeProperty); }
            set { this.SetValue(SpringAnimationsModeProperty, value); }
        }

        /// <summary>Gets or sets a value indicating whether viewport changes may be animated.</summary>
        public bool UseSprings { get; set; }

        /// <summary>Gets or sets the source of the tiles.</summary>
        public TiledMapSource Source
        {
            get
            {
                return this.source;
            }

            set
            {
                if (this.source != null)
                {
                    this.source.TileInvalidated -= this.SourceTileInvalidated;
                }

                this.source = value;
                this.tiles.Clear();
                this.Children.Clear();
                if (this.source != null)
                {
                    this.source.TileInvalidated += this.SourceTileInvalidated;
                    this.UpdateTiles();
                    Raise(this.ImageOpenSucceeded, this);
                }
            }
        }

        /// <summary>Gets or sets the logical point at the top left of the view.</summary>
        public Point ViewportOrigin
        {
            get
            {
                return this.viewportOrigin;
            }

            set
            {
                this.viewportOrigin = value;
                this.OnViewportChanged();
            }
        }

        /// <summary>Gets or sets the logical width of the view.</summary>
        public double ViewportWidth
        {
            get
            {
                return this.viewportWidth;
            }

            set
            {
                this.viewportWidth = value;
                this.OnViewportChanged();
            }
        }

        private static void Raise(RoutedEventHandler handler, object sender)
        {
            if (handler != null)
            {
                handler(sender, new RoutedEventArgs());
            }
        }

        private void OnViewportChanged()
        {
            this.UpdateTiles();
            Raise(this.ViewportChanged, this);
            Raise(this.MotionFinished, this);
        }

        /// <summary>
        /// Places the visible tiles of the best zoom level and drops the others. A tile of zoom
        /// z covers 1/2^z of the world on each axis.
        /// </summary>
        private void UpdateTiles()
        {
            TiledMapSource tileSource = this.source;
            if (tileSource == null || this.viewportWidth <= 0 || this.ActualWidth <= 0 || tileSource.TileWidth <= 0)
            {
                return;
            }

            double worldPixels = this.ActualWidth / this.viewportWidth;
            int zoom = (int)Math.Round(Math.Log(worldPixels / tileSource.TileWidth, 2));
            zoom = Math.Max(tileSource.MinZoomLevel, Math.Min(tileSource.MaxZoomLevel, zoom));
            int count = 1 << zoom;
            double tilePixels = worldPixels / count;
            double viewportHeight = this.viewportWidth * this.ActualHeight / this.ActualWidth;

            int firstX = Math.Max(0, (int)Math.Floor(this.viewportOrigin.X * count));
            int lastX = Math.Min(count - 1, (int)Math.Floor((this.viewportOrigin.X + this.viewportWidth) * count));
            int firstY = Math.Max(0, (int)Math.Floor(this.viewportOrigin.Y * count));
            int lastY = Math.Min(count - 1, (int)Math.Floor((this.viewportOrigin.Y + viewportHeight) * count));

            HashSet<Tuple<int, int, int>> visible = new HashSet<Tuple<int, int, int>>();
            for (int x = firstX; x <= lastX; x++)
            {
                for (int y = firstY; y <= lastY; y++)
                {
                    Tuple<int, int, int> key = Tuple.Create(zoom, x, y);
                    visible.Add(key);
                    Image image;
                    if (!this.tiles.TryGetValue(key, out image))
                    {
                        image = new Image { Stretch = System.Windows.Media.Stretch.Fill };
                        this.tiles.Add(key, image);
                        this.Children.Add(image);
                        this.LoadTile(tileSource, key, image);
                    }

                    image.Width = tilePixels;
                    image.Height = tilePixels;
                    Canvas.SetLeft(image, ((double)x / count - this.viewportOrigin.X) * worldPixels);
                    Canvas.SetTop(image, ((double)y / count - this.viewportOrigin.Y) * worldPixels);
                }
            }

            foreach (Tuple<int, int, int> key in this.tiles.Keys.Where(k => !visible.Contains(k)).ToList())
            {
                this.Children.Remove(this.tiles[key]);
                this.tiles.Remove(key);
            }
        }

        /// <summary>
        /// Loads a tile from the source's cache when caching is on (downloading and saving it
        /// when the cache misses), else straight from its address.
        /// </summary>
        private void LoadTile(TiledMapSource tileSource, Tuple<int, int, int> key, Image image)
        {
            Uri uri = tileSource.GetTileAtZoom(key.Item1, key.Item2, key.Item3);
            if (uri == null)
            {
                return;
            }

            ICacheStorage cache = tileSource.IsTileCachingEnabled ? tileSource.CacheStorage : null;
            if (cache == null)
            {
                image.Source = new BitmapImage(uri);
                return;
            }

            string name = tileSource.GetCachedTileNameAtZoom(key.Item1, key.Item2, key.Item3);
            cache.LoadAsync(name, data => this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (data != null)
                {
                    image.Source = ToBitmap(data);
                    return;
                }

                WebClient client = new WebClient();
                client.DownloadDataCompleted += (sender, e) =>
                {
                    client.Dispose();
                    if (e.Error == null && !e.Cancelled)
                    {
                        cache.Save(name, DateTime.MaxValue, e.Result);
                        image.Source = ToBitmap(e.Result);
                    }
                };
                client.DownloadDataAsync(uri);
            })));
        }

        private static BitmapImage ToBitmap(byte[] data)
        {
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = new MemoryStream(data);
            bitmap.EndInit();
            return bitmap;
        }

        private void SourceTileInvalidated(object sender, TileInvalidatedEventArgs e)
        {
            Tuple<int, int, int> key = Tuple.Create(e.ZoomLevel, e.TilePositionX, e.TilePositionY);
            Image image;
            if (this.tiles.TryGetValue(key, out image))
            {
                this.LoadTile(this.source, key, image);
            }
        }
    }
}
