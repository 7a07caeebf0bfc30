namespace Telerik.Windows.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using Telerik.Windows.Automation.Peers;

    /// <summary>
    /// Represents a vertical data axis control that is used for the visualization of data for vertical stacked databar (gauge) control.
    /// </summary>
    [TelerikToolboxCategory("Visualization")]
    public sealed class RadVerticalDataAxis : RadDataAxisBase
    {
        /// <summary>
        /// Initializes the static members of the <see cref="RadVerticalDataAxis"/> class.
        /// </summary>
        static RadVerticalDataAxis()
        {
            // Ties the default template lookup to this type so that the theme supplies the
            // vertical look.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadVerticalDataAxis), new FrameworkPropertyMetadata(typeof(RadVerticalDataAxis)));
        }

        /// <summary>
        /// Gets the actual (rendered) length of the axis.
        /// </summary>
        /// <value>The length of the axis.</value>
        internal override double ActualLength
        {
            get
            {
                // The axis runs vertically, so its rendered length is its height rather than its
                // width. The base type lays out its ticks along this length.
                return this.ActualHeight;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Sets the style key that the theming StyleManager uses, after base initialization.
            StyleManager.SetDefaultStyleKey(this, typeof(RadVerticalDataAxis));
        }

        /// <summary>
        /// When overridden in a derived class, returns class-specific instances of <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> subclasses to support UI Automation infrastructure for that type.
        /// </summary>
        /// <returns>The class-specific subclass that is appropriate for the control.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new RadVerticalDataAxisAutomationPeer(this);
        }
    }
}
