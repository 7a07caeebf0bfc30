/*
 * Implements a pan control for the map: when the map initializes, it hooks the four arrow buttons
 * and the center button found in the template. Each arrow moves the map center through
 * MoveCenterByKey with the matching arrow key. The center button raises a bubbling
 * CenterButtonClick routed event with this control as source. ToggleVisibility collapses or shows
 * each arrow and halves or doubles the center button's opacity.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Map;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Implements the pan navigation control
    /// </summary>
    [TemplatePart(Name = ArrowUpPartName, Type = typeof(RadButton))]
    [TemplatePart(Name = ArrowDownPartName, Type = typeof(RadButton))]
    [TemplatePart(Name = ArrowLeftPartName, Type = typeof(RadButton))]
    [TemplatePart(Name = CenterButtonPartName, Type = typeof(RadButton))]
    [TemplatePart(Name = ArrowRightPartName, Type = typeof(RadButton))]
    public class MapNavigation : MapBaseControl
    {
        private const string ArrowRightPartName = "PART_ArrowRight";
        private const string ArrowDownPartName = "PART_ArrowDown";
        private const string ArrowLeftPartName = "PART_ArrowLeft";
        private const string ArrowUpPartName = "PART_ArrowUp";
        private const string CenterButtonPartName = "PART_CenterButton";

        /// <summary>
        /// Identifies the CenterButtonClick routed event.
        /// </summary>
        public static readonly RoutedEvent CenterButtonClickEvent = EventManager.RegisterRoutedEvent("CenterButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MapNavigation));

        static MapNavigation()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MapNavigation), new FrameworkPropertyMetadata(typeof(MapNavigation)));
        }
        /// <summary>
        /// Occurs when the CenterButton is clicked. 
        /// </summary>
        public event RoutedEventHandler CenterButtonClick
        {
            // Stored in the routed event system, so handlers added here receive the event raised
            // in CenterButtonClicked.
            add { this.AddHandler(CenterButtonClickEvent, value); }
            remove { this.RemoveHandler(CenterButtonClickEvent, value); }
        }
        /// <summary>
        /// Looked up on each access; each returns null when the part is absent or not a Button, and
        /// callers skip null buttons.
        /// </summary>
        private Button ArrowUpButton
        {
            get { return this.GetTemplateChild(ArrowUpPartName) as Button; }
        }

        private Button ArrowDownButton
        {
            get { return this.GetTemplateChild(ArrowDownPartName) as Button; }
        }

        private Button ArrowLeftButton
        {
            get { return this.GetTemplateChild(ArrowLeftPartName) as Button; }
        }

        private Button ArrowRightButton
        {
            get { return this.GetTemplateChild(ArrowRightPartName) as Button; }
        }

        private Button CenterButton
        {
            get{return this.GetTemplateChild(CenterButtonPartName) as Button;}
        }

        /// <summary>
        /// Toggles the visibility
        /// </summary>
        public void ToggleVisibility()
        {
            // Each arrow flips its own current state, so an arrow whose visibility was changed
            // elsewhere stays out of step with the others after toggling.
            this.ToggleCenterButtonOpacity();
            ToggleButtonVisibility(this.ArrowLeftButton);
            ToggleButtonVisibility(this.ArrowUpButton);
            ToggleButtonVisibility(this.ArrowRightButton);
            ToggleButtonVisibility(this.ArrowDownButton);
        }

        /// <summary> 
        /// This function is called whenever the MapControl property is Initialized.
        /// (Please access map control elements inside this function.)  
        /// </summary>
        /// <param name="oldMapControl">The old map control.</param>
        /// <param name="newMapControl">The new map control.</param>
        protected override void OnMapInitialize(RadMap oldMapControl, RadMap newMapControl)
        {
            this.ArrowInitialize();
            this.CenterButtonInitialize();
        }

        private static void ToggleButtonVisibility(Button button)
        {
            // A missing template part is ignored.
            if (button == null)
            {
                return;
            }

            if (button.Visibility == Visibility.Visible)
            {
                button.Visibility = Visibility.Collapsed;
            }
            else
            {
                button.Visibility = Visibility.Visible;
            }
        }

        private void CenterButtonInitialize()
        {
            if (this.CenterButton != null)
            {
                // Remove-then-add leaves a single Click handler even when the map initializes more
                // than once.
                this.CenterButton.Click -= this.CenterButtonClicked;
                this.CenterButton.Click += this.CenterButtonClicked;

                RadMap.EnableClickOnTouch(this.CenterButton);
            }
        }

        private void CenterButtonClicked(object sender, RoutedEventArgs e)
        {
            // Raised on this control, so the event bubbles from the navigation control, not from
            // the inner button.
            this.RaiseEvent(new RadRoutedEventArgs(CenterButtonClickEvent, this));
        }

        private void ToggleCenterButtonOpacity()
        {
            if (this.CenterButton == null) return;
            // Halving above 0.5 and doubling otherwise makes the opacity alternate, e.g. 1 becomes
            // 0.5 and then 1 again; rounding to one decimal keeps repeated toggles from drifting.
            if (this.CenterButton.Opacity > 0.5)
                this.CenterButton.Opacity = Math.Round((this.CenterButton.Opacity / 2), 1);
            else
                this.CenterButton.Opacity = Math.Round((this.CenterButton.Opacity * 2), 1);
        }

        /// <summary>
        /// Each arrow is hooked independently with remove-then-add, so missing arrows are skipped
        /// and repeated initialization adds no duplicate handlers.
        /// </summary>
        private void ArrowInitialize()
        {
            if (this.ArrowUpButton != null)
            {
                this.ArrowUpButton.Click -= this.ArrowUpClick;
                this.ArrowUpButton.Click += this.ArrowUpClick;
                RadMap.EnableClickOnTouch(this.ArrowUpButton);
            }

            if (this.ArrowDownButton != null)
            {
                this.ArrowDownButton.Click -= this.ArrowDownClick;
                this.ArrowDownButton.Click += this.ArrowDownClick;
                RadMap.EnableClickOnTouch(this.ArrowDownButton);
            }

            if (this.ArrowLeftButton != null)
            {
                this.ArrowLeftButton.Click -= this.ArrowLeftClick;
                this.ArrowLeftButton.Click += this.ArrowLeftClick;
                RadMap.EnableClickOnTouch(this.ArrowLeftButton);
            }

            if (this.ArrowRightButton != null)
            {
                this.ArrowRightButton.Click -= this.ArrowRightClick;
                this.ArrowRightButton.Click += this.ArrowRightClick;
                RadMap.EnableClickOnTouch(this.ArrowRightButton);
            }
        }

        private void ArrowUpClick(object sender, RoutedEventArgs e)
        {
            // Pans the map as the Up arrow key does; the other three arrows mirror this with their
            // own key.
            this.MapControl.MoveCenterByKey(Key.Up);
        }

        private void ArrowDownClick(object sender, RoutedEventArgs e)
        {
            this.MapControl.MoveCenterByKey(Key.Down);
        }

        private void ArrowLeftClick(object sender, RoutedEventArgs e)
        {
            this.MapControl.MoveCenterByKey(Key.Left);
        }

        private void ArrowRightClick(object sender, RoutedEventArgs e)
        {
            this.MapControl.MoveCenterByKey(Key.Right);
        }
    }
}
