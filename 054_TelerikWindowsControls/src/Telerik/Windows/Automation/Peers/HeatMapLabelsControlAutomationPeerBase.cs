using Telerik.Windows.Controls;
using Telerik.Windows.Controls.HeatMap;
namespace Telerik.Windows.Automation.Peers
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Automation.Peers;

    /// <summary>
    /// Defines HeatMapLabelsControlBase's implementation of the UI Automation peer.
    /// </summary>
    public abstract class HeatMapLabelsControlAutomationPeerBase : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the HeatMapLabelsControlAutomationPeerBase class.
        /// </summary>
        /// <param name="owner">HeatMapLabelsControlBase instance that is associated with this peer and that it serves adapts.</param>
        protected HeatMapLabelsControlAutomationPeerBase(Telerik.Windows.Controls.Sparklines.FastItemsControlBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <returns>The name of the class.</returns>
        protected override string GetClassNameCore()
        {
            // Uses the runtime type name, so the row and column label controls report their own
            // names.
            return this.Owner.GetType().Name;
        }

        /// <summary>
        /// Gets the type of the automation control.
        /// </summary>
        /// <returns>Value that indicates the name of the control type that this peer applies to.</returns>
        protected override System.Windows.Automation.Peers.AutomationControlType GetAutomationControlTypeCore()
        {
            // Exposed as a header that holds the individual label peers as its children.
            return System.Windows.Automation.Peers.AutomationControlType.Header;
        }

        /// <summary>
        /// Gets a collection of peers that represent the children of this Telerik.Windows.Automation.Peers.HeatMapLabelsControlAutomationPeer.
        /// </summary>
        /// <returns>A collection of child of automation peers of this Telerik.Windows.Automation.Peers.HeatMapLabelsControlAutomationPeer</returns>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            var peers = new List<AutomationPeer>();

            // Finds the HeatMapLabel elements inside the owning control.
            var labels = this.Owner.GetChildren<Telerik.Windows.Controls.HeatMap.HeatMapLabel>();

            foreach (var labelControl in labels)
            {
                // An existing peer is reused; a new one is created only when the label has none
                // yet.
                var peer = UIElementAutomationPeer.FromElement(labelControl);

                if (peer == null)
                {
                    peer = UIElementAutomationPeer.CreatePeerForElement(labelControl);
                }

                // Peers are added in the order the labels are found.
                peers.Add(peer);
            }

            return peers;
        }
    }
}
