using System.Windows.Automation.Peers;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Represents a TimelineStripLineControlAutomationPeer control.
    /// </summary>
    public class TimelineStripLineControlAutomationPeer : ItemAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimelineStripLineControlAutomationPeer"/> class.
        /// </summary>
        /// <param name="item">The item that should be accessible through the peer.</param>
        /// <param name="itemsControlAutomationPeer">The timeline strip line container automation peer.</param>
        public TimelineStripLineControlAutomationPeer(object item, ItemsControlAutomationPeer itemsControlAutomationPeer)
            : base(item, itemsControlAutomationPeer)
        {
        }

        #region Automation Methods

        /// <summary>
        /// Gets the name of the class for the <see cref="TimelineStripLineControl"/>.
        /// </summary>
        /// <returns>A string that contains 'TimelineStripLineControl'.</returns>
        protected override string GetClassNameCore()
        {
            // UI Automation clients identify each strip line by this class name.
            return "TimelineStripLineControl";
        }

        /// <summary>
        /// Gets the title that labels the <see cref="TimelineStripLineControl"/> that is associated with this UI Automation peer.
        /// </summary>
        /// <returns>A string that contains 'timeline strip line'.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            return "timeline strip line";
        }

        /// <summary>
        /// Gets the control type for the <see cref="TimelineStripLineControl"/> that is associated with this UI Automation peer.
        /// </summary>
        /// <returns>The value of the <see cref="AutomationControlType.ListItem"/> enumeration item.</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Reported as a list item to match the List control type of the container peer.
            return AutomationControlType.ListItem;
        }
        #endregion
    }
}
