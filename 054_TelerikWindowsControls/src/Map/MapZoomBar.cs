using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// This is the class that implements a zooming bar panel. It consists of a slider that provides
    /// means of changing the map zoom level by dragging a knob up/down. It also has a drop-down button
    /// with predefined values - World, State, Region, City and Neighborhood. Clicking one of them immediately
    /// sets the map zoom level to the one of its corresponding settings.
    /// </summary>
    [TemplatePart(Name = ZoomSliderPartName, Type = typeof(RadSlider))]
    [TemplatePart(Name = MapNavigationDropDownPartName, Type = typeof(RadDropDownButton))]
    [TemplatePart(Name = MapNavigationDropDownPopupWrapperPartName, Type = typeof(Grid))]
    [TemplatePart(Name = PresetZoomButtonsPanelPartName, Type = typeof(StackPanel))]
    public class MapZoomBar : MapBaseControl, ISupportInitialize
    {
        private const string PresetZoomButtonsPanelPartName = "PART_ZoomPresetsPanel";
        private const string MapNavigationDropDownPartName = "PART_MapNavigationDropDown";
        private const string ZoomSliderPartName = "PART_ZoomSlider";
        private const string MapNavigationDropDownPopupWrapperPartName = "PART_DropDownPopupWrapper";
        
        private const double DefaultMapZoomBarOffset = 3;
        private const int DefaultCloseActionTimerInterval = 100;

        /// <summary>Identifies the <see cref="DropDownHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DropDownHeightProperty = DependencyProperty.Register(
            "DropDownHeight", typeof(double), typeof(MapZoomBar),new PropertyMetadata(200.0, DropDownHeightChanged));

        /// <summary>Identifies the <see cref="ZoomLevelButtonTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomLevelButtonTemplateProperty = DependencyProperty.Register(
            "ZoomLevelButtonTemplate", typeof(DataTemplate), typeof(MapZoomBar), new PropertyMetadata());

        private bool isMouseOverNavigationComponent;
        private DispatcherTimer closeActionTimer;
        private double lastPresenterHeight;
        private bool initializing;
        private bool defaultCommandsRegistered;

        static MapZoomBar()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MapZoomBar), new FrameworkPropertyMetadata(typeof(MapZoomBar)));
        }

        /// <summary>Initializes a new instance of the <see cref="T:MapZoomBar"/> class.
        /// </summary>
        public MapZoomBar() 
        { 
            Commands = new ObservableCollection<CommandDescription>();
            this.CommandBindingCollection = new CommandBindingCollection();
            Commands.CollectionChanged += Commands_CollectionChanged;
        }

        /// <summary>
        /// Gets the list of user-defined commands that are used for the preset zoom buttons. You can construct a <see cref="Command"/> object that represents the preset zoom button and associate it through <see cref="CommandDescription"/> to the <see cref="Commands"/> collection.
        /// </summary>
        public ObservableCollection<CommandDescription> Commands
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the data template that is applied by default to all zoom-level commands.
        /// </summary>
        public DataTemplate DefaultZoomButtonTemplate
        {
            get
            {
                return this.ZoomLevelButtonTemplate;
            }
        }

        /// <summary>Gets or sets the data template applied by default to all zoom level commands.
        /// </summary>
        public DataTemplate ZoomLevelButtonTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(ZoomLevelButtonTemplateProperty); 
            }

            set
            {
                this.SetValue(ZoomLevelButtonTemplateProperty, value); 
            }
        }

        /// <summary>Gets or sets the height of the drop-down button control that provides navigation functionality in the MapZoomBar.
        /// </summary>
        public double DropDownHeight
        {
            get
            {
                return (double)this.GetValue(DropDownHeightProperty); 
            }

            set
            {
                this.SetValue(DropDownHeightProperty, value); 
            }
        }

        internal CommandBindingCollection CommandBindingCollection
        {
            get;
            private set;
        }

        internal Grid ZoomPresetsPanel
        {
            get
            {
                return this.GetTemplateChild(MapZoomBar.PresetZoomButtonsPanelPartName) as Grid;
            }
        }

        private RadSlider ZoomSlider
        {
            get { return this.GetTemplateChild(MapZoomBar.ZoomSliderPartName) as RadSlider; }
        }

        private RadDropDownButton MapNavigationDropDown
        {
            get { return this.GetTemplateChild(MapZoomBar.MapNavigationDropDownPartName) as RadDropDownButton; }
        }

        private Grid MapNavigationDropDownPopupWrapper
        {
            get { return this.GetTemplateChild(MapZoomBar.MapNavigationDropDownPopupWrapperPartName) as Grid; }
        }

        /// <summary>
        /// This is created on first use. The 100 ms delay before closing gives the pointer time to
        /// move from the button into the popup (or back). The enter handlers set the flag again
        /// before the tick, and the drop-down then stays open.
        /// </summary>
        private DispatcherTimer CloseActionTimer
        {
            get
            {
                if (this.closeActionTimer == null)
                {
                    this.closeActionTimer = new DispatcherTimer();
                    this.closeActionTimer.Tick += this.CloseActionTimerTick;
                    this.closeActionTimer.Interval = TimeSpan.FromMilliseconds(MapZoomBar.DefaultCloseActionTimerInterval);
                }
                return this.closeActionTimer;
            }
        }

        /// <summary>
        /// Signals the object that initialization is starting.
        /// </summary>
        public void BeginInit()
        {
            this.initializing = true;
        }

        /// <summary>
        /// Signals the object that initialization is complete.
        /// </summary>
        public void EndInit()
        {
            this.initializing = false;
            this.InitializeUIControls();
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call 
        /// <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. 
        /// For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The part exists only after the template is applied, so the current DropDownHeight is
            // pushed here. Changes made before this point cannot reach it through the change
            // callback.
            base.OnApplyTemplate();
            if (this.MapNavigationDropDown != null)
            {
                this.MapNavigationDropDown.DropDownHeight = this.DropDownHeight;
            }
        }

        /// <summary>
        /// Called before the MouseLeftButtonDown event occurs.
        /// </summary>
        /// <param name="e">The data for the event.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Marking the press and release as handled stops them from bubbling to ancestors, so
            // clicks on the bar do not reach the map beneath it.
            base.OnMouseLeftButtonDown(e);
            e.Handled = true;
        }

        /// <summary>
        /// Called before the MouseLeftButtonUp event occurs.
        /// </summary>
        /// <param name="e">The data for the event.</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            e.Handled = true;
        }

        /// <summary>
        /// Initialization is bracketed so the five default registrations trigger one UI rebuild in
        /// EndInit instead of one per Add.
        /// </summary>
        protected override void OnMapInitialize(RadMap oldMapControl, RadMap newMapControl)
        {
            this.BeginInit();

            this.AddDefaultZoomCommands();

            this.EndInit();
        }

        /// <summary>
        /// Registers a command that sets the map zoom level and adds it to the <see cref="Commands"/> collection.
        /// </summary>
        /// <param name="zoomLevel">The zoom level associated with the registered command</param>
        /// <param name="text">The text of the command</param>
        /// <param name="dataTemplate">The DataTemplate of the command.</param>
        /// <param name="imageUri">The image uri of the command</param>
        public void RegisterSetZoomLevelCommand(int zoomLevel, string text, DataTemplate dataTemplate, Uri imageUri)
        {
            // The zoom level is stored as a boxed int. Sorting and execution cast it back to int,
            // so any other type would fail there.
            CommandDescription newCommand = new CommandDescription
            {
                Command = new RoutedUICommand(text, "SetZoomLevelCommand", typeof(MapZoomBar)),
                DataTemplate = dataTemplate,
                ImageUri = imageUri,
                CommandParameter = zoomLevel
            };
            CanExecuteRoutedEventHandler canExecute = this.CanExecuteChangeZoomLevelCommand;
            ExecutedRoutedEventHandler execute = this.ExecuteChangeZoomLevelCommand;
            // The binding must be added before Commands.Add, because Add triggers a rebuild that
            // copies CommandBindingCollection into CommandBindings.
            this.CommandBindingCollection.Add(new CommandBinding(newCommand.Command, execute, canExecute));
            this.Commands.Add(newCommand);
        }

        /// <summary>
        /// Toggles the visibility of the MapZoomBar.
        /// </summary>
        public void ToggleVisibility()
        {
            // The bar is shown again only while the map's ZoomBarVisibility is Visible, and hiding
            // always works.
            if (this.Visibility == Visibility.Visible)
            {
                this.Visibility = Visibility.Collapsed;
            }
            else if (MapControl.ZoomBarVisibility == Visibility.Visible)
            {
                this.Visibility = Visibility.Visible;
            }
        }

        private static void DropDownHeightChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var owner = source as MapZoomBar;
            // Before the template is applied the part is null. OnApplyTemplate then applies the
            // value.
            if (owner != null && owner.MapNavigationDropDown != null)
            {
                owner.MapNavigationDropDown.DropDownHeight = (double)eventArgs.NewValue;
            }
        }

        private void AddDefaultZoomCommands()
        {
            // The flag keeps the defaults from being added again when the control is attached to
            // another map.
            if (!this.defaultCommandsRegistered)
            {
                DataTemplate dataTemplate = this.ZoomLevelButtonTemplate;

                this.RegisterSetZoomLevelCommand(2, LocalizationManager.GetString("MapPresetZoomLevelWorld"), dataTemplate, null);
                this.RegisterSetZoomLevelCommand(6, LocalizationManager.GetString("MapPresetZoomLevelState"), dataTemplate, null);
                this.RegisterSetZoomLevelCommand(10, LocalizationManager.GetString("MapPresetZoomLevelRegion"), dataTemplate, null);
                this.RegisterSetZoomLevelCommand(14, LocalizationManager.GetString("MapPresetZoomLevelCity"), dataTemplate, null);
                this.RegisterSetZoomLevelCommand(18, LocalizationManager.GetString("MapPresetZoomLevelNeighborhood"), dataTemplate, null);
                this.defaultCommandsRegistered = true;
            }
        }

        /// <summary>
        /// Nothing is built until a map is attached and no BeginInit is pending.
        /// </summary>
        private void InitializeUIControls()
        {
            if (this.MapControl != null && !this.initializing)
            {
                this.SliderInitialize();
                this.MapNavigationDropDownInitialize();
            }
        }

        private void Commands_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // OldItems is null for an Add, so only removals drop bindings. The slider and presets
            // are then rebuilt, unless initialization is in progress.
            this.RemoveCommands(e.OldItems);
            this.InitializeUIControls();
        }

        private void CanExecuteChangeZoomLevelCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // The presets are disabled until a map is attached.
            e.CanExecute = this.MapControl != null;
        }

        private void ExecuteChangeZoomLevelCommand(object sender, ExecutedRoutedEventArgs e)
        {
            int zoomLevel = (int)e.Parameter;

            // Setting the property that is bound to the slider also moves the knob to the preset
            // level.
            this.MapControl.SetValue(RadMap.InternalZoomLevelProperty, zoomLevel);
        }

        private void DropDownButtonMouseEnter(object sender, MouseEventArgs e)
        {
            this.isMouseOverNavigationComponent = true;
        }

        private void DropDownButtonMouseLeave(object sender, MouseEventArgs e)
        {
            this.isMouseOverNavigationComponent = false;
            this.CloseActionTimer.Start();
        }

        private void DropDownPopupMouseEnter(object sender, MouseEventArgs e)
        {
            this.isMouseOverNavigationComponent = true;
        }

        private void DropDownPopupMouseLeave(object sender, MouseEventArgs e)
        {
            this.isMouseOverNavigationComponent = false;
            this.CloseActionTimer.Start();
        }

        private double CalculateDropDownPopupHorizontalOffset()
        {
            double popupHorizontalOffset = 0;
            if (this.MapNavigationDropDown != null && this.MapNavigationDropDownPopupWrapper != null)
            {
                // The wrapper is measured with unlimited space so its width is known before the
                // popup is shown.
                this.MapNavigationDropDownPopupWrapper.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                // When menus drop right-aligned, the popup is shifted by the width it exceeds the
                // button by, less a 3 px gap. For example, a 150 px wrapper and a 40 px button
                // give 150 - (40 + 3) = 107.
                popupHorizontalOffset = this.MapNavigationDropDownPopupWrapper.DesiredSize.Width - (this.MapNavigationDropDown.ActualWidth + MapZoomBar.DefaultMapZoomBarOffset);
            }
            return popupHorizontalOffset;
        }

        /// <summary>
        /// The timer is stopped on every tick, so each leave produces at most one close check.
        /// </summary>
        private void CloseActionTimerTick(object sender, EventArgs e)
        {
            (sender as DispatcherTimer).Stop();
            if (!this.isMouseOverNavigationComponent)
            {
                this.MapNavigationDropDown.IsOpen = false;
            }
        }

        private void MapCommandDropDownOpening(object sender, RoutedEventArgs e)
        {
            RadDropDownButton dropDownButton = sender as RadDropDownButton;
            if (SystemParameters.MenuDropAlignment)
            {
                double popupHorizontalOffset = this.CalculateDropDownPopupHorizontalOffset();
                dropDownButton.DropDownPopup.HorizontalOffset = popupHorizontalOffset;
            }

            HACKS.ForceTransparentPopupBackgroundOnDropDownButton(dropDownButton);
            // This makes WPF query CanExecute again, so the preset buttons reflect whether a map
            // is attached when the list opens.
            CommandManager.InvalidateRequerySuggested();
        }

        private void MapNavigationDropDownInitialize()
        {
            if (this.MapNavigationDropDown != null)
            {
                // This runs on every command change and map initialization. Each handler is
                // removed before it is added, so handlers are never attached twice.
                this.MapNavigationDropDown.DropDownOpening -= this.MapCommandDropDownOpening;
                this.MapNavigationDropDown.DropDownOpening += this.MapCommandDropDownOpening;

                this.MapNavigationDropDown.MouseEnter -= this.DropDownButtonMouseEnter;
                this.MapNavigationDropDown.MouseEnter += this.DropDownButtonMouseEnter;

                this.MapNavigationDropDown.MouseLeave -= this.DropDownButtonMouseLeave;
                this.MapNavigationDropDown.MouseLeave += this.DropDownButtonMouseLeave;
            }

            if (this.MapNavigationDropDownPopupWrapper != null)
            {
                this.MapNavigationDropDownPopupWrapper.MouseEnter -= this.DropDownPopupMouseEnter;
                this.MapNavigationDropDownPopupWrapper.MouseEnter += this.DropDownPopupMouseEnter;

                this.MapNavigationDropDownPopupWrapper.MouseLeave -= this.DropDownPopupMouseLeave;
                this.MapNavigationDropDownPopupWrapper.MouseLeave += this.DropDownPopupMouseLeave;
            }
        }

        private void SliderInitialize()
        {
            if (this.MapControl != null)
            {
                if (this.ZoomSlider != null)
                {
                    // The slider is set directly first so it starts at the map's range and level.
                    // The bindings then keep the limits following the map.
                    this.ZoomSlider.Minimum = this.MapControl.MinZoomLevel;
                    this.ZoomSlider.Maximum = this.MapControl.MaxZoomLevel;
                    this.ZoomSlider.Value = this.MapControl.ZoomLevel;

                    Binding minimumBinding = new Binding("MinZoomLevel");
                    minimumBinding.Source = this.MapControl;
                    minimumBinding.Mode = BindingMode.OneWay;
                    BindingOperations.SetBinding(this.ZoomSlider, RadSlider.MinimumProperty, minimumBinding);

                    Binding maximumBinding = new Binding("MaxZoomLevel");
                    maximumBinding.Source = this.MapControl;
                    maximumBinding.Mode = BindingMode.OneWay;
                    BindingOperations.SetBinding(this.ZoomSlider, RadSlider.MaximumProperty, maximumBinding);

                    // The map's internal zoom level is bound two-way to the slider's value, with
                    // the slider as the source. Dragging the knob zooms the map, and setting that
                    // property elsewhere moves the knob.
                    Binding valueBinding = new Binding("Value");
                    valueBinding.Source = this.ZoomSlider;
                    valueBinding.Mode = BindingMode.TwoWay;
                    BindingOperations.SetBinding(this.MapControl, RadMap.InternalZoomLevelProperty, valueBinding);
                }

                if (this.ZoomPresetsPanel != null)
                {
                    this.ZoomPresetsPanel.Visibility = this.MapControl.ZoomBarPresetsVisibility;
                    var panel = this.ZoomPresetsPanel;
                    panel.Children.Clear();
                    panel.RowDefinitions.Clear();
                    var dd = this.MapControl.MaxZoomLevel - this.MapControl.MinZoomLevel;
                    var prevZoomLevel = this.MapControl.MaxZoomLevel;
                    bool first = true;
                    CommandDescription prevComand = null;
                    // Commands are sorted by zoom level, and the loop walks from the highest level
                    // down, so grid rows run top to bottom from MaxZoomLevel to MinZoomLevel. Each
                    // row's star height is its share of the zoom range times 100. For example,
                    // with a range of 1..20 (dd = 19) and the default presets 2, 6, 10, 14 and 18,
                    // the top spacer is (20 - 18) / 19 * 100 ≈ 10.5 star, and the row under the 18
                    // button is (18 - 14) / 19 * 100 ≈ 21.1 star.
                    var sortedCommands = Commands.OrderBy(cmd => (int)cmd.CommandParameter).ToArray();
                    for (int index = sortedCommands.Length - 1; index >= 0; index--)
                    {
                        var command = sortedCommands[index];
                        var currentZoom  = (int) command.CommandParameter;
                        // A command is placed only if it is allowed and its level lies inside the
                        // map's current zoom range. Others are skipped and take no row, and the
                        // next placed command spans the gap.
                        if (command.IsAllowed && currentZoom >= this.MapControl.MinZoomLevel && currentZoom <= this.MapControl.MaxZoomLevel)
                        {
                            // The spacer above the highest placed preset is added only once. Its
                            // height is 0 when that preset equals MaxZoomLevel, and the size
                            // handler later turns a zero first row into a pixel height.
                            if (first)
                            {
                                var proportion = (prevZoomLevel - currentZoom) / (double)dd;
                                var rd = new RowDefinition() {Height = new GridLength(proportion * 100, GridUnitType.Star)};
                                panel.RowDefinitions.Add(rd);
                                first = false;
                            }
                            prevZoomLevel = currentZoom;
                            prevComand = null;
                            // This finds the next lower command that will also be placed, so the
                            // row under this button reaches exactly down to that button's level.
                            for (int i = index - 1; i >= 0; i--)
                            {
                                var lowerZoomLevel = (int) sortedCommands[i].CommandParameter;
                                if (sortedCommands[i].IsAllowed && lowerZoomLevel >= this.MapControl.MinZoomLevel && lowerZoomLevel <= this.MapControl.MaxZoomLevel)
                                {
                                    currentZoom = lowerZoomLevel;
                                    prevComand = sortedCommands[i];
                                    break;
                                }
                            }
                            // For the lowest placed preset, the row reaches down to MinZoomLevel.
                            // For example, preset 2 with minimum 1 gives (2 - 1) / 19 * 100 ≈ 5.3
                            // star.
                            if (prevComand == null)
                            {
                                currentZoom = this.MapControl.MinZoomLevel;
                            }
                            var presenter = new ContentPresenter() { Content = command, ContentTemplate = command.DataTemplate };
                            
                            // Measuring with infinite space gives the button's natural height. The
                            // height kept in lastPresenterHeight is that of the last, lowest
                            // button, because the loop ends with it.
                            presenter.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                            lastPresenterHeight = presenter.DesiredSize.Height;
                            var proportion1 = (prevZoomLevel - currentZoom) / (double)dd;
                            var rd2 = new RowDefinition() { Height = new GridLength(proportion1 * 100, GridUnitType.Star) };
                            panel.RowDefinitions.Add(rd2);

                            // The button is aligned to the top of its row and moved up by half its
                            // own height, so its vertical center sits on the row's top edge, which
                            // is the slider position of its zoom level.
                            presenter.VerticalAlignment = VerticalAlignment.Top;
                            presenter.Margin = new Thickness(0, - presenter.DesiredSize.Height / 2, 0, 0);
                            Grid.SetRow(presenter, panel.RowDefinitions.Count - 1);
                            panel.Children.Add(presenter);
                            // After the lowest placed button nothing else can be placed, so the
                            // loop stops.
                            if (prevComand == null)
                            {
                                prevZoomLevel = currentZoom;
                                break;
                            }
                        }
                    }
                    // The handler unsubscribes itself after its first run on a panel that has more
                    // than one row. It is subscribed again on every rebuild, so the final rows are
                    // adjusted once per rebuild.
                    panel.SizeChanged += this.CoomandPanelSizeChanged;
                    // If the panel already has a size, no SizeChanged may follow the rebuild. The
                    // adjustment is therefore posted to the dispatcher so it runs after the new
                    // rows are in place.
                    if (panel.ActualHeight > 0)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() => CoomandPanelSizeChanged(panel, null)));
                    }
                    // The control's bindings are replaced with the current registered set, so
                    // removed commands stop executing and new ones start.
                    this.CommandBindings.Clear();
                    this.CommandBindings.AddRange(this.CommandBindingCollection);
                }
            }
        }

        /// <summary>
        /// This runs once the panel has a real height. The last row is resized so the lowest button
        /// keeps room in proportion to its pixel height: a 20 px button in a 200 px panel gives 20
        /// / 200 * 50 = 5 star. A zero-height first row becomes half a button height in pixels, so
        /// the top button, shifted up by that half, still lies inside the panel.
        /// </summary>
        private void CoomandPanelSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var panel = sender as Grid;
            if (panel != null)
            {
                // With one row or none, nothing was placed, and the handler stays subscribed.
                if (panel.RowDefinitions.Count > 1)
                {
                    panel.SizeChanged -= this.CoomandPanelSizeChanged;
                    var lastRow = panel.RowDefinitions[panel.RowDefinitions.Count - 1];
                    lastRow.Height = new GridLength(lastPresenterHeight / panel.ActualHeight * 50,
                                                           GridUnitType.Star);
                    var firstRow = panel.RowDefinitions[0];
                    if (firstRow.Height.Value == 0)
                    {
                        firstRow.Height = new GridLength(lastPresenterHeight  / 2, GridUnitType.Pixel);
                    }
                }
            }
        }

        /// <summary>
        /// Bindings are matched by their command instance, so each removed description drops only
        /// its own binding.
        /// </summary>
        private void RemoveCommands(IList commandDefs)
        {
            if (commandDefs != null)
            {
                foreach (CommandDescription desc in commandDefs)
                {
                    CommandBinding foundCommand = this.CommandBindingCollection.Cast<CommandBinding>()
                        .Where(cmd => cmd.Command == desc.Command).FirstOrDefault();

                    if (foundCommand != null)
                    {
                        this.CommandBindingCollection.Remove(foundCommand);
                    }
                }
            }
        }
   }

    #region Obsolete
    
    /// <summary>
    /// This class is obsolete. Use <see cref="RoutedUICommand"/> and the <see cref="MapZoomBar.Commands"/> property to define your one custom zoom buttons
    /// </summary>
    [Obsolete("MapZoomBarPresetsSettings class is obsolete. Use Command.Text property for the correspondent zoom level command in the RadMap.MapZoomBar.Commands collection.")]
    public class MapZoomBarPresetsSettings : INotifyPropertyChanged
    {
        private string worldLevel;
        private string stateLevel;
        private string regionLevel;
        private string cityLevel;
        private string hoodLevel;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the string that is going to be shown as the 
        /// button's text content for the world map detail level (<see cref="ZoomLevels.World"/>).
        /// </summary>
        public string WorldLevel
        {
            get
            {
                return this.worldLevel;
            }
            set
            {
                if (this.worldLevel != value)
                {
                    this.worldLevel = value;
                    this.OnPropertyChanged("WorldLevel");
                }
            }
        }

        /// <summary>
        /// Gets or sets the string that is going to be shown as the 
        /// button's text content for the state map detail level (<see cref="ZoomLevels.State"/>).
        /// </summary>
        public string StateLevel
        {
            get
            {
                return this.stateLevel;
            }
            set
            {
                if (this.stateLevel != value)
                {
                    this.stateLevel = value;
                    this.OnPropertyChanged("StateLevel");
                }
            }
        }

        /// <summary>
        /// Gets or sets the string that is going to be shown as the 
        /// button's text content for the region map detail level (<see cref="ZoomLevels.Region"/>).
        /// </summary>
        public string RegionLevel
        {
            get
            {
                return this.regionLevel;
            }
            set
            {
                if (this.regionLevel != value)
                {
                    this.regionLevel = value;
                    this.OnPropertyChanged("RegionLevel");
                }
            }
        }

        /// <summary>
        /// Gets or sets the string that is going to be shown as the 
        /// button's text content for the city map detail level (<see cref="ZoomLevels.City"/>).
        /// </summary>
        public string CityLevel
        {
            get
            {
                return this.cityLevel;
            }
            set
            {
                if (this.cityLevel != value)
                {
                    this.cityLevel = value;
                    this.OnPropertyChanged("CityLevel");
                }
            }
        }

        /// <summary>
        /// Gets or sets the string that is going to be shown as the 
        /// button's text content for the neighborhood map detail level (<see cref="ZoomLevels.Neighborhood"/>).
        /// </summary>
        public string NeighborhoodLevel
        {
            get
            {
                return this.hoodLevel;
            }
            set
            {
                if (this.hoodLevel != value)
                {
                    this.hoodLevel = value;
                    this.OnPropertyChanged("NeighborhoodLevel");
                }
            }
        }

        /// <summary>
        /// Gets the value of a specific preset button's text.
        /// </summary>
        public string this[string tag]
        {
            get
            {
                switch (tag)
                {
                    case "WorldLevel":
                        return this.WorldLevel;
                    case "StateLevel":
                        return this.StateLevel;
                    case "RegionLevel":
                        return this.RegionLevel;
                    case "CityLevel":
                        return this.CityLevel;
                    // Any tag that is not listed, including null, returns the neighborhood text.
                    default:
                        return this.NeighborhoodLevel;
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        internal void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="args">A <see cref="PropertyChangedEventArgs"/> object indicating 
        /// what property has changed and what its old and new values were.</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, args);
            }
        }
    }
    #endregion
}
