/*
 * Supplies UI automation with a peer for a CommonHeaderPresenter that reports a custom control
 * type, a fixed name and help text, the owner's runtime type name as its class name, and an item
 * status taken from the presenter itself. The peer stores no state of its own, so every answer is
 * read from the owner when the query arrives.
 */
namespace Telerik.Windows.Automation.Peers
{
    using System.Windows.Automation.Peers;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;

    /// <summary>
    /// Exposes <see cref="CommonHeaderPresenter"/> types to UI automation.
    /// </summary>
    public class CommonHeaderPresenterAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommonHeaderPresenterAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The owner <see cref="CommonHeaderPresenter"/>.</param>
        public CommonHeaderPresenterAutomationPeer(CommonHeaderPresenter owner)
            : base(owner)
        {
        }

        /// <summary>
        /// The cast holds because the constructor accepts only a CommonHeaderPresenter as the
        /// owner.
        /// </summary>
        internal CommonHeaderPresenter OwnerCommonHeaderPresenter
        {
            get
            {
                return (CommonHeaderPresenter)this.Owner;
            }
        }

        /// <inheritdoc />
        protected override string GetItemStatusCore()
        {
            // Falls back to an empty status rather than throwing when no presenter is reachable.
            if (this.OwnerCommonHeaderPresenter != null)
            {
                return this.OwnerCommonHeaderPresenter.GetBaseControlItemStatus();
            }

            return string.Empty;
        }

        /// <inheritdoc />
        protected override string GetHelpTextCore()
        {
            return "CommonHeaderPresenter";
        }

        /// <inheritdoc />
        protected override string GetClassNameCore()
        {
            // Uses the runtime type, so a subclass of the presenter reports its own type name.
            return this.Owner.GetType().Name;
        }

        /// <inheritdoc />
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <inheritdoc />
        protected override string GetNameCore()
        {
            return "CommonHeaderPresenter";
        }
    }
}
