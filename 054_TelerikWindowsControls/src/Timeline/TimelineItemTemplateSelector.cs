/*
 * Picks a data template for each timeline data item: zero-duration items get the instant-item
 * template and any other duration gets the item template. Objects that are not timeline data items
 * go to the base selector.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Timeline
{
	public sealed class TimelineItemTemplateSelector : DataTemplateSelector
	{
		public DataTemplate TimelineInstantItemTemplate
		{
			get;
			set;
		}

		public DataTemplate TimelineItemTemplate
		{
			get;
			set;
		}

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			TimelineDataItem timelineDataItem = item as TimelineDataItem;
			if (timelineDataItem == null)
			{
				return base.SelectTemplate(item, container);
			}
			if (timelineDataItem.Duration == TimeSpan.Zero)
			{
				return this.TimelineInstantItemTemplate;
			}
			return this.TimelineItemTemplate;
		}
	}
}
