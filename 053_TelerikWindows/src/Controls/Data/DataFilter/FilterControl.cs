namespace Telerik.Windows.Controls.Data.DataFilter
{
    using System;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using Telerik.Windows.Automation.Peers;

    /// <summary>
    /// Represents a UI control that allows user to construct a DataFiltering criteria.
    /// </summary>
    public class FilterControl : Control
    {
        private string cachedAutomationId;

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterControl"/> class.
        /// </summary>
        public FilterControl()
            : base()
        {
        }

        static FilterControl()
        {
            // Points the default style lookup at this type so its theme template is applied
            // instead of the base Control's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FilterControl), new FrameworkPropertyMetadata(typeof(FilterControl)));
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Controls.Control.Initialized" /> event. This method is invoked whenever <see cref="P:System.Windows.Controls.Control.IsInitialized" /> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs" /> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Set after base initialisation so the style manager resolves the themed style for
            // this type.
            StyleManager.SetDefaultStyleKey(this, typeof(FilterControl));
        }

        internal String CachedAutomationId
        {
            get
            {
                return this.cachedAutomationId;
            }

            set
            {
                this.cachedAutomationId = value;
            }
        }

        /// <summary>
        /// Creates an <see cref="T:System.Windows.Automation.Peers.AutomationPeer" /> for use by the automation infrastructure.
        /// </summary>
        /// <returns>The <see cref="T:System.Windows.Automation.Peers.AutomationPeer" /> for the automation infrastructure.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The automation id is captured when the peer is created, so a later change to it is
            // not reflected in CachedAutomationId.
            this.CachedAutomationId = System.Windows.Automation.AutomationProperties.GetAutomationId(this);
            return new FilterControlAutomationPeer(this);
        }
    }
}
