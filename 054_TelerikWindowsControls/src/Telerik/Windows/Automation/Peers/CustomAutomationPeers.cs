using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.DataBars;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Represents a <see cref="RadVerticalDataAxis"/> automation peer.
    /// </summary>
    public class RadVerticalDataAxisAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RadVerticalDataAxisAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public RadVerticalDataAxisAutomationPeer(RadVerticalDataAxis owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the name of the class that is handled by this automation peer.
        /// </summary>
        /// <returns>
        /// This returns "RadVerticalDataAxis".
        /// </returns>
        protected override string GetClassNameCore()
        {
            return "RadVerticalDataAxis";
        }

        /// <summary>
        /// Returns a string that describes the type of element, which is generally the 
        /// class name minus any instances (RadButton or with a localized equivalent).
        /// </summary>
        /// <returns>
        /// This returns "vertical data axis".
        /// </returns>
        protected override string GetLocalizedControlTypeCore()
        {
            return "vertical data axis";
        }

        /// <summary>
        /// Returns a value that represents the type of automation peer (in this case AutomationControlType.Custom)
        /// </summary>
        /// <returns>
        /// This returns <see cref="F:System.Windows.Automation.Peers.AutomationControlType.Custom" />.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Returns a string that describes the control.
        /// </summary>
        /// <returns>
        /// This returns "RadVerticalDataAxis".
        /// </returns>
        protected override string GetHelpTextCore()
        {
            return "RadVerticalDataAxis";
        }

        /// <summary>
        /// Returns a string that can be used by automation clients to understand the status of the element. Often <see cref="System.Windows.Automation.Peers.AutomationPeer.GetItemStatusCore()"/> returns the empty string <see cref="F:System.String.Empty"/>.
        /// </summary>
        /// <returns>
        /// The status of the automation peer. The default is the <see cref="F:System.String.Empty"/> string ("").
        /// </returns>
        protected sealed override string GetItemStatusCore()
        {
            // The status string lists the axis settings as property and value pairs, serialized
            // into one string.
            List<PropertyValuePair> properties = this.GetCustomPropertyValuesCore();

            return properties.Serialize();
        }
        
        private List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            RadVerticalDataAxis owningAxis = this.Owner as RadVerticalDataAxis;
            // The property list is read from the owner before the null check below, so the check
            // only guards the extra axis entries.
            List<PropertyValuePair> customProperties = owningAxis.ListControlProperties();

            if (owningAxis != null)
            {
                // These entries are appended after the general control properties, so their order
                // in the status string follows the order of these calls.
                customProperties.Add(new PropertyValuePair("Minimum", owningAxis.Minimum));
                customProperties.Add(new PropertyValuePair("Maximum", owningAxis.Maximum));
                customProperties.Add(new PropertyValuePair("OriginValue", owningAxis.OriginValue));
                customProperties.Add(new PropertyValuePair("Step", owningAxis.Step));
                customProperties.Add(new PropertyValuePair("LabelStep", owningAxis.LabelStep));
                customProperties.Add(new PropertyValuePair("LabelFormat", owningAxis.LabelFormat));
                customProperties.Add(new PropertyValuePair("LabelsVisibility", owningAxis.LabelsVisibility));
                customProperties.Add(new PropertyValuePair("IsZeroAligned", owningAxis.IsZeroAligned));
                customProperties.Add(new PropertyValuePair("MinorTickLength", owningAxis.MinorTickLength));
                customProperties.Add(new PropertyValuePair("MajorTickLength", owningAxis.MajorTickLength));
                customProperties.Add(new PropertyValuePair("TicksDistance", owningAxis.TicksDistance));
                customProperties.Add(new PropertyValuePair("Stroke", owningAxis.Stroke));
            }

            return customProperties;
        }
    }

    /// <summary>
    /// Represents a <see cref="RadHorizontalDataAxis"/> automation peer.
    /// </summary>
    public class RadHorizontalDataAxisAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RadHorizontalDataAxisAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public RadHorizontalDataAxisAutomationPeer(RadHorizontalDataAxis owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the name of the class that is handled by this automation peer.
        /// </summary>
        /// <returns>
        /// This returns "RadHorizontalDataAxis".
        /// </returns>
        protected override string GetClassNameCore()
        {
            return "RadHorizontalDataAxis";
        }

        /// <summary>
        /// Returns a string that describes the type of element, which is generally the 
        /// class name minus any instances (RadButton or with a localized equivalent).
        /// </summary>
        /// <returns>
        /// This returns "horizontal data axis".
        /// </returns>
        protected override string GetLocalizedControlTypeCore()
        {
            return "horizontal data axis";
        }

        /// <summary>
        /// Returns a value that represents the type of automation peer (in this case AutomationControlType.Custom)
        /// </summary>
        /// <returns>
        /// This returns <see cref="F:System.Windows.Automation.Peers.AutomationControlType.Custom" />.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Returns a string that describes the control.
        /// </summary>
        /// <returns>
        /// This returns "RadHorizontalDataAxis".
        /// </returns>
        protected override string GetHelpTextCore()
        {
            return "RadHorizontalDataAxis";
        }

        /// <summary>
        /// Returns a string that can be used by automation clients to understand the status of the element. Often <see cref="System.Windows.Automation.Peers.AutomationPeer.GetItemStatusCore()"/> returns the empty string <see cref="F:System.String.Empty"/>.
        /// </summary>
        /// <returns>
        /// The status of the automation peer. The default is the <see cref="F:System.String.Empty"/> string ("").
        /// </returns>
        protected sealed override string GetItemStatusCore()
        {
            // The status string lists the axis settings as property and value pairs, serialized
            // into one string.
            List<PropertyValuePair> properties = this.GetCustomPropertyValuesCore();

            return properties.Serialize();
        }
        
        private List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            RadHorizontalDataAxis owningAxis = this.Owner as RadHorizontalDataAxis;
            // The property list is read from the owner before the null check below, so the check
            // only guards the extra axis entries.
            List<PropertyValuePair> customProperties = owningAxis.ListControlProperties();

            if (owningAxis != null)
            {
                customProperties.Add(new PropertyValuePair("Minimum", owningAxis.Minimum));
                customProperties.Add(new PropertyValuePair("Maximum", owningAxis.Maximum));
                customProperties.Add(new PropertyValuePair("OriginValue", owningAxis.OriginValue));
                customProperties.Add(new PropertyValuePair("Step", owningAxis.Step));
                customProperties.Add(new PropertyValuePair("LabelStep", owningAxis.LabelStep));
                customProperties.Add(new PropertyValuePair("LabelFormat", owningAxis.LabelFormat));
                customProperties.Add(new PropertyValuePair("LabelsVisibility", owningAxis.LabelsVisibility));
                customProperties.Add(new PropertyValuePair("IsZeroAligned", owningAxis.IsZeroAligned));
                customProperties.Add(new PropertyValuePair("MinorTickLength", owningAxis.MinorTickLength));
                customProperties.Add(new PropertyValuePair("MajorTickLength", owningAxis.MajorTickLength));
                customProperties.Add(new PropertyValuePair("TicksDistance", owningAxis.TicksDistance));
                customProperties.Add(new PropertyValuePair("Stroke", owningAxis.Stroke));
            }

            return customProperties;
        }
    }

    /// <summary>
    /// Represents a <see cref="RadDataBar"/> automation peer.
    /// </summary>
    public class RadDataBarAutomationPeer : FrameworkElementAutomationPeer, IValueProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RadDataBarAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public RadDataBarAutomationPeer(RadDataBar owner)
            : base(owner)
        {
        }

        /// <summary>
        /// The value pattern is writable; SetValue below parses and assigns the bar value.
        /// </summary>
        bool IValueProvider.IsReadOnly
        {
            get { return false; }
        }

        string IValueProvider.Value
        {
            // The value is formatted with the invariant culture, matching the parsing in SetValue.
            get { return this.OwningDataBar.Value.ToString(CultureInfo.InvariantCulture); }
        }

        internal RadDataBar OwningDataBar
        {
            get { return this.Owner as RadDataBar; }
        }

        void IValueProvider.SetValue(string value)
        {
            double newValue;
            // Parsing uses the invariant culture, so "1.5" reads as one and a half whatever the
            // user's regional settings are.
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out newValue))
            {
                // Text that does not parse as a double fails with an exception and leaves the bar
                // value unchanged.
                throw new ArgumentException("Value cannot be converted from a string to a double format the control recognizes.");
            }

            this.OwningDataBar.Value = newValue;
        }

        /// <summary>
        /// Gets the control pattern for the <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> that is associated with the owner control.
        /// </summary>
        /// <param name="patternInterface">A value from the <see cref="T:System.Windows.Automation.Peers.PatternInterface"/> enumeration.</param>
        /// <returns>
        /// The object that implements the pattern interface. In the case of <see cref="F:System.Windows.Automation.Peers.PatternInterface.Value"/>, this returns the current instance of the automation peer.
        /// </returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // Only the Value pattern is exposed; every other pattern request gets null.
            if (patternInterface == PatternInterface.Value)
            {
                return this;
            }

            return null;
        }

        /// <summary>
        /// Gets the name of the class that is handled by this automation peer.
        /// </summary>
        /// <returns>
        /// This returns "RadDataBar".
        /// </returns>
        protected override string GetClassNameCore()
        {
            return "RadDataBar";
        }

        /// <summary>
        /// Returns a string that describes the type of element, which is generally the 
        /// class name minus any instances (RadButton or with a localized equivalent).
        /// </summary>
        /// <returns>
        /// This returns "data bar".
        /// </returns>
        protected override string GetLocalizedControlTypeCore()
        {
            return "data bar";
        }

        /// <summary>
        /// Returns a value that represents the type of automation peer (in this case AutomationControlType.Custom)
        /// </summary>
        /// <returns>
        /// This returns <see cref="F:System.Windows.Automation.Peers.AutomationControlType.Custom" />.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Returns a string that describes the control.
        /// </summary>
        /// <returns>
        /// This returns "RadDataBar".
        /// </returns>
        protected override string GetHelpTextCore()
        {
            return "RadDataBar";
        }

        /// <summary>
        /// Returns a string that can be used by automation clients to understand the status of the element. Often <see cref="System.Windows.Automation.Peers.AutomationPeer.GetItemStatusCore()"/> returns the empty string <see cref="F:System.String.Empty"/>.
        /// </summary>
        /// <returns>
        /// The status of the automation peer. The default is the <see cref="F:System.String.Empty"/> string ("").
        /// </returns>
        protected sealed override string GetItemStatusCore()
        {
            List<PropertyValuePair> properties = this.GetCustomPropertyValuesCore();

            return properties.Serialize();
        }
        
        private List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            RadDataBar owningDataBar = this.Owner as RadDataBar;
            // The property list is read from the owner before the null check below, so the check
            // only guards the bar specific entries.
            List<PropertyValuePair> customProperties = owningDataBar.ListControlProperties();

            if (owningDataBar != null)
            {
                customProperties.Add(new PropertyValuePair("Minimum", owningDataBar.Minimum));
                customProperties.Add(new PropertyValuePair("Maximum", owningDataBar.Maximum));
                customProperties.Add(new PropertyValuePair("OriginValue", owningDataBar.OriginValue));
                customProperties.Add(new PropertyValuePair("BarHeightPercent", owningDataBar.BarHeightPercent));
                customProperties.Add(new PropertyValuePair("AxisStroke", owningDataBar.AxisStroke));
                customProperties.Add(new PropertyValuePair("AxisVisibility", owningDataBar.AxisVisibility));
                customProperties.Add(new PropertyValuePair("BarBorderThickness", owningDataBar.BarBorderThickness));
                customProperties.Add(new PropertyValuePair("AppliedAxisVisibility", owningDataBar.AppliedAxisVisibility));
                customProperties.Add(new PropertyValuePair("AppliedAxisMargin", owningDataBar.AppliedAxisMargin));
                customProperties.Add(new PropertyValuePair("Value", owningDataBar.Value));
                customProperties.Add(new PropertyValuePair("LabelFormat", owningDataBar.LabelFormat));
                customProperties.Add(new PropertyValuePair("LabelVisibility", owningDataBar.LabelVisibility));
                customProperties.Add(new PropertyValuePair("LabelDistance", owningDataBar.LabelDistance));
                customProperties.Add(new PropertyValuePair("LabelPosition", owningDataBar.LabelPosition));
                customProperties.Add(new PropertyValuePair("ValueBrush", owningDataBar.ValueBrush));
                customProperties.Add(new PropertyValuePair("ValueBorderBrush", owningDataBar.ValueBorderBrush));
                customProperties.Add(new PropertyValuePair("NegativeValueBrush", owningDataBar.NegativeValueBrush));
                customProperties.Add(new PropertyValuePair("NegativeValueBorderBrush", owningDataBar.NegativeValueBorderBrush));
                customProperties.Add(new PropertyValuePair("ShowOutOfRangeIndicators", owningDataBar.ShowOutOfRangeIndicators));
            }

            return customProperties;
        }
    }

    /// <summary>
    /// Represents a common <see cref="StackedDataBarAutomationPeerBase"/> automation peer.
    /// </summary>
    public abstract class StackedDataBarAutomationPeerBase : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StackedDataBarAutomationPeerBase"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        protected StackedDataBarAutomationPeerBase(FrameworkElement owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the name of the class that is handled by this automation peer.
        /// </summary>
        /// <returns>
        /// This returns the name of the owner type.
        /// </returns>
        protected override string GetClassNameCore()
        {
            // The class name comes from the runtime type, so each derived stacked bar reports its
            // own type name.
            return this.Owner.GetType().Name;
        }

        /// <summary>
        /// Returns a value that represents the type of automation peer (in this case AutomationControlType.Custom)
        /// </summary>
        /// <returns>
        /// This returns <see cref="F:System.Windows.Automation.Peers.AutomationControlType.Custom" />.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Gets the collection of child elements of the <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> that is associated with the owner control. 
        /// </summary>
        /// <returns>
        /// A list of child <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> elements, one for each stacked bar item of the owner.
        /// </returns>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            List<AutomationPeer> children = new List<AutomationPeer>();
            // Only StackedBarItem descendants become automation children; other visual children of
            // the owner are not listed.
            var bars = this.Owner.GetChildren<StackedBarItem>();

            foreach (var child in bars)
            {
                // An existing peer is reused so automation clients see the same peer object across
                // calls; a new one is created only when none exists.
                AutomationPeer peer = UIElementAutomationPeer.FromElement(child);
                if (peer == null)
                {
                    peer = UIElementAutomationPeer.CreatePeerForElement(child);
                }

                children.Add(peer);
            }

            return children;
        }
    }

    /// <summary>
    /// Represents a <see cref="RadStackedDataBar"/> automation peer.
    /// </summary>
    public class RadStackedDataBarAutomationPeer : StackedDataBarAutomationPeerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RadStackedDataBarAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public RadStackedDataBarAutomationPeer(RadStackedDataBar owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Returns a string that describes the type of element, which is generally the 
        /// class name minus any instances (RadButton or with a localized equivalent).
        /// </summary>
        /// <returns>
        /// This returns "stacked data bar".
        /// </returns>
        protected override string GetLocalizedControlTypeCore()
        {
            return "stacked data bar";
        }

        /// <summary>
        /// Returns a string that describes the control.
        /// </summary>
        /// <returns>
        /// This returns "RadStackedDataBar".
        /// </returns>
        protected override string GetHelpTextCore()
        {
            return "RadStackedDataBar";
        }

        /// <summary>
        /// Returns a string that can be used by automation clients to understand the status of the element. Often <see cref="System.Windows.Automation.Peers.AutomationPeer.GetItemStatusCore()"/> returns the empty string <see cref="F:System.String.Empty"/>.
        /// </summary>
        /// <returns>
        /// The status of the automation peer. The default is the <see cref="F:System.String.Empty"/> string ("").
        /// </returns>
        protected sealed override string GetItemStatusCore()
        {
            List<PropertyValuePair> properties = this.GetCustomPropertyValuesCore();

            return properties.Serialize();
        }
        
        private List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            RadStackedDataBar owningBar = this.Owner as RadStackedDataBar;
            // The property list is read from the owner before the null check below, so the check
            // only guards the bar specific entries.
            List<PropertyValuePair> customProperties = owningBar.ListControlProperties();

            if (owningBar != null)
            {
                customProperties.Add(new PropertyValuePair("Minimum", owningBar.Minimum));
                customProperties.Add(new PropertyValuePair("Maximum", owningBar.Maximum));
                customProperties.Add(new PropertyValuePair("BarHeightPercent", owningBar.BarHeightPercent));
                customProperties.Add(new PropertyValuePair("AxisStroke", owningBar.AxisStroke));
                customProperties.Add(new PropertyValuePair("AxisVisibility", owningBar.AxisVisibility));
                customProperties.Add(new PropertyValuePair("BarBorderThickness", owningBar.BarBorderThickness));
                customProperties.Add(new PropertyValuePair("AppliedAxisVisibility", owningBar.AppliedAxisVisibility));
                customProperties.Add(new PropertyValuePair("AppliedAxisMargin", owningBar.AppliedAxisMargin));
                customProperties.Add(new PropertyValuePair("ValuePath", owningBar.ValuePath));
                customProperties.Add(new PropertyValuePair("ShowToolTips", owningBar.ShowToolTips));
                customProperties.Add(new PropertyValuePair("ToolTipPath", owningBar.ToolTipPath));
                customProperties.Add(new PropertyValuePair("ToolTipFormat", owningBar.ToolTipFormat));
            }

            return customProperties;
        }
    }

    /// <summary>
    /// Represents a <see cref="StackedBarItem"/> automation peer.
    /// </summary>
    public class StackedBarItemAutomationPeer : FrameworkElementAutomationPeer, IValueProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StackedBarItemAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public StackedBarItemAutomationPeer(StackedBarItem owner)
            : base(owner)
        {
        }

        bool IValueProvider.IsReadOnly
        {
            // Stacked bar items report read only, matching SetValue, which always throws.
            get { return true; }
        }

        string IValueProvider.Value
        {
            // The value comes from the item's DataContext as a DataBarDataItem, so it depends on
            // that data context being set to that type.
            get { return (this.OwningBarItem.DataContext as DataBarDataItem).Value.ToString(); }
        }

        internal StackedBarItem OwningBarItem
        {
            get { return this.Owner as StackedBarItem; }
        }

        void IValueProvider.SetValue(string value)
        {
            // Writes are refused because the value pattern here is read only.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the control pattern for the <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> that is associated with the owner control.
        /// </summary>
        /// <param name="patternInterface">A value from the <see cref="T:System.Windows.Automation.Peers.PatternInterface"/> enumeration.</param>
        /// <returns>
        /// The object that implements the pattern interface. In the case of <see cref="F:System.Windows.Automation.Peers.PatternInterface.Value"/>, this returns the current instance of the automation peer.
        /// </returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            if (patternInterface == PatternInterface.Value)
            {
                return this;
            }

            return null;
        }

        /// <summary>
        /// Gets the name of the class that is handled by this automation peer.
        /// </summary>
        /// <returns>
        /// This returns "StackedBarItem".
        /// </returns>
        protected override string GetClassNameCore()
        {
            return "StackedBarItem";
        }

        /// <summary>
        /// Returns a string that describes the type of element, which is generally the 
        /// class name minus any instances (RadButton or with a localized equivalent).
        /// </summary>
        /// <returns>
        /// This returns "stacked bar item".
        /// </returns>
        protected override string GetLocalizedControlTypeCore()
        {
            return "stacked bar item";
        }

        /// <summary>
        /// Returns a value that represents the type of automation peer (in this case AutomationControlType.Custom)
        /// </summary>
        /// <returns>
        /// This returns <see cref="F:System.Windows.Automation.Peers.AutomationControlType.Custom" />.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Returns a string that describes the control.
        /// </summary>
        /// <returns>
        /// This returns "StackedBarItem".
        /// </returns>
        protected override string GetHelpTextCore()
        {
            return "StackedBarItem";
        }

        /// <summary>
        /// Returns a string that can be used by automation clients to understand the status of the element. Often <see cref="System.Windows.Automation.Peers.AutomationPeer.GetItemStatusCore()"/> returns the empty string <see cref="F:System.String.Empty"/>.
        /// </summary>
        /// <returns>
        /// The status of the automation peer. The default is the <see cref="F:System.String.Empty"/> string ("").
        /// </returns>
        protected sealed override string GetItemStatusCore()
        {
            List<PropertyValuePair> properties = this.GetCustomPropertyValuesCore();

            return properties.Serialize();
        }
        
        private List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            StackedBarItem owningItem = this.Owner as StackedBarItem;
            // The property list is read from the owner before the null check below, so the check
            // only guards the item specific entries.
            List<PropertyValuePair> customProperties = owningItem.ListControlProperties();

            if (owningItem != null)
            {
                customProperties.Add(new PropertyValuePair("BarHeightPercent", owningItem.BarHeightPercent));
                customProperties.Add(new PropertyValuePair("BarBrush", owningItem.BarBrush));
                customProperties.Add(new PropertyValuePair("BarBorderBrush", owningItem.BarBorderBrush));
                customProperties.Add(new PropertyValuePair("BarBorderThickness", owningItem.BarBorderThickness));
                customProperties.Add(new PropertyValuePair("ShowToolTip", owningItem.ShowToolTip));
            }

            return customProperties;
        }
    }

    /// <summary>
    /// Represents a <see cref="RadStacked100DataBar"/> automation peer.
    /// </summary>
    public class RadStacked100DataBarAutomationPeer : StackedDataBarAutomationPeerBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RadStacked100DataBarAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public RadStacked100DataBarAutomationPeer(RadStacked100DataBar owner)
            : base(owner)
        {
        }
        
        /// <summary>
        /// Returns a string that describes the type of element, which is generally the 
        /// class name minus any instances (RadButton or with a localized equivalent).
        /// </summary>
        /// <returns>
        /// This returns "stacked100 data bar".
        /// </returns>
        protected override string GetLocalizedControlTypeCore()
        {
            return "stacked100 data bar";
        }

        /// <summary>
        /// Returns a string that describes the control.
        /// </summary>
        /// <returns>
        /// This returns "RadStacked100DataBar".
        /// </returns>
        protected override string GetHelpTextCore()
        {
            return "RadStacked100DataBar";
        }

        /// <summary>
        /// Returns a string that can be used by automation clients to understand the status of the element. Often <see cref="System.Windows.Automation.Peers.AutomationPeer.GetItemStatusCore()"/> returns the empty string <see cref="F:System.String.Empty"/>.
        /// </summary>
        /// <returns>
        /// The status of the automation peer. The default is the <see cref="F:System.String.Empty"/> string ("").
        /// </returns>
        protected sealed override string GetItemStatusCore()
        {
            List<PropertyValuePair> properties = this.GetCustomPropertyValuesCore();

            return properties.Serialize();
        }
        
        private List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            RadStacked100DataBar owningBar = this.Owner as RadStacked100DataBar;
            // The property list is read from the owner before the null check below, so the check
            // only guards the bar specific entries.
            List<PropertyValuePair> customProperties = owningBar.ListControlProperties();

            if (owningBar != null)
            {
                customProperties.Add(new PropertyValuePair("BarHeightPercent", owningBar.BarHeightPercent));
                customProperties.Add(new PropertyValuePair("ValuePath", owningBar.ValuePath));
                customProperties.Add(new PropertyValuePair("ShowToolTips", owningBar.ShowToolTips));
                customProperties.Add(new PropertyValuePair("ToolTipPath", owningBar.ToolTipPath));
                customProperties.Add(new PropertyValuePair("ToolTipFormat", owningBar.ToolTipFormat));
                customProperties.Add(new PropertyValuePair("BarBorderThickness", owningBar.BarBorderThickness));
            }

            return customProperties;
        }
    }
}
