using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Exposes <see cref="RadPropertyGrid"/> types to UI Automation.
    /// </summary>
    public class RadPropertyGridAutomationPeer : FrameworkElementAutomationPeer, IScrollProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RadPropertyGridAutomationPeer"/> class.
        /// </summary>
        public RadPropertyGridAutomationPeer(RadPropertyGrid owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <returns>
        /// The class name of the element that is associated with this <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/>.
        /// </returns>
        /// <remarks>Used by Telerik Automation Manager.</remarks>
        protected override string GetClassNameCore()
        {
            // The class name doubles as the help text and as the fallback automation id, so
            // renaming the type changes all three values seen by automation clients.
            return typeof(RadPropertyGrid).Name;
        }

        /// <summary>
        /// Gets a value that identifies the UI automation peer.
        /// </summary>
        /// <returns>
        /// The automation identifier for the element that is associated with the <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/>. This can be empty.
        /// </returns>
        /// <remarks>Used by Telerik Automation Manager.</remarks>
        protected override string GetAutomationIdCore()
        {
            // An id cached when the peer was created wins over anything derived from the element
            // name, so an explicitly set AutomationId stays stable.
            if (this.OwningPropertyGrid != null && !string.IsNullOrEmpty(this.OwningPropertyGrid.CachedAutomationId))
            {
                return this.OwningPropertyGrid.CachedAutomationId;
            }

            // Without a cached id, a named grid gets the name plus a suffix, for example "grid1"
            // becomes "grid1RadPropertyGrid".
            FrameworkElement element = this.Owner as FrameworkElement;
            if (element == null || string.IsNullOrEmpty(element.Name))
            {
                // An unnamed grid falls back to the class name, so several unnamed grids share the
                // same id.
                return this.GetClassNameCore();
            }
            return string.Format("{0}RadPropertyGrid", element.Name);
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            // The base call runs here and again below, which walks the visual children twice; an
            // owner that is not a RadPropertyGrid yields an empty list rather than null.
            if (this.OwningPropertyGrid == null || base.GetChildrenCore() == null)
            {
                return new List<AutomationPeer>();
            }

            // Only radio buttons, text boxes, the scroll viewer, presenters and fields are
            // exposed; every other peer type is left out of the automation tree.
            return base.GetChildrenCore().Where(
                el =>
                el.GetType().IsCompatibleWith(typeof(RadioButtonAutomationPeer)) ||
                el.GetType().IsCompatibleWith(typeof(TextBoxAutomationPeer)) ||
                el.GetType().IsCompatibleWith(typeof(ScrollViewerAutomationPeer)) ||
                el.GetType().IsCompatibleWith(typeof(PropertyGridPresenterAutomationPeer)) ||
                el.GetType().IsCompatibleWith(typeof(PropertyGridFieldAutomationPeer))).ToList();
        }

        /// <summary>
        /// Gets a control pattern that is supported by the UI automation peer.
        /// </summary>
        /// <param name="patternInterface">A value from the Microsoft.Windows.Controls.Primitives.PatternInterface enumeration.</param>
        /// <returns>
        /// An instance of the Microsoft.Windows.Controls.Primitives.PatternProvider class.
        /// </returns>
        /// <remarks>Used by Telerik Automation Manager.</remarks>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // This peer serves the Scroll pattern itself, which is why the class implements
            // IScrollProvider.
            if (patternInterface == PatternInterface.Scroll)
            {
                return this;
            }

            return base.GetPattern(patternInterface);
        }

        /// <summary>
        /// Gets the automation control type.
        /// </summary>
        /// <returns>
        /// The <see cref="F:System.Windows.Automation.Peers.AutomationControlType.List"/> enumeration value.
        /// </returns>
        /// <remarks>Used by Telerik Automation Manager.</remarks>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // The grid is reported as a List, so clients treat its fields as list content.
            return AutomationControlType.List;
        }

        protected override string GetHelpTextCore()
        {
            return typeof(RadPropertyGrid).Name;
        }
        
        /// <summary>
        /// Gets the horizontal scroll position.
        /// </summary>
        public double HorizontalScrollPercent
        {
            get
            {
                if (this.ItemsScrollViewer != null && this.HorizontallyScrollable)
                {
                    // Offset is taken as a share of the scrollable range, for example offset 150
                    // with extent 500 and viewport 200 gives 150 / 300 * 100 = 50.
                    return (this.ItemsScrollViewer.HorizontalOffset / (this.ItemsScrollViewer.ExtentWidth - this.ItemsScrollViewer.ViewportWidth)) * 100.0;
                }

                // -1 matches ScrollPatternIdentifiers.NoScroll, which means the grid cannot scroll
                // in this direction.
                return -1;
            }
        }

        /// <summary>
        /// Gets the horizontal size of the viewable region expressed as a percentage of the total content area.
        /// </summary>
        public double HorizontalViewSize
        {
            get
            {
                // The viewport as a percentage of the extent; 100 when there is no scroll viewer
                // or no extent.
                if (this.ItemsScrollViewer == null || this.ItemsScrollViewer.ExtentWidth == 0)
                {
                    return 100;
                }

                return Math.Min(100, this.ItemsScrollViewer.ViewportWidth * 100 / this.ItemsScrollViewer.ExtentWidth);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the control can scroll horizontally.
        /// </summary>
        public bool HorizontallyScrollable
        {
            get
            {
                // Scrollability follows the computed scrollbar visibility, so a hidden scrollbar
                // counts as not scrollable even when the content overflows.
                return this.ItemsScrollViewer != null && this.ItemsScrollViewer.ComputedHorizontalScrollBarVisibility == Visibility.Visible;
            }
        }

        /// <summary>
        /// Scrolls the visible region of the content area horizontally and vertically.
        /// </summary>
        /// <param name="horizontalAmount">The horizontal scroll amount.</param>
        /// <param name="verticalAmount">The vertical scroll amount.</param>
        public void Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount)
        {
            if (this.ItemsScrollViewer != null)
            {
                // Horizontal requests are ignored unless the horizontal bar is visible; NoAmount
                // does nothing.
                if (this.HorizontallyScrollable && horizontalAmount != ScrollAmount.NoAmount)
                {
                    switch (horizontalAmount)
                    {
                        case ScrollAmount.LargeDecrement:
                            this.ItemsScrollViewer.PageLeft();
                            break;
                        case ScrollAmount.SmallDecrement:
                            this.ItemsScrollViewer.LineLeft();
                            break;
                        case ScrollAmount.SmallIncrement:
                            this.ItemsScrollViewer.LineRight();
                            break;
                        case ScrollAmount.LargeIncrement:
                            this.ItemsScrollViewer.PageRight();
                            break;
                        default:
                            break;
                    }
                }

                // NoAmount and any value not listed fall through to the default branch, so they
                // leave the vertical position unchanged.
                if (this.VerticallyScrollable)
                {
                    switch (verticalAmount)
                    {
                        case ScrollAmount.LargeDecrement:
                            this.ItemsScrollViewer.PageUp();
                            break;
                        case ScrollAmount.SmallDecrement:
                            this.ItemsScrollViewer.LineUp();
                            break;
                        case ScrollAmount.SmallIncrement:
                            this.ItemsScrollViewer.LineDown();
                            break;
                        case ScrollAmount.LargeIncrement:
                            this.ItemsScrollViewer.PageDown();
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the horizontal and vertical scroll position as a percentage of the total content area.
        /// </summary>
        /// <param name="horizontalPercent">The horizontal position as a percentage of the content.</param>
        /// <param name="verticalPercent">The vertical position as a percentage of the content.</param>
        public void SetScrollPercent(double horizontalPercent, double verticalPercent)
        {
            // NoScroll (-1) on an axis means that axis is left alone, and it bypasses the range
            // checks below.
            bool scrollHorizontally = horizontalPercent != ScrollPatternIdentifiers.NoScroll;
            bool scrollVertically = verticalPercent != ScrollPatternIdentifiers.NoScroll;

            // Any other value outside 0..100 throws before either axis moves, so a bad vertical
            // value also blocks a valid horizontal one.
            if (scrollHorizontally && (horizontalPercent < 0 || horizontalPercent > 100))
            {
                throw new InvalidOperationException("Invalid horizontal percent value. Horizontal percent should be between 0 and 100");
            }

            if (scrollVertically && (verticalPercent < 0 || verticalPercent > 100))
            {
                throw new InvalidOperationException("Invalid vertical percent value. Vertical percent should be between 0 and 100");
            }

            if (scrollHorizontally && this.HorizontallyScrollable)
            {
                // This is the inverse of HorizontalScrollPercent, for example 50% of (500 - 200)
                // gives offset 150; the request is skipped silently when the bar is hidden.
                this.ItemsScrollViewer.ScrollToHorizontalOffset((this.ItemsScrollViewer.ExtentWidth - this.ItemsScrollViewer.ViewportWidth) * horizontalPercent * 0.01);
            }

            if (scrollVertically && this.VerticallyScrollable)
            {
                // This is the vertical counterpart, scaling the percent onto ExtentHeight minus
                // ViewportHeight.
                this.ItemsScrollViewer.ScrollToVerticalOffset((this.ItemsScrollViewer.ExtentHeight - this.ItemsScrollViewer.ViewportHeight) * verticalPercent * 0.01);
            }
        }

        /// <summary>
        /// Gets the vertical scroll position.
        /// </summary>
        public double VerticalScrollPercent
        {
            get
            {
                if (this.ItemsScrollViewer != null && this.VerticallyScrollable)
                {
                    // This uses the same ratio as the horizontal case, with offset divided by
                    // (extent minus viewport).
                    return (this.ItemsScrollViewer.VerticalOffset / (this.ItemsScrollViewer.ExtentHeight - this.ItemsScrollViewer.ViewportHeight)) * 100.0;
                }

                return -1;
            }
        }

        /// <summary>
        /// Gets the vertical size of the viewable region expressed as a percentage of the total content area.
        /// </summary>
        public double VerticalViewSize
        {
            get
            {
                if (this.ItemsScrollViewer == null || this.ItemsScrollViewer.ExtentHeight == 0)
                {
                    return 100;
                }

                return Math.Min(100, this.ItemsScrollViewer.ViewportHeight * 100 / this.ItemsScrollViewer.ExtentHeight);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the control can scroll vertically.
        /// </summary>
        public bool VerticallyScrollable
        {
            get
            {
                return this.ItemsScrollViewer != null && this.ItemsScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible;
            }
        }

        internal RadPropertyGrid OwningPropertyGrid
        {
            get
            {
                // This is null when the owner is some other element, and every member above checks
                // for that.
                return this.Owner as RadPropertyGrid;
            }
        }

        internal ScrollViewer ItemsScrollViewer
        {
            get
            {
                if (this.OwningPropertyGrid != null && this.OwningPropertyGrid.ItemsPresenter != null)
                {
                    // The first ScrollViewer under the items presenter is used, so a ScrollViewer
                    // nested earlier in the template would be picked instead.
                    return this.OwningPropertyGrid.ItemsPresenter.ChildrenOfType<ScrollViewer>().FirstOrDefault();
                }
                // This is null before the template supplies an ItemsPresenter; the scroll members
                // then report that the grid cannot scroll.
                return null;
            }
        }

        /// <summary>
        /// Gets a value that describes the status of the <see cref="RadPropertyGrid"/>.
        /// </summary>
        /// <returns>
        /// The status of the corresponding element.
        /// </returns>
        protected override string GetItemStatusCore()
        {
            if (this.OwningPropertyGrid != null)
            {
                StringBuilder sb = new StringBuilder();

                // Each setting is followed by the "!#" separator, and the fields come in a fixed
                // order; readers that split this string depend on that order.
                sb.Append(string.Format("{0}!#", this.OwningPropertyGrid.AutoGenerateBindingPaths.ToString()));
                sb.Append(string.Format("{0}!#", this.OwningPropertyGrid.AutoGeneratePropertyDefinitions.ToString()));
                sb.Append(string.Format("{0}!#", this.OwningPropertyGrid.DescriptionPanelVisibility.ToString()));
                sb.Append(string.Format("{0}!#", this.OwningPropertyGrid.EnableEditorCaching.ToString()));
                sb.Append(string.Format("{0}!#", this.OwningPropertyGrid.IsGrouped.ToString()));
                sb.Append(string.Format("{0}!#", this.OwningPropertyGrid.IsReadOnly.ToString()));
                // A null Item contributes an empty field, so the field count stays the same.
                sb.Append(string.Format("{0}!#", this.OwningPropertyGrid.Item != null ? this.OwningPropertyGrid.Item.ToString() : string.Empty));
                sb.Append(string.Format("{0}!#", this.OwningPropertyGrid.LabelColumnWidth.ToString()));
                sb.Append(string.Format("{0}!#", this.OwningPropertyGrid.NestedPropertiesVisibility.ToString()));
                sb.Append(string.Format("{0}!#", this.OwningPropertyGrid.PropertySetMode.ToString()));
                sb.Append(string.Format("{0}!#", this.OwningPropertyGrid.SearchBoxVisibility.ToString()));
                sb.Append(string.Format("{0}!#", this.OwningPropertyGrid.SearchInNestedProperties.ToString()));
                sb.Append(string.Format("{0}!#", this.OwningPropertyGrid.SortAndGroupButtonsVisibility.ToString()));
                // The base control status is appended last, with no trailing separator of its own.
                sb.Append(this.OwningPropertyGrid.GetBaseControlItemStatus());

                return sb.ToString();
            }

            // A peer without a property grid owner reports an empty status.
            return string.Empty;
        }
    }
}
