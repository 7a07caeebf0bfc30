namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// A provider of map imagery: it keeps its sources by id, shows one of them through the
    /// map's tile presenter, and offers commands to switch between them.
    /// </summary>
    public abstract class MapProviderBase : DependencyObject, IDisposable
    {
        private readonly Dictionary<string, IMapSource> mapSources = new Dictionary<string, IMapSource>();
        private readonly ObservableCollection<CommandDescription> commands = new ObservableCollection<CommandDescription>();
        private readonly CommandBindingCollection commandBindings = new CommandBindingCollection();
        private TilePresenter tilePresenter;

        /// <summary>Raised when the spatial reference changed, so the map converts again.</summary>
        public event EventHandler SpatialReferenceChanged;

        /// <summary>Gets the projection of the provider's imagery.</summary>
        public abstract ISpatialReference SpatialReference { get; }

        /// <summary>Gets the source shown now, or null.</summary>
        public IMapSource CurrentSource
        {
            get { return this.tilePresenter != null ? this.tilePresenter.CurrentSource : null; }
        }

        /// <summary>Gets or sets the region the imagery covers; empty for the whole world.</summary>
        public LocationRect GeoBounds { get; set; }

        /// <summary>Gets the ids of the provider's sources.</summary>
        public string[] SupportedSources
        {
            get { return this.mapSources.Keys.ToArray(); }
        }

        /// <summary>Gets the id of the source asked for before the provider was shown.</summary>
        public string PresetSourceId { get; private set; }

        /// <summary>Gets the size of a tile of the current source (256 x 256 without one).</summary>
        public Size TileSize
        {
            get
            {
                TiledMapSource tiles = this.CurrentSource as TiledMapSource;
                if (tiles == null)
                {
                    tiles = this.mapSources.Values.OfType<TiledMapSource>().FirstOrDefault();
                }

                return tiles != null ? new Size(tiles.TileWidth, tiles.TileHeight) : new Size(256, 256);
            }
        }

        /// <summary>Gets the commands the map's command bar shows for this provider.</summary>
        public ObservableCollection<CommandDescription> Commands
        {
            get { return this.commands; }
        }

        /// <summary>Gets the bindings of <see cref="Commands"/>.</summary>
        public CommandBindingCollection CommandBindingCollection
        {
            get { return this.commandBindings; }
        }

        internal TilePresenter TilePresenter
        {
            get
            {
                return this.tilePresenter;
            }

            set
            {
                if (this.tilePresenter != null)
                {
                    this.tilePresenter.MapSourceChanged -= this.TilePresenterMapSourceChanged;
                }

                this.tilePresenter = value;
                if (this.tilePresenter != null)
                {
                    this.tilePresenter.MapSourceChanged += this.TilePresenterMapSourceChanged;
                }
            }
        }

        protected internal Dictionary<string, IMapSource> MapSources
        {
            get { return this.mapSources; }
        }

        /// <summary>Gets the size in pixels of the whole map at a zoom level.</summary>
        public Size CalculateMapSizeAtTileLevel(int zoomLevel)
        {
            Size tile = this.TileSize;
            double scale = Math.Pow(2, zoomLevel);
            return new Size(tile.Width * scale, tile.Height * scale);
        }

        /// <summary>Clamps a location into the range the spatial reference shows.</summary>
        public Location GetValidatedGeoPoint(Location point)
        {
            ISpatialReference reference = this.SpatialReference;
            if (reference == null || point.IsEmpty)
            {
                return point;
            }

            return new Location(
                Math.Max(reference.MinLatitude, Math.Min(reference.MaxLatitude, point.Latitude)),
                Math.Max(reference.MinLongitude, Math.Min(reference.MaxLongitude, point.Longitude)));
        }

        /// <summary>
        /// Shows the source with the given id (after the provider's modes picked the variant).
        /// Before the provider is shown the id is kept in <see cref="PresetSourceId"/>.
        /// </summary>
        public void SetMapSource(string uniqueId)
        {
            string id = this.ApplySourceModes(uniqueId);
            IMapSource source;
            if (id == null || !this.mapSources.TryGetValue(id, out source))
            {
                return;
            }

            if (this.tilePresenter == null)
            {
                this.PresetSourceId = id;
                return;
            }

            if (this.OnPreviewSourceChange(source))
            {
                this.tilePresenter.SetMapSource(source);
                this.OnPreviewSourceChanged(source);
                this.SetCommandState(id);
            }
        }

        /// <summary>Has a clone of this provider show the source with the given id.</summary>
        public virtual void SetMapSourceToClone(MapProviderBase clone, string uniqueId)
        {
            clone.SetMapSource(uniqueId);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        internal void RaiseSpatialReferenceChanged()
        {
            EventHandler handler = this.SpatialReferenceChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>Has the clone show the source this provider shows (or was asked to show).</summary>
        protected void InheritCurrentSource(MapProviderBase clone)
        {
            string id = this.CurrentSource != null ? this.CurrentSource.UniqueId : this.PresetSourceId;
            if (!string.IsNullOrEmpty(id))
            {
                this.SetMapSourceToClone(clone, id);
            }
        }

        /// <summary>Gives the clone this provider's region and zoom range.</summary>
        protected void InheritParameters(MapProviderBase clone)
        {
            clone.GeoBounds = this.GeoBounds;
            MapLayer.SetZoomRange(clone, MapLayer.GetZoomRange(this));
        }

        /// <summary>
        /// Adds a command that shows the source of the given type. Without handlers the command
        /// can run while the source exists and runs <see cref="SetMapSource"/>.
        /// </summary>
        protected void RegisterSetSourceCommand(Type sourceType, string text, DataTemplate dataTemplate, Uri imageUri, CanExecuteRoutedEventHandler canExecute, ExecutedRoutedEventHandler executed)
        {
            string id = sourceType.FullName;
            RoutedUICommand command = new RoutedUICommand(text, id, this.GetType());
            this.commands.Add(new CommandDescription
            {
                Command = command,
                CommandParameter = id,
                DataTemplate = dataTemplate,
                ImageUri = imageUri
            });
            this.commandBindings.Add(new CommandBinding(
                command,
                executed ?? ((sender, e) => this.SetMapSource(e.Parameter as string)),
                canExecute ?? ((sender, e) => e.CanExecute = e.Parameter is string && this.mapSources.ContainsKey((string)e.Parameter))));
        }

        /// <summary>Gets the id of the variant of a source the provider's modes ask for.</summary>
        protected virtual string ApplySourceModes(string uniqueId)
        {
            return uniqueId;
        }

        /// <summary>Called before the source changes; false keeps the current one.</summary>
        protected virtual bool OnPreviewSourceChange(IMapSource source)
        {
            return true;
        }

        /// <summary>Called after the source was handed to the presenter.</summary>
        protected virtual void OnPreviewSourceChanged(IMapSource source)
        {
        }

        /// <summary>Marks the command of the shown source as selected.</summary>
        protected virtual void SetCommandState(string uniqueId)
        {
            foreach (CommandDescription command in this.commands)
            {
                command.IsSelected = (command.CommandParameter as string) == uniqueId;
            }
        }

        /// <summary>Called when the presenter shows another source.</summary>
        protected virtual void TilePresenterMapSourceChanged(object sender, SourceChangedEventArgs e)
        {
        }

        /// <summary>
        /// Called when one of the provider's sources could not be made ready: the source is
        /// taken off its command, so it cannot be picked again.
        /// </summary>
        protected void SourceInitializationFaulted(object sender, InitializationFaultEventArgs e)
        {
            foreach (CommandDescription command in this.commands)
            {
                if ((command.CommandParameter as string) == e.UniqueId)
                {
                    command.IsAllowed = false;
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.TilePresenter = null;
            }
        }
    }

    /// <summary>The base of the providers whose sources are tiled.</summary>
    public abstract class TiledProvider : MapProviderBase
    {
    }

    /// <summary>The base of the providers whose sources are single images.</summary>
    public abstract class ImageProvider : MapProviderBase
    {
    }

    /// <summary>The providers a map is composed of, bottom first.</summary>
    public class MapProviderCollection : ObservableCollection<MapProviderBase>
    {
    }
}
