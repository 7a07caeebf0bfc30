using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.BulletGraph;

namespace Telerik.Windows.Controls.BulletGraph
{
    /// <summary>
    /// Provides the base class to the panel used in a <see cref="RadBulletGraphBase"/>.
    /// The arrangements of the children depend on their IProvideMeasureValue.Value 
    /// and the <see cref="RadBulletGraphBase.Range" />.
    /// </summary>
    public abstract class BulletGraphPanelBase : Panel
    {
        internal abstract Rect GetHorizontalChildRect(AutoRange range, Size finalSize, FrameworkElement child);
        internal abstract Rect GetVerticalChildRect(AutoRange range, Size finalSize, FrameworkElement child);

        /// <summary>
        /// Content arrangement.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>The actual size that is used after the element is arranged in layout..</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The base arrange runs first; its result is returned unchanged and only the child
            // placement is replaced below.
            Size size = base.ArrangeOverride(finalSize);
            if (this.Children.Count == 0)
            {
                return size;
            }

            // Placement needs the range of the enclosing graph; without a graph or a range the
            // children keep the base arrangement.
            var parent = this.GetVisualParent<RadBulletGraphBase>();
            if (parent == null || parent.Range == null)
            {
                return size;
            }
            AutoRange range = parent.Range;

            Rect rect;

            foreach (FrameworkElement child in this.Children)
            {
                // Orientation is read from this panel's attached value, so every child in one pass
                // uses the same direction.
                if (RadBulletGraphBase.GetOrientation(this) == global::System.Windows.Controls.Orientation.Horizontal)
                {
                    rect = this.GetHorizontalChildRect(range, finalSize, child);
                }
                else
                {
                    rect = this.GetVerticalChildRect(range, finalSize, child);
                }

                // Children whose rect is not valid are not arranged again and keep their earlier
                // placement.
                if (rect.IsValid())
                {
                    child.Arrange(rect);
                }
            }

            return size;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="child">The child.</param>
        /// <returns>Value for measurement.</returns>
        protected virtual double GetMeasureValue(FrameworkElement child)
        {
            // The value comes from the child itself, or else from its data context when the child
            // is a generated item container.
            if (child is IProvideMeasureValue)
            {
                return (child as IProvideMeasureValue).Value;
            }

            // A data context that does not provide a measure value gives null here and throws.
            return (child.DataContext as IProvideMeasureValue).Value;
        }

        /// <summary>
        /// Measures the child elements of a <see cref="T:System.Windows.Controls.Panel" /> to prepare for arranging them during the <see cref="M:System.Windows.Controls.Panel.ArrangeOverride(System.Windows.Size)" /> pass.
        /// </summary>
        /// <param name="availableSize">The available size that is given by the parent element.</param>
        /// <returns>
        /// The desired size of the panel.
        /// </returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            Size finalSize = new Size();

            foreach (UIElement child in this.Children)
            {
                child.Measure(availableSize);

                // The result keeps the widest and tallest of the children's desired sizes.
                finalSize.Width = Math.Max(finalSize.Width, child.DesiredSize.Width);
                finalSize.Height = Math.Max(finalSize.Height, child.DesiredSize.Height);
            }

            // With a finite size the panel asks for all of it, whatever the children want.
            Size size = new Size(availableSize.Width, availableSize.Height);

            if (double.IsInfinity(availableSize.Width))
            {
                size.Width = finalSize.Width;
            }

            if (double.IsInfinity(availableSize.Height))
            {
                size.Height = finalSize.Height;
            }

            return size;
        }
    }
}
