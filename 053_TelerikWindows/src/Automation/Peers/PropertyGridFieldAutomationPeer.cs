using System;
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using System.Linq;
using System.Text;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data.PropertyGrid;
using System.Windows.Controls;
using System.Windows.Automation.Provider;
using System.Windows;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Represents the User Interface (UI) automation peer for PropertyGridField.
    /// </summary>
    public class PropertyGridFieldAutomationPeer : FrameworkElementAutomationPeer, ISelectionItemProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyGridFieldAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public PropertyGridFieldAutomationPeer(PropertyGridField owner)
            : base(owner)
        {
            // Initialization of PropertyGridFieldAutomationPeer.
        }

        /// <summary>
        /// Gets the owning PropertyGridField.
        /// </summary>
        internal PropertyGridField OwningPropertyGridField
        {
            get { return this.Owner as PropertyGridField; }
        }

        /// <summary>
        /// Gets the owning PropertyDefinition.
        /// </summary>
        internal PropertyDefinition OwningPropertyDefinition
        {
            // The field's DataContext is expected to be its PropertyDefinition. Any other context
            // gives null.
            get { return this.OwningPropertyGridField.DataContext as PropertyDefinition; }
        }

        /// <summary>
        /// When overridden in a derived class, gets the control type for the element that is associated with the UI Automation peer.
        /// </summary>
        /// <returns>ListItem.</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.ListItem;
        }

        /// <summary>
        /// When overridden in a derived class, gets the control pattern that is associated with the specified
        /// System.Windows.Automation.Peers.PatternInterface.
        /// </summary>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // SelectionItem is served by this peer itself, through the ISelectionItemProvider
            // members below.
            if (patternInterface == PatternInterface.SelectionItem)
            {
                return this;
            }
            else
            {
                return base.GetPattern(patternInterface);
            }
        }

        /// <summary>
        /// Gets the name of the control's class to which this AutomationPeer is related to.
        /// </summary>
        /// <returns>The value returned by a call to System.Reflection.MemberInfo.Name for the control's type.</returns>
        protected override string GetClassNameCore()
        {
            return typeof(PropertyGridField).Name;
        }

        /// <summary>
        /// Gets the text that is associated with this PropertyGridField.
        /// </summary>
        protected override string GetNameCore()
        {
            // The definition's DisplayName is the spoken name. Without a definition, the base name
            // is used.
            if (this.OwningPropertyDefinition != null)
            {
                return this.OwningPropertyDefinition.DisplayName;
            }

            return base.GetNameCore();
        }

        /// <summary>
        /// Used by the default Silverlight automation peer, when AutomationProperties.HelpText is not provided.
        /// </summary>
        /// <returns>A string containing the name of the PropertyGridField class.</returns>
        protected override string GetHelpTextCore()
        {
            return typeof(PropertyGridField).Name;
        }

        /// <summary>
        /// Gets the item status that is the string description of a control's visual status, such as Normal or Offscreen.
        /// As opposed to Silverlight's implementation of Automation framework this property is added in order to provide additional
        /// information about our controls for UIAVerify and other automation testing tools.
        /// </summary>
        protected override string GetItemStatusCore()
        {
            if (this.OwningPropertyGridField != null)
            {
                StringBuilder builder = new StringBuilder();
                // The fields are IndentLevel, IsSelected and the parent grid's name, each ending
                // with "!#", then the base status with no separator. A missing grid gives an empty
                // field, so positions stay fixed.
                builder.Append(string.Format("{0}!#", this.OwningPropertyGridField.IndentLevel.ToString()));
                builder.Append(string.Format("{0}!#", this.OwningPropertyGridField.IsSelected.ToString()));
                builder.Append(string.Format("{0}!#", this.OwningPropertyGridField.ParentPropertyGrid != null ? this.OwningPropertyGridField.ParentPropertyGrid.Name.ToString() : string.Empty));
                builder.Append(this.OwningPropertyGridField.GetBaseControlItemStatus());

                return builder.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Provides the automation framework with peers that are the logical
        /// children of this element.
        /// </summary>
        protected override List<AutomationPeer> GetChildrenCore()
        {
            // Base may return null. An empty list is returned instead, so callers can always
            // enumerate.
            List<AutomationPeer> children = base.GetChildrenCore();
            if (children == null)
            {
                return new List<AutomationPeer>();
            }
            // When nested properties are shown, the resizer peer is dropped, and the
            // nested-properties button is kept only for a definition that has nested properties.
            if (this.OwningPropertyGridField.ParentPropertyGrid.NestedPropertiesVisibility == Visibility.Visible)
            {
                // Contains matches both forms of name that PropertyGridColumnResizerAutomationPeer
                // produces: "{Name}PropertyGridColumnResizer" and the bare class name.
                AutomationPeer resizer = children.FirstOrDefault(child => child.GetName().Contains("PropertyGridColumnResizer"));
                if (resizer != null)
                {
                    children.Remove(resizer);
                }

                if (this.OwningPropertyDefinition != null && this.OwningPropertyDefinition.HasNestedProperties)
                {
                    return children;
                }

                var nestedPropertiesButton = children.FirstOrDefault(child => child.GetName() == "PART_NestedPropertiesButton");
                if (nestedPropertiesButton != null)
                {
                    children.Remove(nestedPropertiesButton);
                }

                return children;
            }


            // When nested properties are not visible, a child named exactly "ColumnResizer" and
            // the nested-properties button are both removed.
            AutomationPeer columnResizer = children.FirstOrDefault(child => child.GetName() == "ColumnResizer");
            if (columnResizer != null)
            {
                children.Remove(columnResizer);
            }

            AutomationPeer nestedPropertiesButtonPeer = children.FirstOrDefault(child => child.GetName() == "PART_NestedPropertiesButton");
            if (nestedPropertiesButtonPeer != null)
            {
                children.Remove(nestedPropertiesButtonPeer);
            }

            return children;
        }

        /// <summary>
        /// Adds the selected item to the collection of selected items in the container.
        /// </summary>
        public void AddToSelection()
        {
            // AddToSelection and Select both only set IsSelected on this field.
            if (this.OwningPropertyGridField != null)
            {
                this.OwningPropertyGridField.IsSelected = true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the item is selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                if (this.OwningPropertyGridField != null)
                {
                    return this.OwningPropertyGridField.IsSelected;
                }
                return false;
            }
        }

        /// <summary>
        /// This property should be used when testing the controls with Watir. If the ID is not set in the markup CachedAutomationId will be empty string.
        /// </summary>
        protected override string GetAutomationIdCore()
        {
            if (this.OwningPropertyGridField != null && !string.IsNullOrEmpty(this.OwningPropertyGridField.CachedAutomationId))
            {
                return this.OwningPropertyGridField.CachedAutomationId;
            }

            var frameworkElement = this.Owner as FrameworkElement;
            // Without a cached id, the definition's DisplayName serves as the id, so two fields
            // with the same DisplayName get the same id.
            if (frameworkElement != null && frameworkElement.DataContext is PropertyDefinition)
            {
                return (frameworkElement.DataContext as PropertyDefinition).DisplayName;
            }

            return base.GetAutomationIdCore();
        }

        /// <summary>
        /// Removes the selected item from the collection of selected items in the container.
        /// </summary>
        public void RemoveFromSelection()
        {
            if (this.OwningPropertyGridField != null)
            {
                // Only this field's IsSelected is cleared.
                this.OwningPropertyGridField.IsSelected = false;
            }
        }

        /// <summary>
        /// Removes all selected items in the container and selects the specified item.
        /// </summary>
        public void Select()
        {
            if (this.OwningPropertyGridField != null)
            {
                this.OwningPropertyGridField.IsSelected = true;
            }
        }

        /// <summary>
        /// Gets the UI Automation provider that implements ISelectionProvider and is the container for the current object.
        /// </summary>
        /// <returns>The UI Automation provider that implements ISelectionProvider and acts as the container for the calling object.</returns>
        public IRawElementProviderSimple SelectionContainer
        {
            get
            {
                return this.ProviderFromPeer(this);
            }
        }
    }
}
