namespace Telerik.Windows.Controls.Timeline
{
    using System.Collections;
    using System.Windows;

    /// <summary>
    /// Represents a collection of <see cref="TimelineDataItem" />s.
    /// </summary>
    public class TimelineDataView : ObservableProjectedView<TimelineDataItem>
    {
        private string startPath;
        private string durationPath;
        private string groupPath;
        private string toolTipPath;
        private string toolTipFormat;
        private DataTemplate toolTipTemplate;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimelineDataView"/> class.
        /// </summary>
        /// <param name="sourceCollection">The collectionView we should wrap.</param>
        public TimelineDataView(IEnumerable sourceCollection)
            : base(sourceCollection)
        {
        }

        /// <summary>
        /// Gets or sets the start path.
        /// </summary>
        /// <value>The start path.</value>
        public string StartPath
        {
            get
            {
                return this.startPath;
            }

            set
            {
                // The field is stored before the update so that the loop reads the new value back
                // through the property.
                this.startPath = value;
                this.UpdateStartPaths();
            }
        }

        /// <summary>
        /// Gets or sets the duration path.
        /// </summary>
        /// <value>The duration path.</value>
        public string DurationPath
        {
            get
            {
                return this.durationPath;
            }

            set
            {
                this.durationPath = value;
                this.UpdateDurationPaths();
            }
        }

        /// <summary>
        /// Gets or sets the group path.
        /// </summary>
        /// <value>The group path.</value>
        public string GroupPath
        {
            get
            {
                return this.groupPath;
            }

            set
            {
                this.groupPath = value;
                this.UpdateGroupPaths();
            }
        }

        /// <summary>
        /// Gets or sets the tool tip path.
        /// </summary>
        /// <value>The tool tip path.</value>
        public string ToolTipPath
        {
            get
            {
                return this.toolTipPath;
            }

            set
            {
                this.toolTipPath = value;
                this.UpdateToolTipPaths();
            }
        }

        /// <summary>
        /// Gets or sets the tool tip format.
        /// </summary>
        /// <value>The tool tip format.</value>
        public string ToolTipFormat
        {
            get
            {
                return this.toolTipFormat;
            }

            set
            {
                this.toolTipFormat = value;
                this.UpdateToolTipFormats();
            }
        }

        /// <summary>
        /// Gets or sets the tool tip template.
        /// </summary>
        /// <value>The tool tip template.</value>
        public DataTemplate ToolTipTemplate
        {
            get
            {
                return this.toolTipTemplate;
            }

            set
            {
                // Every item receives the same DataTemplate instance.
                this.toolTipTemplate = value;
                this.UpdateToolTipTemplates();
            }
        }

        /// <summary>
        /// This method is called when item is successfully added
        /// to the view.
        /// </summary>
        /// <param name="addedItem">The added item.</param>
        protected override void OnItemAdded(TimelineDataItem addedItem)
        {
            // New items pick up the paths, format and template already set on the view, so an item
            // ends up with the same values whether it arrived before or after they were set.
            addedItem.StartPath = this.StartPath;
            addedItem.DurationPath = this.DurationPath;
            addedItem.GroupPath = this.GroupPath;
            addedItem.ToolTipPath = this.ToolTipPath;
            addedItem.ToolTipFormat = this.ToolTipFormat;
            addedItem.ToolTipTemplate = this.ToolTipTemplate;
        }

        /// <summary>
        /// Each Update method pushes the current view-level value to every item already in the
        /// view; items added later get it through OnItemAdded. A null value is passed on unchanged.
        /// </summary>
        private void UpdateStartPaths()
        {
            foreach (TimelineDataItem item in this)
            {
                item.StartPath = this.StartPath;
            }
        }

        private void UpdateDurationPaths()
        {
            foreach (TimelineDataItem item in this)
            {
                item.DurationPath = this.DurationPath;
            }
        }

        private void UpdateGroupPaths()
        {
            foreach (TimelineDataItem item in this)
            {
                item.GroupPath = this.GroupPath;
            }
        }

        private void UpdateToolTipPaths()
        {
            foreach (TimelineDataItem item in this)
            {
                item.ToolTipPath = this.ToolTipPath;
            }
        }

        private void UpdateToolTipFormats()
        {
            foreach (TimelineDataItem item in this)
            {
                item.ToolTipFormat = this.ToolTipFormat;
            }
        }

        private void UpdateToolTipTemplates()
        {
            foreach (TimelineDataItem item in this)
            {
                item.ToolTipTemplate = this.ToolTipTemplate;
            }
        }
    }
}
