using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.BulletGraph;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Exposes <see cref="RadBulletGraphBase"/> type information to UI Automation. 
    /// </summary>
    public class RadBulletGraphBaseAutomationPeer : global::System.Windows.Automation.Peers.FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RadBulletGraphBaseAutomationPeer" /> class. 
        /// </summary>
        /// <param name="owner">The <see cref="RadBulletGraphBase"/> instance that creates this peer.</param>
        public RadBulletGraphBaseAutomationPeer(RadBulletGraphBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <returns>The name of the class. </returns>
        protected override string GetClassNameCore()
        {
            // The runtime type name is used, so the horizontal and vertical graphs each report
            // their own class name.
            return this.Owner.GetType().Name;
        }

        /// <summary>
        /// Gets the localized description of the control.
        /// </summary>
        /// <returns>The localized description.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            // Any owner that is not a RadHorizontalBulletGraph is reported as vertical, including
            // other subclasses of RadBulletGraphBase.
            if (this.Owner is Telerik.Windows.Controls.RadHorizontalBulletGraph)
            {
                return "horizontal bullet graph";
            }

            return "vertical bullet graph";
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
            // Only the parts listed below become automation children; panels and other controls in
            // the template stay out of the tree.
            System.Collections.Generic.IEnumerable<Control> children = this.Owner.GetChildren<Control>().Where(child =>
                {
                    // A featured measure presenter counts only while it has content, so an empty
                    // presenter shows no peer.
                    if (child is FeaturedMeasurePresenter &&
                        (child as FeaturedMeasurePresenter).Content != null)
                    {
                        return true;
                    }

                    return child is ComparativeMeasure || child is QualitativeRangeContainer || child is QuantitativeScaleContainer;
                });

            AutomationPeer automationPeer;
            foreach (Control automationChild in children)
            {
                // An existing peer is reused so each part keeps the same peer; a new one is made
                // only when none exists yet.
                automationPeer = global::System.Windows.Automation.Peers.UIElementAutomationPeer.FromElement(automationChild);
                if (automationPeer == null)
                {
                    automationPeer = global::System.Windows.Automation.Peers.UIElementAutomationPeer.CreatePeerForElement(automationChild);
                }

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
            return "RadBulletGraphBase";
        }

        /// <summary>
        /// Gets the item status as the serialized collection of <see cref="PropertyValuePair"/> 
        /// containing the custom properties for the owner control.
        /// </summary>
        /// <returns>The serialized custom properties.</returns>
        protected sealed override string GetItemStatusCore()
        {
            // The item status carries the graph's settings as one serialized string of name and
            // value pairs.
            var positions = this.GetCustomPropertyValuesCore();

            return positions.Serialize();
        }
        private System.Collections.Generic.List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            // The cast yields null for any other owner type, yet the list is built from it on the
            // next line before the null check.
            var control = this.Owner as RadBulletGraphBase;

            System.Collections.Generic.List<PropertyValuePair> values = control.ListControlProperties();
            if (control != null)
            {
                // The pairs are added in a fixed order after the shared control properties, so
                // clients that read the string by position depend on this order.
                values.Add(new PropertyValuePair("AutoRange", control.AutoRange));
                values.Add(new PropertyValuePair("ComparativeMeasure", control.ComparativeMeasure));
                values.Add(new PropertyValuePair("ComparativeMeasureBrush", control.ComparativeMeasureBrush));
                values.Add(new PropertyValuePair("ComparativeMeasureThickness", control.ComparativeMeasureThickness));
                values.Add(new PropertyValuePair("FeaturedMeasure", control.FeaturedMeasure));
                values.Add(new PropertyValuePair("FeaturedMeasureBrush", control.FeaturedMeasureBrush));
                values.Add(new PropertyValuePair("Maximum", control.Maximum));
                values.Add(new PropertyValuePair("Minimum", control.Minimum));
                values.Add(new PropertyValuePair("ProjectedValue", control.ProjectedValue));
                values.Add(new PropertyValuePair("ProjectedValueBrush", control.ProjectedValueBrush));
                values.Add(new PropertyValuePair("QualityGoodBrush", control.QualityGoodBrush));
                values.Add(new PropertyValuePair("QualityPoorBrush", control.QualityPoorBrush));
                values.Add(new PropertyValuePair("QualitySatisfactoryBrush", control.QualitySatisfactoryBrush));
                values.Add(new PropertyValuePair("QuantitativeScaleVisibility", control.QuantitativeScaleVisibility));
                values.Add(new PropertyValuePair("Step", control.Step));
                values.Add(new PropertyValuePair("TextFormatString", control.TextFormatString));
                values.Add(new PropertyValuePair("Range", control.Range));
            }

            return values;
        }
    }
}
