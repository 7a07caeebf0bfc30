using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;
using Telerik.Windows.Input.Touch;
using Telerik.Windows.Automation.Peers;
using System.Windows.Automation.Peers;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Represents a visual element which contains the timebar's <see cref="ItemControl"/> elements. 
    /// Even though this class is public only for internal usage.
    /// </summary>
    public class ItemContainer : TimeBarIntervalContainerBase
    {
        static ItemContainer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ItemContainer), new FrameworkPropertyMetadata(typeof(ItemContainer)));
        }

        internal override void SaveMeasuredResults(IEnumerable<ILabelMeasurement> labelMeasurements, double[] results)
        {
            // When results is null, the items keep their previous sizes.
            if (results == null)
            {
                return;
            }

            // Results are matched to measurements by position. The array must hold at least as
            // many entries as the sequence yields, in the same order, or indexing throws.
            int i = 0;
            foreach (var item in labelMeasurements)
            {
                item.ItemSize = results[i];
                i++;
            }
        }

        internal override void RegisterTouch()
        {
            // Touch handling is registered only when touch input is enabled.
            if (Telerik.Windows.Input.Touch.TouchManager.IsTouchEnabled)
            {
                var element = new TimeBarTouchableElement(this);
                Telerik.Windows.Input.Touch.TouchManager.RegisterTouchableElement(element);
            }
        }

        /// <summary>
        /// Called when the <see cref="ItemContainer"/> and all its properties are initialized.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The default style key is applied again after initialization, in addition to the
            // metadata override in the static constructor.
            this.SetDefaultStyleKey(typeof(ItemContainer));
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ItemContainerAutomationPeer(this);
        }

        /// <summary>
        /// Creates item container for the <see cref="ItemControlsHost"/>.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // The hit tests below look only for ItemControl, so a different container type would
            // make them return nothing.
            return new ItemControl();
        }

        /// <summary>
        /// Gets the items that are in the rectangle given its top-left and bottom-right points.
        /// </summary>
        /// <param name="dragStartPoint">Represents the top-left point.</param>
        /// <param name="dragEndPoint">Represents the bottom-right point.</param>
        /// <returns>Collection of the hovered items.</returns>
        protected override IEnumerable<TimeBarIntervalControlBase> GetHoveredChildren(Point dragStartPoint, Point dragEndPoint, UIElement subtree)
        {
            // Rect(Point, Point) builds the smallest rectangle that contains both points, so
            // dragging in any direction gives the same rectangle.
            return subtree.GetElementsInHostCoordinates<ItemControl>(new Rect(dragStartPoint, dragEndPoint)).Cast<TimeBarIntervalControlBase>();
        }

        /// <summary>
        /// Gets the item that is hovered by the given point.
        /// </summary>
        /// <param name="point">The point that indicates the hovered item.</param>
        /// <returns>The hovered item.</returns>
        protected override IEnumerable<TimeBarIntervalControlBase> GetHoveredChildren(Point point, UIElement subtree)
        {
            return subtree.GetElementsInHostCoordinates<ItemControl>(point).Cast<TimeBarIntervalControlBase>();
        }
    }
}
