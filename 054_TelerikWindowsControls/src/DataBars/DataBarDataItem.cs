/*
 * Wraps one source object for a data bar and reads its bar value and tooltip through configurable
 * property paths. Value comes from the path in ValuePath and is turned into a double, or NaN when
 * the object there is missing or not numeric. ToolTip comes from ToolTipPath and is formatted with
 * ToolTipFormat and the current thread culture. Each path setter re-registers the path before
 * storing it. LeftPercent and RightPercent are plain stored numbers that raise change
 * notifications.
 */
using System;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.DataBars
{
    public class DataBarDataItem : DataItemBase
    {
        /// <summary>
        /// These names serve twice: as the key under which each path is registered, and as the
        /// property name raised when the computed Value or ToolTip may have changed.
        /// </summary>
        internal const string ValuePropertyName = "Value";
        internal const string ToolTipPropertyName = "ToolTip";
        private const string LeftPercentPropertyName = "LeftPercent";
        private const string RightPercentPropertyName = "RightPercent";
        private const string ToolTipFormatPropertyName = "ToolTipFormat";

        private double leftPercent;
        private double rightPercent;
        private string valuePath;
        private string toolTipPath;
        private string toolTipFormat;

        public double LeftPercent
        {
            get
            {
                return this.leftPercent;
            }
            set
            {
                // The inequality check stops repeated notifications for an unchanged value. A
                // stored NaN never equals itself, so setting NaN again still raises a notification
                // each time.
                if (this.leftPercent != value)
                {
                    this.leftPercent = value;
                    this.OnPropertyChanged(DataBarDataItem.LeftPercentPropertyName);
                }
            }
        }

        public double RightPercent
        {
            get
            {
                return this.rightPercent;
            }
            set
            {
                if (this.rightPercent != value)
                {
                    this.rightPercent = value;
                    this.OnPropertyChanged(DataBarDataItem.RightPercentPropertyName);
                }
            }
        }

        public string ValuePath
        {
            get
            {
                return this.valuePath;
            }
            set
            {
                if (this.valuePath != value)
                {
                    // The old path is passed while the field still holds it, so the registration
                    // can move from the old path to the new one. Assigning the field first would
                    // lose the old path.
                    this.UpdatePropertyRegistration(this.valuePath, value, ValuePropertyName);
                    this.valuePath = value;
                    // Raised under Value rather than ValuePath, because the computed Value is what
                    // now reads through a different path.
                    this.OnPropertyChanged(DataBarDataItem.ValuePropertyName);
                }
            }
        }

        public string ToolTipPath
        {
            get
            {
                return this.toolTipPath;
            }
            set
            {
                if (this.toolTipPath != value)
                {
                    // Same ordering as ValuePath: the old path must still be stored when it is
                    // handed over for re-registration.
                    this.UpdatePropertyRegistration(this.toolTipPath, value, ToolTipPropertyName);
                    this.toolTipPath = value;
                }
            }
        }

        public string ToolTipFormat
        {
            get
            {
                return this.toolTipFormat;
            }
            set
            {
                if (this.toolTipFormat != value)
                {
                    this.toolTipFormat = value;
                    // Raised under ToolTip rather than ToolTipFormat, so anything bound to the
                    // formatted text re-reads it with the new format.
                    this.OnPropertyChanged(DataBarDataItem.ToolTipPropertyName);
                }
            }
        }

        public double Value
        {
            get
            {
                object value = this.GetValue(this.ValuePath);

                // A null or non-numeric object yields NaN instead of an exception, so callers can
                // test for NaN to detect a missing value.
                if (value != null && value.GetType().IsNumericType())
                {
                    // Numeric types are widened to double, so an int of 7 becomes 7.0.
                    return Convert.ToDouble(value);
                }
                return double.NaN;
            }
        }

        public string ToolTip
        {
            get
            {
                object value = this.GetValue(this.ToolTipPath);
                // Formatting follows the culture of the calling thread, so the same value can read
                // differently on threads with different cultures.
                return FormatHelper.Format(value, this.ToolTipFormat, System.Threading.Thread.CurrentThread.CurrentCulture);
            }
        }
    }
}
