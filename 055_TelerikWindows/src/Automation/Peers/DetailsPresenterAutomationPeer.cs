/*
 * Exposes a row-details presenter to UI automation and maps the expand-collapse pattern directly
 * onto the presenter's Visibility. Visible means expanded, Expand and Collapse set the Visibility,
 * and the state lives nowhere else. The automation ID is built from the index of the containing
 * row when that row belongs to a RadGridView; otherwise the base ID is used.
 */
namespace Telerik.Windows.Automation.Peers
{
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Automation.Peers;
    using System.Windows.Automation.Provider;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;

    /// <summary>
    /// Exposes <see cref="DetailsPresenter"/> types to UI automation.
    /// </summary>
    public class DetailsPresenterAutomationPeer : FrameworkElementAutomationPeer, IExpandCollapseProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DetailsPresenterAutomationPeer"/> class.
        /// </summary>
        /// <param name="presenter">The owner <see cref="DetailsPresenter"/>.</param>
        public DetailsPresenterAutomationPeer(DetailsPresenter presenter)
            : base(presenter)
        {
        }

        ExpandCollapseState IExpandCollapseProvider.ExpandCollapseState
        {
            get
            {
                // Any value other than Visible, including Hidden, is reported as collapsed.
                return this.Owner.Visibility == Visibility.Visible ? ExpandCollapseState.Expanded : ExpandCollapseState.Collapsed;
            }
        }

        /// <inheritdoc />
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <inheritdoc />
        protected override string GetHelpTextCore()
        {
            return "DetailsPresenter";
        }

        /// <inheritdoc />
        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }

        /// <inheritdoc />
        protected override string GetAutomationIdCore()
        {
            // Walks up the visual tree to the containing row; a row container at generator index 3
            // gives "Details_3".
            GridViewRow row = (this.Owner as DetailsPresenter).ParentOfType<GridViewRow>();
            if (row != null && row.GridViewDataControl is RadGridView)
            {
                RadGridView grid = row.GridViewDataControl as RadGridView;

                if (grid != null)
                {
                    return string.Format("Details_{0}", grid.ItemContainerGenerator.IndexFromContainer(row));
                }
                else
                {
                    return base.GetAutomationIdCore();
                }
            }
            else
            {
                return base.GetAutomationIdCore();
            }
        }

        void IExpandCollapseProvider.Collapse()
        {
            // Uses Collapsed rather than Hidden, so the details area also gives up its layout
            // space.
            this.Owner.Visibility = Visibility.Collapsed;
        }

        void IExpandCollapseProvider.Expand()
        {
            this.Owner.Visibility = Visibility.Visible;
        }

        /// <inheritdoc />
        protected override string GetItemStatusCore()
        {
            // Reads the status from the presenter itself when the owner is a DetailsPresenter.
            if (this.Owner is DetailsPresenter)
            {
                return (this.Owner as DetailsPresenter).GetBaseControlItemStatus();
            }

            return string.Empty;
        }
    }
}
