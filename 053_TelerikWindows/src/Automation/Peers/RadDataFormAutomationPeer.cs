/*
 * Lets UI Automation clients identify, describe and scroll a RadDataForm. The owning control is
 * read through an `as` cast on every call, so all members tolerate an owner of another type.
 * Scrolling acts on the form's ItemsScrollViewer. GetPattern returns this peer for the Scroll
 * pattern, so the IScrollProvider members below convert between percentages and that viewer's
 * offsets, extent and viewport. GetItemStatusCore packs the form's state flags into one delimited
 * string.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Automation.Peers {
    /// <summary>
    /// Exposes RadDataFormAutomationPeer type information, its children and patterns to
    /// UI Automation clients. 
    /// </summary>
    public class RadDataFormAutomationPeer : FrameworkElementAutomationPeer, IScrollProvider {
        /// <summary>
        /// Initializes a new instance of the <see cref="RadDataFormAutomationPeer" /> class.
        /// </summary>
        /// <param name="owner">The item container that owns this RadDataFormAutomationPeer.</param>
        public RadDataFormAutomationPeer(RadDataForm owner)
            : base(owner) {

        }

        /// <summary>
        /// Yields null when the owner is not a RadDataForm; each scroll member checks this before
        /// touching the viewer.
        /// </summary>
        internal ScrollViewer ItemsScrollViewer {
            get {
                if (this.OwningRadDataForm == null) {
                    return null;
                }

                return this.OwningRadDataForm.ItemsScrollViewer;
            }
        }

        private RadDataForm OwningRadDataForm {
            get {
                return this.Owner as RadDataForm;
            }
        }

        #region FrameworkElementAutomationPeer overrides

        /// <summary>
        /// Gets the control type for the RadDataForm that is
        /// associated with this RadDataFormAutomationPeer. This method is
        /// called by GetAutomationControlType. This value is
        /// AutomationControlType.Group.
        /// </summary>
        /// <returns>The AutomationControlType.Group enumeration value.</returns>
        protected override AutomationControlType GetAutomationControlTypeCore() {
            return AutomationControlType.Group;
        }

        /// <summary>
        /// Gets the name of the RadDataForm that is associated
        /// with this RadDataFormAutomationPeer. This method is called by GetClassName.
        /// </summary>
        /// <returns>The name.</returns>
        protected override string GetClassNameCore() {
            return typeof(RadDataForm).Name;
        }

        /// <summary>
        /// Gets a human readable name that represents the RadDataForm that is associated with this RadDataFormAutomationPeer.
        /// </summary>
        /// <returns>A human readable name.</returns>
        protected override string GetNameCore() {
            // Only a string Header is used as the name; a header of any other type, or an empty
            // string, falls back to the base name.
            string header = this.OwningRadDataForm.Header as string;
            if (!string.IsNullOrEmpty(header)) {
                return header;
            }

            return base.GetNameCore();
        }

        /// <summary>
        /// Gets the string that uniquely identifies the RadDataForm that is
        /// associated with this RadDataFormAutomationPeer.
        /// </summary>
        /// <returns>The automation identifier for the element associated with the 
        /// RadDataFormAutomationPeer.</returns>
        protected override string GetAutomationIdCore() {
            // A non-empty cached id wins. Otherwise the element's Name plus a suffix is used, so a
            // form named "customerForm" yields "customerFormRadDataForm". An unnamed form falls
            // back to the class name.
            if (this.OwningRadDataForm != null && !string.IsNullOrEmpty(this.OwningRadDataForm.CachedAutomationId)) {
                return this.OwningRadDataForm.CachedAutomationId;
            }

            var element = this.Owner as FrameworkElement;

            if (element == null || string.IsNullOrEmpty(element.Name)) {
                return this.GetClassNameCore();
            } else {
                return string.Format("{0}RadDataForm", element.Name);
            }
        }

        /// <summary>
        /// Gets the text label of the RadDataForm that is associated
        /// with this RadDataFormAutomationPeer.
        /// </summary>
        /// <returns>The text label.</returns>
        protected override string GetHelpTextCore() {
            return typeof(RadDataForm).Name;
        }

        /// <summary>
        /// Gets the control pattern that is associated with the specified 
        /// PatternInterface. 
        /// </summary>
        /// <param name="patternInterface">A value from the enumeration.</param>
        /// <returns>The object that implements the pattern interface.</returns>
        public override object GetPattern(PatternInterface patternInterface) {
            // Returning the peer itself is what routes UI Automation scroll requests to the
            // IScrollProvider members of this class.
            if (patternInterface == PatternInterface.Scroll) {
                return this;
            }
            
            return base.GetPattern(patternInterface);
        }

        /// <summary>
        /// Builds a positional status string: nineteen form properties in a fixed order, each
        /// followed by "!#", then the base control status. For example, AutoCommit true starts the
        /// string with "True!#". A null CurrentItem or Header writes an empty segment rather than
        /// being skipped, so every later value keeps its position.
        /// </summary>
        protected override string GetItemStatusCore() {
            if (this.OwningRadDataForm != null) {
                StringBuilder result = new StringBuilder();
                result.Append(string.Format("{0}!#", this.OwningRadDataForm.AutoCommit.ToString()));
                result.Append(string.Format("{0}!#", this.OwningRadDataForm.AutoEdit.ToString()));
                result.Append(string.Format("{0}!#", this.OwningRadDataForm.AutoGenerateFields.ToString()));
                result.Append(string.Format("{0}!#", this.OwningRadDataForm.CanAddItems.ToString()));
                result.Append(string.Format("{0}!#", this.OwningRadDataForm.CanBeginEdit.ToString()));
                result.Append(string.Format("{0}!#", this.OwningRadDataForm.CanCancelEdit.ToString()));
                result.Append(string.Format("{0}!#", this.OwningRadDataForm.CanCommitEdit.ToString()));
                result.Append(string.Format("{0}!#", this.OwningRadDataForm.CanDeleteItems.ToString()));
                result.Append(string.Format("{0}!#", this.OwningRadDataForm.CanMoveCurrentToFirst.ToString()));
                result.Append(string.Format("{0}!#", this.OwningRadDataForm.CanMoveCurrentToLast.ToString()));
                result.Append(string.Format("{0}!#", this.OwningRadDataForm.CanMoveCurrentToNext.ToString()));
                result.Append(string.Format("{0}!#", this.OwningRadDataForm.CanMoveCurrentToPosition.ToString()));
                result.Append(string.Format("{0}!#", this.OwningRadDataForm.CanMoveCurrentToPrevious.ToString()));
                result.Append(string.Format("{0}!#", this.OwningRadDataForm.CurrentIndex.ToString()));
                result.Append(string.Format("{0}!#", this.OwningRadDataForm.CurrentItem != null ? this.OwningRadDataForm.CurrentItem.ToString() : string.Empty));
                result.Append(string.Format("{0}!#", this.OwningRadDataForm.Header != null ? this.OwningRadDataForm.Header.ToString() : string.Empty));
                result.Append(string.Format("{0}!#", this.OwningRadDataForm.LabelPosition.ToString()));
                result.Append(string.Format("{0}!#", this.OwningRadDataForm.Mode.ToString()));
                result.Append(string.Format("{0}!#", this.OwningRadDataForm.ValidationSummaryVisibility.ToString()));                
                result.Append(this.OwningRadDataForm.GetBaseControlItemStatus());
                return result.ToString();
            }

            // With no owning RadDataForm there is no state to report.
            return string.Empty;
        }

        #endregion FrameworkElementAutomationPeer overrides

        #region IScrollProvider Members

        public double HorizontalScrollPercent {
            get {
                if (this.ItemsScrollViewer != null && this.HorizontallyScrollable) {
                    // Offset as a share of the scrollable range. With offset 150, extent 1000 and
                    // viewport 400 the result is 150 / 600 * 100 = 25.
                    return this.ItemsScrollViewer.HorizontalOffset / (this.ItemsScrollViewer.ExtentWidth - ItemsScrollViewer.ViewportWidth) * 100;
                }

                // -1 is the value UI Automation defines as NoScroll, reported when there is no
                // viewer or no visible horizontal scroll bar.
                return -1;
            }
        }

        public double HorizontalViewSize {
            get {
                // The viewport is reported as a percentage of the extent; 100 when there is no
                // viewer or no extent.
                if (this.ItemsScrollViewer == null || this.ItemsScrollViewer.ExtentWidth == 0) {
                    return 100;
                }

                // Viewport 400 against extent 1000 gives 40. A viewport wider than its extent
                // would exceed 100, so the result is clamped.
                return Math.Min(100, this.ItemsScrollViewer.ViewportWidth * 100 / this.ItemsScrollViewer.ExtentWidth);
            }
        }

        public bool HorizontallyScrollable {
            get {
                // Depends on the computed scroll bar visibility, not on content size, so content
                // that overflows with a hidden bar counts as not scrollable.
                return this.ItemsScrollViewer != null && this.ItemsScrollViewer.ComputedHorizontalScrollBarVisibility == Visibility.Visible;
            }
        }

        public void Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount) {
            if (this.ItemsScrollViewer != null) {
                // A horizontal request is ignored when the viewer cannot scroll that way. NoAmount
                // matches no case, so it leaves the offset unchanged.
                if (this.HorizontallyScrollable && horizontalAmount != ScrollAmount.NoAmount) {
                    switch (horizontalAmount) {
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

                // NoAmount is not tested here, but the switch has no case for it, so it leaves the
                // vertical offset unchanged.
                if (this.VerticallyScrollable) {
                    switch (verticalAmount) {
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

        public void SetScrollPercent(double horizontalPercent, double verticalPercent) {
            // Both arguments are validated before any scrolling, so one bad value aborts the whole
            // call even if that axis is not scrollable. NoScroll is exempt from the range check.
            if ((horizontalPercent < 0 || horizontalPercent > 100) && horizontalPercent != ScrollPatternIdentifiers.NoScroll) {
                throw new InvalidOperationException("Invalid horizontal percent value. Horizontal percent should be between 0 and 100");
            }
            if ((verticalPercent < 0 || verticalPercent > 100) && verticalPercent != ScrollPatternIdentifiers.NoScroll) {
                throw new InvalidOperationException("Invalid vertical percent value. Vertical percent should be between 0 and 100");
            }

            // HorizontallyScrollable already implies a non-null viewer, which is why the next line
            // can use ItemsScrollViewer unchecked.
            if (this.HorizontallyScrollable && horizontalPercent != ScrollPatternIdentifiers.NoScroll) {
                // Maps the percentage back onto the scrollable range, the inverse of
                // HorizontalScrollPercent. With extent 1000, viewport 400 and 25%, the offset is
                // 600 * 0.25 = 150.
                this.ItemsScrollViewer.ScrollToHorizontalOffset((ItemsScrollViewer.ExtentWidth - ItemsScrollViewer.ViewportWidth) * horizontalPercent * 0.01);
            }
            if (this.VerticallyScrollable && verticalPercent != ScrollPatternIdentifiers.NoScroll) {
                // With extent height 1000, viewport 400 and 50%, the offset becomes 600 * 0.5 =
                // 300.
                this.ItemsScrollViewer.ScrollToVerticalOffset((ItemsScrollViewer.ExtentHeight - ItemsScrollViewer.ViewportHeight) * verticalPercent * 0.01);
            }
        }

        public double VerticalScrollPercent {
            get {
                if (this.ItemsScrollViewer != null && this.VerticallyScrollable) {
                    // Vertical counterpart of HorizontalScrollPercent. With offset 300, extent
                    // 1000 and viewport 400 the result is 50.
                    return this.ItemsScrollViewer.VerticalOffset / (this.ItemsScrollViewer.ExtentHeight - ItemsScrollViewer.ViewportHeight) * 100;
                }

                return -1;
            }
        }

        public double VerticalViewSize {
            get {
                // Mirrors HorizontalViewSize: 100 when there is no viewer, and the zero-extent
                // check keeps the division below from dividing by zero.
                if (this.ItemsScrollViewer == null || this.ItemsScrollViewer.ExtentHeight == 0) {
                    return 100;
                }

                return Math.Min(100, this.ItemsScrollViewer.ViewportHeight * 100 / this.ItemsScrollViewer.ExtentHeight);
            }
        }

        public bool VerticallyScrollable {
            get {
                // As with the horizontal case, a hidden vertical scroll bar makes the form report
                // itself as not vertically scrollable.
                return this.ItemsScrollViewer != null && this.ItemsScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible;
            }
        }

        #endregion IScrollProvider Members
    }
}
