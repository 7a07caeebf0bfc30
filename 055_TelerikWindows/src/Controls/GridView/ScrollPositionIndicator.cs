namespace Telerik.Windows.Controls.GridView
{
    using System.Linq;
    using System.Windows.Controls;

    /// <summary>
    /// Displays info about the first visible data item, when scrolling aggressively.
    /// </summary>
    public class ScrollPositionIndicator : ContentControl
    {
        private GridViewDataControl parentDataControl;

        /// <summary>
        /// Initializes static members of the <see cref="ScrollPositionIndicator"/> class.
        /// </summary>
        static ScrollPositionIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScrollPositionIndicator), new System.Windows.FrameworkPropertyMetadata(typeof(ScrollPositionIndicator)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScrollPositionIndicator"/> class.
        /// </summary>
        public ScrollPositionIndicator()
        {
            this.IsTabStop = false;
        }

        private GridViewDataControl ParentDataControl
        {
            get
            {
                // Found once by walking up the visual tree and then cached; a later change of
                // parent is not picked up.
                if (this.parentDataControl == null)
                {
                    this.parentDataControl = this.ParentOfType<GridViewDataControl>();
                }

                return this.parentDataControl;
            }
        }

        private GridViewDataColumn FirstDataColumn
        {
            get
            {
                // The column shown first on screen, chosen by DisplayIndex rather than by its
                // position in the Columns collection.
                return (this.ParentDataControl == null) ? null : this.ParentDataControl.Columns.OfType<GridViewDataColumn>().OrderBy(c => c.DisplayIndex).FirstOrDefault();
            }
        }

        internal void UpdateDataItem(object item)
        {
            // With no template the indicator shows the first column's cell content; a null item
            // leaves the previous content in place.
            if (this.ContentTemplate == null)
            {
                var column = this.FirstDataColumn;
                if (column != null && item != null)
                {
                    this.Content = column.GetCellContent(item);
                }
            }
            else
            {
                this.Content = item;
            }
        }

        internal void UpdateGroupItem(Telerik.Windows.Data.IGroup group)
        {
            // With no template only the group key is shown; with a template, or a null group, the
            // group itself becomes the content.
            if (this.ContentTemplate == null && group != null)
            {
                this.Content = group.Key;
            }
            else
            {
                this.Content = group;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(ScrollPositionIndicator));
        }
    }
}
