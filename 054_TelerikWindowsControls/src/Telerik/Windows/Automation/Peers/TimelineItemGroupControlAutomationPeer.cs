using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Timeline;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Represents an automation peer for the TimelineItemGroupControl.
    /// </summary>
    /// <seealso cref="System.Windows.Automation.Peers.FrameworkElementAutomationPeer" />
    /// <seealso cref="System.Windows.Automation.Provider.IExpandCollapseProvider" />
    public class TimelineItemGroupControlAutomationPeer : FrameworkElementAutomationPeer, IExpandCollapseProvider
    {
        /// <summary>
        /// Initializes a new instance of the TimelineItemGroupControlAutomationPeer
        /// class.
        /// </summary>
        /// <param name="owner">The control hosting the Automation tree.</param>
        public TimelineItemGroupControlAutomationPeer(TimelineItemGroupControl owner)
            : base(owner)
        {
        }

        #region IExpandCollapseProvider

        /// <summary>
        /// Gets the associated TimelineItemGroupControl
        /// </summary>
        internal TimelineItemGroupControl OwningItemGroupControl { get { return this.Owner as TimelineItemGroupControl; } }

        /// <summary>
        /// Gets the state, expanded or collapsed, of the control.
        /// </summary>
        /// <returns>A value from the System.Windows.Automation.ExpandCollapseState
        ///     enumeration.
        /// </returns>
        ExpandCollapseState IExpandCollapseProvider.ExpandCollapseState
        {
            get
            {
                // Any value other than expanded is reported as collapsed; partial expansion is
                // never reported.
                if (this.OwningItemGroupControl.IsExpanded)
                {
                    return ExpandCollapseState.Expanded;
                }

                return ExpandCollapseState.Collapsed;
            }
        }

        void IExpandCollapseProvider.Collapse()
        {
            // Disabled groups refuse automation expand and collapse with the standard UI
            // Automation exception.
            if (!this.IsEnabled())
            {
                throw new ElementNotEnabledException();
            }

            OwningItemGroupControl.IsExpanded = false;
        }

        void IExpandCollapseProvider.Expand()
        {
            if (!this.IsEnabled())
            {
                throw new ElementNotEnabledException();
            }

            OwningItemGroupControl.IsExpanded = true;
        }
        #endregion

        /// <summary>
        /// Gets the control pattern that is associated with the
        /// specified System.Windows.Automation.Peers.PatternInterface.
        /// </summary>
        /// <param name="patternInterface">An enumeration value that specifies the control pattern.</param>
        /// <returns>
        /// An object that supports the control pattern if patternInterface is supported;
        /// otherwise, null.
        /// </returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            if (patternInterface == PatternInterface.ExpandCollapse)
            {
                return this;
            }

            // Unlike the other peers, unknown patterns go to the base peer instead of returning
            // null.
            return base.GetPattern(patternInterface);
        }

        /// <summary>
        /// Gets the name of the Telerik.Windows.Controls.Timeline.TimelineItemGroupControl
        /// class.
        /// </summary>
        /// <returns>The name of the Telerik.Windows.Controls.Timeline.TimelineItemGroupControl class.</returns>
        protected override string GetClassNameCore()
        {
            return "TimelineItemGroupControl";
        }

        /// <summary>
        /// Gets a value that represents the type of element that is associated
        /// with the TimelineItemGroupControlAutomationPeer.
        /// </summary>
        /// <returns>A human readable string that contains the type of element.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            return "item group";
        }

        /// <summary>
        /// Gets the System.Windows.Automation.Peers.AutomationControlType for the
        /// Telerik.Windows.Controls.Timeline.TimelineItemGroupControl.
        /// </summary>
        /// <returns>
        /// An enumeration value that contains the type of element that is associated
        /// with the TimelineItemGroupControlAutomationPeer.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.ListItem;
        }

        /// <summary>
        /// Gets the collection of child elements of the
        /// System.Windows.Automation.Peers.FrameworkElementAutomationPeer.
        /// </summary>
        /// <returns>The collection of child elements.</returns>
        protected override System.Collections.Generic.List<AutomationPeer> GetChildrenCore()
        {
            System.Collections.Generic.List<AutomationPeer> list = new System.Collections.Generic.List<AutomationPeer>();

            // Exposes the group's item controls as its children, so items sit under their group in
            // the automation tree.
            var children = this.Owner.ChildrenOfType<TimelineItemControlBase>();
            AutomationPeer peer;
            foreach (TimelineItemControlBase child in children)
            {
                peer = UIElementAutomationPeer.FromElement(child);
                if (null == peer)
                {
                    peer = UIElementAutomationPeer.CreatePeerForElement(child);
                }

                // CreatePeerForElement can return null for an element with no peer, so null peers
                // are skipped.
                if (null != peer)
                {
                    list.Add(peer);
                }
            }

            return list;
        }

        /// <summary>
        /// Gets a string that describes the owner.
        /// </summary>
        /// <returns>The help text, usually from the System.Windows.Automation.AutomationProperties.HelpText property.</returns>
        protected override string GetHelpTextCore()
        {
            return "TimelineItemGroupControl";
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
            TimelineItemGroupControl owner = this.Owner as TimelineItemGroupControl;
            // Starts from the headered items-control list; the null check below guards only the
            // added entries.
            var properties = owner.ListHeaderedItemsControlProperties();

            if (null != owner)
            {
                properties.Add(new PropertyValuePair("IsExpanded", owner.IsExpanded));
                properties.Add(new PropertyValuePair("ExpandMode", owner.ExpandMode));
            }

            return properties;
        }
    }
}
