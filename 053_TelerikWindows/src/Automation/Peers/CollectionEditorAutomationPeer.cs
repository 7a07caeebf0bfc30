using System;
using System.Linq;
using System.Text;
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data.PropertyGrid;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Exposes CollectionEditor information to the UI Automation framework.
    /// </summary>
    public class CollectionEditorAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionEditorAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public CollectionEditorAutomationPeer(CollectionEditor owner)
            : base(owner)
        {
            // Initialization of CollectionEditorAutomationPeer.
        }

        private CollectionEditor OwningCollectionEditor
        {
            get { return this.Owner as CollectionEditor; }
        }

        /// <summary>
        /// When overridden in a derived class, gets the control type for the element that is associated with the UI Automation peer.
        /// </summary>
        /// <returns>Custom.</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Gets the name of the control's class to which this AutomationPeer is related to.
        /// </summary>
        /// <returns>The value returned by a call to System.Reflection.MemberInfo.Name for the control's type.</returns>
        protected override string GetClassNameCore()
        {
            return typeof(CollectionEditor).Name;
        }

        /// <summary>
        /// Gets the text that is associated with this CollectionEditor.
        /// </summary>
        protected override string GetNameCore()
        {
            // Name and the fallback automation id share GetSpecificInformation, so they are equal
            // when no CachedAutomationId is set.
            return this.GetSpecificInformation();
        }

        /// <summary>
        /// Used by the default Silverlight automation peer, when AutomationProperties.HelpText is not provided.
        /// </summary>
        /// <returns>A string containing the name of the CollectionEditor class.</returns>
        protected override string GetHelpTextCore()
        {
            return typeof(CollectionEditor).Name;
        }

        /// <summary>
        /// Gets the item status that is the string description of a control's visual status, such as Normal or Offscreen.
        /// As opposed to Silverlight's implementation of Automation framework this property is added in order to provide additional
        /// information about our controls for UIAVerify and other automation testing tools.
        /// </summary>
        protected override string GetItemStatusCore()
        {
            if (this.OwningCollectionEditor != null)
            {
                // Each value ends with "!#", and the base status follows with no separator. A
                // consumer splitting on "!#" reads the values by position, so adding, removing or
                // reordering a line shifts every later position. Booleans print as True or False.
                StringBuilder builder = new StringBuilder();
                builder.Append(string.Format("{0}!#", this.OwningCollectionEditor.CanAddNew.ToString()));
                builder.Append(string.Format("{0}!#", this.OwningCollectionEditor.CanDelete.ToString()));
                builder.Append(string.Format("{0}!#", this.OwningCollectionEditor.CanEdit.ToString()));
                builder.Append(string.Format("{0}!#", this.OwningCollectionEditor.CanMoveToFirstItem.ToString()));
                builder.Append(string.Format("{0}!#", this.OwningCollectionEditor.CanMoveToLastItem.ToString()));
                builder.Append(string.Format("{0}!#", this.OwningCollectionEditor.CanMoveToNextItem.ToString()));
                builder.Append(string.Format("{0}!#", this.OwningCollectionEditor.CanMoveToPreviousItem.ToString()));
                builder.Append(string.Format("{0}!#", this.OwningCollectionEditor.CurrentIndex.ToString()));
                // A null CurrentItem or Header is written as an empty field, so later positions
                // stay fixed.
                builder.Append(string.Format("{0}!#", this.OwningCollectionEditor.CurrentItem != null ? this.OwningCollectionEditor.CurrentItem.ToString() : string.Empty));
                builder.Append(string.Format("{0}!#", this.OwningCollectionEditor.Header != null ? this.OwningCollectionEditor.Header.ToString() : String.Empty));
                builder.Append(string.Format("{0}!#", this.OwningCollectionEditor.IsReadOnly.ToString()));
                builder.Append(string.Format("{0}!#", this.OwningCollectionEditor.CurrentIndex.ToString()));
                builder.Append(string.Format("{0}!#", this.OwningCollectionEditor.ItemCount.ToString()));
                builder.Append(string.Format("{0}!#", this.OwningCollectionEditor.ResizeGripperVisibility.ToString()));
                builder.Append(this.OwningCollectionEditor.GetBaseControlItemStatus());

                return builder.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// This property should be used when testing the controls with Watir. If the ID is not set in the markup CachedAutomationId will be empty string.
        /// </summary>
        protected override string GetAutomationIdCore()
        {
            // A set CachedAutomationId wins. Otherwise the id is built from Name.
            if (this.OwningCollectionEditor != null && !string.IsNullOrEmpty(this.OwningCollectionEditor.CachedAutomationId))
            {
                return this.OwningCollectionEditor.CachedAutomationId;
            }

            return this.GetSpecificInformation();
        }

         /// <summary>
        /// Get the string corrsponding with this object.
        /// </summary>
        /// <returns>The one from the base call.</returns>
        internal string GetSpecificInformation()
        {
            if (this.OwningCollectionEditor != null)
            {
                // Name "Editor1" gives "Editor1OwningCollectionEditor". An empty or null Name
                // gives "OwningCollectionEditor".
                return string.Format("{0}OwningCollectionEditor", this.OwningCollectionEditor.Name);
            }

            // Without an owning editor, the class name is reported.
            return this.GetClassNameCore();
        }
    }
}
