using System.Linq;
using System.Text;
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data.PropertyGrid;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Exposes CollectionEditorPicker information to the UI Automation framework.
    /// </summary>
    public class CollectionEditorPickerAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionEditorPickerAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public CollectionEditorPickerAutomationPeer(CollectionEditorPicker owner)
            : base(owner)
        {
            // Initialization of CollectionEditorPickerAutomationPeer.
        }

        private CollectionEditorPicker OwningCollectionEditorPicker
        {
            get { return this.Owner as CollectionEditorPicker; }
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
            return typeof(CollectionEditorPicker).Name;
        }

        /// <summary>
        /// Used by the default Silverlight automation peer, when AutomationProperties.HelpText is not provided.
        /// </summary>
        /// <returns>A string containing the name of the CollectionEditorPicker class.</returns>
        protected override string GetHelpTextCore()
        {
            return typeof(CollectionEditorPicker).Name;
        }

        /// <summary>
        /// Gets the text that is associated with this CollectionEditorPicker.
        /// </summary>
        protected override string GetNameCore()
        {
            return this.GetSpecificInformation();
        }

        /// <summary>
        /// This property should be used when testing the controls with Watir. If the ID is not set in the markup CachedAutomationId will be empty string.
        /// </summary>
        protected override string GetAutomationIdCore()
        {
            // A set CachedAutomationId wins. Otherwise the id equals the name from
            // GetSpecificInformation.
            if (this.OwningCollectionEditorPicker != null && !string.IsNullOrEmpty(this.OwningCollectionEditorPicker.CachedAutomationId))
            {
                return this.OwningCollectionEditorPicker.CachedAutomationId;
            }

            return this.GetSpecificInformation();
        }

        /// <summary>
        /// Get the string corrsponding with this object.
        /// </summary>
        /// <returns>The one from the base call.</returns>
        internal string GetSpecificInformation()
        {
            if (this.OwningCollectionEditorPicker != null)
            {
                // Name "Picker1" gives "Picker1OwningCollectionEditorPicker". An empty or null
                // Name gives "OwningCollectionEditorPicker".
                return string.Format("{0}OwningCollectionEditorPicker", this.OwningCollectionEditorPicker.Name);
            }

            return this.GetClassNameCore();
        }

        /// <summary>
        /// Gets the item status that is the string description of a control's visual status, such as Normal or Offscreen.
        /// As opposed to Silverlight's implementation of Automation framework this property is added in order to provide additional
        /// information about our controls for UIAVerify and other automation testing tools.
        /// </summary>
        protected override string GetItemStatusCore()
        {
            if (this.OwningCollectionEditorPicker != null)
            {
                StringBuilder builder = new StringBuilder();
                // Without a CollectionEditor, only the base status is written, so the number of
                // "!#" fields depends on whether the picker has an editor.
                if (this.OwningCollectionEditorPicker.CollectionEditor != null)
                {
                    // Same fields and order as CollectionEditorAutomationPeer's status, except
                    // that here ItemCount directly follows IsReadOnly, whereas there CurrentIndex
                    // sits between them, so positions after IsReadOnly differ between the two
                    // peers.
                    builder.Append(string.Format("{0}!#", this.OwningCollectionEditorPicker.CollectionEditor.CanAddNew.ToString()));
                    builder.Append(string.Format("{0}!#", this.OwningCollectionEditorPicker.CollectionEditor.CanDelete.ToString()));
                    builder.Append(string.Format("{0}!#", this.OwningCollectionEditorPicker.CollectionEditor.CanEdit.ToString()));
                    builder.Append(string.Format("{0}!#", this.OwningCollectionEditorPicker.CollectionEditor.CanMoveToFirstItem.ToString()));
                    builder.Append(string.Format("{0}!#", this.OwningCollectionEditorPicker.CollectionEditor.CanMoveToLastItem.ToString()));
                    builder.Append(string.Format("{0}!#", this.OwningCollectionEditorPicker.CollectionEditor.CanMoveToNextItem.ToString()));
                    builder.Append(string.Format("{0}!#", this.OwningCollectionEditorPicker.CollectionEditor.CanMoveToPreviousItem.ToString()));
                    builder.Append(string.Format("{0}!#", this.OwningCollectionEditorPicker.CollectionEditor.CurrentIndex.ToString()));
                    // A null CurrentItem or Header is written as an empty field, so later
                    // positions stay fixed.
                    builder.Append(string.Format("{0}!#", this.OwningCollectionEditorPicker.CollectionEditor.CurrentItem != null ? this.OwningCollectionEditorPicker.CollectionEditor.CurrentItem.ToString() : string.Empty));
                    builder.Append(string.Format("{0}!#", this.OwningCollectionEditorPicker.CollectionEditor.Header != null ? this.OwningCollectionEditorPicker.CollectionEditor.Header.ToString() : string.Empty));
                    builder.Append(string.Format("{0}!#", this.OwningCollectionEditorPicker.CollectionEditor.IsReadOnly.ToString()));
                    builder.Append(string.Format("{0}!#", this.OwningCollectionEditorPicker.CollectionEditor.ItemCount.ToString()));
                    builder.Append(string.Format("{0}!#", this.OwningCollectionEditorPicker.CollectionEditor.ResizeGripperVisibility.ToString()));
                }

                // The base status is appended whether or not an editor is present.
                builder.Append(this.OwningCollectionEditorPicker.GetBaseControlItemStatus());

                return builder.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
