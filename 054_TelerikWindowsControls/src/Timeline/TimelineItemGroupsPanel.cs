using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows;

namespace Telerik.Windows.Controls.Timeline
{
	/// <summary>
	/// Represents a panel that arranges all direct childs (<see cref="TimelineItemGroupControl"/> elements) in a symmetric grid ordered vertically depending on the desired heights of all direct children.
	/// </summary>
	public class TimelineItemGroupsPanel : Panel
	{
		/// <summary>
		/// Identifies the <see cref="TimelineItemGroupsPanel.Padding"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PaddingProperty = DependencyPropertyExtensions.Register(
			"Padding",
			typeof(Thickness),
			typeof(TimelineItemGroupsPanel),
			new PropertyMetadata(OnPaddingChanged));

		/// <summary>
		/// Identifies the <see cref="TimelineItemGroupsPanel.VerticalScrollBar"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty VerticalScrollBarProperty = DependencyProperty.Register("VerticalScrollBar", typeof(TimelineScrollBar), typeof(TimelineItemGroupsPanel), new PropertyMetadata(OnVerticalScrollBarChanged));

		/// <summary>
		/// Gets or sets a thickness value that describes the amount of empty space within <see cref="TimelineItemGroupsPanel"/> at the top.
		/// </summary>
		/// <returns>The thickness value that represents the amount of empty space applied to the <see cref="TimelineItemGroupsPanel"/>. The default value is a <see cref="Thickness"/> object with all of its values set to 0.</returns>
		public Thickness Padding
		{
			get { return (Thickness)this.GetValue(PaddingProperty); }
			set { this.SetValue(PaddingProperty, value); }
		}

		/// <summary>
		/// Gets or sets the <see cref="TimelineScrollBar"/> used to control the zooming and scrolling in this <see cref="TimelineItemGroupsPanel"/>.
		/// </summary>
		[Description("Gets or sets the TimelineScrollBar used to control the zooming and scrolling in this TimelineItemGroupsPanel.")]
		public TimelineScrollBar VerticalScrollBar
		{
			get { return (TimelineScrollBar)this.GetValue(TimelineItemGroupsPanel.VerticalScrollBarProperty); }
			set { this.SetValue(TimelineItemGroupsPanel.VerticalScrollBarProperty, value); }
		}

		/// <summary>
		/// Full stacked height of all groups plus top and bottom padding, cached by
		/// UpdateVerticalScroll so arrange can turn the scroll bar's fractional SelectionStart into
		/// a pixel offset.
		/// </summary>
		private double ContentHeight { get; set; }

		/// <summary>
		/// While true, MeasureOverride re-measures only children that are playing an animation and
		/// leaves the others at their last desired size.
		/// </summary>
		private bool IsChildrenResizeSuspended { get; set; }

		internal void SuspendChildrenResize()
		{
			this.IsChildrenResizeSuspended = true;
		}

		internal void ResumeChildrenResize()
		{
			this.IsChildrenResizeSuspended = false;
		}

		/// <summary>
		/// Content arrangement.
		/// </summary>
		/// <param name="finalSize">The size that this object should use to arrange its child elements.</param>
		protected override Size ArrangeOverride(Size finalSize)
		{
			// The base arrange result is returned unchanged; children are then placed here one
			// under another.
			var baseSize = base.ArrangeOverride(finalSize);

			double verticalOffset = 0;
			if (this.VerticalScrollBar != null && this.VerticalScrollBar.ScrollBarVisibility != System.Windows.Controls.ScrollBarVisibility.Hidden)
			{
				// SelectionStart is a fraction of the content height, e.g. 0.25 of 800 pixels
				// scrolls the groups up by 200.
				verticalOffset = this.ContentHeight * this.VerticalScrollBar.SelectionStart;
			}

			double top = this.Padding.Top - verticalOffset;
			foreach (FrameworkElement child in this.Children)
			{
				// Children keep their desired height, so any shrinking must already have happened
				// in measure.
				child.Arrange(new Rect(new Point(0, top), child.DesiredSize));
				top += child.DesiredSize.Height;
			}

			return baseSize;
		}

		/// <summary>
		/// Content measurement.
		/// </summary>
		/// <param name="availableSize">The available size that this object can give to child elements.</param>
		protected override Size MeasureOverride(Size availableSize)
		{
			if (this.IsChildrenResizeSuspended)
			{
				foreach (FrameworkElement child in this.Children)
				{
					// Every child must derive from ExpandableHeaderedItemsControl, otherwise item
					// is null here.
					var item = child as ExpandableHeaderedItemsControl;
					if (item.IsPlayingAnimation)
					{
						// Only the child which is animated should change its size.
						child.Measure(new Size(availableSize.Width, double.PositiveInfinity));
					}
				}

				return base.MeasureOverride(availableSize);
			}

			// Infinite dimensions become 0, so size starts from the finite available space and
			// only grows with the children.
			Size size = CalculateAvailableSize(availableSize);

			// Calculating the desired size of this panel and performing first measure phase.

			double contentHeight = 0;
			double headerHeight = 0;
			foreach (FrameworkElement child in Children)
			{
				child.Measure(new Size(availableSize.Width, double.PositiveInfinity));
				size.Width = System.Math.Max(size.Width, child.DesiredSize.Width);
				size.Height = System.Math.Max(size.Height, child.DesiredSize.Height);

				contentHeight += child.DesiredSize.Height;
				// Assumes every child is a TimelineItemGroupControl; the summed header heights set
				// the floor when shrinking.
				headerHeight += (child as TimelineItemGroupControl).HeaderControl.DesiredSize.Height;
			}

			// Zero item count. Nothing to do.
			if (contentHeight <= 0)
			{
				// No content, so the scroll bar selection is reset rather than left pointing at
				// stale content.
				ResetVerticalScroll();
				return base.MeasureOverride(availableSize);
			}

			var padding = this.Padding;
			var paddingTotal = padding.Top + padding.Bottom;
			if (this.VerticalScrollBar == null || this.VerticalScrollBar.ScrollBarVisibility == System.Windows.Controls.ScrollBarVisibility.Hidden)
			{
				// VerticalScrollBar is not specified. Performing another measure phase because the available size may be exceeded.
				if (!double.IsInfinity(availableSize.Height))
				{
					double targetContentHeight = availableSize.Height - paddingTotal;
					double fullTargetContentHeight = availableSize.Height - padding.Top;
					if (contentHeight > targetContentHeight)
					{
						//Stretching the headers in case the content height of the headers is smaller than the available size for the
						// headers or reducing after that the height of the content equally so that the children fit the available size.
						if (headerHeight > 0 && headerHeight >= targetContentHeight)
						{
							double heightRatio = fullTargetContentHeight / headerHeight;
							if (heightRatio < 0)
							{
								heightRatio = 0;
							}

							foreach (FrameworkElement child in this.Children)
							{
								double expHeight = ((child as TimelineItemGroupControl).HeaderControl.DesiredSize).Height;
								double newHeight = heightRatio * expHeight;
								child.Measure(new Size(availableSize.Width, newHeight));
								size.Width = System.Math.Max(size.Width, child.DesiredSize.Width);
								size.Height = System.Math.Max(size.Height, child.DesiredSize.Height);
							}
						}
						else
						{
							// Otherwise headers keep their size and only the part below each
							// header shrinks, e.g. 400 available, 100 headers and 700 total gives
							// (400-100)/(700-100) = 0.5.
							double heightRatio = (fullTargetContentHeight - headerHeight) / (contentHeight - headerHeight);
							if (heightRatio < 0)
							{
								heightRatio = 0;
							}

							foreach (FrameworkElement child in this.Children)
							{
								double oldHeight = child.DesiredSize.Height;
								double expHeight = ((child as TimelineItemGroupControl).HeaderControl.DesiredSize).Height;
								// Groups with nothing below the header are left at their first
								// measure.
								if (oldHeight > expHeight)
								{
									double newHeight = expHeight + heightRatio * (oldHeight - expHeight);

									child.Measure(new Size(availableSize.Width, newHeight));
									size.Width = System.Math.Max(size.Width, child.DesiredSize.Width);
									size.Height = System.Math.Max(size.Height, child.DesiredSize.Height);
								}
							}
						}
					}
				}
				else
				{
					// With unlimited height and no scroll bar, the panel asks for all content plus
					// padding.
					size.Height = contentHeight + paddingTotal;
				}
			}
			else
			{
				// With a visible scroll bar, children keep their full height and scrolling plus
				// clipping hide the overflow.
				UpdateVerticalScroll(contentHeight + paddingTotal, availableSize);
			}

			UpdateClip(availableSize);

			return size;
		}

		private static void OnPaddingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var tiGroupsPanel = sender as TimelineItemGroupsPanel;
			tiGroupsPanel.InvalidateMeasure();
		}

		private static void OnVerticalScrollBarChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			var tiGroupsPanel = sender as TimelineItemGroupsPanel;

			// Unsubscribe events.
			TimelineScrollBar oldScrollBar = e.OldValue as TimelineScrollBar;
			if (oldScrollBar != null)
			{
				// Detaching from the old scroll bar stops it from invalidating this panel once
				// replaced.
				oldScrollBar.SelectionChanged -= tiGroupsPanel.OnVerticalScrollBarSelectionChanged;
			}

			// Subscribe events.
			TimelineScrollBar newScrollBar = e.NewValue as TimelineScrollBar;
			if (newScrollBar != null)
			{
				newScrollBar.SelectionChanged += tiGroupsPanel.OnVerticalScrollBarSelectionChanged;
			}

			tiGroupsPanel.InvalidateMeasure();
		}

		private static Size CalculateAvailableSize(Size availableSize)
		{
			double width = double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width;
			double height = double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height;
			return new Size(width, height);
		}

		private void ResetVerticalScroll()
		{
			TimelineScrollBar vsb = this.VerticalScrollBar;
			if (vsb != null)
			{
				vsb.ResetScollBarSelection();
			}
		}

		private void UpdateVerticalScroll(double contentHeight, Size availableSize)
		{
			TimelineScrollBar vsb = this.VerticalScrollBar;

			if (vsb != null && vsb.ScrollBarVisibility != System.Windows.Controls.ScrollBarVisibility.Hidden)
			{
				double oldValue = vsb.SelectionStart;
				// The visible fraction is available height over content height, e.g. 400 of 1000
				// from a start of 0.7 gives an end of 1.1.
				double selectionEnd = oldValue + (availableSize.Height / contentHeight);

				vsb.SelectionEnd = System.Math.Min(selectionEnd, vsb.Maximum);

				// When the end passes Maximum, the start is moved back by the overshoot so the
				// window keeps its size, e.g. 1.1 clipped to 1 moves 0.7 to 0.6.
				double offset = selectionEnd - vsb.SelectionEnd;
				double newSelectionStart = oldValue - offset;
				vsb.SelectionStart = System.Math.Max(newSelectionStart, vsb.Minimum);

				this.ContentHeight = contentHeight;
			}
		}

		private void OnVerticalScrollBarSelectionChanged(object sender, RadRoutedEventArgs e)
		{
			this.InvalidateArrange();
		}

		private void UpdateClip(Size panelSize)
		{
			var vsb = this.VerticalScrollBar;
			RectangleGeometry geometry = null;

			// The clip starts below the top padding so scrolled content never draws over it;
			// without a visible scroll bar the clip is removed.
			if (vsb != null && vsb.ScrollBarVisibility != System.Windows.Controls.ScrollBarVisibility.Hidden)
			{
				geometry = new RectangleGeometry();
				geometry.Rect = new Rect(
					new Point(0, this.Padding.Top),
					new Size(
						panelSize.Width,
						Math.Max(0, panelSize.Height - this.Padding.Top)));
			}

			this.Clip = geometry;
		}
	}
}
