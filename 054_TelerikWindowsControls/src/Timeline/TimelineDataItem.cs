namespace Telerik.Windows.Controls.Timeline
{
    using System;
    using System.Globalization;
    using System.Windows;

    /// <summary>
    /// Wraps one item of the timeline's source: reads its start, duration, group and tooltip
    /// through the paths the timeline sets, and keeps the layout state (row, selection, order).
    /// </summary>
    public class TimelineDataItem : DataItemBase
    {
        private const string StartPropertyName = "Start";
        private const string DurationPropertyName = "Duration";
        private const string GroupPropertyName = "Group";
        private const string ToolTipPropertyName = "ToolTip";

        private string startPath;
        private string durationPath;
        private string groupPath;
        private string toolTipPath;
        private string toolTipFormat;
        private DataTemplate toolTipTemplate;
        private bool isSelected;
        private int rowIndex;

        public string StartPath
        {
            get { return this.startPath; }
            set
            {
                this.UpdatePropertyRegistration(this.startPath, value, StartPropertyName);
                this.startPath = value;
                this.OnPropertyChanged(StartPropertyName);
            }
        }

        public string DurationPath
        {
            get { return this.durationPath; }
            set
            {
                this.UpdatePropertyRegistration(this.durationPath, value, DurationPropertyName);
                this.durationPath = value;
                this.OnPropertyChanged(DurationPropertyName);
            }
        }

        public string GroupPath
        {
            get { return this.groupPath; }
            set
            {
                this.UpdatePropertyRegistration(this.groupPath, value, GroupPropertyName);
                this.groupPath = value;
                this.OnPropertyChanged(GroupPropertyName);
            }
        }

        public string ToolTipPath
        {
            get { return this.toolTipPath; }
            set
            {
                this.UpdatePropertyRegistration(this.toolTipPath, value, ToolTipPropertyName);
                this.toolTipPath = value;
                this.OnPropertyChanged(ToolTipPropertyName);
                this.OnPropertyChanged("ToolTipAvailable");
            }
        }

        public string ToolTipFormat
        {
            get { return this.toolTipFormat; }
            set
            {
                this.toolTipFormat = value;
                this.OnPropertyChanged(ToolTipPropertyName);
            }
        }

        public DataTemplate ToolTipTemplate
        {
            get { return this.toolTipTemplate; }
            set
            {
                this.toolTipTemplate = value;
                this.OnPropertyChanged("ToolTipTemplate");
                this.OnPropertyChanged("ToolTipAvailable");
            }
        }

        /// <summary>
        /// Gets the start read through StartPath; an item without a readable date starts at DateTime.MinValue.
        /// </summary>
        public DateTime Start
        {
            get
            {
                object value = string.IsNullOrEmpty(this.StartPath) ? null : this.GetValue(this.StartPath);
                return value is DateTime ? (DateTime)value : DateTime.MinValue;
            }
        }

        /// <summary>
        /// Gets the duration read through DurationPath; no path or no value makes an instant item.
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                object value = string.IsNullOrEmpty(this.DurationPath) ? null : this.GetValue(this.DurationPath);
                return value is TimeSpan ? (TimeSpan)value : TimeSpan.Zero;
            }
        }

        public DateTime End
        {
            get { return this.Start + this.Duration; }
        }

        /// <summary>
        /// Gets the length of the item in ticks, which orders items whose edges fall at the same time.
        /// </summary>
        public long Ticks
        {
            get { return this.Duration.Ticks; }
        }

        /// <summary>
        /// Gets the group key read through GroupPath, or null without a path.
        /// </summary>
        public object Group
        {
            get { return string.IsNullOrEmpty(this.GroupPath) ? null : this.GetValue(this.GroupPath); }
        }

        /// <summary>
        /// Gets the tooltip content: the value at ToolTipPath (the item itself without a path), formatted with ToolTipFormat.
        /// </summary>
        public object ToolTip
        {
            get
            {
                object value = this.GetValue(this.ToolTipPath);
                if (value != null && !string.IsNullOrEmpty(this.ToolTipFormat))
                {
                    return string.Format(CultureInfo.CurrentCulture, this.ToolTipFormat, value);
                }

                return value;
            }
        }

        public bool ToolTipAvailable
        {
            get { return !string.IsNullOrEmpty(this.ToolTipPath) || this.ToolTipTemplate != null; }
        }

        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        public int RowIndex
        {
            get { return this.rowIndex; }
            set
            {
                if (this.rowIndex != value)
                {
                    this.rowIndex = value;
                    this.OnPropertyChanged("RowIndex");
                }
            }
        }

        /// <summary>
        /// Gets or sets the position of the item in the source, which orders the items when rows are assigned.
        /// </summary>
        public int OriginalIndex { get; set; }

        /// <summary>
        /// Gets or sets the position of the item in the laid out order, which is its container's index in the panel.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the number of rows of the item's group, which bounds how its rows share the panel height.
        /// </summary>
        public int RowsInGroup { get; set; }
    }
}
