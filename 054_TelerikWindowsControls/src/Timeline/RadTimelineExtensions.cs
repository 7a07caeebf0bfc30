/*
 * Finds the on-screen timeline control that shows a given data item. It walks the children of the
 * timeline's item container and compares each child's wrapped data item with the one requested,
 * returning null when there is no match.
 */
namespace Telerik.Windows.Controls.Timeline
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Helper class for <see cref="RadTimeline"/> control.
    /// </summary>
    public static class RadTimelineExtensions
    {
        /// <summary>
        /// Gets the container from item.
        /// </summary>
        /// <param name="timeline">The timeline.</param>
        /// <param name="dataItem">The data item.</param>
        /// <returns>the container from item.</returns>
        public static TimelineItemControlBase ContainerFromItem(this RadTimeline timeline, object dataItem)
        {
            ItemsControl timelineItemContainer = timeline.TimelineItemContainer;

            // With no item container there is nothing to search, so control falls through to the
            // null return.
            if (timelineItemContainer != null)
            {
                IEnumerable<TimelineItemControlBase> children = timelineItemContainer.GetChildren<TimelineItemControlBase>();
                foreach (var timelineItemControlBase in children)
                {
                    if (timelineItemControlBase.DataContext != null)
                    {
                        // Children whose DataContext is not a TimelineDataItem are skipped.
                        TimelineDataItem timelineDataItem = timelineItemControlBase.DataContext as TimelineDataItem;

                        // The stored item's Equals decides the match, so an item that is equal but
                        // not the same object also matches, and the first match in enumeration
                        // order is returned.
                        if (timelineDataItem != null && timelineDataItem.DataItem.Equals(dataItem))
                        {
                            return timelineItemControlBase;
                        }
                    }
                }
            }

            return null;
        }
    }
}
