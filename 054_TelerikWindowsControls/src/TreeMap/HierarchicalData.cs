using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media.Animation;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    ///     Serves the needs of the RadTreeMap whenever filtering of the displayed members is required.
    /// </summary>
    public class HierarchicalData : TreeMapData
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [Description("Gets or sets the value.")]
        public override double Value
        {
            get
            {
                // A missing data item or a missing path both give 0, so such an item is sized as
                // empty rather than throwing.
                if (this.DataItem == null || this.ValuePath == null)
                {
                    return 0;
                }

                object value = this.GetDataItemValue(this.ValuePath);
                try
                {
                    // Invariant culture means that a string value such as "1.5" parses the same
                    // way on every machine.
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                }
                catch (InvalidCastException)
                {
                    // A value that cannot be converted counts as 0. This also holds for a string
                    // that is not a number or is out of range.
                    return 0;
                }
                catch (FormatException)
                {
                    return 0;
                }
                catch (OverflowException)
                {
                    return 0;
                }
            }
            
            set
            {
                // The value always comes from the data item through ValuePath, so it cannot be
                // assigned directly.
                throw new InvalidOperationException("Use ValuePath instead");
            }
        }
    }

    /// <summary>
    ///     Serves the needs of the RadTreeMap whenever filtering of the displayed members is required.
    /// </summary>
    public sealed class TreeMapHierarchicalData : HierarchicalData
    {
    }
}
