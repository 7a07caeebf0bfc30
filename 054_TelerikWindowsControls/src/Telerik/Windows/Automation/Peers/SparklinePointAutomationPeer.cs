/*
 * Exposes a single sparkline point to UI Automation through a read-only Value pattern whose value
 * is the Y value of the point's data. SparklinePointAutomationPeer reads that data from the owner
 * item's DataContext and reports the item's control properties plus its Fill as item status. The
 * subclasses for first, high, last, low and negative points differ only in their localized control
 * type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

using Telerik.Windows.Controls.Sparklines;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Automation peer for SparklineMarker.
    /// </summary>
    public class SparklinePointAutomationPeer : FrameworkElementAutomationPeer, IValueProvider
    {
        public SparklinePointAutomationPeer(SparklineItemBase owner)
            : base(owner)
        {
        }

        #region IValueProvider

        /// <summary>
        /// Always read-only, matching SetValue, which throws.
        /// </summary>
        bool IValueProvider.IsReadOnly
        {
            get
            {
                return true;
            }
        }

        string IValueProvider.Value
        {
            get
            {
                // The text comes from the SparkDataPoint in the item's DataContext and uses
                // YValue's default ToString formatting.
                return this.OwningDataPoint.YValue.ToString();
            }
        }

        #endregion IValueProvider

        internal SparklineItemBase OwningSparklineItem
        {
            get
            {
                return this.Owner as SparklineItemBase;
            }
        }

        internal SparkDataPoint OwningDataPoint
        {
            get
            {
                // Yields null when the DataContext is not a SparkDataPoint.
                return this.OwningSparklineItem.DataContext as SparkDataPoint;
            }
        }

        void IValueProvider.SetValue(string value)
        {
            // Points cannot be edited through automation; every call throws NotSupportedException.
            throw new NotSupportedException();
        }

        public override object GetPattern(PatternInterface patternInterface)
        {
            // Only the Value pattern is supported; any other pattern request gets null.
            if (patternInterface == PatternInterface.Value)
            {
                return this;
            }

            return null;
        }

        protected override string GetClassNameCore()
        {
            // Uses the runtime type name, so the reported class follows the concrete item type.
            return this.Owner.GetType().Name;
        }

        protected override string GetLocalizedControlTypeCore()
        {
            // The subclasses override only this string; the help text stays SparklinePoint for all
            // of them.
            return "sparkline point";            
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        protected override string GetHelpTextCore()
        {
            return "SparklinePoint";
        }

        protected sealed override string GetItemStatusCore()
        {
            List<PropertyValuePair> properties = this.GetCustomPropertyValuesCore();
            // Sealed, so the subclasses below all report the same property list.
            return properties.Serialize();
        }

        private List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            SparklineItemBase itemBase = this.Owner as SparklineItemBase;

            // The control properties are listed before the null check, so they are taken
            // even when the owner is not a SparklineItemBase.
            List<PropertyValuePair> valueList = itemBase.ListControlProperties();
            if (itemBase != null)
            {
                // Fill is the only item-specific property added.
                valueList.Add(new PropertyValuePair("Fill", itemBase.Fill));
            }

            return valueList;
        }
    }

    public class SparklineFirstPointAutomationPeer : SparklinePointAutomationPeer
    {
        public SparklineFirstPointAutomationPeer(SparklineItemBase owner)
            : base(owner)
        {
        }

        protected override string GetLocalizedControlTypeCore()
        {
            return "first point";
        }
    }

    public class SparklineHighPointAutomationPeer : SparklinePointAutomationPeer
    {
        public SparklineHighPointAutomationPeer(SparklineItemBase owner)
            : base(owner)
        {
        }

        protected override string GetLocalizedControlTypeCore()
        {
            return "high point";
        }
    }

    public class SparklineLastPointAutomationPeer : SparklinePointAutomationPeer
    {
        public SparklineLastPointAutomationPeer(SparklineItemBase owner)
            : base(owner)
        {
        }

        protected override string GetLocalizedControlTypeCore()
        {
            return "last point";
        }
    }

    public class SparklineLowPointAutomationPeer : SparklinePointAutomationPeer
    {
        public SparklineLowPointAutomationPeer(SparklineItemBase owner)
            : base(owner)
        {
        }

        protected override string GetLocalizedControlTypeCore()
        {
            return "low point";
        }
    }

    public class SparklineNegativePointAutomationPeer : SparklinePointAutomationPeer
    {
        public SparklineNegativePointAutomationPeer(SparklineItemBase owner)
            : base(owner)
        {
        }

        protected override string GetLocalizedControlTypeCore()
        {
            return "negative point";
        }
    }
}
