using System;
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.BulletGraph;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Exposes <see cref="QualitativeRangeContainer"/> type information to UI Automation. 
    /// </summary>
    public class QualitativeRangeContainerAutomationPeer : global::System.Windows.Automation.Peers.FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QualitativeRangeContainerAutomationPeer" /> class. 
        /// </summary>
        /// <param name="owner">The element associated with this automation peer.</param>
        public QualitativeRangeContainerAutomationPeer(QualitativeRangeContainer owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <returns>The name of the class. </returns>
        protected override string GetClassNameCore()
        {
            // The class name is fixed, so subclasses of the container report this name unless they
            // supply their own peer.
            return "QualitativeRangeContainer";
        }

        /// <summary>
        /// Gets the localized description of the control.
        /// </summary>
        /// <returns>The localized description.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            return "qualitative ranges";
        }

        /// <summary>
        /// Gets the automation peer control type.
        /// </summary>
        /// <returns>The automation peer control type.</returns>
        protected override global::System.Windows.Automation.Peers.AutomationControlType GetAutomationControlTypeCore()
        {
            return global::System.Windows.Automation.Peers.AutomationControlType.Custom;
        }

        /// <summary>
        /// Gets a collection of <see cref="AutomationPeer"/>containing the children for the owner control.
        /// </summary>
        /// <returns>A collection of <see cref="AutomationPeer"/>.</returns>
        protected override System.Collections.Generic.List<AutomationPeer> GetChildrenCore()
        {
            var list = new System.Collections.Generic.List<AutomationPeer>();
            // Only QualitativeRange descendants become automation children; any other element in
            // the container is left out of the tree.
            System.Collections.Generic.IEnumerable<QualitativeRange> children = this.Owner.GetChildren<QualitativeRange>();

            AutomationPeer automationPeer;
            foreach (QualitativeRange automationChild in children)
            {
                // An existing peer is reused so a range keeps the same peer across calls; a new
                // one is made only when none exists yet.
                automationPeer = global::System.Windows.Automation.Peers.UIElementAutomationPeer.FromElement(automationChild);
                if (automationPeer == null)
                {
                    automationPeer = global::System.Windows.Automation.Peers.UIElementAutomationPeer.CreatePeerForElement(automationChild);
                }

                // Children are added in the order GetChildren returns them.
                list.Add(automationPeer);
            }

            return list;
        }

        /// <summary>
        /// Gets a string that describes the purpose of the control. 
        /// </summary>
        /// <returns>A string that describes the purpose of the control.</returns>
        protected override string GetHelpTextCore()
        {
            return "QualitativeRangeContainer";
        }

        /// <summary>
        /// Gets the item status as the serialized collection of <see cref="PropertyValuePair"/> 
        /// containing the custom properties for the owner control.
        /// </summary>
        /// <returns>The serialized custom properties.</returns>
        protected sealed override string GetItemStatusCore()
        {
            // The item status carries the container's settings as one serialized string of name
            // and value pairs.
            var positions = this.GetCustomPropertyValuesCore();

            return positions.Serialize();
        }

        private System.Collections.Generic.List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            // The cast yields null for any other owner type, yet the list is built from it on the
            // next line before the null check.
            var control = this.Owner as QualitativeRangeContainer;

            // The base list comes from the items control properties, not the plain control
            // properties used by single ranges.
            System.Collections.Generic.List<PropertyValuePair> values = control.ListItemsControlProperties();
            if (control != null)
            {
                // Range is the shared AutoRange the container hands to its children, and it comes
                // after the items control properties.
                values.Add(new PropertyValuePair("Range", control.Range));
            }

            return values;
        }
    }
}
