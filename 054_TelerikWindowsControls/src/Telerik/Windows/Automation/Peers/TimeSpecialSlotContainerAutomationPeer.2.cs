using System.Windows.Automation.Peers;

namespace Telerik.Windows.Automation.Peers
{
    /// <summary>
    /// Represents the owner that contains the individual <see cref="Telerik.Windows.Controls.TimeBar.TimeSpecialSlotControl"/>.
    /// </summary>
    public class TimeSpecialSlotContainerAutomationPeer : ItemsControlAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimeSpecialSlotContainerAutomationPeer" /> class.
        /// </summary>
        /// <param name="owner">The <see cref="Telerik.Windows.Controls.TimeBar.TimeSpecialSlotContainer"/> instance for which a
        /// <see cref="TimeSpecialSlotContainerAutomationPeer"/> is going to be created.</param>
        public TimeSpecialSlotContainerAutomationPeer(Telerik.Windows.Controls.TimeBar.TimeSpecialSlotContainer owner)
			: base(owner)
		{
		}

        /// <summary>
        /// Gets the automation name for the current control.
        /// </summary>
        /// <returns>
        /// Returns the name of the <see cref="Telerik.Windows.Controls.TimeBar.TimeSpecialSlotContainer"/>.
        /// </returns>
        protected override string GetNameCore()
		{
			return "SpecialSlotsContainer";
		}
    }
}
