/*
 * Lays out timeline items horizontally by time and vertically by row, realizing containers only
 * for what the attached slider's selection shows. Each measure pass copies the slider's range and
 * selection into the period properties and turns the visible span and width into a pixels-per-tick
 * scale. It then realizes containers for the visible groups, removes the rest, and sizes each
 * child. Arrange repeats the scale update with the final size and places every child from its
 * start time and row index. Without a slider, both passes fall back to the base panel. Groups and
 * row counts come from the owning TimelineItemGroupControl.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Telerik.Windows.Controls.TimeBar;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Timeline
{
	public class VirtualizingTimelinePanel : VirtualizingPanel, IWeakEventListener<RadRoutedEventArgs>
	{
		public VirtualizingTimelinePanel()
		{
			this.SizeChanged += this.OnSizeChanged;
		}

		/// <summary>
		/// Changing the slider moves the weak SelectionChanged subscription to the new slider, so
		/// any selection change re-measures the panel.
		/// </summary>
		public static readonly DependencyProperty SliderProperty = DependencyPropertyExtensions.Register("Slider", typeof(RadSlider), typeof(VirtualizingTimelinePanel), new PropertyMetadata(new PropertyChangedCallback(OnSliderChanged)));

		/// <summary>
		/// Only Padding.Top is read, as an offset added to every row's top during arrange.
		/// </summary>
		public static readonly DependencyProperty PaddingProperty = DependencyPropertyExtensions.Register("Padding", typeof(Thickness), typeof(VirtualizingTimelinePanel), new PropertyMetadata(new PropertyChangedCallback(OnPaddingChanged)));

		/// <summary>
		/// Horizontal scale in pixels per tick of the visible period, recomputed by UpdateScroll on
		/// each pass; it is 0 when the visible span is empty.
		/// </summary>
		private double pixelsPerTicks;

		private WeakEvent.WeakEventToken<RadRoutedEventArgs> sliderSelectionChangedToken;

		/// <summary>
		/// When a slider is set, UpdateScroll overwrites the period properties from it, so values
		/// assigned from outside last only until the next layout pass.
		/// </summary>
		public DateTime PeriodEnd
		{
			get;
			set;
		}

		public DateTime PeriodStart
		{
			get;
			set;
		}

		public RadSlider Slider
		{
			get
			{
				return (RadSlider)this.GetValue(VirtualizingTimelinePanel.SliderProperty);
			}
			set
			{
				this.SetValue(VirtualizingTimelinePanel.SliderProperty, value);
			}
		}

		public Thickness Padding
		{
			get
			{
				return (Thickness)this.GetValue(VirtualizingTimelinePanel.PaddingProperty);
			}
			set
			{
				this.SetValue(VirtualizingTimelinePanel.PaddingProperty, value);
			}
		}

		/// <summary>
		/// The visible start and end define the span mapped onto the panel width and the window
		/// used to filter edge-group items.
		/// </summary>
		public DateTime VisiblePeriodEnd
		{
			get;
			set;
		}

		public DateTime VisiblePeriodStart
		{
			get;
			set;
		}

		public TimelineGroupData[] DataGroups
		{
			get
			{
				// Returns null when there is no owner or the owner has no groups. The result is
				// copied into a new array unless it already is one, so a call may allocate.
				TimelineItemGroupControl parent = this.GetParent() as TimelineItemGroupControl;
				if (parent == null || parent.DataGroups == null || parent.DataGroups.Count() == 0)
				{
					return null;
				}
				if (parent.DataGroups is TimelineGroupData[])
				{
					return (TimelineGroupData[])parent.DataGroups;
				}
				return parent.DataGroups.Cast<TimelineGroupData>().ToArray<TimelineGroupData>();
			}
		}

		private double PixelsPerTick
		{
			get
			{
				return this.pixelsPerTicks;
			}
			set
			{
				// Equal values return early, so OnPixelsPerTickChanged runs only on a real change.
				if (this.pixelsPerTicks == value)
				{
					return;
				}
				double oldPixelsPerTick = this.pixelsPerTicks;
				this.pixelsPerTicks = value;
				this.OnPixelsPerTickChanged(oldPixelsPerTick, value);
			}
		}

		private int RowsCount
		{
			get
			{
				TimelineGroupData[] dataGroups = this.DataGroups;
				if (dataGroups == null)
				{
					return 0;
				}
				// Panel height in rows is the largest row count among the groups, not their sum;
				// it is 0 when there are no groups.
				return dataGroups.Max((TimelineGroupData @group) => @group.RowsCount);
			}
		}

		void IWeakEventListener<RadRoutedEventArgs>.ReceiveWeakEvent(object sender, RadRoutedEventArgs args)
		{
			this.OnSliderSelectionChanged(sender, args);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			if (this.Slider == null)
			{
				return base.ArrangeOverride(finalSize);
			}
			// Arrange re-reads the slider and rescales with the final size, which can differ from
			// the measured size.
			Size result = base.ArrangeOverride(finalSize);
			this.UpdateScroll(result);
			long ticks = this.VisiblePeriodStart.Ticks;
			double carriedRemainder = 0;
			double nextRemainder = 0;
			// When the first child has a duration, the rounding carry is seeded with the
			// fractional pixel part of its offset from the visible start.
			if (base.InternalChildren.Count > 0)
			{
				TimelineDataItem timelineDataItem = (TimelineDataItem)(base.InternalChildren[0] as System.Windows.FrameworkElement).DataContext;
				if (timelineDataItem.Duration > TimeSpan.Zero)
				{
					long startOffsetTicks = timelineDataItem.Start.Ticks - ticks;
					this.CalculateItemSize(startOffsetTicks, 0, out nextRemainder, null);
					carriedRemainder = nextRemainder;
				}
			}
			double top = this.Padding.Top;
			double pixelsPerTick = this.PixelsPerTick;
			foreach (System.Windows.FrameworkElement current in base.InternalChildren)
			{
				TimelineDataItem dataItem = (TimelineDataItem)current.DataContext;
				double height = current.DesiredSize.Height;
				// An item starting before the visible start gets a negative x. At 0.5 px per tick,
				// an item starting 100 ticks early gets left = -50, and the clip set on resize
				// hides the overflow.
				double left = (dataItem.Start.Ticks - ticks) * pixelsPerTick;
				double rowTop = dataItem.RowIndex * height;
				// When the group's rows at natural height exceed the arranged height, the rows are
				// squeezed evenly. Example: height 20, 5 rows and 60 px available gives 100 > 60,
				// so rows are 12 px apart and row 2 sits at 24. The child keeps its height of 20.
				if (dataItem.RowsInGroup * height > result.Height)
				{
					rowTop = dataItem.RowIndex * (result.Height / dataItem.RowsInGroup);
				}
				double width = current.DesiredSize.Width;
				// Items with a duration get a width derived from time. Zero-duration items keep
				// their desired width and are centered on their start time.
				if (dataItem.Duration > TimeSpan.Zero)
				{
					width = this.CalculateItemSize(dataItem.Ticks, carriedRemainder, out nextRemainder, current);
					carriedRemainder = nextRemainder;
				}
				else
				{
					left -= width / 2.0;
				}
				current.Arrange(new Rect(left, rowTop + top, width, height));
			}
			return result;
		}

		protected override Size MeasureOverride(Size availableSize)
		{
			if (this.Slider == null)
			{
				return base.MeasureOverride(availableSize);
			}
			// Infinite extents become 0. With no finite width there is no scale, so the panel
			// reports an empty size.
			Size size = VirtualizingTimelinePanel.CalculateAvailableSize(availableSize);
			if (size.Width == 0)
			{
				return Size.Empty;
			}
			// The scale and visible period must be current before VirtualizeChildren decides which
			// containers to realize.
			this.UpdateScroll(size);
			this.VirtualizeChildren();
			// Gives a fallback row height from a temporary container only when nothing is
			// realized; otherwise it returns 0 and the loop below supplies the height.
			double rowHeight = this.MeasureRow(availableSize);
			double carriedRemainder = 0;
			double nextRemainder = 0;
			foreach (System.Windows.FrameworkElement current in base.InternalChildren)
			{
				TimelineDataItem timelineDataItem = (TimelineDataItem)current.DataContext;
				// Zero-duration items are measured against the full available width. Duration
				// items are measured against their time width, with the floored-off fraction
				// carried to the next item.
				double width = availableSize.Width;
				if (timelineDataItem.Duration > TimeSpan.Zero)
				{
					width = this.CalculateItemSize(timelineDataItem.Ticks, carriedRemainder, out nextRemainder, current);
					carriedRemainder = nextRemainder;
				}
				current.Measure(new Size(width, availableSize.Height));
				size.Height = Math.Max(size.Height, current.DesiredSize.Height);
				rowHeight = Math.Max(rowHeight, current.DesiredSize.Height);
			}
			// The final height is the row count times the tallest child, capped by a finite
			// available height; this replaces the height gathered in the loop.
			if (!double.IsInfinity(availableSize.Height))
			{
				size.Height = Math.Min(availableSize.Height, rowHeight * this.RowsCount);
			}
			else
			{
				size.Height = rowHeight * this.RowsCount;
			}
			return size;
		}

		/// <summary>
		/// Called by CleanUp after a virtualization pass that added or removed containers.
		/// </summary>
		protected virtual void OnChildrenChanged()
		{
		}

		/// <summary>
		/// Called from the PixelsPerTick setter only when the scale actually changes.
		/// </summary>
		protected virtual void OnPixelsPerTickChanged(double oldValue, double newValue)
		{
		}

		/// <summary>
		/// Drops the subscription to the previous slider before subscribing to the new one, so at
		/// most one slider triggers re-measures.
		/// </summary>
		private static void OnSliderChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			VirtualizingTimelinePanel virtualizingTimelinePanel = sender as VirtualizingTimelinePanel;
			RadSlider radSlider = e.NewValue as RadSlider;
			if (virtualizingTimelinePanel.sliderSelectionChangedToken != null)
			{
				virtualizingTimelinePanel.sliderSelectionChangedToken.Unsubscribe();
				virtualizingTimelinePanel.sliderSelectionChangedToken = null;
			}
			if (radSlider != null)
			{
				virtualizingTimelinePanel.sliderSelectionChangedToken = WeakEvent.Subscribe<RadSlider, RadRoutedEventArgs>("SelectionChanged", radSlider, virtualizingTimelinePanel);
			}
		}

		private static void OnPaddingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			VirtualizingTimelinePanel virtualizingTimelinePanel = sender as VirtualizingTimelinePanel;
			virtualizingTimelinePanel.InvalidateMeasure();
		}

		/// <summary>
		/// Maps an infinite width or height to 0; MeasureOverride treats a width of 0 as nothing to
		/// lay out.
		/// </summary>
		private static Size CalculateAvailableSize(Size availableSize)
		{
			double width = double.IsInfinity(availableSize.Width) ? 0.0 : availableSize.Width;
			double height = double.IsInfinity(availableSize.Height) ? 0.0 : availableSize.Height;
			Size result = new Size(width, height);
			return result;
		}

		/// <summary>
		/// Example: 1000 px over a 10-second span (100,000,000 ticks) gives 0.00001 px per tick. A
		/// zero span divides to infinity or NaN (0/0) and yields 0, which makes every duration
		/// width 0.
		/// </summary>
		private static double CalculatePixelsPerTick(double size, long ticks)
		{
			double pixelsPerTick = size / ticks;
			if (double.IsInfinity(pixelsPerTick) || double.IsNaN(pixelsPerTick))
			{
				pixelsPerTick = 0.0;
			}
			return pixelsPerTick;
		}

		/// <summary>
		/// Converts a tick length to whole pixels and carries the dropped fraction forward. At 0.5
		/// px per tick, two 5-tick items give 2.5 → 2 (carry 0.5), then 3.0 → 3 (carry 0), so the
		/// summed widths track the time scale. If the child holds a TimelineItemControl, its
		/// MinWidth and MaxWidth clamp the width before flooring.
		/// </summary>
		private double CalculateItemSize(long ticks, double remainderIn, out double remainderOut, System.Windows.FrameworkElement child = null)
		{
			double width = this.CalculateItemSize(ticks) + remainderIn;
			TimelineItemControl timelineItemControl;
			if (child != null && (timelineItemControl = child.GetChildren<TimelineItemControl>().FirstOrDefault<TimelineItemControl>()) != null)
			{
				double minWidth = timelineItemControl.MinWidth;
				double maxWidth = timelineItemControl.MaxWidth;
				if (width < minWidth)
				{
					width = minWidth;
				}
				else
				{
					if (width > maxWidth)
					{
						width = maxWidth;
					}
				}
			}
			double flooredWidth = Math.Floor(width);
			remainderOut = width - flooredWidth;
			return flooredWidth;
		}

		private double CalculateItemSize(long ticks)
		{
			return ticks * this.PixelsPerTick;
		}

		private double CalculatePixelsPerTick(double size)
		{
			return VirtualizingTimelinePanel.CalculatePixelsPerTick(size, this.VisiblePeriodEnd.Ticks - this.VisiblePeriodStart.Ticks);
		}

		/// <summary>
		/// Walks the children backwards so that removals don't shift indices still to be visited. A
		/// child's item index comes from the generator, and the child is removed from both the
		/// panel and the generator unless its item lies in the inner range or in the edge list.
		/// When the inner range is -1..-1, only edge-listed children survive.
		/// </summary>
		private void CleanUp(List<int> edgeIndeces, int startIndex, int endIndex, bool childrenChanged)
		{
			IRecyclingItemContainerGenerator recyclingItemContainerGenerator = base.ItemContainerGenerator as IRecyclingItemContainerGenerator;
			for (int i = base.InternalChildren.Count - 1; i >= 0; i--)
			{
				GeneratorPosition generatorPosition = new GeneratorPosition(i, 0);
				int itemIndex = recyclingItemContainerGenerator.IndexFromGeneratorPosition(generatorPosition);
				if (itemIndex < startIndex || itemIndex > endIndex)
				{
					if (!edgeIndeces.Contains(itemIndex))
					{
						this.RemoveInternalChildRange(i, 1);
						recyclingItemContainerGenerator.Remove(generatorPosition, 1);
						childrenChanged = true;
					}
				}
			}
			if (childrenChanged)
			{
				this.OnChildrenChanged();
			}
		}

		private void OnSliderSelectionChanged(object sender, RadRoutedEventArgs e)
		{
			this.InvalidateMeasure();
		}

		/// <summary>
		/// Every resize replaces the clip with the panel bounds, so children placed partly outside
		/// the visible period are cut at the edges.
		/// </summary>
		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			RectangleGeometry rectangleGeometry = new RectangleGeometry();
			rectangleGeometry.Rect = new Rect(new Point(0.0, 0.0), e.NewSize);
			this.Clip = rectangleGeometry;
		}

		/// <summary>
		/// Finds the group indexes for the visible start and end by binary search. This relies on
		/// the groups being sorted and comparable against a DateTime.
		/// </summary>
		private bool TryGetVisibleGroupRange(out int startIndex, out int endIndex)
		{
			startIndex = -1;
			endIndex = -1;
			TimelineGroupData[] dataGroups = this.DataGroups;
			if (dataGroups == null || dataGroups.Count<TimelineGroupData>() == 0)
			{
				return false;
			}
			IEnumerable<TimelineGroupData> enumerable = dataGroups.Cast<TimelineGroupData>();
			if (enumerable == null)
			{
				return false;
			}
			TimelineGroupData[] groups = enumerable.ToArray<TimelineGroupData>();
			// A negative search result is complemented into the insertion point. A start past the
			// last group means nothing is visible, while an end past it is clamped to the last
			// group.
			startIndex = Array.BinarySearch(groups, this.VisiblePeriodStart);
			if (startIndex < 0)
			{
				startIndex = ~startIndex;
			}
			if (startIndex >= groups.Length)
			{
				return false;
			}
			endIndex = Array.BinarySearch(groups, this.VisiblePeriodEnd);
			if (endIndex < 0)
			{
				endIndex = ~endIndex;
			}
			if (endIndex >= groups.Length)
			{
				endIndex = groups.Length - 1;
			}
			return true;
		}

		/// <summary>
		/// Turns a group range into the span of item indexes from the first item of the first
		/// non-empty group to the last item of the last non-empty group. An invalid or all-empty
		/// range leaves both at -1. The groups in between are covered by this index span alone, so
		/// item indexes must ascend across groups.
		/// </summary>
		private void GetVisibleItemRange(out int startIndex, out int endIndex, int groupStartIndex, int groupEndIndex)
		{
			startIndex = -1;
			endIndex = -1;
			TimelineGroupData[] dataGroups = this.DataGroups;
			if (0 <= groupStartIndex && groupStartIndex <= groupEndIndex && groupEndIndex < dataGroups.Length)
			{
				// Groups without items are skipped from both ends; inner groups only need to lie
				// within the bounding range.
				while (groupStartIndex <= groupEndIndex && (dataGroups[groupStartIndex].DataItems == null || dataGroups[groupStartIndex].DataItems.Count == 0))
				{
					groupStartIndex++;
				}
				while (groupEndIndex >= groupStartIndex && (dataGroups[groupEndIndex].DataItems == null || dataGroups[groupEndIndex].DataItems.Count == 0))
				{
					groupEndIndex--;
				}
				if (groupStartIndex <= groupEndIndex)
				{
					startIndex = dataGroups[groupStartIndex].DataItems[0].Index;
					List<TimelineDataItem> dataItems = dataGroups[groupEndIndex].DataItems;
					endIndex = dataItems[dataItems.Count - 1].Index;
				}
			}
		}

		/// <summary>
		/// Copies the slider's minimum, maximum and selection into the period properties, then
		/// derives the scale from the given width.
		/// </summary>
		private void UpdateScroll(Size size)
		{
			if (this.Slider != null)
			{
				this.PeriodStart = this.Slider.Minimum.ToDateTime();
				this.PeriodEnd = this.Slider.Maximum.ToDateTime();
				this.VisiblePeriodStart = this.Slider.Selection.Start.ToDateTime();
				this.VisiblePeriodEnd = this.Slider.Selection.End.ToDateTime();
			}
			this.PixelsPerTick = this.CalculatePixelsPerTick(size.Width);
		}

		[Conditional("DEBUG")]
		private void VerifyRealizedChild(UIElement child, int childIndex)
		{
			UIElement realizedChild = base.InternalChildren[childIndex];
		}

		/// <summary>
		/// Realizes containers in three steps: overlapping items of the first visible group, every
		/// item of the groups strictly between the first and last, then overlapping items of the
		/// last group. CleanUp then removes everything else. If the group search fails, nothing is
		/// realized or removed.
		/// </summary>
		private void VirtualizeChildren()
		{
			int startGroupIndex;
			int endGroupIndex;
			if (!this.TryGetVisibleGroupRange(out startGroupIndex, out endGroupIndex))
			{
				return;
			}
			List<int> list;
			UIElementCollection internalChildren = base.InternalChildren;
			bool childrenChanged = this.VirtualizeEdgeGroupChildren(startGroupIndex, out list);
			int startItemIndex;
			int endItemIndex;
			// Passing the edge groups' neighbours leaves the edge groups out, since they are
			// filtered by time. With one or two visible groups the range is empty and both indexes
			// stay -1.
			this.GetVisibleItemRange(out startItemIndex, out endItemIndex, startGroupIndex + 1, endGroupIndex - 1);
			if (startItemIndex >= 0 && endItemIndex >= 0)
			{
				IItemContainerGenerator itemContainerGenerator = base.ItemContainerGenerator;
				GeneratorPosition generatorPosition = itemContainerGenerator.GeneratorPositionFromIndex(startItemIndex);
				// A zero offset means the start item already has a container at that child index.
				// Otherwise the position refers to the preceding realized child, so insertion goes
				// one place after it.
				int insertIndex = (generatorPosition.Offset == 0) ? generatorPosition.Index : (generatorPosition.Index + 1);
				using (itemContainerGenerator.StartAt(generatorPosition, GeneratorDirection.Forward, true))
				{
					for (int i = startItemIndex; i <= endItemIndex; i++)
					{
						bool isNewlyRealized;
						UIElement container = itemContainerGenerator.GenerateNext(out isNewlyRealized) as UIElement;
						// A new container is inserted at the running index so the children stay in
						// item order. A recycled container that is no longer a child is put back.
						// Either way it is prepared before layout.
						if (isNewlyRealized)
						{
							if (insertIndex >= internalChildren.Count)
							{
								base.AddInternalChild(container);
							}
							else
							{
								base.InsertInternalChild(insertIndex, container);
							}
							itemContainerGenerator.PrepareItemContainer(container);
							childrenChanged = true;
						}
						else if (!base.InternalChildren.Contains(container))
						{
							base.InsertInternalChild(insertIndex, container);
							itemContainerGenerator.PrepareItemContainer(container);
							childrenChanged = true;
						}
						// The index advances for every item, realized or reused, so the next
						// container lands right after this one.
						insertIndex++;
					}
				}
			}
			// A single visible group is handled only once, as the first edge group.
			if (endGroupIndex > startGroupIndex)
			{
				List<int> endGroupVisibleIndices;
				bool endGroupChanged = this.VirtualizeEdgeGroupChildren(endGroupIndex, out endGroupVisibleIndices);
				childrenChanged |= endGroupChanged;
				list.AddRange(endGroupVisibleIndices);
			}
			this.CleanUp(list, startItemIndex, endItemIndex, childrenChanged);
		}

		/// <summary>
		/// For one edge group, realizes containers for the items that overlap the visible period,
		/// and lists every overlapping index so CleanUp keeps them. Returns whether any child was
		/// added; a group with no item list yields false and an empty list.
		/// </summary>
		private bool VirtualizeEdgeGroupChildren(int groupIndex, out List<int> visibleIndeces)
		{
			visibleIndeces = new List<int>();
			TimelineGroupData timelineGroupData = this.DataGroups[groupIndex];
			if (timelineGroupData.DataItems == null)
			{
				return false;
			}
			DateTime visiblePeriodStart = this.VisiblePeriodStart;
			DateTime visiblePeriodEnd = this.VisiblePeriodEnd;
			bool result = false;
			UIElementCollection internalChildren = base.InternalChildren;
			IItemContainerGenerator itemContainerGenerator = base.ItemContainerGenerator;
			foreach (TimelineDataItem current in timelineGroupData.DataItems)
			{
				// Overlap means a start before the visible end and an end at or after the visible
				// start. For a 10:00–11:00 window, an item from 9:30 to 10:00 qualifies, but one
				// starting at 11:00 does not.
				if (current.Start < visiblePeriodEnd && current.End >= visiblePeriodStart)
				{
					GeneratorPosition generatorPosition = itemContainerGenerator.GeneratorPositionFromIndex(current.Index);
					int insertIndex = (generatorPosition.Offset == 0) ? generatorPosition.Index : (generatorPosition.Index + 1);
					using (itemContainerGenerator.StartAt(generatorPosition, GeneratorDirection.Forward, true))
					{
						bool isNewlyRealized;
						UIElement container = itemContainerGenerator.GenerateNext(out isNewlyRealized) as UIElement;
						if (isNewlyRealized)
						{
							if (insertIndex >= internalChildren.Count)
							{
								base.AddInternalChild(container);
							}
							else
							{
								base.InsertInternalChild(insertIndex, container);
							}
							itemContainerGenerator.PrepareItemContainer(container);
							result = true;
						}
						else if (!base.InternalChildren.Contains(container))
						{
							base.InsertInternalChild(insertIndex, container);
							itemContainerGenerator.PrepareItemContainer(container);
							result = true;
						}
						visibleIndeces.Add(current.Index);
					}
				}
			}
			return result;
		}

		private ItemsControl GetParent()
		{
			return ItemsControl.GetItemsOwner(this);
		}

		/// <summary>
		/// Measures a temporarily realized container to get one row height, then removes it.
		/// Returns 0 when children already exist or no group has items.
		/// </summary>
		private double MeasureRow(Size availableSize)
		{
			double result = 0.0;
			System.Windows.FrameworkElement frameworkElement = this.AddChildToMeasure();
			if (frameworkElement != null)
			{
				frameworkElement.Measure(new Size(availableSize.Width, availableSize.Height));
				result = frameworkElement.DesiredSize.Height;
				this.RemoveChildToMeasure();
			}
			return result;
		}

		/// <summary>
		/// Realizes the container for the first item of the first group that has items, and only
		/// when the panel has no children. The container therefore lands at child 0, where
		/// RemoveChildToMeasure expects it.
		/// </summary>
		private System.Windows.FrameworkElement AddChildToMeasure()
		{
			if (base.InternalChildren.Count > 0)
			{
				return null;
			}
			TimelineGroupData[] dataGroups = this.DataGroups;
			if (dataGroups == null || dataGroups.Count<TimelineGroupData>() == 0)
			{
				return null;
			}
			TimelineGroupData timelineGroupData = this.DataGroups.FirstOrDefault((TimelineGroupData dataGroup) => dataGroup.DataItems != null && dataGroup.DataItems.Count > 0);
			if (timelineGroupData == null)
			{
				return null;
			}
			System.Windows.FrameworkElement result = null;
			UIElementCollection internalChildren = base.InternalChildren;
			IItemContainerGenerator itemContainerGenerator = base.ItemContainerGenerator;
			GeneratorPosition generatorPosition = itemContainerGenerator.GeneratorPositionFromIndex(timelineGroupData.DataItems[0].Index);
			int insertIndex = (generatorPosition.Offset == 0) ? generatorPosition.Index : (generatorPosition.Index + 1);
			using (itemContainerGenerator.StartAt(generatorPosition, GeneratorDirection.Forward, true))
			{
				bool isNewlyRealized;
				UIElement container = itemContainerGenerator.GenerateNext(out isNewlyRealized) as UIElement;
				if (isNewlyRealized)
				{
					if (insertIndex >= internalChildren.Count)
					{
						base.AddInternalChild(container);
					}
					else
					{
						base.InsertInternalChild(insertIndex, container);
					}
					itemContainerGenerator.PrepareItemContainer(container);
				}
				else if (!internalChildren.Contains(container))
				{
					base.InsertInternalChild(insertIndex, container);
					itemContainerGenerator.PrepareItemContainer(container);
				}
				result = (container as System.Windows.FrameworkElement);
			}
			return result;
		}

		/// <summary>
		/// Removes child 0 and its generator entry, undoing AddChildToMeasure.
		/// </summary>
		private void RemoveChildToMeasure()
		{
			IRecyclingItemContainerGenerator recyclingItemContainerGenerator = base.ItemContainerGenerator as IRecyclingItemContainerGenerator;
			GeneratorPosition generatorPosition = new GeneratorPosition(0, 0);
			this.RemoveInternalChildRange(0, 1);
			recyclingItemContainerGenerator.Remove(generatorPosition, 1);
		}
	}
}
