/*
 * Lays out timeline annotations along the time axis of a TimeBarPanel. Each annotation is placed
 * at the offset of its StartDate and sized by its Duration, or by its own desired width when it
 * has no duration. All other children fill the whole panel and set its minimum height. Without a
 * Slider, only the non-annotation children are handled and the base layout is used. After
 * arranging, the panel clips itself, extending the clip upward by the most negative annotation top
 * margin.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls.TimeBar;

namespace Telerik.Windows.Controls.Timeline
{
    public class TimelineAnnotationsPanel : TimeBarPanel
    {
        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (FrameworkElement currentChild in this.Children)
            {
                if (!(currentChild is TimelineAnnotation))
                {
                    currentChild.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
                }
            }

            if (this.Slider == null)
                return base.ArrangeOverride(finalSize);

            var arrangeSize = base.ArrangeOverride(finalSize);
            this.UpdateScroll(arrangeSize);

            // Starts at 0, so only negative top margins move the clip: margins of -12 and 5 give
            // -12, and the clip then starts at y = -12 with height finalSize.Height + 12.
            double minTopOffset = 0;
            foreach (FrameworkElement currentChild in this.Children)
            {
                //items in panel
                if (currentChild is TimelineAnnotation)
                {
                    var item = currentChild as TimelineAnnotation;

                    var offset = this.CalculateOffset(item.StartDate);
                    var size = currentChild.DesiredSize.Width;

                    if (item.Duration > TimeSpan.Zero)
                    {
                        size = this.CalculateItemSize(item.Duration.Ticks);
                    }

                    minTopOffset = Math.Min(minTopOffset, item.Margin.Top);
                    currentChild.Arrange(new Rect(offset, 0, size, arrangeSize.Height));
                }

            }

            this.UpdateClip(finalSize, minTopOffset);

            return arrangeSize;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var slotSize = TimeBarPanelBase.CalculateAvailableSize(availableSize);

            foreach (FrameworkElement currentChild in this.Children)
            {
                //add whatever children are not TimelineAnnotation to the height of the slot
                if (!(currentChild is TimelineAnnotation))
                {
                    currentChild.Measure(availableSize);
                    // The slot grows to the tallest non-annotation child, so annotations are
                    // measured to that height.
                    slotSize.Height = Math.Max(slotSize.Height, currentChild.DesiredSize.Height);
                }
            }

            if (this.Slider != null)
            {
                //If width is 0, it is payload measurement and infinite measure should be returned
                if (slotSize.Width == 0)
                    return Size.Empty;

                this.UpdateScroll(slotSize);                
                
                foreach (FrameworkElement currentChild in this.Children)
                {
                    if (currentChild is TimelineAnnotation)
                    {
                        var item = currentChild as TimelineAnnotation;

                        var itemSize = slotSize.Width;

                        if (item.Duration > TimeSpan.Zero)
                        {
                            // An explicit Width is cleared so that the duration-derived width
                            // decides the annotation's size; an annotation without duration is
                            // measured against the full slot width.
                            item.ClearValue(TimelineAnnotation.WidthProperty);
                            itemSize = this.CalculateItemSize(item.Duration.Ticks);
                        }

                        currentChild.Measure(new Size(itemSize, slotSize.Height));
                    }
                }
            }

            return slotSize;
        }

        /// <summary>
        /// Overridden empty so that the base size-change handling does not run.
        /// </summary>
        protected override void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // do nothing
        }

        private void UpdateClip(Size panelSize, double topMargin)
        {
            var rectangleGeometry = new RectangleGeometry();
            rectangleGeometry.Rect = new Rect(new Point(0, topMargin), new Size(panelSize.Width, panelSize.Height - topMargin));

            this.Clip = rectangleGeometry;
        }
    }
}
