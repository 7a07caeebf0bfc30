using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Defines a <see cref="GridViewVirtualizingPanel"/> AutomationPeer.
    /// </summary>
    public class GridViewVirtualizingPanelAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// The panel is kept typed because Items reads the panel's ItemsControl.
        /// </summary>
        readonly GridViewVirtualizingPanel ownerPanel;

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewVirtualizingPanelAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public GridViewVirtualizingPanelAutomationPeer(GridViewVirtualizingPanel owner)
            : base(owner)
        {
            this.ownerPanel = owner;
        }

        internal IList Items
        {
            get
            {
                // Exposes the live Items of the panel's ItemsControl; this throws if the panel has
                // no ItemsControl.
                return this.ownerPanel.ItemsControl.Items;
            }
        }

        /// <summary>
        /// Gets the control type for the element that is associated with the UI Automation peer.
        /// </summary>
        /// <returns>Custom</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <returns>The name of the class.</returns>
        protected override string GetClassNameCore()
        {
            // Returns an empty class name when the owner is null.
            if (this.Owner != null)
            {
                return this.Owner.GetType().Name;
            }

            return string.Empty;
        }

        /// <summary>
        /// Not a content element, so content-only views skip straight from the grid to its rows.
        /// </summary>
        protected override bool IsContentElementCore()
        {
            return false;
        }
    }
}
