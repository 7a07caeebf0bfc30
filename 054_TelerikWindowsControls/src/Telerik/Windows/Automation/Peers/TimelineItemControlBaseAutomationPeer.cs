using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Timeline;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Represents an automation peer for the TimelineItemControlBase.
    /// </summary>
    public class TimelineItemControlBaseAutomationPeer : FrameworkElementAutomationPeer, ISelectionItemProvider
    {
        /// <summary>
        /// Initializes a new instance of the TimelineItemControlBaseAutomationPeer
        /// class.
        /// </summary>
        /// <param name="owner">The control hosting the Automation tree.</param>
        public TimelineItemControlBaseAutomationPeer(TimelineItemControlBase owner)
            : base(owner)
        {
        }

        #region ISelectionItemProvider Members

        /// <summary>
        /// Gets owning TimelineItemControlBase
        /// </summary>
        internal TimelineItemControlBase OwningTimelineItemControl { get { return this.Owner as TimelineItemControlBase; } }

        /// <summary>
        /// Found by walking the visual tree each time, so it is null while the item is not under a
        /// RadTimeline.
        /// </summary>
        internal RadTimeline OwningTimeline { get { return this.Owner.GetVisualParent<RadTimeline>(); } }
        /// <summary>
        /// Gets the selection container.
        /// </summary>
        /// <value>The selection container.</value>
        IRawElementProviderSimple ISelectionItemProvider.SelectionContainer
        {
            get
            {
                // Without a timeline there is no selection container, and null is returned.
                if (null != this.OwningTimeline)
                {
                    AutomationPeer peer = UIElementAutomationPeer.FromElement(OwningTimeline);

                    if (null != peer)
                    {
                        return this.ProviderFromPeer(peer);
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether element is selected.
        /// </summary>
        /// <value><c>true</c> if selected; otherwise, <c>false</c>.</value>
        bool ISelectionItemProvider.IsSelected
        {
            get { return this.OwningTimelineItemControl.IsSelected; }
        }

        void ISelectionItemProvider.AddToSelection()
        {
            // Adding an item that is already selected does nothing, so the call can be repeated
            // safely.
            if (this.OwningTimelineItemControl.IsSelected)
            {
                return;
            }

            // Single mode already holding a selection refuses a second one instead of replacing
            // it; Select is the way to replace it.
            if (this.OwningTimeline.SelectionMode == SelectionMode.Single &&
                this.OwningTimeline.SelectedItem != null)
            {
                throw new InvalidOperationException("Operation Cannot Be Performed");
            }
            this.OwningTimeline.ChangeSelection(this.OwningTimelineItemControl);
        }

        void ISelectionItemProvider.RemoveFromSelection()
        {
            if (!this.OwningTimelineItemControl.IsSelected)
            {
                return;
            }

            // Multiple mode passes this item to ChangeSelection, while other modes pass null so
            // that nothing stays selected.
            if (this.OwningTimeline.SelectionMode == SelectionMode.Multiple)
            {
                this.OwningTimeline.ChangeSelection(this.OwningTimelineItemControl);
            }
            else
            {
                this.OwningTimeline.ChangeSelection(null);
            }
        }

        void ISelectionItemProvider.Select()
        {
            // Clearing first makes Select leave exactly this item selected in every selection
            // mode.
            this.OwningTimeline.ClearSelection();
            this.OwningTimeline.ChangeSelection(this.OwningTimelineItemControl);
        }
        #endregion


        /// <summary>
        /// Gets the control pattern that is associated with the specified
        /// System.Windows.Automation.Peers.PatternInterface.
        /// </summary>
        /// <param name="patternInterface">An enumeration value that specifies the control pattern.</param>
        /// <returns>
        /// An object that supports the control pattern if patternInterface is
        /// supported; otherwise, null.
        /// </returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // SelectionItem is the only pattern offered; every other request gets null without
            // asking the base peer.
            if (patternInterface == PatternInterface.SelectionItem)
            {
                return this;
            }

            return null;
        }

        /// <summary>
        /// Gets the type name of the owner.
        /// </summary>
        /// <returns>The type name of the owner.</returns>
        protected override string GetClassNameCore()
        {
            // Uses the runtime type, so each derived item control reports its own class name.
            return this.Owner.GetType().Name;
        }

        /// <summary>
        /// Gets a value that represents the type of element that is associated
        /// with the TimelineItemControlBaseAutomationPeer.
        /// </summary>
        /// <returns>A human readable string that contains the type of element.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            string typeName = this.Owner.GetType().Name;
            // Removes every "Timeline" and "Control" in the name, not just a prefix or suffix.
            typeName = System.Text.RegularExpressions.Regex.Replace(typeName, "Timeline", string.Empty);
            typeName = System.Text.RegularExpressions.Regex.Replace(typeName, "Control", string.Empty);
            // Inserts a space before each word start, so "ItemFooBar" becomes " Item Foo Bar", and
            // trimming and lowering give "item foo bar".
            typeName = System.Text.RegularExpressions.Regex.Replace(typeName, @"((?<=[a-z])[A-Z]|[A-Z](?=[a-z]))", " $1");
            return typeName.Trim().ToLower();
        }

        /// <summary>
        /// Gets the System.Windows.Automation.Peers.AutomationControlType for the
        /// timeline item control.
        /// </summary>
        /// <returns>
        /// An enumeration value that contains the type of element that is associated
        /// with the TimelineItemControlBaseAutomationPeer.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Gets a string that describes the owner.
        /// </summary>
        /// <returns>The help text, usually from the System.Windows.Automation.AutomationProperties.HelpText property.</returns>
        protected override string GetHelpTextCore()
        {
            return "TimelineItemControlBase";
        }

        /// <summary>
        /// Gets a string that describes the position of an automation peer object
        /// within pattern container. This is a protected override method.
        /// </summary>
        /// <returns>The position of an automation peer within the pattern container..</returns>
        protected sealed override string GetItemStatusCore()
        {
            var properties = GetCustomPropertyValuesCore();
            string serializedProperties = properties.Serialize();
            return serializedProperties;
        }

        /// <summary>
        /// Gets the list of custom properties and values that represent the state
        /// of the dependency properties of the owning control.
        /// </summary>
        /// <returns>A list of all dependency property names and their corresponding values.</returns>
        private System.Collections.Generic.List<PropertyValuePair> GetCustomPropertyValuesCore()
        {
            TimelineItemControlBase owner = this.Owner as TimelineItemControlBase;
            // Listing starts from the owner before the null check, so the check below guards only
            // the hover and selection entries.
            var properties = owner.ListControlProperties();

            if (null != owner)
            {
                properties.Add(new PropertyValuePair("IsHovered", owner.IsHovered));
                properties.Add(new PropertyValuePair("IsSelected", owner.IsSelected));
            }

            return properties;
        }
    }
}
