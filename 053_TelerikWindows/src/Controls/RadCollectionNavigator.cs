using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using Telerik.Windows.Automation.Peers;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a control for moving the current item of a collection and for adding, editing and deleting items.
    /// </summary>
    [TelerikToolboxCategory("Data")]
    public partial class RadCollectionNavigator : CollectionNavigatorBase, IThemable
    {
        private string cachedAutomationId;

        /// <summary>
        /// Runs once per type, before any instance exists, so the command bindings and the default
        /// style key are in place for the first navigator created.
        /// </summary>
        static RadCollectionNavigator()
        {
            // Class command bindings apply to every RadCollectionNavigator, so commands routed
            // from template buttons reach the static handlers without any per-instance wiring.
            RegisterCommands();

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadCollectionNavigator), new FrameworkPropertyMetadata(typeof(RadCollectionNavigator)));
        }

        public RadCollectionNavigator()
        {
            TelerikLicense.Verify(this);
        }

        /// <summary>
        /// Sets the StyleManager default style key only after base initialization, when style
        /// properties set in markup have already been applied.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            StyleManager.SetDefaultStyleKey(this, typeof(RadCollectionNavigator));
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application 
        /// code or internal processes (such as a rebuilding layout pass) call 
        /// <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. 
        /// In simplest terms, this means the method is called just before a UI element 
        /// displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Template parts exist only after the base call, so the read-only properties and the
            // button styles are refreshed here and not earlier.
            UpdateReadOnlyProperties();
            SetButtonsStyle();
        }

        internal string CachedAutomationId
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
        /// Creates AutomationPeer (<see cref="System.Windows.Automation.Peers.AutomationPeer"/>)
        /// for <see cref="Telerik.Windows.Controls.RadCollectionNavigator"/> control.
        /// </summary>
        /// <returns>The automation peer for <see cref="Telerik.Windows.Controls.RadCollectionNavigator"/> control.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The automation id is read when the peer is created and kept on the control, so later
            // lookups do not have to reach back into the attached property.
            this.CachedAutomationId = AutomationProperties.GetAutomationId(this);
            return new RadCollectionNavigatorAutomationPeer(this);
        }
    }
}
