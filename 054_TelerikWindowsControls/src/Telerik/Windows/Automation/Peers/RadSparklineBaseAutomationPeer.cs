/*
 * Exposes a sparkline control to UI Automation as a custom control type whose class name and
 * localized type come from the owner's runtime type name. Its item status is the owner's common
 * control properties, followed by the sparkline's axis, range, path and virtualization settings,
 * serialized into one string.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

using Telerik.Windows.Controls.Sparklines;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Automation peer for RadSparklineBase.
    /// </summary>
    public class RadSparklineBaseAutomationPeer : FrameworkElementAutomationPeer
    {
        public RadSparklineBaseAutomationPeer(RadSparklineBase owner)
            : base(owner)
        {
        }
        protected override string GetClassNameCore()
        {
            // Uses the runtime type, so a derived sparkline reports its own class name.
            return this.Owner.GetType().Name;
        }

        protected override string GetLocalizedControlTypeCore()
        {
            string localizedType = this.Owner.GetType().Name;
            // Turns the type name into words. RadColumnSparkline loses its Rad prefix, then a
            // space goes before each capital that follows a lowercase letter or precedes one,
            // giving " Column Sparkline"; trimming and lowercasing give "column sparkline".
            localizedType = Regex.Replace(localizedType, "^Rad", string.Empty);
            localizedType = Regex.Replace(
                localizedType, 
                @"((?<=[a-z])[A-Z]|[A-Z](?=[a-z]))", 
                " $1");
            return localizedType.Trim().ToLower();
        }
        
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        protected override string GetHelpTextCore()
        {
            // The help text stays RadSparklineBase for every derived control.
            return "RadSparklineBase";
        }
        
        protected sealed override string GetItemStatusCore()
        {
            // Sealed, so derived peers cannot change how the status string is built.
            List<PropertyValuePair> properties = this.GetCustomPropertyValuesCore();

            return properties.Serialize();
        }

        private List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            RadSparklineBase sparklineBase = this.Owner as RadSparklineBase;

            // The list is taken before the null check, so the common control properties are always
            // listed first and the sparkline-specific ones are added after them.
            List<PropertyValuePair> valueList = sparklineBase.ListControlProperties();
            if (sparklineBase != null)
            {
                valueList.Add(new PropertyValuePair("AutoRange", sparklineBase.AutoRange));
                valueList.Add(new PropertyValuePair("AxisOriginValue", sparklineBase.AxisOriginValue));
                valueList.Add(new PropertyValuePair("AxisWidth", sparklineBase.AxisWidth));
                valueList.Add(new PropertyValuePair("AxisStroke", sparklineBase.AxisStroke));
                valueList.Add(new PropertyValuePair("EmptyPointBehavior", sparklineBase.EmptyPointBehavior));
                valueList.Add(new PropertyValuePair("MaxYValue", sparklineBase.MaxYValue));
                valueList.Add(new PropertyValuePair("MinYValue", sparklineBase.MinYValue));
                valueList.Add(new PropertyValuePair("MinXValue", sparklineBase.MinXValue));
                valueList.Add(new PropertyValuePair("MaxXValue", sparklineBase.MaxXValue));
                valueList.Add(new PropertyValuePair("ShowAxis", sparklineBase.ShowAxis));
                valueList.Add(new PropertyValuePair("XValuePath", sparklineBase.XValuePath));
                valueList.Add(new PropertyValuePair("YValuePath", sparklineBase.YValuePath));
                valueList.Add(new PropertyValuePair("ZeroYPosition", sparklineBase.ZeroYPosition));
                valueList.Add(new PropertyValuePair("AxisVisibility", sparklineBase.AxisVisibility));
                valueList.Add(new PropertyValuePair("IsVirtualizationEnabled", sparklineBase.IsVirtualizationEnabled));
            }

            return valueList;
        }
    }
}
