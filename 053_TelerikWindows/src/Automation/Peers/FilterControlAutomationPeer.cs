using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data.DataFilter;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// FilterControlAutomationPeer class defines UI Automation
    /// provider methods for use by accessibility applications.
    /// FilterControlAutomationPeer represents each individual
    /// <see cref="Telerik.Windows.Controls.Data.DataFilter.FilterControl"/>.
    /// </summary>
    public class FilterControlAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="Telerik.Windows.Automation.Peers.FilterControlAutomationPeer"/>
        /// class.
        /// </summary>
        /// <param name="owner">The owner of the AutomationPeer.</param>
        public FilterControlAutomationPeer(FilterControl owner)
            : base(owner)
        {
        }

        private FilterControl OwningFilterControl
        {
            get
            {
                return this.Owner as FilterControl;
            }
        }

        /// <summary>
        /// Gets the AutomationControlType for the element 
        /// associated with the FilterControlAutomationPeer.
        /// </summary>
        /// <returns>FilterControl Automation Type.</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Gets the name of the FilterControl (class name).
        /// </summary>
        /// <returns>
        /// String that contains "FilterControl".
        /// </returns>
        protected override string GetClassNameCore()
        {
            return typeof(FilterControl).Name;
        }

        /// <summary>
        /// Gets the text label of the <see cref="System.Windows.UIElement"/>
        /// associated with this automation peer.
        /// </summary>
        /// <returns>
        /// The text label of the element that is associated with this 
        /// automation peer.
        /// </returns>
        protected override string GetNameCore()
        {
            // With no owner the name is empty. Without a Name, the automation id is returned
            // instead, so screen readers still get a usable label.
            if (this.OwningFilterControl != null)
            {
                string name = this.OwningFilterControl.Name;
                if (!string.IsNullOrEmpty(name))
                {
                    return name;
                }
                else
                {
                    return this.GetAutomationIdCore();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the Automation ID of the FilterControl
        /// associated with the FilterControlAutomationPeer.
        /// </summary>
        /// <returns>
        /// FilterControl formatted Automation ID.
        /// </returns>
        protected override string GetAutomationIdCore()
        {
            // An id cached on the control takes priority over the generated form.
            if (this.OwningFilterControl != null && !string.IsNullOrEmpty(this.OwningFilterControl.CachedAutomationId))
            {
                return this.OwningFilterControl.CachedAutomationId;
            }

            if (this.OwningFilterControl != null)
            {
                // Only a FilterViewModel data context gives a distinct id. Any other context falls
                // back to the bare "FilterControl", which is the same for every such row.
                FilterViewModel baseParent = this.OwningFilterControl.DataContext as FilterViewModel;
                if (baseParent != null)
                {
                    // Example: if GetAutomationID() returns "3", the id is "FilterControl_3".
                    return string.Format("FilterControl_{0}", baseParent.GetAutomationID());
                }
                else
                {
                    return "FilterControl";
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the help text (in this case the name of the
        /// control) for the FilterControl associated with this automation peer.
        /// </summary>
        /// <returns>
        /// The FilterControl help text,
        /// also known as the <see cref="System.Windows.Controls.ToolTip"/> text.
        /// </returns>
        protected override string GetHelpTextCore()
        {
            return typeof(FilterControl).Name;
        }

        /// <summary>
        /// Gets a string that communicates the visual status of the
        /// <see cref="System.Windows.UIElement"/> that is associated with 
        /// the <see cref="System.Windows.Automation.Peers.AutomationPeer"/>.
        /// </summary>
        /// <returns>
        /// FilterControl visual status
        /// , also known as the <see cref="System.Windows.Automation.AutomationProperties.ItemStatusProperty"/> 
        /// text.
        /// </returns>
        protected override string GetItemStatusCore()
        {
            if (this.OwningFilterControl != null)
            {
                // Only the base status is appended here. The builder keeps the layout of the other
                // peers, which put fields before it.
                StringBuilder statusBuilder = new StringBuilder();
                statusBuilder.Append(OwningFilterControl.GetBaseControlItemStatus());

                return statusBuilder.ToString();
            }

            return string.Empty;
        }
    }
}
