using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.Windows;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Exposes RadDataFilterAutomationPeer types and their members to UI Automation.
    /// </summary>
    public class RadDataFilterAutomationPeer : FrameworkElementAutomationPeer, IScrollProvider
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="Telerik.Windows.Automation.Peers.RadDataFilterAutomationPeer"/>
        /// class.
        /// </summary>
        /// <param name="owner">The owner of the AutomationPeer.</param>
        public RadDataFilterAutomationPeer(RadDataFilter owner)
            : base(owner)
        {
        }

        private RadDataFilter OwningDataFilter
        {
            get
            {
                return this.Owner as RadDataFilter;
            }
        }

        /// <summary>
        /// Takes the first ScrollViewer found among the visual descendants, so it is null before
        /// the template is applied. It is searched again on every access.
        /// </summary>
        internal ScrollViewer ItemsScrollViewer
        {
            get
            {
                if (this.OwningDataFilter == null)
                {
                    return null;
                }

                return this.OwningDataFilter.ChildrenOfType<ScrollViewer>().FirstOrDefault<ScrollViewer>();
            }
        }

        #region AutomationPeer Overrides
        
        /// <summary>
        /// Gets the AutomationControlType for the element 
        /// associated with the RadDataFilterAutomationPeer.
        /// </summary>
        /// <returns>RadDataFilter Automation Type.</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Gets the name of the RadDataFilter control.
        /// </summary>
        /// <returns>String that represents class name of the control.</returns>
        protected override string GetClassNameCore()
        {
            return typeof(RadDataFilter).Name;
        }

        /// <summary>
        /// Gets the text label of the <see cref="System.Windows.UIElement"/>
        /// associated with this automation peer.
        /// </summary>
        /// <returns>
        /// The text label of the element that is associated with this 
        /// automation peer.
        /// </returns>
        protected override string GetNameCore()
        {
            if (this.OwningDataFilter != null)
            {
                string name = this.OwningDataFilter.Name;
                if (!string.IsNullOrEmpty(name))
                {
                    return name;
                }
                else
                {
                    return base.GetNameCore();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the Automation ID of the DataFilter
        /// associated with the RadDataFilterAutomationPeer.
        /// </summary>
        /// <returns>
        /// RadDataFilter formatted Automation ID.
        /// </returns>
        protected override string GetAutomationIdCore()
        {
            if (this.OwningDataFilter != null)
            {
                // Example: a filter named "Orders" gets "OrdersRadDataFilter". An unnamed filter
                // gets just "RadDataFilter".
                return string.Format("{0}RadDataFilter", this.OwningDataFilter.Name);
            }

            return this.GetClassNameCore();
        }

        /// <summary>
        /// Gets the collection of child elements of the <see cref="Telerik.Windows.Controls.RadDataFilter"/>
        /// type.
        /// </summary>
        /// <returns>
        /// A list of child element automation peers.
        /// </returns>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            if (this.OwningDataFilter == null)
            {
                return new List<AutomationPeer>();
            }

            // Only FilterControl descendants are exposed as children. Other controls inside the
            // filter do not appear in the automation tree beneath this peer.
            IEnumerable<Control> children = this.OwningDataFilter.ChildrenOfType<Control>().Where(child => child is Controls.Data.DataFilter.FilterControl);

            return children.Select(child => UIElementAutomationPeer.CreatePeerForElement(child)).ToList<AutomationPeer>();
        }

        /// <summary>
        /// Gets a string that communicates the visual status of the
        /// <see cref="System.Windows.UIElement"/> that is associated with 
        /// the <see cref="System.Windows.Automation.Peers.AutomationPeer"/>.
        /// </summary>
        /// <returns>
        /// RadDataFilter visual status
        /// , also known as the <see cref="System.Windows.Automation.AutomationProperties.ItemStatusProperty"/> 
        /// text.
        /// </returns>
        protected override string GetItemStatusCore()
        {
            if (this.OwningDataFilter != null)
            {
                StringBuilder statusBuilder = new StringBuilder();
                
                // Field order is fixed: the auto-generate flag, then the composite-filter flag,
                // then the base status, each separated by "!#", for example "True!#False!#...".
                statusBuilder.Append(String.Format("{0}!#", this.OwningDataFilter.AutoGenerateItemPropertyDefinitions.ToString()));
                statusBuilder.Append(String.Format("{0}!#", this.OwningDataFilter.CanUserCreateCompositeFilters.ToString()));

                statusBuilder.Append(OwningDataFilter.GetBaseControlItemStatus());

                return statusBuilder.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the help text (in this case the name of the
        /// control) for the DataFilter associated with this automation peer.
        /// </summary>
        /// <returns>
        /// The DataFilter help text,
        /// also known as the <see cref="System.Windows.Controls.ToolTip"/> text.
        /// </returns>
        protected override string GetHelpTextCore()
        {
            return typeof(RadDataFilter).Name;
        }

        /// <summary>
        /// Gets the control pattern that is associated with the specified
        /// <see cref="System.Windows.Automation.Peers.PatternInterface"/>.
        /// </summary>
        /// <param name="patternInterface">
        /// A value from the
        /// <see cref="System.Windows.Automation.Peers.PatternInterface"/>
        /// enumeration.
        /// </param>
        /// <returns>
        /// An object that implements the
        /// <see cref="System.Windows.Automation.Peers.PatternInterface"/>
        /// specified by the parameter, if <paramref name="patternInterface" /> is valid; 
        /// null if <paramref name="patternInterface" /> is not
        /// valid or not supported.
        /// </returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // This peer itself serves the scroll pattern, so automation clients scroll the inner
            // ScrollViewer through it.
            if (patternInterface == PatternInterface.Scroll)
            {
                return this;
            }

            return base.GetPattern(patternInterface);
        }

        #endregion

        #region Scroll Pattern

        #region Properties

        #region HorizontalScrollPercent

        /// <summary>
        /// Gets the horizontal scroll position.
        /// </summary>
        public double HorizontalScrollPercent
        {
            get
            {
                if (this.ItemsScrollViewer != null && this.HorizontallyScrollable)
                {
                    // Returns -1 when the view does not scroll, as the UI Automation scroll
                    // pattern expects. Example: offset 50, extent 300 and viewport 200 give 50 /
                    // 100 * 100 = 50.
                    return this.ItemsScrollViewer.HorizontalOffset / (this.ItemsScrollViewer.ExtentWidth - this.ItemsScrollViewer.ViewportWidth) * 100;
                }

                return -1;
            }
        }

        #endregion

        #region HorizontalViewSize

        /// <summary>
        /// Gets the horizontal view size.
        /// </summary>
        public double HorizontalViewSize
        {
            get
            {
                // The viewport as a percentage of the extent; 100 when there is no ScrollViewer or
                // no extent.
                if (this.ItemsScrollViewer == null || this.ItemsScrollViewer.ExtentWidth == 0)
                {
                    return 100;
                }

                return Math.Min(100, this.ItemsScrollViewer.ViewportWidth * 100 / this.ItemsScrollViewer.ExtentWidth);
            }
        }

        #endregion

        #region HorizontallyScrollable

        /// <summary>
        /// Gets a value indicating whether the RadDataFilter can scroll horizontally.
        /// </summary>
        public bool HorizontallyScrollable
        {
            get
            {
                // Counts as scrollable only while the computed scroll bar is visible, so hidden or
                // collapsed bars report no scrolling even when the content overflows.
                return this.ItemsScrollViewer != null && this.ItemsScrollViewer.ComputedHorizontalScrollBarVisibility == Visibility.Visible;
            }
        }

        #endregion

        #region VerticallyScrollable

        /// <summary>
        /// Gets a value indicating whether the item container can scroll vertically.
        /// </summary>
        public bool VerticallyScrollable
        {
            get
            {
                return this.ItemsScrollViewer != null && this.ItemsScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible;
            }
        }

        #endregion

        #region VerticalScrollPercent

        /// <summary>
        /// Gets the vertical scroll position.
        /// </summary>
        public double VerticalScrollPercent
        {
            get
            {
                if (this.ItemsScrollViewer != null && this.VerticallyScrollable)
                {
                    // Divides by the scrollable range. Being vertically scrollable keeps this from
                    // being called when there is nothing to scroll.
                    return this.ItemsScrollViewer.VerticalOffset / (this.ItemsScrollViewer.ExtentHeight - this.ItemsScrollViewer.ViewportHeight) * 100;
                }

                return -1;
            }
        }

        #endregion

        #region VerticalViewSize

        /// <summary>
        /// Gets the vertical view size.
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

        #endregion

        #endregion

        #region Methods

        #region Scroll

        /// <summary>
        /// Scrolls the visible area of the RadDataFilter by an implementation-specific amount.
        /// </summary>
        /// <param name="horizontalAmount">The amount to scroll horizontally.</param>
        /// <param name="verticalAmount">The amount to scroll vertically.</param>
        public void Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount)
        {
            if (this.ItemsScrollViewer != null)
            {
                // Amounts other than the four cases, such as NoAmount, fall through the switch and
                // do nothing. The horizontal and vertical axes are handled independently.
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
                    }
                }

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
                    }
                }
            }            
        }

        #endregion

        #region SetScrollPercent

        /// <summary>
        /// Sets the horizontal and vertical scroll position as a percentage of the scrollable area.
        /// </summary>
        /// <param name="horizontalPercent">The horizontal scroll position.</param>
        /// <param name="verticalPercent">The vertical scroll position.</param>
        public void SetScrollPercent(double horizontalPercent, double verticalPercent)
        {
            // Both percentages are validated before any scrolling, so an invalid value on either
            // axis leaves the position unchanged on both.
            if ((horizontalPercent < 0 || horizontalPercent > 100) && horizontalPercent != ScrollPatternIdentifiers.NoScroll)
            {
                throw new InvalidOperationException("Invalid horizontal percent value. Horizontal percent should be between 0 and 100");
            }

            if ((verticalPercent < 0 || verticalPercent > 100) && verticalPercent != ScrollPatternIdentifiers.NoScroll)
            {
                throw new InvalidOperationException("Invalid vertical percent value. Vertical percent should be between 0 and 100");
            }

            if (this.HorizontallyScrollable && horizontalPercent != ScrollPatternIdentifiers.NoScroll)
            {
                // Maps the percentage onto the scrollable range. Example: extent 500, viewport 200
                // and 50 percent give an offset of 150.
                this.ItemsScrollViewer.ScrollToHorizontalOffset((this.ItemsScrollViewer.ExtentWidth - this.ItemsScrollViewer.ViewportWidth) * horizontalPercent * 0.01);
            }

            if (this.VerticallyScrollable && verticalPercent != ScrollPatternIdentifiers.NoScroll)
            {
                this.ItemsScrollViewer.ScrollToVerticalOffset((this.ItemsScrollViewer.ExtentHeight - this.ItemsScrollViewer.ViewportHeight) * verticalPercent * 0.01);
            }
        }

        #endregion

        #endregion
        #endregion
    }
}
