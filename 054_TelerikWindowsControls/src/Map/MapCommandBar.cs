/*
 * Builds a map command bar: when the map initializes, it fills a stack panel with one
 * ContentPresenter for each allowed command of the map's current provider, picks a template for
 * each one, and replaces its own command bindings with the provider's bindings. It records the
 * provider it was built for, so RefreshButtons rebuilds only after the provider changes. A
 * drop-down button's popup is shifted into position as it opens. It is closed shortly after the
 * mouse leaves both the button and the popup, using a flag shared by four mouse handlers and a
 * timer that re-checks that flag. Left mouse button events are marked handled, so they stop at the
 * bar.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Map;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Encapsulates commands for switching between different map sources.
    /// </summary>
    [TemplatePart(Name = MapStyleRoadPartName, Type = typeof(RadioButton))]
    [TemplatePart(Name = MapStyleAerialPartName, Type = typeof(RadioButton))]
    [TemplatePart(Name = MapStyleBirdseyePartName, Type = typeof(RadioButton))]
    [TemplatePart(Name = IsLabelVisiblePartName, Type = typeof(RadToggleButton))]
    [TemplatePart(Name = MapCommandDropDownPartName, Type = typeof(RadDropDownButton))]
    [TemplatePart(Name = MapCommandDropDownPopupWrapperPartName, Type = typeof(Grid))]
    [TemplatePart(Name = MapCommandPanelName, Type = typeof(StackPanel))]
    public class MapCommandBar : MapBaseControl
    {
        /// <summary>
        /// Template part names; the template must use these exact names, or the lookups below
        /// return null and the matching step is skipped.
        /// </summary>
        private const string MapCommandPanelName = "PART_CommandPanel";
        
        private const string MapStyleRoadPartName = "PART_MapStyle_Road";
        private const string MapStyleAerialPartName = "PART_MapStyle_Aerial";
        private const string MapStyleBirdseyePartName = "PART_MapStyle_Birdseye";
        private const string IsLabelVisiblePartName = "PART_IsLabelVisible";
        private const string MapCommandDropDownPartName = "PART_MapCommandDropDown";
        private const string MapCommandDropDownPopupWrapperPartName = "PART_DropDownPopupWrapper";
        
        /// <summary>
        /// Extra width, in pixels, added to the drop-down button's width when the popup offset is
        /// calculated.
        /// </summary>
        private const double DefaultMapCommandBarOffset = 3;
        /// <summary>
        /// Grace period in milliseconds between the mouse leaving the button or popup and the close
        /// check, which gives the pointer time to cross from one to the other.
        /// </summary>
        private const int DefaultCloseActionTimerInterval = 100;
        
        /// <summary>
        /// Template for ChangeSourceCommand buttons, and the fallback for any command without its
        /// own template whose name is not ChangeModeCommand.
        /// </summary>
        public static readonly DependencyProperty MapSourceButtonTemplateProperty = DependencyProperty.Register(
            "MapSourceButtonTemplate",
            typeof(DataTemplate),
            typeof(MapCommandBar),
            new PropertyMetadata());

        /// <summary>
        /// Template for buttons whose routed command is named ChangeModeCommand and that do not
        /// supply their own template.
        /// </summary>
        public static readonly DependencyProperty MapSwitchModeButtonTemplateProperty = DependencyProperty.Register(
            "MapSwitchModeButtonTemplate",
            typeof(DataTemplate),
            typeof(MapCommandBar),
            new PropertyMetadata());

        /// <summary>
        /// True while the pointer is over the drop-down button or its popup wrapper; the timer tick
        /// reads it to decide whether to close.
        /// </summary>
        private bool isMouseOverCommandBarComponent;
        /// <summary>
        /// Created lazily through CloseActionTimer, so only one timer and one Tick subscription
        /// exist for each bar.
        /// </summary>
        private DispatcherTimer closeActionTimer;

        /// <summary>
        /// Provider the buttons were last built for, compared by reference in RefreshButtons.
        /// </summary>
        private MapProviderBase currentProvider;

        static MapCommandBar()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MapCommandBar), new FrameworkPropertyMetadata(typeof(MapCommandBar)));
        }

        /// <summary>
        /// Gets or sets allowed commands.
        /// </summary>
        /// <value>Allowed commands.</value>
        [Obsolete("The AllowedCommands is obsolete. Use Commands property of the corresponding map provider and IsAllowed property of the desired command to control command availability.")]
        public string AllowedCommands
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the default change source button template.
        /// </summary>
        /// <value>The default change source button template.</value>
        public DataTemplate DefaultChangeSourceButtonTemplate
        {
            get
            {
                return this.MapSourceButtonTemplate;
            }
        }

        /// <summary>
        /// Gets the default change mode button template.
        /// </summary>
        /// <value>The default change mode button template.</value>
        public DataTemplate DefaultChangeModeButtonTemplate
        {
            get
            {
                return this.MapSwitchModeButtonTemplate;
            }
        }

        /// <summary>
        /// Gets or sets map source button template.
        /// </summary>
        /// <value>Map source button template.</value>
        public DataTemplate MapSourceButtonTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(MapSourceButtonTemplateProperty);
            }
            set
            {
                this.SetValue(MapSourceButtonTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets map switch mode button template.
        /// </summary>
        /// <value>The map switch mode button template.</value>
        public DataTemplate MapSwitchModeButtonTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(MapSwitchModeButtonTemplateProperty);
            }
            set
            {
                this.SetValue(MapSwitchModeButtonTemplateProperty, value);
            }
        }

        /// <summary>
        /// Looked up on every access, so these return null before the template is applied or when
        /// the part is missing or of another type; each caller checks for that.
        /// </summary>
        private StackPanel MapCommandPanel
        {
            get
            {
                return this.GetTemplateChild(MapCommandPanelName) as StackPanel;
            }
        }

        private RadDropDownButton MapCommandDropDown
        {
            get
            {
                return this.GetTemplateChild(MapCommandDropDownPartName) as RadDropDownButton;
            }
        }

        private Grid MapCommandDropDownPopupWrapper
        {
            get
            {
                return this.GetTemplateChild(MapCommandDropDownPopupWrapperPartName) as Grid;
            }
        }

        /// <summary>
        /// The null check means the Tick handler and interval are set only once, on first use.
        /// </summary>
        private DispatcherTimer CloseActionTimer
        {
            get
            {
                if (this.closeActionTimer == null)
                {
                    this.closeActionTimer = new DispatcherTimer();
                    this.closeActionTimer.Tick += this.CloseActionTimerTick;
                    this.closeActionTimer.Interval = TimeSpan.FromMilliseconds(DefaultCloseActionTimerInterval);
                }

                return this.closeActionTimer;
            }
        }

        /// <summary>
        /// Refreshes this MapCommandBar.
        /// </summary>
        public void Refresh()
        {
            // Passes the same map as both old and new; OnMapInitialize here ignores the old map,
            // so this just rebuilds the buttons and re-hooks the drop-down.
            this.OnMapInitialize(this.MapControl, this.MapControl);
        }

        /// <summary> 
        /// Toggles the visibility of the MapCommandBar control.
        /// </summary>
        public void ToggleVisibility()
        {
            // Hiding always works, but showing again happens only if the map's
            // CommandBarVisibility is Visible, so a bar the map has switched off stays collapsed.
            if (this.Visibility == Visibility.Visible)
            {
                this.Visibility = Visibility.Collapsed;
            }
            else if (this.MapControl.CommandBarVisibility == Visibility.Visible)
            {
                this.Visibility = Visibility.Visible;
            }
        }

        internal void RefreshButtons()
        {
            // Skips the rebuild when the provider instance is unchanged, e.g. the same provider
            // seen twice causes no clearing or re-creation of buttons.
            if (this.MapControl.Provider != this.currentProvider)
            {
                this.Refresh();
            }
        }

        /// <summary> 
        /// This function is called whenever the MapControl property is Initialized.
        /// (Please access map control elements inside this function.)  
        /// </summary>
        /// <param name="oldMapControl">The old map control.</param>
        /// <param name="newMapControl">The new map control.</param>
        protected override void OnMapInitialize(RadMap oldMapControl, RadMap newMapControl)
        {   
            // Buttons are rebuilt before the provider is recorded; if the map has no provider yet,
            // nothing is built but null is stored, so a later provider makes RefreshButtons
            // rebuild.
            this.SetupMapStyleCommands();
            this.MapCommandDropDownInitialize();
            if (newMapControl != null)
            {
                this.currentProvider = newMapControl.Provider;
            }
        }

        #region Overrides

        /// <summary>
        /// Raised when the <see cref="P:Telerik.Windows.Controls.Map.MapBaseControl.Element" /> is initialized.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs" /> that contains the event data.</param>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(MapCommandBar));
        }

        /// <summary>
        /// Called when before the <see cref="MouseLeftButtonDown" /> routed event occurs.
        /// </summary>
        /// <param name="e">The data for the event.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Marking the press and release handled stops them from bubbling to ancestor elements.
            e.Handled = true;
        }

        /// <summary>
        /// Called before the <see cref="MouseLeftButtonUp" /> event occurs.
        /// </summary>
        /// <param name="e">The data for the event.</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            e.Handled = true;
        }

        #endregion

        #region DropDown button handlers

        private void MapCommandDropDownInitialize()
        {
            #region Registration for the drop-down button events
            // Removing each handler before adding it keeps exactly one subscription, even though
            // this runs on every Refresh.
            if (this.MapCommandDropDown != null)
            {
                this.MapCommandDropDown.DropDownOpening -= this.MapCommandDropDownOpening;
                this.MapCommandDropDown.DropDownOpening += this.MapCommandDropDownOpening;
                this.MapCommandDropDown.MouseEnter -= this.DropDownButtonMouseEnter;
                this.MapCommandDropDown.MouseEnter += this.DropDownButtonMouseEnter;
                this.MapCommandDropDown.MouseLeave -= this.DropDownButtonMouseLeave;
                this.MapCommandDropDown.MouseLeave += this.DropDownButtonMouseLeave;
            }

            // The popup wrapper gets the same enter/leave tracking as the button, so moving
            // between the two keeps the drop-down open.
            if (this.MapCommandDropDownPopupWrapper != null)
            {
                this.MapCommandDropDownPopupWrapper.MouseEnter -= this.DropDownPopupMouseEnter;
                this.MapCommandDropDownPopupWrapper.MouseEnter += this.DropDownPopupMouseEnter;
                this.MapCommandDropDownPopupWrapper.MouseLeave -= this.DropDownPopupMouseLeave;
                this.MapCommandDropDownPopupWrapper.MouseLeave += this.DropDownPopupMouseLeave;
            }
            #endregion
        }

        private void DropDownButtonMouseEnter(object sender, MouseEventArgs e)
        {
            this.isMouseOverCommandBarComponent = true;
        }

        /// <summary>
        /// Leaving starts the timer; if the pointer enters the popup within 100 ms, the flag is
        /// true again by the tick and the drop-down stays open.
        /// </summary>
        private void DropDownButtonMouseLeave(object sender, MouseEventArgs e)
        {
            this.isMouseOverCommandBarComponent = false;
            this.CloseActionTimer.Start();
        }

        private void DropDownPopupMouseEnter(object sender, MouseEventArgs e)
        {
            this.isMouseOverCommandBarComponent = true;
        }

        private void DropDownPopupMouseLeave(object sender, MouseEventArgs e)
        {
            this.isMouseOverCommandBarComponent = false;
            this.CloseActionTimer.Start();
        }

        /// <summary>
        /// Stopping the timer makes each leave produce a single check, not a repeating one.
        /// </summary>
        private void CloseActionTimerTick(object sender, EventArgs e)
        {
            (sender as DispatcherTimer).Stop();
            if (!this.isMouseOverCommandBarComponent)
            {
                this.MapCommandDropDown.IsOpen = false;
            }
        }

        /// <summary>
        /// Runs each time the drop-down opens, so the offset follows the popup content's current
        /// width.
        /// </summary>
        private void MapCommandDropDownOpening(object sender, RoutedEventArgs e)
        {
            RadDropDownButton sendingButton = sender as RadDropDownButton;

            double calculatedMapCommandBarHorizontalOffset = this.CalculateDropDownPopupHorizontalOffset();
            // The offset is applied only when menus drop left-aligned; with right-aligned menus
            // the popup keeps its existing HorizontalOffset.
            if (!SystemParameters.MenuDropAlignment)
            {
                sendingButton.DropDownPopup.HorizontalOffset = calculatedMapCommandBarHorizontalOffset;
            }

            HACKS.ForceTransparentPopupBackgroundOnDropDownButton(sendingButton);
            // Asks the command system to re-evaluate CanExecute, so commands shown in the freshly
            // opened popup show their current enabled state.
            CommandManager.InvalidateRequerySuggested();
        }

        private double CalculateDropDownPopupHorizontalOffset()
        {
            double calculatedHorizontalOffset = 0;
            
            if (this.MapCommandDropDown != null && this.MapCommandDropDownPopupWrapper != null)
            {
                // Measuring with unlimited space gives the wrapper's natural width even before the
                // popup has been laid out.
                this.MapCommandDropDownPopupWrapper.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                // Example: a 200 px wrapper and a 40 px button give -(200 - (40 + 3)) = -157,
                // shifting the popup 157 px left so its right edge sits 3 px past the button's
                // width from its origin; a wrapper narrower than button plus 3 gives a positive
                // shift.
                calculatedHorizontalOffset = -(this.MapCommandDropDownPopupWrapper.DesiredSize.Width - (this.MapCommandDropDown.ActualWidth + DefaultMapCommandBarOffset));
            }

            return calculatedHorizontalOffset;
        }
        #endregion

        private void SetupMapStyleCommands()
        {
            // All three are required; if any is missing, the existing buttons and bindings are
            // left untouched.
            if (this.MapControl != null && this.MapControl.Provider != null && this.MapCommandPanel != null)
            {   
                StackPanel commandPanel = this.MapCommandPanel;
                // Clearing first keeps repeated initialization from duplicating buttons.
                commandPanel.Children.Clear();
                foreach (CommandDescription commandDescription in this.MapControl.Provider.Commands)
                {
                    if (commandDescription.IsAllowed)
                    {   
                        DataTemplate targetTemplate = commandDescription.DataTemplate;
                        // A command's own DataTemplate wins; otherwise the routed command's name
                        // chooses, and non-routed commands use the source template.
                        if (targetTemplate == null)
                        {
                            RoutedUICommand routedUICommand = commandDescription.Command as RoutedUICommand;
                            if (routedUICommand != null)
                            {
                                switch (routedUICommand.Name)
                                {
                                    case "ChangeSourceCommand":
                                        targetTemplate = this.MapSourceButtonTemplate;
                                        break;
                                    case "ChangeModeCommand":
                                        targetTemplate = this.MapSwitchModeButtonTemplate;
                                        break;
                                    default:
                                        targetTemplate = this.MapSourceButtonTemplate;
                                        break;
                                }
                            }
                            else
                            {
                                targetTemplate = this.MapSourceButtonTemplate;
                            }
                        }
                        // The CommandDescription itself is the content, so the chosen template
                        // binds directly to its members.
                        ContentPresenter contentPresenter = new ContentPresenter { Content = commandDescription, ContentTemplate = targetTemplate };
                        commandPanel.Children.Add(contentPresenter);
                    }
                }

                // Bindings are replaced, not merged, so the bar handles exactly the current
                // provider's commands and none left over from a previous provider.
                this.CommandBindings.Clear();
                this.CommandBindings.AddRange(this.MapControl.Provider.CommandBindingCollection);
            }
        }
    }
}
