/*
 * Lays out the scale's label ticks along the bullet graph axis. MeasureOverride measures every
 * child and records the tick thickness of the first label tick. It also sizes each child's slot as
 * the axis length divided by the number of gaps between items. The two rectangle methods then turn
 * each child's scaled value into a whole-pixel rectangle through CalculateElementStartAndLength.
 * Both read maxChildSize and tickThickness, so they rely on the values the last measure pass left
 * there.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.BulletGraph
{
    public class PositioningScalePanel : BulletGraphPanelBase
    {
        /// <summary>
        /// Slot size for each child, set by MeasureOverride: along the axis it is one gap between
        /// items, and across it is the constraint height or width.
        /// </summary>
        private Size maxChildSize = new Size();
        /// <summary>
        /// Thickness of the first label tick found in the last measure, 1 by default; it decides
        /// whether each element's length is odd or even.
        /// </summary>
        private double tickThickness = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:PositioningScalePanel"/> class.
        /// </summary>
        public PositioningScalePanel()
        {
        }

        internal static int CalculateTickPosition(double relativePosition, double length)
        {
            // Rounds to a whole pixel, e.g. 0.333 of 200 gives 66.6, which rounds to 67.
            return (int)Math.Round(length * relativePosition);
        }

        internal static void CalculateElementStartAndLength(double relativePosition, double availableLength, double elementLength, LabelTickBase labelTick, double tickThickness, bool isVertical, out int start, out int length)
        {
            var tickPosition = CalculateTickPosition(relativePosition, availableLength);

            // In vertical layout a one-pixel tick that is not at either end moves up one pixel;
            // the ends stay where they are.
            if (isVertical && tickThickness == 1 && relativePosition != 0 && relativePosition != 1)
            {
                tickPosition--;
            }

            var thicknessIsOdd = tickThickness % 2 == 1;
            length = (int)Math.Round(elementLength);
            var lengthIsEven = (length % 2 == 1) == false;

            // Gives the length the same parity as the tick thickness so the element centres on the
            // tick. With thickness 1 and a width of 40.4, the length rounds to 40 and grows to 41;
            // from a tick at 100 the start is 100 - 20 = 80, leaving pixel 100 in the middle.
            if ((thicknessIsOdd && lengthIsEven != false) ||
                (!thicknessIsOdd && !lengthIsEven))
            {
                length = length + 1;
            }

            // The offset is subtracted from the start. At position 1 it moves the element back by
            // 1 plus half the label's TickThickness: 3 gives 1 + 1 = 2, because the int cast comes
            // before the integer division. At position 0 it moves the element forward by that
            // half.
            var offset = 0;

            if (relativePosition == 1)
            {
                offset = 1;
            }

            if (relativePosition == 1 && (labelTick != null))
            {
                offset += (int)(labelTick.TickThickness.HasValue ? labelTick.TickThickness.Value : 0) / 2;
            }
            else if (relativePosition == 0 && (labelTick != null))
            {
                offset -= (int)(labelTick.TickThickness.HasValue ? labelTick.TickThickness.Value : 0) / 2;
            }

            start = tickPosition - length / 2 - offset;
        }

        internal override Rect GetHorizontalChildRect(AutoRange range, Size size, FrameworkElement child)
        {
            double measureValue = this.GetMeasureValue(child);
            Rect childRect = new Rect();

            // If the last measure had infinite space, maxChildSize.Width is infinite too, so the
            // full panel width is used as the length.
            var elementLength = double.IsInfinity(maxChildSize.Width) ? size.Width : maxChildSize.Width;

            int start, length;
            // The result of ScaleToRange is used directly as the relative position, running from
            // left to right.
            CalculateElementStartAndLength(range.ScaleToRange(measureValue), size.Width, elementLength, child as LabelTickBase, tickThickness, false, out start, out length);

            childRect.Width = length;
            childRect.Height = maxChildSize.Height;
            childRect.X = start;
            childRect.Y = 0;

            return childRect;
        }

        internal override Rect GetVerticalChildRect(AutoRange range, Size size, FrameworkElement child)
        {
            double measureValue = this.GetMeasureValue(child);
            Rect childRect = new Rect();

            var elementLength = double.IsInfinity(maxChildSize.Height) ? size.Height : maxChildSize.Height;

            int start, length;
            // Inverted so that 0 lies at the bottom edge and 1 at the top; the true flag turns on
            // the one-pixel shift for inner ticks.
            CalculateElementStartAndLength(1 - range.ScaleToRange(measureValue), size.Height, elementLength, child as LabelTickBase, tickThickness, true, out start, out length);

            childRect.Width = maxChildSize.Width;
            childRect.Height = length;
            childRect.X = 0;
            childRect.Y = start;

            return childRect;
        }

        /// <summary>
        /// Measures the child elements and determines the size needed by the panel.
        /// </summary>
        /// <param name="availableSize">The available size that the parent element can give to the panel.</param>
        /// <returns>The size that the panel determines it needs during layout.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Reset on every pass so a panel whose children hold no label tick falls back to
            // thickness 1.
            this.tickThickness = 1;

            if (this.Children.Count == 0)
            {
                return base.MeasureOverride(availableSize);
            }

            var constraintSize = availableSize;
            var parent = this.GetVisualParent<ItemsControl>();
            bool thicknessNotSet = false;
            foreach (FrameworkElement child in this.Children)
            {
                child.Measure(availableSize);

                // The flag becomes true once the first LabelTickBase is seen, so later ticks don't
                // change the thickness.
                if (!thicknessNotSet)
                {
                    var tick = child as LabelTickBase;
                    if (tick != null)
                    {
                        // A null, NaN or infinite TickThickness becomes 1.
                        this.tickThickness = tick.TickThickness.HasValue ? tick.TickThickness.Value : 1;
                        if (double.IsNaN(this.tickThickness) || double.IsInfinity(this.tickThickness))
                        {
                            this.tickThickness = 1;
                        }

                        thicknessNotSet = true;
                    }
                }
            }

            // An unbounded constraint is replaced by the largest desired width or height among the
            // children, so the panel never reports an infinite size.
            if (double.IsInfinity(constraintSize.Width))
            {
                constraintSize.Width =
                    (from FrameworkElement c in this.Children select c).Max(c => c.DesiredSize.Width);
            }

            if (double.IsInfinity(constraintSize.Height))
            {
                constraintSize.Height =
                    (from FrameworkElement c in this.Children select c).Max(c => c.DesiredSize.Height);
            }

            if (RadBulletGraphBase.GetOrientation(this) == Orientation.Horizontal)
            {
                // The axis length is split by the number of gaps between items: 5 items across 200
                // pixels gives slots of 50. This uses availableSize, not the clamped constraint,
                // so an infinite axis leaves the slot infinite.
                this.maxChildSize.Width = availableSize.Width / (parent.Items.Count - 1);
                this.maxChildSize.Height = constraintSize.Height;
            }
            else
            {
                this.maxChildSize.Width = constraintSize.Width;
                this.maxChildSize.Height = availableSize.Height / (parent.Items.Count - 1);
            }

            return constraintSize;
        }
    }
}
