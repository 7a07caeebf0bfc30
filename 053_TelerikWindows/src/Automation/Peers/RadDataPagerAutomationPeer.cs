using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Exposes <see cref="T:Telerik.Windows.Controls.RadDataPager"/> types to UI Automation.
    /// </summary>
    public class RadDataPagerAutomationPeer : FrameworkElementAutomationPeer, IRangeValueProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RadDataPagerAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The <see cref="RadDataPager"/> instance that will be associated with this <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/>.</param>
        public RadDataPagerAutomationPeer(RadDataPager owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets a description of the UI help file associated to this element
        /// </summary>
        protected override string GetHelpTextCore()
        {
            // A fixed help text, independent of the instance.
            return "RadDataPager";
        }

        /// <summary>
        /// Null when the owner is not a RadDataPager. The range members below do not check for
        /// null.
        /// </summary>
        private RadDataPager OwningDataPager
        {
            get { return this.Owner as RadDataPager; }
        }

        /// <summary>
        /// Gets the AutomationControlType element type.
        /// </summary>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Reported as a group so its child buttons and text boxes appear as separate elements.
            return AutomationControlType.Group;
        }

        /// <summary>
        /// List child control peers, required for accessibility.
        /// </summary>
        /// <returns></returns>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            // Only button, text box and radio button peers are passed on to automation clients.
            // Note that base.GetChildrenCore() runs twice.
            if (base.GetChildrenCore() != null)
            {
                return base.GetChildrenCore().Where(ap => ap.GetType().IsCompatibleWith(typeof(ButtonAutomationPeer)) || ap.GetType().IsCompatibleWith(typeof(TextBoxAutomationPeer)) || ap.GetType().IsCompatibleWith(typeof(RadioButtonAutomationPeer))).ToList();
            }
            return base.GetChildrenCore();
        }

        /// <summary>
        /// Gets the name of the class of the owner.
        /// </summary>
        /// <returns>The class name.</returns>
        protected override string GetClassNameCore()
        {
            return "RadDataPager";
        }

        /// <summary>
        /// Returns the UI name of the <see cref="RadDataPager"/>.
        /// </summary>
        /// <returns>Default Name.</returns>
        protected override string GetNameCore()
        {
            // Uses the automation name when set; otherwise falls back to the control's Name.
            string name = base.GetNameCore();
            return string.IsNullOrEmpty(name) ? (this.Owner as RadDataPager).Name : name;
        }

        /// <summary>
        /// Gets the control pattern supported by the <see cref="RadDataPager"/>.
        /// </summary>
        /// <param name="patternInterface">Specifies the pattern to support. </param>
        /// <returns>This peer for the range value pattern; otherwise the base result.</returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // The range value pattern maps the pager's zero-based page index to a value.
            if (patternInterface == PatternInterface.RangeValue)
            {
                return this;
            }

            return base.GetPattern(patternInterface);
        }

        /// <summary>
        /// Gets a value that indicates whether the value of a control is read-only.
        /// </summary>
        /// <returns>True if the control's value is read-only; otherwise, false.</returns>
        public bool IsReadOnly
        {
            // Always false, so automation clients may change the page through SetValue.
            get { return false; }
        }

        /// <summary>
        /// Gets a string that communicates the visual status of the <see cref="RadDataPager"/>.
        /// </summary>
        /// <returns></returns>
        protected override string GetItemStatusCore()
        {
            // Each value ends with "!#" so a reader can split the status. The order is fixed, and
            // consumers rely on the position of each field.
            if (this.OwningDataPager != null)
            {
                var status = new StringBuilder();
                status.Append(string.Format("{0}!#", this.OwningDataPager.AutoEllipsisMode.ToString()));
                status.Append(string.Format("{0}!#", this.OwningDataPager.CanChangePage.ToString()));
                status.Append(string.Format("{0}!#", this.OwningDataPager.CanMoveToFirstPage.ToString()));
                status.Append(string.Format("{0}!#", this.OwningDataPager.CanMoveToLastPage.ToString()));
                status.Append(string.Format("{0}!#", this.OwningDataPager.CanMoveToNextPage.ToString()));
                status.Append(string.Format("{0}!#", this.OwningDataPager.CanMoveToPreviousPage.ToString()));
                status.Append(string.Format("{0}!#", this.OwningDataPager.DisplayMode.ToString()));
                status.Append(string.Format("{0}!#", this.OwningDataPager.IsTotalItemCountFixed.ToString()));
                status.Append(string.Format("{0}!#", this.OwningDataPager.ItemCount.ToString()));
                status.Append(string.Format("{0}!#", this.OwningDataPager.NumericButtonCount.ToString()));
                status.Append(string.Format("{0}!#", this.OwningDataPager.PageCount.ToString()));
                status.Append(string.Format("{0}!#", this.OwningDataPager.PageSize.ToString()));
                status.Append(string.Format("{0}!#", this.OwningDataPager.PageIndex.ToString()));
                // The base control status comes last and has no separator after it.
                status.Append(this.OwningDataPager.GetBaseControlItemStatus());
                return status.ToString();
            }

            // Without a pager owner the status is empty.
            return string.Empty;
        }

        /// <summary>
        /// Gets a value that indicates the step by which a range control's value is changed by calls to the <see cref="M:System.Windows.Automation.Peers.IRangeValueProvider.SetValue(System.Double)"/> method. 
        /// </summary>
        /// <returns>A value that is added or subtracted from the <see cref="P:System.Windows.Automation.Peers.IRangeValueProvider.Value"/> property.</returns>
        public double LargeChange
        {
            // A fixed step of three pages, separate from NumericButtonCount.
            get { return 3; }
        }

        /// <summary>
        /// Gets the maximum range value supported by a control.
        /// </summary>
        /// <returns>Maximum value that is supported by a range control.</returns>
        public double Maximum
        {
            // The last zero-based page index. For example, PageCount 5 gives Maximum 4, and
            // PageCount 0 gives -1.
            get { return OwningDataPager.PageCount - 1; }
        }

        /// <summary>
        /// Gets the minimum range value supported by a control.
        /// </summary>
        /// <returns>The minimum value that is supported by a range control.</returns>
        public double Minimum
        {
            get { return 0; }
        }

        /// <summary>
        /// Sets the value of a control.
        /// </summary>
        /// <param name="value">The value to set.</param>
        public void SetValue(double value)
        {
            // The fraction is dropped: 2.9 becomes page 2. No clamping to Minimum or Maximum
            // happens here.
            OwningDataPager.PageIndex = (int)value;
        }

        /// <summary>
        /// Gets a value that indicates the step by which a range control's value is changed by calls to the <see cref="M:System.Windows.Automation.Peers.IRangeValueProvider.SetValue(System.Double)"/> method. 
        /// </summary>
        /// <returns>A value that is added or subtracted from the <see cref="P:System.Windows.Automation.Peers.IRangeValueProvider.Value"/> property.</returns>
        public double SmallChange
        {
            get { return 1; }
        }

        /// <summary>
        /// Gets the value of a control. 
        /// </summary>
        /// <returns>The value of the <see cref="P:System.Windows.Automation.Peers.IRangeValueProvider.Value"/> property. </returns>
        public double Value
        {
            // The current zero-based page index.
            get { return OwningDataPager.PageIndex; }
        }
    }
}
