namespace Telerik.Windows.Automation.Peers
{
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Automation.Peers;
    using Telerik.Windows.Controls.GridView;

    /// <summary>
    /// Exposes <see cref="GridViewCheckBox"/> types to UI automation.
    /// </summary>
    public class GridViewCheckBoxAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewCheckBoxAutomationPeer"/> class.
        /// </summary>
        /// <param name="gridViewCheckBox">The grid view check box.</param>
        public GridViewCheckBoxAutomationPeer(GridViewCheckBox gridViewCheckBox)
            : base(gridViewCheckBox)
        {
        }
    }
}
