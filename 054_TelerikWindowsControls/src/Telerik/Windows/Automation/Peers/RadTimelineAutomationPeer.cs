using System.Linq;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Timeline;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Represents an automation peer for the RadTimeline.
    /// </summary>
    /// <seealso cref="System.Windows.Automation.Peers.FrameworkElementAutomationPeer" />
    /// <seealso cref="System.Windows.Automation.Provider.ISelectionProvider" />
    public class RadTimelineAutomationPeer : FrameworkElementAutomationPeer, ISelectionProvider
    {
        /// <summary>
        /// Initializes a new instance of the RadTimelineAutomationPeer class.
        /// </summary>
        /// <param name="owner">The control hosting the Automation tree.</param>
        public RadTimelineAutomationPeer(RadTimeline owner)
            : base(owner)
        {
        }

        #region ISelectionProvider

        /// <summary>
        /// Gets the owning timeline
        /// </summary>
        internal RadTimeline OwningTimeline { get { return this.Owner as RadTimeline; } }

        bool ISelectionProvider.CanSelectMultiple
        {
            get
            {
                // Only Single reports false; any other selection mode allows several selected items.
                return this.OwningTimeline.SelectionMode != SelectionMode.Single;
            }
        }

        bool ISelectionProvider.IsSelectionRequired
        {
            get
            {
                // Clearing every selection is allowed, so automation clients may leave the
                // timeline with nothing selected.
                return false;
            }
        }

        IRawElementProviderSimple[] ISelectionProvider.GetSelection()
        {
            // Stays null if there is no owning timeline, so callers get null rather than an empty
            // array in that case.
            IRawElementProviderSimple[] peers = null;

            if (null != this.OwningTimeline)
            {
                // Selection is read from the item controls in the tree, not from a data list, so
                // only realized items show up.
                var result = this.OwningTimeline.GetChildren<TimelineItemControlBase>().Where(item => item.IsSelected).ToList();

                peers = new IRawElementProviderSimple[result.Count];

                for (int i = 0; i < result.Count; i++)
                {
                    var element = result[i];

                    AutomationPeer peer = UIElementAutomationPeer.FromElement(element);

                    if (null != peer)
                    {
                        // A slot stays null when an item has no peer yet, so the array length
                        // always equals the number of selected controls.
                        peers[i] = ProviderFromPeer(peer);
                    }
                }
            }

            return peers;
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
            // Selection is the only pattern offered; every other request gets null without asking
            // the base peer.
            if (PatternInterface.Selection == patternInterface)
            {
                return this;
            }

            return null;
        }

        /// <summary>
        /// Gets the name of the RadTimeline class.
        /// </summary>
        /// <returns>The name of the RadTimeline class.</returns>
        protected override string GetClassNameCore()
        {
            return "RadTimeline";
        }

        /// <summary>
        /// Gets a value that represents the type of element that is associated
        /// with the RadTimelineAutomationPeer.
        /// </summary>
        /// <returns>A human readable string that contains the type of element.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            return "timeline";
        }

        /// <summary>
        /// Gets the System.Windows.Automation.Peers.AutomationControlType for the
        /// RadTimeline.
        /// </summary>
        /// <returns>
        /// An enumeration value that contains the type of element that is associated
        /// with the RadTimelineAutomationPeer.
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
            return "RadTimeline";
        }

        /// <summary>
        /// Gets a string that describes the position of an automation peer object
        /// within pattern container. This is a protected override method.
        /// </summary>
        /// <returns>The position of an automation peer within the pattern container..</returns>
        protected sealed override string GetItemStatusCore()
        {
            var properties = GetCustomPropertyValuesCore();
            // ItemStatus carries the serialized property list, so UI test tools can read the
            // control's state through one string.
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
            RadTimeline owner = this.Owner as RadTimeline;
            // Listing starts from the owner before the null check, so the check below guards only
            // the added entries.
            var properties = owner.ListControlProperties();

            if (null != owner)
            {
                // The names are fixed strings that test tools match, so renaming the properties
                // does not change these keys.
                properties.Add(new PropertyValuePair("AnnotationStartPath", owner.AnnotationStartPath));
                properties.Add(new PropertyValuePair("AnnotationDurationPath", owner.AnnotationDurationPath));
                properties.Add(new PropertyValuePair("AnnotationZIndexPath", owner.AnnotationZIndexPath));
                properties.Add(new PropertyValuePair("AnnotationContentPath", owner.AnnotationContentPath));
                properties.Add(new PropertyValuePair("StartPath", owner.StartPath));
                properties.Add(new PropertyValuePair("DurationPath", owner.DurationPath));
                properties.Add(new PropertyValuePair("ToolTipPath", owner.ToolTipPath));
                properties.Add(new PropertyValuePair("ToolTipFormat", owner.ToolTipFormat));
                properties.Add(new PropertyValuePair("MinimumItemGap", owner.MinimumItemGap));
                properties.Add(new PropertyValuePair("AutoSort", owner.AutoSort));
                properties.Add(new PropertyValuePair("VerticalScrollBarVisibility", owner.VerticalScrollBarVisibility));
                properties.Add(new PropertyValuePair("GroupExpandMode", owner.GroupExpandMode));
            }

            return properties;
        }
    }
}
