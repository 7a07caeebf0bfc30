using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data.DataFilter;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// FilterEditorAutomationPeer class defines UI Automation
    /// provider methods for use by accessibility applications.
    /// FilterEditorAutomationPeer represents each individual
    /// <see cref="Telerik.Windows.Controls.Data.DataFilter.FilterEditor"/>.
    /// </summary>
    public class FilterEditorAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="Telerik.Windows.Automation.Peers.FilterEditorAutomationPeer"/>
        /// class.
        /// </summary>
        /// <param name="owner">The owner of the AutomationPeer.</param>
        public FilterEditorAutomationPeer(FilterEditor owner)
            : base(owner)
        {
        }

        private FilterEditor OwningFilterEditor
        {
            get
            {
                return this.Owner as FilterEditor;
            }
        }

        /// <summary>
        /// Gets the AutomationControlType for the element 
        /// associated with the FilterEditorAutomationPeer.
        /// </summary>
        /// <returns>FilterEditor Automation Type.</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Edit;
        }

        /// <summary>
        /// Gets the name of the FilterEditor (class name).
        /// </summary>
        /// <returns>
        /// String that contains "FilterEditor".
        /// </returns>
        protected override string GetClassNameCore()
        {
            return typeof(FilterEditor).Name;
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
            if (this.OwningFilterEditor != null)
            {
                string name = this.OwningFilterEditor.Name;
                if (!string.IsNullOrEmpty(name))
                {
                    return name;
                }
                else
                {
                    // The name depends on the enclosing FilterControl's view model. Without a
                    // FilterViewModel it becomes just "FilterEditor_".
                    FilterControl filter = this.OwningFilterEditor.ParentOfType<FilterControl>();
                    if (filter != null)
                    {
                        FilterViewModel baseParent = filter.DataContext as FilterViewModel;

                        return string.Format("FilterEditor_{0}", baseParent != null ? baseParent.GetAutomationID() : string.Empty);
                    }
                    else
                    {
                        // Without a parent FilterControl the hash code keeps names apart per
                        // instance, but the value is not stable between runs, so tests cannot rely
                        // on it.
                        return string.Format("FilterEditor_{0}", this.OwningFilterEditor.GetHashCode().ToString());
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the Automation ID of the FilterEditor
        /// associated with the FilterEditorAutomationPeer.
        /// </summary>
        /// <returns>
        /// FilterEditor formatted Automation ID.
        /// </returns>
        protected override string GetAutomationIdCore()
        {
            if (this.OwningFilterEditor != null && !string.IsNullOrEmpty(this.OwningFilterEditor.CachedAutomationId))
            {
                return this.OwningFilterEditor.CachedAutomationId;
            }

            if (this.OwningFilterEditor != null)
            {
                // Example: an editor named "Value" gets "ValueFilterEditor". An editor without a
                // name gets just "FilterEditor".
                return string.Format("{0}FilterEditor", this.OwningFilterEditor.Name);
            }

            // Reached only when there is no owner, so GetNameCore returns an empty string here.
            return this.GetNameCore();
        }

        /// <summary>
        /// Gets the help text (in this case the name of the
        /// control) for the FilterEditor associated with this automation peer.
        /// </summary>
        /// <returns>
        /// The FilterEditor help text,
        /// also known as the <see cref="System.Windows.Controls.ToolTip"/> text.
        /// </returns>
        protected override string GetHelpTextCore()
        {
            return typeof(FilterEditor).Name;
        }

        /// <summary>
        /// Gets a string that communicates the visual status of the
        /// <see cref="System.Windows.UIElement"/> that is associated with 
        /// the <see cref="System.Windows.Automation.Peers.AutomationPeer"/>.
        /// </summary>
        /// <returns>
        /// FilterEditor visual status
        /// , also known as the <see cref="System.Windows.Automation.AutomationProperties.ItemStatusProperty"/> 
        /// text.
        /// </returns>
        protected override string GetItemStatusCore()
        {
            if (this.OwningFilterEditor != null)
            {
                StringBuilder statusBuilder = new StringBuilder();

                // Fields are separated by "!#". Without an operator the first field is empty, so
                // the output starts with "!#", keeping field positions fixed for parsers.
                statusBuilder.Append(String.Format("{0}!#", this.OwningFilterEditor.FilterOperator.HasValue ? this.OwningFilterEditor.FilterOperator.ToString() : String.Empty));
                statusBuilder.Append(OwningFilterEditor.GetBaseControlItemStatus());

                return statusBuilder.ToString();
            }

            return string.Empty;
        }
    }
}
