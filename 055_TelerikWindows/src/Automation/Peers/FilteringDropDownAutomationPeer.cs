using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Defines a <see cref="FilteringDropDown"/> AutomationPeer.
    /// </summary>
    public class FilteringDropDownAutomationPeer : FrameworkElementAutomationPeer, IToggleProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilteringDropDownAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public FilteringDropDownAutomationPeer(FilteringDropDown owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the HelpText of the element.
        /// </summary>
        /// <returns>Help text</returns>
        protected override string GetHelpTextCore()
        {
            return "FilteringDropDown";
        }

        /// <summary>
        /// Gets the owner's <see cref="FilteringDropDown"/>
        /// </summary>
        internal FilteringDropDown OwnerFilteringDropDown
        {
            get
            {
                return this.Owner as FilteringDropDown;
            }
        }

        #region IToggleProvider members

        ToggleState IToggleProvider.ToggleState
        {
            get
            {
                // Toggle state mirrors IsDropDownOpen: open is On, closed is Off; there is no
                // indeterminate state.
                if (!(this.Owner as FilteringDropDown).IsDropDownOpen)
                {
                    return ToggleState.Off;
                }
                else
                {
                    return ToggleState.On;
                }
            }
        }

        public override object GetPattern(PatternInterface patternInterface)
        {
            if (patternInterface == PatternInterface.Toggle)
            {
                return this;
            }

            return base.GetPattern(patternInterface);
        }
        #endregion

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <returns>The name of the class.</returns>
        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }

        /// <summary>
        /// Gets the control type for the element that is associated with the UI Automation peer.
        /// </summary>
        /// <returns>Custom</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Override the GetAutomationIdCore method
        /// </summary>
        /// <returns></returns>
        protected override string GetAutomationIdCore()
        {
            // The id uses the parent header cell's column DisplayIndex, e.g. "FilteringDropDown_2"
            // for the third shown column, so it changes when columns are moved.
            GridViewHeaderCell ownerCell = this.Owner.ParentOfType<GridViewHeaderCell>();
            if (ownerCell != null && ownerCell.Column != null)
            {
                return string.Format("FilteringDropDown_{0}", ownerCell.Column.DisplayIndex);
            }

            return base.GetAutomationIdCore();
        }

        /// <summary>
        /// Override the GetNamecore method.
        /// </summary>
        /// <returns>"FilteringDropDown"</returns>
        protected override string GetNameCore()
        {
            return "FilteringDropDown";
        }

        /// <summary>
        /// Gets a value indicating the status of the owner element.
        /// </summary>
        /// <returns>Returns a value that indicating the status of the owner element.</returns>
        protected override string GetItemStatusCore()
        {
            if (this.OwnerFilteringDropDown != null)
            {
                // Three "!#"-terminated fields: column text (empty when null), funnel fill
                // visibility, open state, then the base status.
                string args = string.Format("{0}!#{1}!#{2}!#"
                    , this.OwnerFilteringDropDown.Column != null ? this.OwnerFilteringDropDown.Column.ToString() : string.Empty
                    , this.OwnerFilteringDropDown.FunnelFillVisibility.ToString()
                    , this.OwnerFilteringDropDown.IsDropDownOpen.ToString());

                return args + this.OwnerFilteringDropDown.GetBaseControlItemStatus();
            }
            return string.Empty;
        }

        /// <summary>
        /// Toggle flips the drop-down open or closed; the cast throws if the owner is not a
        /// FilteringDropDown.
        /// </summary>
        void IToggleProvider.Toggle()
        {
            (this.Owner as FilteringDropDown).IsDropDownOpen = !(this.Owner as FilteringDropDown).IsDropDownOpen;
        }
    }
}
