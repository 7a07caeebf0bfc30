using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls.DataVisualization.Common;
using Telerik.Windows.Controls.Map;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Gets an instance of a Bing Map Provider.
    /// </summary>
    /// <remarks>
    /// For more information please visit 
    /// http://api.bing.net/
    /// http://msdn.microsoft.com/en-us/library/bb299173.aspx
    /// </remarks>
    public class BingRestMapProvider : TiledProvider, ICloneable
    {
        /// <summary>
        /// Identifies the <see cref="IsLabelVisible"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsLabelVisibleProperty =
            DependencyProperty.Register(
                "IsLabelVisible",
                typeof(bool),
                typeof(BingRestMapProvider),
                new PropertyMetadata(true, IsLabelVisibleChanged));

        /// <summary>
        /// Identifies the <see cref="Mode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register(
                "Mode",
                typeof(MapMode),
                typeof(BingRestMapProvider),
                new PropertyMetadata(MapMode.Road, ModeChanged));

        /// <summary>
        /// Identifies the <see cref="UseSession"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty UseSessionProperty =
            DependencyProperty.Register(
                "UseSession",
                typeof(bool),
                typeof(BingRestMapProvider),
                new PropertyMetadata(true, UseSessionChanged));

        private string applicationId;
        private bool disposed;
        /// <summary>
        /// Starts true so the first source change reports the initial spatial reference.
        /// </summary>
        private bool raiseSpatialReferenceChanged = true;
        /// <summary>
        /// Maps a "Mode_LabelVisible" key, such as "Aerial_True", to a source UniqueId.
        /// </summary>
        private Dictionary<string, string> mapModeSource = new Dictionary<string, string>();
        private MercatorProjection projection = new MercatorProjection();

        /// <summary>
        /// Initializes a new instance of the <see cref="BingRestMapProvider" /> class.
        /// </summary>
        public BingRestMapProvider()
            : this(MapMode.Road, true, null, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BingRestMapProvider" /> class.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        public BingRestMapProvider(string applicationId)
            : this(MapMode.Road, true, applicationId, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BingRestMapProvider" /> class.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="labelVisible">True to set the labels visible, false otherwise.</param>
        /// <param name="applicationId">The application id.</param>
        public BingRestMapProvider(MapMode mode, bool labelVisible, string applicationId)
            : this(mode, labelVisible, applicationId, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BingRestMapProvider" /> class.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <param name="labelVisible">True to set the labels visible, false otherwise.</param>
        /// <param name="applicationId">The application id.</param>
        /// <param name="useSession">If true the session id will be used, otherwise - the appliaction.</param>
        public BingRestMapProvider(MapMode mode, bool labelVisible, string applicationId, bool useSession)
        {
            this.applicationId = applicationId;

            BingRestRoadSource road = new BingRestRoadSource(this.applicationId);
            this.AddMapSource(road, MapMode.Road, false);

            BingRestAerialSource aerial = new BingRestAerialSource(applicationId);
            this.AddMapSource(aerial, MapMode.Aerial, false);

            BingRestAerialLabelSource aerialLabel = new BingRestAerialLabelSource(applicationId);
            this.AddMapSource(aerialLabel, MapMode.Aerial, true);

            BingRestBirdsEyeSource birdsEye = new BingRestBirdsEyeSource(applicationId);
            // The bird's-eye sources need the provider to reach the map center and to raise
            // spatial reference changes.
            birdsEye.Provider = this;
            this.AddMapSource(birdsEye, MapMode.Birdseye, false);

            BingRestBirdsEyeLabelSource birdsEyeLabel = new BingRestBirdsEyeLabelSource(applicationId);
            birdsEyeLabel.Provider = this;
            this.AddMapSource(birdsEyeLabel, MapMode.Birdseye, true);

            // Commands are set up before the properties, because setting them runs change
            // callbacks that switch sources.
            this.SetupCommands();

            this.UseSession = useSession;
            this.Mode = mode;
            this.IsLabelVisible = labelVisible;
            // Called explicitly because setting a property to its default value raises no change
            // callback.
            this.OnMapModeChanged(mode, mode, true);
        }
        
        /// <summary>
        /// Gets or sets the application identifier.
        /// </summary>
        /// <value>The application identifier.</value>
        public string ApplicationId
        {
            get
            {
                return this.applicationId;
            }

            set
            {
                this.applicationId = value;
                foreach (BingRestBaseMapSource source in this.MapSources.Values)
                {
                    source.ApplicationId = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="BingRestMapProvider"/> is visible.
        /// </summary>
        /// <value>True if it is visible, false otherwise.</value>
        public bool IsLabelVisible
        {
            get
            {
                return (bool)GetValue(IsLabelVisibleProperty);
            }

            set
            {
                this.SetValue(IsLabelVisibleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the map layers mode.
        /// </summary>
        /// <value>The mode.</value>
        public MapMode Mode
        {
            get
            {
                return (MapMode)this.GetValue(ModeProperty);
            }

            set
            {
                this.SetValue(ModeProperty, value);
            }
        }

        /// <summary>
        /// Gets SpatialReference for the current provider.
        /// </summary>
        /// <value>The spatial reference.</value>
        public override ISpatialReference SpatialReference
        {
            get
            {
                // Bird's-eye uses the scene projection once it has loaded. Until then, Mercator is
                // used.
                if (Mode == MapMode.Birdseye)
                {
                    BingRestBirdsEyeSource source = this.CurrentSource as BingRestBirdsEyeSource;
                    if (source != null && source.BingBirdsEyeProjection != null)
                    {
                        return source.BingBirdsEyeProjection;
                    }
                    else
                    {
                        return this.projection;
                    }
                }

                return this.projection;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use session].
        /// </summary>
        /// <value><c>true</c> if [use session]; otherwise, <c>false</c>.</value>
        public bool UseSession
        {
            get
            {
                return (bool)this.GetValue(UseSessionProperty);
            }

            set
            {
                this.SetValue(UseSessionProperty, value);
            }
        }

        /// <summary>
        /// Sets the map source to MapProvider clone.
        /// </summary>
        /// <param name="clone">The clone.</param>
        /// <param name="uniqueId">The unique identifier.</param>
        public override void SetMapSourceToClone(MapProviderBase clone, string uniqueId)
        {
            BingRestMapProvider bingProvider = clone as BingRestMapProvider;
            if (bingProvider != null)
            { 
                MapMode currentMode = this.Mode;
                bool currentIsLabelVisible = this.IsLabelVisible;

                // Clones never take bird's-eye mode, which falls back to aerial; Clone below does
                // the same.
                MapMode newCloneMode = (currentMode == MapMode.Birdseye) ? MapMode.Aerial : currentMode;

                // Assigned only when different, so no needless source switch is triggered.
                if (bingProvider.Mode != newCloneMode)
                {
                    bingProvider.Mode = newCloneMode;
                }

                if (bingProvider.IsLabelVisible != currentIsLabelVisible)
                {
                    bingProvider.IsLabelVisible = currentIsLabelVisible;
                }
            }
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>The clone.</returns>
        public object Clone()
        {
            MapMode mode = this.Mode;
            MapMode validatedMode = mode == MapMode.Birdseye ? MapMode.Aerial : mode;

            BingRestMapProvider clone = new BingRestMapProvider(validatedMode, this.IsLabelVisible, this.ApplicationId);
            this.InheritParameters(clone);
            return clone;
        }

        /// <summary>
        /// Checks whether the provided source can be selected for use or not.
        /// </summary>
        /// <param name="uniqueId">The unique id.</param>
        /// <returns>The unique id.</returns>
        protected override string ApplySourceModes(string uniqueId)
        {
            IMapSource source;
            if (this.MapSources.TryGetValue(uniqueId, out source))
            {
                // The aerial and bird's-eye command sources are replaced by their label or
                // no-label variant to match IsLabelVisible.
                if (source is BingRestAerialSource)
                {
                    if (this.IsLabelVisible)
                    {
                        return typeof(BingRestAerialLabelSource).FullName;
                    }
                    return typeof(BingRestAerialSource).FullName;
                }
                else if (source is BingRestBirdsEyeSource)
                {
                    if (this.IsLabelVisible)
                    {
                        return typeof(BingRestBirdsEyeLabelSource).FullName;
                    }
                    return typeof(BingRestBirdsEyeSource).FullName;
                }
                else
                {
                    return base.ApplySourceModes(uniqueId);
                }
            }

            return base.ApplySourceModes(uniqueId);
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        /// <param name="disposing">True if the source is being disposed. False otherwise (for example by the garbage collector).</param>
        protected override void Dispose(bool disposing)
        {
            // The disposed flag is set even when disposing is false, so a later explicit Dispose
            // does nothing.
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Only the current bird's-eye source is subscribed to CenterChanged, so it is
                    // the only one detached.
                    BingRestBirdsEyeSource birdsEyeSource = this.CurrentSource as BingRestBirdsEyeSource;
                    if (birdsEyeSource != null && this.TilePresenter != null && this.TilePresenter.MapControl != null)
                    {
                        this.TilePresenter.MapControl.CenterChanged -= birdsEyeSource.MapControl_CenterChanged;
                    }

                    foreach (TiledMapSource source in this.MapSources.Values)
                    {
                        source.InitializationFaulted -= this.SourceInitializationFaulted;
                    }
                }
                base.Dispose(disposing);
            }

            this.disposed = true;
        }

        /// <summary>
        /// Called when the provider is about to change its source to <paramref name="source"/>.
        /// </summary>
        /// <param name="source">New source.</param>
        /// <returns>True if the process can continue, false otherwise.</returns>
        protected override bool OnPreviewSourceChange(IMapSource source)
        {
            BingRestBirdsEyeSource birdsEyeSource = this.CurrentSource as BingRestBirdsEyeSource;
            if (birdsEyeSource != null)
            {
                // Detached before the switch, so the old source stops reloading scenes when the
                // map pans.
                this.TilePresenter.MapControl.CenterChanged -= birdsEyeSource.MapControl_CenterChanged;
            }

            return base.OnPreviewSourceChange(source);
        }

        /// <summary>
        /// Called when the provider has successfully changed its source.
        /// </summary>
        /// <param name="source">New source.</param>
        protected override void OnPreviewSourceChanged(IMapSource source)
        {
            BingRestBirdsEyeSource birdsEyeSource = source as BingRestBirdsEyeSource;
            if (birdsEyeSource != null)
            {
                // The new bird's-eye source reloads its scene when the map center moves far
                // enough.
                this.TilePresenter.MapControl.CenterChanged += birdsEyeSource.MapControl_CenterChanged;
            }
        }

        /// <summary>
        /// Sets the commands state according to the map source.
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        protected override void SetCommandState(string uniqueId)
        {
            string selectedCommandSource = uniqueId;
            // Label variants highlight their base-mode command and also the label toggle.
            bool isLabelCommandSelected = uniqueId == typeof(BingRestAerialLabelSource).FullName || uniqueId == typeof(BingRestBirdsEyeLabelSource).FullName;

            if (uniqueId == typeof(BingRestAerialLabelSource).FullName)
            {
                selectedCommandSource = typeof(BingRestAerialSource).FullName;
            }
            else if (uniqueId == typeof(BingRestBirdsEyeLabelSource).FullName)
            {
                selectedCommandSource = typeof(BingRestBirdsEyeSource).FullName;
            }

            foreach (CommandDescription command in this.Commands)
            {
                string commandParameter = command.CommandParameter as string;
                if (!string.IsNullOrEmpty(commandParameter))
                {
                    if (commandParameter == selectedCommandSource)
                    {
                        command.IsSelected = true;
                    }
                    else if (commandParameter == "ChangeModeCommand")
                    {
                        command.IsSelected = isLabelCommandSelected;
                    }
                    else
                    {
                        command.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Raises the spatial reference changed notification when the mode change requires it.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Telerik.Windows.Controls.Map.SourceChangedEventArgs"/> instance containing the event data.</param>
        protected override void TilePresenterMapSourceChanged(object sender, SourceChangedEventArgs e)
        {
            // Raised only once after a mode change that needs it, and then cleared.
            if (this.raiseSpatialReferenceChanged)
            {
                this.RaiseSpatialReferenceChanged();
                this.raiseSpatialReferenceChanged = false;
            }
        }

        /// <summary>
        /// Handle the IsLabelVisibleDependencyPropertyChanged.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void IsLabelVisibleChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            BingRestMapProvider provider = source as BingRestMapProvider;
            if (provider != null)
            {
                // Label changes keep the same mode. Passing true still refreshes the spatial
                // reference while in bird's-eye mode.
                provider.OnMapModeChanged(provider.Mode, provider.Mode, true);
            }
        }

        /// <summary>
        /// Handle the ModeDependencyPropertyChanged.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void ModeChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            BingRestMapProvider provider = source as BingRestMapProvider;
            if (provider != null)
            {
                provider.OnMapModeChanged((MapMode)eventArgs.OldValue, (MapMode)eventArgs.NewValue, false);
            }
        }

        /// <summary>
        /// Handle the UserSessionDependencyPropertyChanged.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void UseSessionChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            BingRestMapProvider provider = source as BingRestMapProvider;
            if (provider != null)
            {
                foreach (BingRestBaseMapSource bingMapSource in provider.MapSources.Values)
                {
                    bingMapSource.UseSession = provider.UseSession;
                }
            }
        }

        private static string GetModeName(MapMode mode, bool labelVisible)
        {
            // Road has no label variant, so its key always ends in "False" whatever the label
            // flag.
            return mode.ToString() + "_" + (mode == MapMode.Road ? false.ToString() : labelVisible.ToString());
        }

        private void AddMapSource(BingRestBaseMapSource source, MapMode mode, bool labelVisible)
        {
            source.InitializationFaulted += this.SourceInitializationFaulted;
            this.MapSources.Add(source.UniqueId, source);
            // Later registrations under the same key overwrite earlier ones.
            this.mapModeSource[GetModeName(mode, labelVisible)] = source.UniqueId;
        }

        private void OnMapModeChanged(MapMode oldMode, MapMode newMode, bool labelVisibilityChanged)
        {
            string targetSource;
            
            string key = GetModeName(newMode, this.IsLabelVisible);
            // An unknown mode and label combination leaves the current source unchanged.
            if (this.mapModeSource.TryGetValue(key, out targetSource))
            {
                // if the spatialReference has changed as a result of changing the Mode
                if ((oldMode != MapMode.Birdseye && newMode == MapMode.Birdseye)
                    || (oldMode == MapMode.Birdseye && newMode != MapMode.Birdseye)
                    || oldMode == MapMode.Birdseye && newMode == MapMode.Birdseye && labelVisibilityChanged == true)
                {
                    this.raiseSpatialReferenceChanged = true;
                }
                else
                {
                    this.raiseSpatialReferenceChanged = false;
                }

                // Command availability depends on the mode, so it is re-queried.
                CommandManager.InvalidateRequerySuggested();
                this.SetMapSource(targetSource);
            }
        }

        private void SetupCommands()
        {
            this.CommandBindingCollection.Clear();

            string simpleName = AssemblyHelper.SimpleName;

            this.RegisterSetSourceCommand(typeof(BingRestRoadSource), LocalizationManager.GetString("MapRoadCommand"), null, new Uri(string.Format("/{0};component/themes/road.png", simpleName), UriKind.RelativeOrAbsolute), CanExecuteChangeSourceCommand, ExecuteChangeSourceCommand);
            this.RegisterSetSourceCommand(typeof(BingRestAerialSource), LocalizationManager.GetString("MapAerialCommand"), null, new Uri(string.Format("/{0};component/themes/aerial.png", simpleName), UriKind.RelativeOrAbsolute), CanExecuteChangeSourceCommand, ExecuteChangeSourceCommand);
            this.RegisterSetSourceCommand(typeof(BingRestBirdsEyeSource), LocalizationManager.GetString("MapBirdseyeCommand"), null, new Uri(string.Format("/{0};component/themes/birdeye.png", simpleName), UriKind.RelativeOrAbsolute), CanExecuteChangeSourceCommand, ExecuteChangeSourceCommand);

            CommandDescription labelCommand = new CommandDescription()
            {
                Command = new RoutedUICommand(LocalizationManager.GetString("MapLabelsVisibleCommand"), "ChangeModeCommand", typeof(BingRestMapProvider)),
                CommandParameter = "ChangeModeCommand"
            };
            this.Commands.Add(labelCommand);
            this.CommandBindingCollection.Add(new CommandBinding(labelCommand.Command, this.ExecuteChangeModeCommand, this.CanExecuteChangeModeCommand));
        }

        private void CanExecuteChangeSourceCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.TilePresenter != null && this.TilePresenter.MapControl != null)
            {
                string parameter = e.Parameter as string;
                if (parameter != null)
                {
                    if (parameter == typeof(BingRestAerialSource).FullName || parameter == typeof(BingRestRoadSource).FullName)
                    {
                        e.CanExecute = true;
                    }
                    else if (parameter == typeof(BingRestBirdsEyeSource).FullName || parameter == typeof(BingRestBirdsEyeLabelSource).FullName)
                    {
                        // Bird's-eye can only be picked at zoom level 19 or higher.
                        e.CanExecute = this.TilePresenter.MapControl.ZoomLevel >= 19;
                    }
                    else
                    {
                        e.CanExecute = true;
                    }
                }
            }
            else
            {
                // Nothing can be executed until the provider is attached to a map control.
                e.CanExecute = false;
            }
        }

        private void ExecuteChangeSourceCommand(object sender, ExecutedRoutedEventArgs e)
        {
            string parameter = e.Parameter as string;
            if (parameter != null)
            {
                if (parameter == typeof(BingRestAerialSource).FullName)
                {
                    this.Mode = MapMode.Aerial;
                }
                else if (parameter == typeof(BingRestRoadSource).FullName)
                {
                    this.Mode = MapMode.Road;
                }
                else if (parameter == typeof(BingRestBirdsEyeSource).FullName)
                {
                    this.Mode = MapMode.Birdseye;
                }
            }
        }

        private void CanExecuteChangeModeCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Road has no label variant, so the label toggle is disabled in road mode.
            e.CanExecute = this.Mode != MapMode.Road;
        }

        private void ExecuteChangeModeCommand(object sender, ExecutedRoutedEventArgs e)
        {
            RadToggleButton button = e.OriginalSource as RadToggleButton;
            if (button != null)
            {
                // Only a toggle button as the source changes labels. An unchecked or indeterminate
                // button hides them.
                this.IsLabelVisible = button.IsChecked.GetValueOrDefault() == true;
            }
        }
    }
}
