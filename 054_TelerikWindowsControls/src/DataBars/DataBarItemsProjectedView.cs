/*
 * Projects a source collection into DataBarDataItem wrappers and keeps every wrapper's value path,
 * tooltip path and tooltip format equal to the view-level settings. A newly projected item is
 * given the current settings in OnItemAdded. Changing a setting on the view pushes it to each
 * existing item. That push goes through the item setters, which re-register paths and raise change
 * notifications there.
 */
using System.Collections.Generic;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.DataBars
{
    class DataBarItemsProjectedView : ObservableProjectedView<DataBarDataItem>, INotifyItemChanged
    {
        public DataBarItemsProjectedView(System.Collections.IEnumerable sourceCollection)
            : base(sourceCollection)
        {
        }

        /// <summary>
        /// The view-level path copied into every wrapper. Only a different value triggers a pass
        /// over all items.
        /// </summary>
        private string valuePath;
        public string ValuePath
        {
            get { return this.valuePath; }
            set
            {
                if (this.valuePath != value)
                {
                    this.valuePath = value;
                    this.UpdateValuePaths();
                }
            }
        }

        private string toolTipPath;
        public string ToolTipPath
        {
            get { return this.toolTipPath; }
            set
            {
                if (this.toolTipPath != value)
                {
                    this.toolTipPath = value;
                    this.UpdateToolTipPaths();
                }
            }
        }

        private string toolTipFormat;
        public string ToolTipFormat
        {
            get { return this.toolTipFormat; }
            set
            {
                if (this.toolTipFormat != value)
                {
                    this.toolTipFormat = value;
                    this.UpdateToolTipFormats();
                }
            }
        }

        /// <summary>
        /// A new item starts with no paths, so without this it would report NaN and an empty
        /// tooltip until the next setting change.
        /// </summary>
        protected override void OnItemAdded(DataBarDataItem addedItem)
        {
            addedItem.ValuePath = this.ValuePath;
            addedItem.ToolTipPath = this.ToolTipPath;
            addedItem.ToolTipFormat = this.ToolTipFormat;
        }

        /// <summary>
        /// Each item's own setter skips items that already hold the same path, so only items that
        /// actually differ do re-registration work.
        /// </summary>
        private void UpdateValuePaths()
        {
            foreach (DataBarDataItem item in this)
            {
                item.ValuePath = this.ValuePath;
            }
        }

        private void UpdateToolTipPaths()
        {
            foreach (DataBarDataItem item in this)
            {
                item.ToolTipPath = this.ToolTipPath;
            }
        }

        private void UpdateToolTipFormats()
        {
            foreach (DataBarDataItem item in this)
            {
                item.ToolTipFormat = this.ToolTipFormat;
            }
        }
    }
}
