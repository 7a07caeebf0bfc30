using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Defines a <see cref="FilteringControl"/> AutomationPeer.
    /// </summary>
    public class FilteringControlAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilteringControlAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public FilteringControlAutomationPeer(FilteringControl owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Gets the HelpText of the element.
        /// </summary>
        /// <returns>Help text</returns>
        protected override string GetHelpTextCore()
        {
            return "FilteringControl";
        }

        /// <summary>
        /// Gets the owner's <see cref="FilteringControl"/>
        /// </summary>
        internal FilteringControl OwnerFilteringControl
        {
            get
            {
                return this.Owner as FilteringControl;
            }
        }

        /// <summary>
        /// Gets the owner's distinct values <see cref="ListBox"/>
        /// </summary>
        internal ListBox DisctinctValuesListBox
        {
            // Searched again on every read, so it reflects the current visual tree.
            get
            {
                return this.GetDistinctValuesListBox();
            }
        }

        /// <summary>
        /// Gets the distinct values list box.
        /// </summary>
        private ListBox GetDistinctValuesListBox()
        {
            if (this.OwnerFilteringControl != null)
            {
                // Takes the first ListBox in the subtree.
                ListBox distinctValuesListBox = this.OwnerFilteringControl.ChildrenOfType<ListBox>().FirstOrDefault();
                return distinctValuesListBox;
            }
            return null;
        }

        /// <summary>
        /// Gets the control type for the element that is associated with the UI Automation peer.
        /// </summary>
        /// <returns>Window</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Reported as Window since the control appears as a pop-up, so tools treat it as a
            // top-level surface.
            return AutomationControlType.Window;
        }

        /// <summary>
        /// Gets the name of the class.
        /// </summary>
        /// <returns>The name of the class.</returns>
        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }

        /// <summary>
        /// Override the GetNameCore method.
        /// </summary>
        /// <returns>FilteringControl</returns>
        protected override string GetNameCore()
        {
            return "FilteringControl";
        }

        /// <summary>
        /// Gets a value indicating the status of the owner element.
        /// </summary>
        /// <returns>Returns a value that indicating the status of the owner element.</returns>
        protected override string GetItemStatusCore()
        {
            if (this.OwnerFilteringControl != null)
            {
                // Four "!#"-terminated fields in fixed order: distinct filters, field filters,
                // filter button visibility, then IsActive.
                string args = string.Format("{0}!#{1}!#{2}!#{3}!#"
                    , this.OwnerFilteringControl.DistinctFiltersVisibility.ToString()
                    , this.OwnerFilteringControl.FieldFiltersVisibility.ToString()
                    , this.OwnerFilteringControl.FilterButtonVisibility.ToString()
                    , this.OwnerFilteringControl.IsActive.ToString());

                return args + this.OwnerFilteringControl.GetBaseControlItemStatus();
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the children core.
        /// </summary>
        /// <returns></returns>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            // Before the children are listed, each distinct-value item gets its converted value as
            // both name and id, so tests can pick a value by its text; a null value gives an empty
            // name and id.
            if (this.DisctinctValuesListBox != null)
            {
                var listBoxItems = this.DisctinctValuesListBox.ChildrenOfType<ListBoxItem>();
                if (listBoxItems != null)
                {
                    foreach (var item in listBoxItems)
                    {
                        var distinctValue = item.DataContext as DistinctValueViewModel;
                        if (distinctValue != null)
                        {
                            AutomationProperties.SetName(item, (distinctValue.ConvertedValue != null ? distinctValue.ConvertedValue.ToString() : string.Empty));
                            AutomationProperties.SetAutomationId(item, (distinctValue.ConvertedValue != null ? distinctValue.ConvertedValue.ToString() : string.Empty));
                        }
                    }
                }
            }

            if (this.OwnerFilteringControl != null)
            {
                // Date pickers get names and ids by order in the visual tree, e.g.
                // "Filter0DateTimeEditor" and "Filter1DateTimeEditor"; reordering the template
                // renumbers them.
                var radDateTimePickers = this.OwnerFilteringControl.ChildrenOfType<RadDateTimePicker>();
                if (radDateTimePickers != null)
                {
                    // The sequence is counted and indexed with ElementAt, so the subtree may be
                    // walked again for each picker.
                    var radDateTimePickerCount = radDateTimePickers.Count();
                    for (int i = 0; i < radDateTimePickerCount; i++)
                    {
                        RadDateTimePicker radDateTimePicker = radDateTimePickers.ElementAt(i);
                        if (radDateTimePicker != null)
                        {
                            AutomationProperties.SetName(radDateTimePicker, "Filter" + i + "DateTimeEditor");
                            AutomationProperties.SetAutomationId(radDateTimePicker, "Filter" + i + "DateTimeEditor");
                        }
                    }
                }
            }

            // Only now are the base children built, so their peers read the names and ids set
            // above.
            return base.GetChildrenCore();
        }
    }
}
