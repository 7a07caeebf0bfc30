/*
 * Lays out PeriodSpan items side by side, each as wide as its duration in ticks multiplied by
 * PixelsPerTick, and creates containers only for items inside the visible period. A change in the
 * Slider selection invalidates measure. MeasureOverride then copies the slider's range and
 * selection into the period properties through UpdateScroll, derives PixelsPerTick, realizes the
 * visible items through the ItemContainerGenerator and recycles the rest. ArrangeOverride places
 * children left to right from the first item's offset, carrying fractional pixels between items so
 * each width is whole. Without a Slider, both passes fall back to the base panel.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace Telerik.Windows.Controls.TimeBar
{
    public class VirtualizingTimeBarPanel : VirtualizingPanel
    {
        /// <summary>
        /// Setting this moves the SelectionChanged subscription from the old slider to the new one.
        /// </summary>
        public static readonly DependencyProperty SliderProperty = DependencyProperty.Register(
            "Slider",
            typeof(RadSlider),
            typeof(VirtualizingTimeBarPanel),
            new PropertyMetadata(OnSliderChanged));
        /// <summary>
        /// Written only through the PixelsPerTick setter, so every change raises
        /// OnPixelsPerTickChanged.
        /// </summary>
        private double pixelsPerTicks;

        public VirtualizingTimeBarPanel()
        {
            // Clips the panel to its own bounds, because the first child can be arranged at a
            // negative x or run past the right edge.
            this.SizeChanged += this.OnSizeChanged;
        }

        [Description("Gets or sets the end of the period that the panel visualizes. The PeriodEnd value itself is excluded from the period.")]
        public DateTime PeriodEnd { get; set; }

        [Description("Gets or sets the start of the period that the control visualizes.")]
        public DateTime PeriodStart { get; set; }

        [Description("Gets or sets the RadSlider used to control the zooming and scrolling in this VirtualizingTimeBarPanel.")]
        public RadSlider Slider
        {
            get
            {
                return (RadSlider)this.GetValue(SliderProperty);
            }
            set
            {
                this.SetValue(SliderProperty, value);
            }
        }

        [Description("Gets or sets the end of the visible period.")]
        public DateTime VisiblePeriodEnd { get; set; }

        [Description("Gets or sets the start of the visible period.")]
        public DateTime VisiblePeriodStart { get; set; }

        internal double PixelsPerTick
        {
            get { return this.pixelsPerTicks; }
            set
            {
                // Exact comparison: assigning an equal value raises no change notification.
                if (this.pixelsPerTicks == value)
                {
                    return;
                }

                var oldValue = this.pixelsPerTicks;
                this.pixelsPerTicks = value;
                this.OnPixelsPerTickChanged(oldValue, value);
            }
        }

        private PeriodSpan[] AllItems
        {
            get
            {
                ItemsControl parent = this.GetParent();
                if (parent.ItemsSource == null)
                {
                    return null;
                }

                // Uses a PeriodSpan[] source directly; any other source is copied into a new array
                // on each access.
                PeriodSpan[] allItems = (parent.ItemsSource as PeriodSpan[]) ??
                                        parent.ItemsSource.Cast<PeriodSpan>().ToArray();

                return allItems;
            }
        }

        /// <summary>
        /// Converts a width into pixels per tick. For example, size 800 over 8000 ticks gives 0.1.
        /// Zero ticks gives Infinity, or NaN when size is also 0, and both become 0.
        /// </summary>
        internal static double CalculatePixelsPerTick(double size, long ticks)
        {
            var pixelInTicks = size / ticks;
            if (double.IsInfinity(pixelInTicks) || double.IsNaN(pixelInTicks))
            {
                pixelInTicks = 0;
            }

            return pixelInTicks;
        }

        /// <summary>
        /// An unbounded dimension becomes 0, so MeasureOverride treats infinite width as no room
        /// and returns Size.Empty.
        /// </summary>
        internal static Size CalculateAvailableSize(Size availableSize)
        {
            double width = double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width;
            double height = double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height;

            Size actualSize = new Size(width, height);
            return actualSize;
        }

        internal double CalculatePixelsPerTick(double size)
        {
            return VirtualizingTimeBarPanel.CalculatePixelsPerTick(size, this.VisiblePeriodEnd.Ticks - this.VisiblePeriodStart.Ticks);
        }

        /// <summary>
        /// Floors the size to whole pixels and carries the fraction into the next call. For
        /// example, at 0.5 pixels per tick, two 5-tick items give 2.5 → 2 with remainder 0.5, then
        /// 2.5 + 0.5 = 3 with remainder 0. The total, 5, matches the exact 10 × 0.5.
        /// </summary>
        internal double CalculateItemSize(long ticks, double remainderIn, out double remainderOut)
        {
            double itemSize = this.CalculateItemSize(ticks) + remainderIn;
            double itemSizeFractional = Math.Floor(itemSize);
            remainderOut = itemSize - itemSizeFractional;
            return itemSizeFractional;
        }

        internal double CalculateItemSize(long ticks)
        {
            return ticks * this.PixelsPerTick;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (this.Slider == null)
            {
                return base.ArrangeOverride(finalSize);
            }

            // Recomputes the scale from the final width, which can differ from the width seen
            // during measure.
            Size actualSize = base.ArrangeOverride(finalSize);
            this.UpdateScroll(actualSize);

            double startItem = 0;
            double remainderIn = 0;
            double remainderOut;
            double actualItemSize;

            // The first child starts at its start date's distance from VisiblePeriodStart. This is
            // negative when the item begins before the visible period, which shifts everything
            // left, and its leftover fraction feeds into the first width.
            if (this.InternalChildren.Count > 0)
            {
                var firstItem = (PeriodSpan)(this.InternalChildren[0] as FrameworkElement).DataContext;
                var firstItemOffsetInTicks = (firstItem.StartDate - this.VisiblePeriodStart).Ticks;
                actualItemSize = this.CalculateItemSize(firstItemOffsetInTicks, remainderIn, out remainderOut);
                remainderIn = remainderOut;
                startItem = actualItemSize;
            }

            // Positions accumulate, so children must be in item order; VirtualizeChildren inserts
            // them that way.
            foreach (FrameworkElement child in this.InternalChildren)
            {
                var item = (PeriodSpan)child.DataContext;
                actualItemSize = this.CalculateItemSize(item.Ticks, remainderIn, out remainderOut);
                remainderIn = remainderOut;

                child.Arrange(new Rect(startItem, 0, actualItemSize, actualSize.Height));
                startItem += actualItemSize;
            }

            return actualSize;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (this.Slider == null)
            {
                return base.MeasureOverride(availableSize);
            }

            var actualSize = VirtualizingTimeBarPanel.CalculateAvailableSize(availableSize);

            // Width is 0 when the available width was 0 or infinite; nothing is realized in that
            // case.
            if (actualSize.Width == 0)
            {
                return Size.Empty;
            }

            // Order matters: UpdateScroll sets the visible period, which VirtualizeChildren uses
            // to pick items, and PixelsPerTick, which the sizes below use.
            this.UpdateScroll(actualSize);
            this.VirtualizeChildren();

            double remainderIn = 0;
            double remainderOut;

            foreach (FrameworkElement child in this.InternalChildren)
            {
                var item = (PeriodSpan)child.DataContext;

                double itemSize = this.CalculateItemSize(item.Ticks, remainderIn, out remainderOut);
                remainderIn = remainderOut;

                // Children are measured against the original available height, which may be
                // infinite.
                child.Measure(new Size(itemSize, availableSize.Height));
                // Reported height is the larger of the finite available height (0 if it was
                // infinite) and the tallest child.
                actualSize.Height = Math.Max(actualSize.Height, child.DesiredSize.Height);
            }

            return actualSize;
        }

        /// <summary>
        /// Hook called after VirtualizeChildren or CleanUp adds or removes children.
        /// </summary>
        protected virtual void OnChildrenChanged()
        {
        }

        protected virtual void OnPixelsPerTickChanged(double oldValue, double newValue)
        {
        }

        /// <summary>
        /// The handler instance is taken from the panel whose property changed.
        /// </summary>
        private static void OnSliderChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var self = sender as VirtualizingTimeBarPanel;
            var oldSlider = e.OldValue as RadSlider;
            var newSlider = e.NewValue as RadSlider;

            if (oldSlider != null)
            {
                oldSlider.SelectionChanged -= self.OnSliderSelectionChanged;
            }

            if (newSlider != null)
            {
                newSlider.SelectionChanged += self.OnSliderSelectionChanged;
            }
        }

        /// <summary>
        /// Removes and recycles every child whose item index lies outside startIndex..endIndex.
        /// Walking backwards keeps the indexes of children not yet visited valid as earlier ones
        /// are removed.
        /// </summary>
        private void CleanUp(int startIndex, int endIndex)
        {
            var generator = this.ItemContainerGenerator as IRecyclingItemContainerGenerator;
            bool itemRemoved = false;
            for (int index = this.InternalChildren.Count - 1; index >= 0; index--)
            {
                // Offset 0 addresses the realized container at child position index, which assumes
                // the children follow the generator's realized order.
                var currentPos = new GeneratorPosition(index, 0);
                int itemIndex = generator.IndexFromGeneratorPosition(currentPos);
                if (itemIndex < startIndex || itemIndex > endIndex)
                {
                    this.RemoveInternalChildRange(index, 1);
                    generator.Recycle(currentPos, 1);
                    itemRemoved = true;
                }
            }

            if (itemRemoved)
            {
                this.OnChildrenChanged();
            }
        }

        private ItemsControl GetParent()
        {
            return ItemsControl.GetItemsOwner(this);
        }

        private void OnSliderSelectionChanged(object sender, RadRoutedEventArgs e)
        {
            // A new selection means a new visible period, so the visible items and their sizes are
            // recomputed.
            this.InvalidateMeasure();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RectangleGeometry rectangleGeometry = new RectangleGeometry();
            rectangleGeometry.Rect = new Rect(new Point(0, 0), e.NewSize);
            this.Clip = rectangleGeometry;
        }

        /// <summary>
        /// Finds the item indexes covering the visible period by binary search, which needs the
        /// items sorted and comparable to a DateTime. A negative search result's complement is the
        /// index of the first larger item. Returns false when there are no items, or when the start
        /// falls past the last item. The end index is clamped to the last item.
        /// </summary>
        private bool TryGetVisibleRange(out int startIndex, out int endIndex)
        {
            startIndex = -1;
            endIndex = -1;

            PeriodSpan[] allItems = this.AllItems;
            if (allItems == null)
            {
                return false;
            }

            startIndex = Array.BinarySearch(allItems, this.VisiblePeriodStart);
            if (startIndex < 0)
            {
                startIndex = ~startIndex;
            }

            if (startIndex >= allItems.Length)
            {
                return false;
            }

            endIndex = Array.BinarySearch(allItems, this.VisiblePeriodEnd);
            if (endIndex < 0)
            {
                endIndex = ~endIndex;
            }

            if (endIndex >= allItems.Length)
            {
                endIndex = allItems.Length - 1;
            }

            return true;
        }

        /// <summary>
        /// The slider's Minimum and Maximum give the whole period, its Selection gives the visible
        /// period, and the width spread over the visible ticks gives PixelsPerTick.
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
            UIElement correctChild = this.InternalChildren[childIndex];
        }

        /// <summary>
        /// Realizes the visible children and throws away the ones outside the visible range.
        /// </summary>
        private void VirtualizeChildren()
        {
            int startIndex;
            int endIndex;

            var allItems = this.AllItems;
            if (allItems == null)
            {
                return;
            }

            // A single item is always realized, whatever the visible period.
            bool singleItem = allItems.Length == 1;

            if (singleItem)
            {
                startIndex = 0;
                endIndex = 0;
            }
            else if (!this.TryGetVisibleRange(out startIndex, out endIndex)) // no valid items available
            {
                return;
            }

            var itemsCollection = this.InternalChildren;

            bool childrenChanged = false;

            var itemGenerator = this.ItemContainerGenerator;
            var itemGeneratorPosition = itemGenerator.GeneratorPositionFromIndex(startIndex);

            // Offset 0 means the start item is already realized at child Index, so insertion
            // starts there; otherwise it follows that realized child. For example, with no
            // children the position is (-1, startIndex + 1), which gives insertIndex 0.
            int insertIndex = itemGeneratorPosition.Offset == 0 ? itemGeneratorPosition.Index : itemGeneratorPosition.Index + 1;

            // Passing true lets generation begin at an already-realized start item instead of
            // skipping it.
            using (IDisposable context = itemGenerator.StartAt(itemGeneratorPosition, GeneratorDirection.Forward, true))
            {
                bool newlyRealized;
                for (int i = startIndex; i <= endIndex; i++)
                {
                    var child = itemGenerator.GenerateNext(out newlyRealized) as UIElement;
                    if (newlyRealized)
                    {
                        if (insertIndex >= itemsCollection.Count)
                        {
                            this.AddInternalChild(child);
                        }
                        else
                        {
                            this.InsertInternalChild(insertIndex, child);
                        }

                        itemGenerator.PrepareItemContainer(child);
                        childrenChanged = true;
                    }
                    else
                    {
                        // A container that was already realized but is not among the children is
                        // put back and prepared again.
                        if (!this.InternalChildren.Contains(child))
                        {
                            this.InsertInternalChild(insertIndex, child);
                            itemGenerator.PrepareItemContainer(child);
                            childrenChanged = true;
                        }
                    }

                    // Advances for every item in range, so children stay in item order whether
                    // they were reused or newly created.
                    insertIndex++;
                }
            }

            if (childrenChanged)
            {
                this.OnChildrenChanged();
            }

            // Runs after realization so that containers just reused inside the range are kept and
            // only those outside it are recycled.
            CleanUp(startIndex, endIndex);
        }
    }
}
