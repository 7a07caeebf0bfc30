using System.Windows.Automation.Peers;
using Telerik.Windows.Controls.Timeline;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Represents a TimelineStripLineContainerAutomationPeer control.
    /// </summary>
    public class TimelineStripLineContainerAutomationPeer : ItemsControlAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimelineStripLineContainerAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The timeline strip line container instance that should be accessible through the peer.</param>
        public TimelineStripLineContainerAutomationPeer(TimelineStripLineContainer owner)
            : base(owner)
        {
        }

        #region Automation Methods

        /// <summary>
        /// Gets the name of the class for the <see cref="TimelineStripLineContainer"/>.
        /// </summary>
        /// <returns>A string that contains 'TimelineStripLineContainer'.</returns>
        protected override string GetClassNameCore()
        {
            // UI Automation clients identify the container by this class name.
            return "TimelineStripLineContainer";
        }

        /// <summary>
        /// Gets the control type for the <see cref="TimelineStripLineContainer"/> that is associated with this UI Automation peer.
        /// </summary>
        /// <returns>A string that contains 'timeline strip line container'.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            return "timeline strip line container";
        }

        /// <summary>
        /// Gets the control pattern for the <see cref="TimelineStripLineContainer"/>  that is associated with this UI Automation peer.
        /// </summary>
        /// <returns>The value of the <see cref="AutomationControlType.List"/> enumeration item.</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // The container is exposed as a list so assistive tools present each strip line as one
            // of its items.
            return AutomationControlType.List;
        }
        #endregion

        /// <summary>
        /// Initializes the <see cref="TimelineStripLineControlAutomationPeer"/> for the timeline strip lines.
        /// </summary>
        /// <param name="item">The timeline strip line item.</param>
        /// <returns>An initialized instance of the <see cref="TimelineStripLineControlAutomationPeer"/>.</returns>
        protected override ItemAutomationPeer CreateItemAutomationPeer(object item)
        {
            // Each strip line item gets a peer parented to this container peer, so it shows up as
            // a child of the list in the automation tree.
            return new TimelineStripLineControlAutomationPeer(item, this);
        }
    }
}
